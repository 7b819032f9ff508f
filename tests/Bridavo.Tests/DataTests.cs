/*
 * Loads the shipped master data through the real singletons. For every character, it checks that
 * each ID resolves in the database and that each Tag names an existing enum value or class. The
 * levels are then reloaded, and the normal and event lists must each be non-empty and contain one
 * known area.
 */
using System;
using System.IO;
using MelmeRa;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The shipped Resources data loads whole: every table, every reference a character makes, every Tag the scripts
	/// turn into an enum or a class, and the quests with their areas.
	/// </summary>
	public class DataTests
	{
		[Fact]
		public void MasterDataAndQuests_LoadWithEveryReferenceResolved()
		{
			// Reuses the singleton if an earlier test made one, otherwise creates it on a new
			// GameObject.
			var db = MasterDB.Instance ?? new GameObject("MasterDB").AddComponent<MasterDB>();
			db.OpenMasterData();
			Assert.NotEmpty(db.GetCharacters());
			foreach (CharacterTable chara in db.GetCharacters())
			{
				string who = chara.ID + " " + chara.Name;
				Assert.True(db.GetWeapon(chara.WeaponID) != null, who);
				Assert.True(db.GetBomb(chara.BombID) != null, who);
				// Enum.Parse throws on a name it does not know. It also accepts a plain number,
				// which IsDefined then rejects if no member has that value.
				Assert.True(Enum.IsDefined(typeof(CharacterType), Enum.Parse<CharacterType>(db.GetCharacterType(chara.Type).Tag)), who);
				foreach (int ability in new[] { chara.Ability1, chara.Ability2, chara.GageAbility1, chara.GageAbility2 })
				{
					Assert.True(Enum.IsDefined(typeof(MelmeRa.THStrike.Ability), Enum.Parse<MelmeRa.THStrike.Ability>(db.GetAbility(ability).Tag)), who);
				}
				foreach (int attribute in new[] { chara.Attribute1, chara.Attribute2, chara.Attribute3, chara.Attribute4 })
				{
					Assert.True(db.GetAttribute((MelmeRa.THStrike.Attribute)attribute) != null, who);
				}
				// Type.GetType returns null rather than throwing when the class is not in the
				// Bridavo assembly, so the assertion message names the character.
				Assert.True(Type.GetType("MelmeRa.Weapon." + db.GetWeapon(chara.WeaponID).Tag + ", Bridavo") != null, who);
				Assert.True(Type.GetType("MelmeRa.Weapon.Bomb." + db.GetBomb(chara.BombID).Tag + ", Bridavo") != null, who);
			}

			var levels = LevelManager.Instance ?? new GameObject("LevelManager").AddComponent<LevelManager>();
			levels.ReloadAllLevels();
			Assert.NotEmpty(levels.normalLevelDatas);
			Assert.NotEmpty(levels.eventLevelDatas);
			Assert.Contains("Misty Lake", levels.normalArea.Keys);
			Assert.Contains("Moon Festival", levels.eventArea.Keys);
		}
	}
}

/*
 * Tests GameMath directly, without starting the host: actors are bare CharacterBase components
 * with an attribute and type, and levels are built in memory for scoring.
 */
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	public class GameMathTests
	{
		private static CharacterBase CreateActor(Attribute attribute, CharacterType type)
		{
			var actor = new GameObject("Actor").AddComponent<CharacterBase>();
			actor.attribute = attribute;
			actor.characterType = type;
			return actor;
		}

		[Fact]
		public void DamageMagnification_AppliesAffinityKillerAndResist()
		{
			// AttributePower is static and shared by all GameMath calls, so it is set first for
			// the affinity checks.
			GameMath.AttributePower = 1.0f;
			var fire = CreateActor(Attribute.Fire, CharacterType.Human);
			var wood = CreateActor(Attribute.Wood, CharacterType.Fairy);
			// killer is passed by ref, and the first calls must leave it false.
			var killer = false;

			float advantage = GameMath.DamageMagnification(fire, wood, ref killer);
			Assert.True(advantage > 1.0f);
			Assert.True(GameMath.DamageMagnification(wood, fire, ref killer) < 1.0f);
			Assert.Equal(1.0f, GameMath.AttributeDamageScale(Attribute.Fire, Attribute.Light));
			Assert.Equal(1.0f, GameMath.AttributeDamageScale(Attribute.None, Attribute.Water));
			Assert.False(killer);

			// value1 names the target CharacterType as a float (Fairy matches wood), so the hit
			// should be the plain advantage times value2, here 2.0.
			fire.ability1 = new AbilityData { ability = Ability.Killer, value1 = (float)CharacterType.Fairy, value2 = 2.0f };
			float killerHit = GameMath.DamageMagnification(fire, wood, ref killer);
			Assert.True(killer);
			Assert.Equal(advantage * 2.0f, killerHit, 3);

			// The defender resists Fire at 0.5 while fire keeps its Killer ability, so this hit
			// only has to fall below killerHit.
			wood.ability1 = new AbilityData { ability = Ability.Resist, value1 = (float)Attribute.Fire, value2 = 0.5f };
			Assert.True(GameMath.DamageMagnification(fire, wood, ref killer) < killerHit);
		}

		[Fact]
		public void StageEvaluation_ScoresALargeLevelAboveASmallOne()
		{
			var small = new LevelFileData();
			var large = new LevelFileData();
			// The large level gets 4 stages of 3 enemies (100000 life, attack 500 with 5 bullets)
			// plus a 1000000-life boss; the small one stays empty.
			for (int i = 0; i < 4; i++)
			{
				var stage = new LevelFileData.Stage();
				for (int j = 0; j < 3; j++)
				{
					var enemy = new LevelFileData.ObjectData();
					enemy.lifes[0].life = 100000;
					enemy.patterns[0].weapons.Add(new LevelFileData.WeaponData { attack = 500, bulletCount = 5 });
					stage.objects.Add(enemy);
				}
				large.stages.Add(stage);
			}
			large.boss.lifes[0].life = 1000000;

			// The small one sits on the editor's scale (30 to 100 and more), the large one in
			// Dropper's bands (1000 and up).
			Assert.InRange(GameMath.StageEvaluation(small), 0, 99);
			Assert.True(GameMath.StageEvaluation(large) >= 1000);
		}
	}
}

using System.Linq;
using MelmeRa;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The save round trip through MySave: what MasterDB.Save writes, MasterDB.Load reads back.
	/// </summary>
	public class SaveDataTests
	{
		[Fact]
		public void SaveThenLoad_KeepsBoxCoinsAndTeams()
		{
			var db = MasterDB.Instance;
			if (db == null)
			{
				db = new GameObject("MasterDB").AddComponent<MasterDB>();
			}

			var chara = new CharacterData();
			chara.ID = 12;
			chara.level = 30;
			db.AddBoxCharacter(chara);
			db.SetCoin(4321);
			db.SetTeamMember(2, 1, chara.GUID);
			var guids = db.GetBoxCharacters().Select(c => c.GUID).ToList();
			db.Save();

			db.DeleteBoxCharacter(chara.GUID);
			db.SetCoin(0);
			db.SetTeamMember(2, 1, string.Empty);
			db.Load();

			// Same characters with the same GUIDs: the starters the SaveData constructor makes are
			// replaced by the saved list, not added to it.
			Assert.Equal(guids, db.GetBoxCharacters().Select(c => c.GUID).ToList());
			Assert.Equal(30, db.GetBoxCharacter(chara.GUID).level);
			Assert.Equal(4321, db.GetCoin());
			Assert.Equal(chara.GUID, db.GetTeam(1).guidArray[2]);
		}

		[Fact]
		public void SaveThenLoad_KeyLargerThanBlock_ReadsBackTheData()
		{
			var save = new MySave<SaveData>(MasterDB.SAVE_DATA_KEY, 256, 128);
			save.Data.user.CoinCount = 4321;
			save.Save("key256.dat");

			var load = new MySave<SaveData>(MasterDB.SAVE_DATA_KEY, 256, 128);
			load.Load("key256.dat");
			Assert.Equal(4321, load.Data.user.CoinCount);
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MelmeRa;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The game's main loop through the host's commands: quest selection, the battle on the GamePlay scene (flicks with
	/// drag), the result and the way back to the hub, with what is saved. A save that needs earlier play is written
	/// beforehand through the game's own save class.
	/// </summary>
	public class BattleTests
	{
		/// <summary>Hub to the list of normal quest areas.</summary>
		private const string NORMAL = "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnSinglePlay\n"
			+ "call QuestTypeSelect.OnNormalQuestButton\n";
		/// <summary>Picks the first area, quest and difficulty, starts with the team and waits for the battle.</summary>
		private const string FIRST_QUEST = "tap QuestAreaItem#0\ntap QuestAreaItem#0\ntap QuestItem#0\n"
			+ "call TeamSelectPage.OnOkButtonClick\nwait 8\n";
		/// <summary>Turns given to a battle: each a flick, then time for the balls, items, gimmicks and enemies.</summary>
		private const int TURNS = 16;

		/// <summary>Points persistentDataPath at a folder of the tests' own before the engine first reads it.</summary>
		static BattleTests()
		{
			if (Environment.GetEnvironmentVariable("BRIDAVO_DATA_PATH") == null)
			{
				Environment.SetEnvironmentVariable("BRIDAVO_DATA_PATH", Path.Combine(Path.GetTempPath(), "bridavo-tests-" + Guid.NewGuid().ToString("N")));
			}
		}

		[Fact]
		public void Quest_PlayedToWin_RewardsAndClearSavedAndNextQuestShown()
		{
			HostRun run = new HostRun();
			// Fairy Meadow (Easy), every ball flicked up and to the right; after each flick the screen is read in flight.
			StringBuilder turns = new StringBuilder();
			for (int i = 0; i < TURNS; i++)
			{
				turns.Append("drag 360 700 250 400\nshow\nwait 17\n");
			}
			string output = run.RunFromHub(NORMAL + FIRST_QUEST + "show\n" + turns + "show\n"
				+ "call GameScoreScene.OnOkButtonClick\nwait 2\nshow\n"
				+ NORMAL + "tap QuestAreaItem#0\nshow\ntap QuestAreaItem#0\nshow\n");
			Assert.DoesNotContain("Exception", output);
			List<string> screens = Screens(output);
			Assert.True(screens.Count == TURNS + 5, output);

			// The battle: the team's four balls with their bomb charges, then hits with damage numbers and a combo.
			string start = screens[0];
			Assert.StartsWith("GamePlay", start);
			Assert.Contains("GameCanvas/ballIconObjects0/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", start);
			Assert.Contains("GameCanvas/ballIconObjects3/CharacterCell(Clone)/charaIconParent/8(Clone)/Name: Light Fairy", start);
			Assert.Contains("GameCanvas/bombCounts0: 8", start);
			List<string> battle = screens.Skip(1).Take(TURNS).Where(s => s.StartsWith("GamePlay")).ToList();
			Assert.Contains(battle, s => Regex.IsMatch(s, @"GameCanvas/uiObj/DamageCounter\(Clone\): [\d,]+"));
			Assert.Contains(battle, s => Regex.IsMatch(s, @"GameCanvas/HitCounter/text: \d+ Hit"));
			Assert.Contains(battle, s => s.Contains("GameCanvas/speedClearCount: 12"));

			// The boss fell: the result, then OK back to the hub, whose header has the rewards.
			string result = screens[TURNS + 1];
			Assert.StartsWith("GameResult", result);
			Assert.Matches(@"GameResultCanvas/clearTime: \d\d:\d\d:\d\d", result);
			int coins = Number(result, "getCoinCount");
			int gold = Number(result, "getGoldCointCount") + Number(result, "speedClearGoldCoinCount");
			Assert.True(coins >= 500, result);
			Assert.True(Number(result, "rankExp") >= 100, result);
			int items = Regex.Matches(result, @"ItemTemp\(Clone\)/Count: x(\d+)").Sum(m => int.Parse(m.Groups[1].Value));
			string hub = screens[TURNS + 2];
			Assert.StartsWith("Main", hub);
			Assert.Contains("Canvas/Header/Coin: " + (1000000 + coins) + "c", hub);
			Assert.Contains("Canvas/Header/Gold: " + (100 + gold) + "G", hub);
			Assert.DoesNotContain("Canvas/Header/Rank: 1\n", hub);
			Assert.DoesNotContain("HomePage(Clone)/level: Lv10", hub);
			// The quests that needed this clear now show.
			Assert.Contains("QuestAreaItem(Clone)/text: Scarlet Gate", screens[TURNS + 3]);
			Assert.Contains("QuestItem(Clone)/difficultyText: Normal", screens[TURNS + 4]);

			// Saved: a new start shows the same header and quests; the clear, records and items are in the save.
			output = run.RunFromHub("show\n" + NORMAL + "tap QuestAreaItem#0\nshow\ntap QuestAreaItem#0\nshow\n");
			screens = Screens(output);
			Assert.True(screens.Count == 3, output);
			Assert.Contains("Canvas/Header/Coin: " + (1000000 + coins) + "c", screens[0]);
			Assert.Contains("Canvas/Header/Gold: " + (100 + gold) + "G", screens[0]);
			Assert.Contains("QuestAreaItem(Clone)/text: Scarlet Gate", screens[1]);
			Assert.Contains("QuestItem(Clone)/difficultyText: Normal", screens[2]);
			SaveData saved = LoadSave(run).Data;
			QuestClearState clear = saved.questClearState.questClearStateList.Single(s => s.guid == "normal-meadow-easy");
			Assert.True(clear.clear);
			Assert.True(clear.clearTime > 0);
			Assert.Equal(1, saved.score.EasyClearCount);
			Assert.True(saved.score.MaxHitCount > 0);
			Assert.True(saved.score.MaxDamageCount > 0);
			Assert.Equal(items, saved.itemBox.itemDataList.Sum(i => i.Count));
			// The four balls' characters gained levels, those below their rank's top level keep the exp left over;
			// the fifth, not in the team, gained nothing.
			List<CharacterData> box = saved.characterBox.characterDataList;
			Assert.All(box.Take(4), c => Assert.True(c.level > 10, c.ID + ": Lv" + c.level));
			Assert.Contains(box.Take(4), c => c.exp > 0);
			Assert.Equal(10, box[4].level);
			Assert.Equal(0, box[4].exp);
		}

		[Fact]
		public void QuestSelection_Refusals_LockedQuestsHiddenAndTeamOverRankLimit()
		{
			// A fresh save: only what needs no earlier clear shows (no Bamboo Forest, no Scarlet Gate, only Easy).
			string output = new HostRun().RunFromHub(NORMAL + "show\ntap QuestAreaItem#0\nshow\ntap QuestAreaItem#0\nshow\n");
			List<string> screens = Screens(output);
			Assert.True(screens.Count == 3, output);
			Assert.Equal(new[] { "Misty Lake" }, Rows(screens[0], "QuestAreaItem(Clone)/text"));
			Assert.Equal(new[] { "Fairy Meadow" }, Rows(screens[1], "QuestAreaItem(Clone)/text"));
			Assert.Equal(new[] { "Easy" }, Rows(screens[2], "QuestItem(Clone)/difficultyText"));

			// Scarlet Gate cleared and a rank 6 character in the team: Bamboo Path (rank limit 3) shows but refuses it.
			HostRun run = new HostRun();
			EditSave(run, data =>
			{
				data.questClearState.questClearStateList.Add(new QuestClearState { guid = "normal-gate-normal", clear = true, clearTime = 60 });
				data.characterBox.characterDataList[0].ID = 16;
			});
			output = run.RunFromHub(NORMAL + "show\ntap QuestAreaItem#0\nshow\ntap QuestAreaItem#0\nshow\ntap QuestItem#0\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\n");
			screens = Screens(output);
			Assert.True(screens.Count == 4, output);
			Assert.Contains("QuestAreaItem(Clone)/text: Bamboo Forest", screens[0]);
			Assert.Equal(new[] { "Bamboo Path" }, Rows(screens[1], "QuestAreaItem(Clone)/text"));
			Assert.Equal(new[] { "Hard" }, Rows(screens[2], "QuestItem(Clone)/difficultyText"));
			Assert.StartsWith("Main", screens[3]);
			Assert.Contains("TeamSelectPage(Clone)/questTitle: Bamboo Path[Hard]", screens[3]);
			Assert.Contains("DialogBox(Clone)/messageText: Characters of rank 5 or higher cannot join this quest.", screens[3]);
			Assert.DoesNotContain("scene: NowLoading", output);
		}

		[Fact]
		public void Quest_LifeRunsOutOrGivenUp_LostBackToHubWithNothingGiven()
		{
			HostRun run = new HostRun();
			const string EVENT = "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnSinglePlay\n"
				+ "call QuestTypeSelect.OnEventQuestButton\n" + FIRST_QUEST;
			// Moonlit Night (Lunatic), every ball flicked straight down, away from the enemies.
			StringBuilder turns = new StringBuilder();
			for (int i = 0; i < TURNS; i++)
			{
				turns.Append("drag 360 300 360 700\nwait 17\n");
				if (i == 1)
				{
					turns.Append("show\n");
				}
			}
			// Then the quest again, given up through the in-game menu.
			string output = run.RunFromHub(EVENT + turns + "show\n" + EVENT + "call GameUI.OnMenuButtonClick\n"
				+ "call GameMenu.OnBackToTitle\nshow\ncall DialogBox.OnLeftButtonClick\nwait 3\nshow\n");
			Assert.DoesNotContain("Exception", output);
			List<string> screens = Screens(output);
			Assert.True(screens.Count == 4, output);
			// The shared life gauge goes down, then the battle is lost: back on the hub, no result.
			Assert.StartsWith("GamePlay", screens[0]);
			Assert.Matches(@"GameCanvas/PlayerLifeGage/lifeImage \[fill\]: 0\.\d+", screens[0]);
			Assert.Contains("[Log] Lose", output);
			Assert.DoesNotContain("GameResult", output);
			Assert.StartsWith("Main", screens[1]);
			Assert.Contains("Canvas/UI_Parent/HomePage(Clone)/characterName", screens[1]);
			Assert.Contains("Canvas/Header/Coin: 1000000c", screens[1]);
			// The menu asks before giving up, then the hub comes back.
			Assert.StartsWith("GamePlay", screens[2]);
			Assert.Contains("DialogBox(Clone)/messageText: Give up this quest and return to the menu?", screens[2]);
			Assert.StartsWith("Main", screens[3]);
			Assert.Contains("Canvas/UI_Parent/HomePage(Clone)/characterName", screens[3]);
			Assert.Contains("Canvas/Header/Coin: 1000000c", screens[3]);

			// Saved at the app's end: played twice, not cleared.
			SaveData saved = LoadSave(run).Data;
			Assert.Equal(2, saved.score.LunaticPlayCount);
			Assert.Equal(0, saved.score.LunaticClearCount);
			Assert.DoesNotContain(saved.questClearState.questClearStateList, s => s.clear);
		}

		/// <summary>The screens `show` printed, each from its scene name on.</summary>
		private static List<string> Screens(string output)
		{
			return output.Replace("\r", "").Split("scene: ").Skip(1).ToList();
		}

		/// <summary>The texts of the rows whose path ends with the given part, in order.</summary>
		private static string[] Rows(string screen, string pathEnd)
		{
			return screen.Split('\n').Where(l => l.Contains(pathEnd + ": ")).Select(l => l.Substring(l.IndexOf(pathEnd + ": ") + pathEnd.Length + 2)).ToArray();
		}

		/// <summary>The first number of the result text of that name.</summary>
		private static int Number(string screen, string name)
		{
			Match m = Regex.Match(screen, "GameResultCanvas/" + name + @": \D*(\d+)");
			Assert.True(m.Success, name + " in " + screen);
			return int.Parse(m.Groups[1].Value);
		}

		/// <summary>The run's save read through the game's save class (a fresh save when the game wrote none yet).</summary>
		private static MySave<SaveData> LoadSave(HostRun run)
		{
			MySave<SaveData> save = new MySave<SaveData>(MasterDB.SAVE_DATA_KEY);
			string file = Path.Combine(run.dataPath, "Save.data");
			if (File.Exists(file))
			{
				File.Copy(file, Path.Combine(Application.persistentDataPath, "Save.data"), true);
				save.Load("Save.data", true);
			}
			return save;
		}

		/// <summary>Changes the run's save as earlier play would have, through the game's save class.</summary>
		private static void EditSave(HostRun run, Action<SaveData> edit)
		{
			MySave<SaveData> save = LoadSave(run);
			edit(save.Data);
			save.Save("Save.data", true);
			File.Copy(Path.Combine(Application.persistentDataPath, "Save.data"), Path.Combine(run.dataPath, "Save.data"), true);
		}
	}
}

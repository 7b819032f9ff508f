using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The game's main loop through the host's commands: quest selection, the battle on the GamePlay scene (flicks with
	/// drag), the result and the way back to the hub, with what is saved. A save that needs earlier play is written
	/// beforehand through the game's own save class. Then the turn rules the battle rests on, in a battle built in this
	/// process through the battle graph's own actions.
	/// </summary>
	public class BattleTests : InProcessBattle
	{
		/// <summary>Hub to the list of normal quest areas.</summary>
		private const string NORMAL = "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnSinglePlay\n"
			+ "call QuestTypeSelect.OnNormalQuestButton\n";
		/// <summary>Picks the first area, quest and difficulty, starts with the team and waits for the battle.</summary>
		private const string FIRST_QUEST = "tap QuestAreaItem#0\ntap QuestAreaItem#0\ntap QuestItem#0\n"
			+ "call TeamSelectPage.OnOkButtonClick\nwait 8\n";
		/// <summary>Turns given to a battle: each a flick, then time for the balls, items, gimmicks and enemies.</summary>
		private const int TURNS = 16;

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
			string[] screens = HostRun.Screens(output, TURNS + 5);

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
			screens = HostRun.Screens(output, 3);
			Assert.Contains("Canvas/Header/Coin: " + (1000000 + coins) + "c", screens[0]);
			Assert.Contains("Canvas/Header/Gold: " + (100 + gold) + "G", screens[0]);
			Assert.Contains("QuestAreaItem(Clone)/text: Scarlet Gate", screens[1]);
			Assert.Contains("QuestItem(Clone)/difficultyText: Normal", screens[2]);
			SaveData saved = run.LoadSave().Data;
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
			string[] screens = HostRun.Screens(output, 3);
			Assert.Equal(new[] { "Misty Lake" }, Rows(screens[0], "QuestAreaItem(Clone)/text"));
			Assert.Equal(new[] { "Fairy Meadow" }, Rows(screens[1], "QuestAreaItem(Clone)/text"));
			Assert.Equal(new[] { "Easy" }, Rows(screens[2], "QuestItem(Clone)/difficultyText"));

			// Scarlet Gate cleared and a rank 6 character in the team: Bamboo Path (rank limit 3) shows but refuses it.
			HostRun run = new HostRun();
			run.EditSave(data =>
			{
				data.questClearState.questClearStateList.Add(new QuestClearState { guid = "normal-gate-normal", clear = true, clearTime = 60 });
				data.characterBox.characterDataList[0].ID = 16;
			});
			output = run.RunFromHub(NORMAL + "show\ntap QuestAreaItem#0\nshow\ntap QuestAreaItem#0\nshow\ntap QuestItem#0\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\n");
			screens = HostRun.Screens(output, 4);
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
			string[] screens = HostRun.Screens(output, 4);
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
			SaveData saved = run.LoadSave().Data;
			Assert.Equal(2, saved.score.LunaticPlayCount);
			Assert.Equal(0, saved.score.LunaticClearCount);
			Assert.DoesNotContain(saved.questClearState.questClearStateList, s => s.clear);
		}

		[Fact]
		public void Turns_FourBallsInOrderThroughTheStages_BossFallWins()
		{
			// Stage 1: an enemy of life 1 above the first ball; stage 2: one out of the balls' way; then the boss.
			Battle(new[] { 5, 6, 7, 8 }, Enemy(-2.4f, -2f, 1));
			GameMaster.Instance.levelData.stages.Add(new LevelFileData.Stage());
			GameMaster.Instance.levelData.stages[1].objects.Add(Enemy(3.2f, 5.5f));

			// The first ball clears stage 1: stage 2's enemy comes.
			Turn(0, null);
			Enemy second = Enemies().Single();
			Assert.Equal(3.2f, second.transform.position.x, 2);
			// The other three balls, then the first again; the stage stays while its enemy lives, its fall brings the boss.
			Turn(1, null);
			Turn(2, null);
			Turn(3, null);
			Assert.Same(second, Enemies().Single());
			Turn(0, second);
			Assert.Same(EnemyManager.Instance.boss, Enemies().Single());
			// The boss falls: the win, then the result.
			Turn(1, EnemyManager.Instance.boss);
			Assert.Equal("GameWin", State());
			Until(() => SceneManager.GetActiveScene().name == "GameResult");
			Assert.Equal("GameResult", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void Result_StageScoreBelow100_GivesTheTeamThatShareOfTheExp()
		{
			// A stage worth 80 points, as InitGamePlay rated it: the team gets 80% of 20000 exp.
			Battle(new[] { 5, 6, 7, 8 }, Enemy(-2.4f, -2f, 1));
			GameMaster.Instance.stageScore = 80;
			Turn(0, null);
			Turn(1, EnemyManager.Instance.boss);
			Until(() => SceneManager.GetActiveScene().name == "GameResult");
			Assert.Equal("GameResult", SceneManager.GetActiveScene().name);
			EngineHost.Run(1f);

			// The Shrine Apprentice, Lv10 with no exp: 16000 exp take it to Lv19 with 580 over.
			MasterDB db = SingletonMonoBehaviour<MasterDB>.Instance;
			CharacterData first = db.GetBoxCharacter(db.GetTeam(db.GetTeamID()).guidArray[0]);
			Assert.Equal(19, first.level);
			Assert.Equal(580, first.exp);
		}

		[Fact]
		public void Turns_SharedLifeAtZero_Loses()
		{
			Battle(new[] { 5, 6, 7, 8 }, Enemy(3.2f, 5.5f));
			Flick(Ball.ballList[0]);
			Until(() => State() != "PlayerTurn");
			Ball.playerLife.life = 0;

			Until(() => State() == "PlayerTurn" || State() == "GameLose");

			Assert.Equal("GameLose", State());
			Until(() => SceneManager.GetActiveScene().name == "Main");
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void Meteor_LandingOnAnEnemysWeakPoint_DamagesAndEnds()
		{
			// The Oni Brawler's meteors fall on an enemy whose weak point lies on it; a meteor left over would hold the turn.
			LevelFileData.ObjectData target = Enemy(0f, 2f);
			target.patterns[0].weakPoints.Add(new LevelFileData.WeakPoint());
			Battle(new[] { 12, 5, 6, 7 }, target);
			Vector3 camera = Camera.main.transform.position;

			Ball.ballList[0].weapon.Fire(Ball.ballList[1], 1f);
			EngineHost.Run(4f);

			Assert.True(Enemies().Single().life < 1000000);
			Assert.Equal(0, Bullet.bulletCount);
			// The landing shook the camera and put it back.
			Assert.Equal(camera, Camera.main.transform.position);
		}

		[Fact]
		public void MetalBall_HitHard_SharedLifeLosesOne()
		{
			// The Power Charm is Metal: any hit costs it, and the shared life, 1.
			Battle(new[] { 23, 5, 6, 7 }, Enemy(3.2f, 5.5f));
			int life = Ball.playerLife.life;

			Ball.ballList[0].Damage(500, Attribute.Fire);

			Assert.Equal(life - 1, Ball.playerLife.life);
		}

		[Fact]
		public void EnemyTurn_WeaponSlotLeftEmpty_RunsToItsEnd()
		{
			// A weapon whose prefab is missing leaves an empty slot in its pattern (NextStage.CreateWeapon); the enemy's
			// turn goes on to its end, where it escapes after its one turn.
			LevelFileData.ObjectData target = Enemy(3.2f, 5.5f);
			target.escapeTurn = 1;
			Battle(new[] { 5, 6, 7, 8 }, target);
			Enemy enemy = Enemies().Single();
			enemy.patternList[0].weapons.Add(null);

			Flick(Ball.ballList[0]);
			Until(() => enemy.isEscape);

			Assert.True(enemy.isEscape);
		}

		/// <summary>
		/// Checks that the active ball is that of the four, puts the target (if any) in its way with life 1, flicks it
		/// and runs to the next player turn or the win.
		/// </summary>
		private static void Turn(int index, Enemy target)
		{
			Ball ball = Ball.ballList.Single(b => b.isActive);
			Assert.Same(Ball.ballList[index], ball);
			if (target != null)
			{
				ball.transform.position = new Vector3(ball.transform.position.x, -4f, 0f);
				target.transform.position = ball.transform.position + new Vector3(0f, 2f, 0f);
				target.life = 1;
			}
			Flick(ball);
			Until(() => State() != "PlayerTurn");
			Until(() => State() == "PlayerTurn" || State() == "GameWin");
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
	}
}

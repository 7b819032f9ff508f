using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelmeRa.THStrike;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The hub's character jobs through the host's commands: the character box with its sort, filter and view; selling;
	/// strengthening; evolving; team edit. A save that needs earlier play (items, a character at max level, few coins)
	/// is written beforehand through the game's own save class.
	/// </summary>
	public class HubCharacterTests
	{
		/// <summary>One cell of the character box as `show` prints it.</summary>
		private sealed class Cell
		{
			public string name;
			public string level;
			public bool selected;
		}

		[Fact]
		public void CharacterBox_FilterSortAndView_LikeAndLockKept()
		{
			HostRun run = new HostRun();
			// Reached from the team page (whose team boxes go away after the box page has started).
			string[] screens = Play(run, 4,
				"call MainScene.OnMenuButton TeamEditPage\ncall MainScene.OnMenuButton CharacterBoxPage\n" +
				"call CharacterBox.OnFilterOptionButton\ntap Toggle#5\ncall SortOptionDialog.OnOKButtonClick\nshow\n" +
				"call CharacterBox.OnFilterOptionButton\ntap Toggle#6\ncall SortOptionDialog.OnOKButtonClick\nshow\n" +
				"call CharacterBox.OnSortOptionButton\ntap Toggle#6\ncall SortOptionDialog.OnOKButtonClick\nshow\n" +
				"tap CharacterCell#3\nshow\n" +
				"call CharacterView.OnLockButtonClick\ncall CharacterView.OnLikeButtonClick\ncall CharacterView.OnReturnButton\n");

			// Rank 1 ticked: the two rank-1 starters; rank 2 ticked too: all five.
			Assert.Equal(new[] { "River Kappa", "Light Fairy" }, Names(screens[0]));
			Assert.Equal(5, BoxCells(screens[1]).Count);
			Assert.Contains("Canvas/CharacterBox/boxCountText: 5", screens[1]);
			Assert.Contains("Canvas/CharacterBox/boxMaxCountText: 100", screens[1]);
			// Rank, high to low (ties in box order).
			Assert.Equal(new[] { "Shrine Apprentice", "Forest Witch", "Night Sparrow", "River Kappa", "Light Fairy" }, Names(screens[2]));

			string view = string.Join("\n", screens[3].Split('\n').Where(l => l.StartsWith("CharacterView(Clone)")));
			Assert.Contains("nameText: No.7 River Kappa", view);
			Assert.Contains("weapon.Name: Fan Shot", view);
			Assert.Contains("bomb.Name: Bullet Ring", view);
			Assert.Contains("skill.Name: Iron Body", view);
			Assert.Contains("ability.Name: Anti Warp", view);
			Assert.Contains("levelText: Lv10", view);
			Assert.Contains("luckText: Luck:5", view);
			Assert.Contains("status/lifeText: 2850", view);
			Assert.Single(Regex.Matches(view, "/Star: "));

			// A new start: lock and like were saved; the Lock filter, then the Like filter, show only that one.
			screens = Play(run, 2,
				"call MainScene.OnMenuButton CharacterBoxPage\n" +
				"call CharacterBox.OnFilterOptionButton\ntap Toggle#3\ncall SortOptionDialog.OnOKButtonClick\nshow\n" +
				"call CharacterBox.OnFilterOptionButton\ntap Toggle#3\ntap Toggle#2\ncall SortOptionDialog.OnOKButtonClick\nshow\n");
			Assert.Equal(new[] { "River Kappa" }, Names(screens[0]));
			Assert.Equal(new[] { "River Kappa" }, Names(screens[1]));
		}

		[Fact]
		public void Sell_TwoCharacters_PaidByRankAndTagAndGoneFromBoxAndTeam()
		{
			HostRun run = new HostRun();
			// Earlier play: a Coin Tanuki (tag Money, rank 2) and an Exp Spirit in the box.
			run.EditSave(save =>
			{
				save.characterBox.characterDataList.Add(new CharacterData { ID = 19 });
				save.characterBox.characterDataList.Add(new CharacterData { ID = 21 });
			});
			string[] screens = Play(run, 3,
				"call MainScene.OnMenuButton CharacterBuyPage\n" +
				"tap CharacterCell#1\ntap CharacterCell#5\nshow\n" +
				"call CharacterBuyPage.OnOkButtonClick\ncall DialogBox.OnLeftButtonClick\nshow\n" +
				"call DialogBox.OnLeftButtonClick\ncall MainScene.OnMenuButton TeamEditPage\nshow\n");

			// By attribute: the River Kappa (in team 1) and the Coin Tanuki picked.
			List<Cell> cells = BoxCells(screens[0]);
			Assert.Equal(7, cells.Count);
			Assert.Equal(new[] { "River Kappa", "Coin Tanuki" }, cells.Where(c => c.selected).Select(c => c.name));

			// Rank 1 of the tag Character: 100 coins; rank 2 of the tag Money: 2000.
			Assert.Contains("DialogBox(Clone)/messageText: Sold for 2100 coins.", screens[1]);
			Assert.Contains("Canvas/Header/Coin: 1002100c", screens[1]);
			Assert.Contains("Canvas/CharacterBox/boxCountText: 5", screens[1]);
			Assert.Equal(new[] { "Shrine Apprentice", "Exp Spirit", "Forest Witch", "Light Fairy", "Night Sparrow" }, Names(screens[1]));

			// Team 1 held the first four starters: the sold one left its slot.
			string team = Team(screens[2]);
			Assert.Contains("iconParents0/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", team);
			Assert.Contains("iconParents1/CharacterCell(Clone)/charaIconParent/6(Clone)/Name: Forest Witch", team);
			Assert.DoesNotContain("iconParents2", team);
			Assert.Contains("iconParents3/CharacterCell(Clone)/charaIconParent/8(Clone)/Name: Light Fairy", team);

			// Saved: a new start shows the same box and coins.
			string output = run.RunFromHub("call MainScene.OnMenuButton CharacterBoxPage\nshow\n");
			Assert.Contains("Canvas/Header/Coin: 1002100c", output);
			Assert.Equal(new[] { "Shrine Apprentice", "Exp Spirit", "Forest Witch", "Light Fairy", "Night Sparrow" }, Names(HostRun.Screens(output).Last()));
		}

		[Fact]
		public void Sell_Refusals_LockedNotPickedAndFourKept()
		{
			// Reached from the box page (which goes away after the sell page has started).
			string[] screens = Play(new HostRun(), 2,
				"call MainScene.OnMenuButton CharacterBoxPage\ncall MainScene.OnMenuButton CharacterBuyPage\n" +
				"hold CharacterCell#1\ncall CharacterView.OnLockButtonClick\ncall CharacterView.OnReturnButton\n" +
				"tap CharacterCell#1\ntap CharacterCell#0\ntap CharacterCell#2\nshow\n" +
				"call CharacterBuyPage.OnOkButtonClick\nshow\n");

			// The locked River Kappa is not picked.
			Assert.Equal(new[] { "Shrine Apprentice", "Forest Witch" }, BoxCells(screens[0]).Where(c => c.selected).Select(c => c.name));
			// Selling two of five would leave three.
			Assert.Contains("DialogBox(Clone)/messageText: You must keep at least 4 characters.", screens[1]);
			Assert.Contains("Canvas/CharacterBox/boxCountText: 5", screens[1]);
			Assert.Contains("Canvas/Header/Coin: 1000000c", screens[1]);
		}

		[Fact]
		public void Strengthen_WithMaterials_RaisesLevelLuckAndStatusAndPays()
		{
			HostRun run = new HostRun();
			// Earlier play: a second Shrine Apprentice (luck 3) and a Power Charm (a status-up material).
			run.EditSave(save =>
			{
				save.characterBox.characterDataList.Add(new CharacterData { ID = 5, luck = 3 });
				save.characterBox.characterDataList.Add(new CharacterData { ID = 23 });
			});
			string[] screens = Play(run, 4,
				"call MainScene.OnMenuButton ExpPage\n" +
				"call ExpPage.OnTargetBoxClick\ntap CharacterCell#0\n" +
				"call ExpPage.OnMaterialBoxClick\ncall CharacterBox.OnSortOptionButton\ntap Toggle#1\ncall SortOptionDialog.OnOKButtonClick\nshow\n" +
				"tap CharacterCell#1\ntap CharacterCell#2\ncall ExpPage.OnOkButton\nshow\n" +
				"call ExpPage.OnStartButton\nshow\ncall ExpResultPage.OnClick\nshow\n");

			// Level, low to high: the two Lv1 materials first (after the target's icon).
			Assert.Equal(new[] { "Shrine Apprentice", "Power Charm" }, Names(screens[0]).Take(2));
			// Preview: 100 coins per material times (level 10 + luck 5); luck from the same species.
			Assert.Contains("ExpPage(Clone)/priceText: 3000", screens[1]);
			Assert.Contains("ExpPage(Clone)/powerText: Luck:5->8", screens[1]);

			Assert.Contains("Canvas/Header/Coin: 997000c", screens[2]);
			Assert.Contains("ExpResultPage(Clone)/level.oldValue: 10", screens[2]);
			int level = int.Parse(Regex.Match(screens[2], @"ExpResultPage\(Clone\)/level.newValue: (\d+)").Groups[1].Value);
			Assert.True(level > 10, screens[2]);
			// The result closed: the target's icon shows its new level.
			Assert.Contains("ExpPage(Clone)/targetIconParent/CharacterCell(Clone)/text: Lv" + level + "\n", screens[3]);

			// Saved: the materials are gone, the target kept its new level, luck and status bonus (capped by its own
			// AddLife 700, AddAttack 400, AddSpeed 12).
			SaveData saved = run.LoadSave().Data;
			Assert.Equal(5, saved.characterBox.characterDataList.Count);
			CharacterData chara = saved.characterBox.characterDataList.Single(c => c.ID == 5);
			Assert.Equal(level, chara.level);
			Assert.True(chara.exp > 0);
			Assert.Equal(8, chara.luck);
			Assert.Equal(700, chara.addLife);
			Assert.Equal(400, chara.addAttack);
			Assert.Equal(12f, chara.addSpeed);
			Assert.Equal(997000, saved.user.CoinCount);
		}

		[Fact]
		public void Strengthen_Refusals_NoTargetAndTooFewCoins()
		{
			HostRun run = new HostRun();
			run.EditSave(save =>
			{
				save.user.CoinCount = 100;
				save.characterBox.characterDataList.Add(new CharacterData { ID = 21 });
			});
			string[] screens = Play(run, 3,
				"call MainScene.OnMenuButton ExpPage\n" +
				"call ExpPage.OnMaterialBoxClick\nshow\ncall DialogBox.OnLeftButtonClick\n" +
				"call ExpPage.OnStartButton\nshow\ncall DialogBox.OnLeftButtonClick\n" +
				"call ExpPage.OnTargetBoxClick\ntap CharacterCell#0\n" +
				"call ExpPage.OnMaterialBoxClick\ntap CharacterCell#6\ncall ExpPage.OnOkButton\n" +
				"call ExpPage.OnStartButton\nshow\n");
			Assert.Contains("DialogBox(Clone)/messageText: Choose the character to strengthen first.", screens[0]);
			Assert.Contains("DialogBox(Clone)/messageText: Choose a character and at least one material.", screens[1]);
			Assert.Contains("ExpPage(Clone)/priceText: 1500", screens[2]);
			Assert.Contains("DialogBox(Clone)/messageText: Not enough coins.", screens[2]);
			Assert.Contains("Canvas/Header/Coin: 100c", screens[2]);
			Assert.DoesNotContain("ExpResultPage", screens[2]);
			Assert.Equal(6, run.LoadSave().Data.characterBox.characterDataList.Count);
		}

		[Fact]
		public void Strengthen_PastMaxLevel_StopsAtMax()
		{
			HostRun run = new HostRun();
			// Earlier play: the Light Fairy (rank 1, max level 15) at level 14 with 1600 exp, and two Exp Spirits
			// (1000 exp each): 3600 to 5600 exp passes level 15 but not the next row.
			run.EditSave(save =>
			{
				CharacterData fairy = save.characterBox.characterDataList.Single(c => c.ID == 8);
				fairy.level = 14;
				fairy.exp = 1600;
				save.characterBox.characterDataList.Add(new CharacterData { ID = 21 });
				save.characterBox.characterDataList.Add(new CharacterData { ID = 21 });
			});
			string output = run.RunFromHub(
				"call MainScene.OnMenuButton ExpPage\ncall ExpPage.OnTargetBoxClick\ntap CharacterCell#5\n" +
				"call ExpPage.OnMaterialBoxClick\ntap CharacterCell#3\ntap CharacterCell#4\ncall ExpPage.OnOkButton\n" +
				"call ExpPage.OnStartButton\nshow\n");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("ExpResultPage(Clone)/level.oldValue: 14", output);
			Assert.Contains("ExpResultPage(Clone)/level.newValue: 15\n", output.Replace("\r", ""));
			Assert.Equal(15, run.LoadSave().Data.characterBox.characterDataList.Single(c => c.ID == 8).level);
		}

		[Fact]
		public void Evolve_MaxLevelWithItems_BecomesEvolvedAndSaved()
		{
			HostRun run = new HostRun();
			// Earlier play: the Light Fairy at its max level (15) and the items its evolution needs.
			run.EditSave(save =>
			{
				save.characterBox.characterDataList.Single(c => c.ID == 8).level = 15;
				save.itemBox.itemDataList.Add(new ItemData(4, 3));
				save.itemBox.itemDataList.Add(new ItemData(10, 1));
			});
			string[] screens = Play(run, 4,
				"call MainScene.OnMenuButton EvolutionPage\n" +
				"call EvolutionPage.OnTargetClick\ntap CharacterCell#3\nshow\n" +
				"call EvolutionPage.OnStartButton\nshow\ncall DialogBox.OnLeftButtonClick\nshow\n" +
				"call MainScene.OnMenuButton CharacterBoxPage\nshow\n");

			Assert.Contains("EvolutionPage(Clone)/iconParent/CharacterCell(Clone)/charaIconParent/8(Clone)/Name: Light Fairy", screens[0]);
			Assert.Contains("Light Shard 3/2", screens[0]);
			Assert.Contains("Light Crystal 1/1", screens[0]);
			Assert.Contains("EvolutionPage(Clone)/priceText: 100000c", screens[0]);
			Assert.Contains("DialogBox(Clone)/messageText: Evolve this character?", screens[1]);
			Assert.Contains("Canvas/Header/Coin: 900000c", screens[2]);
			Assert.Contains("Light Shard 1/2", screens[2]);
			Assert.Contains("Light Crystal 0/1", screens[2]);
			Assert.Contains(BoxCells(screens[3]), c => c.name == "Radiant Fairy" && c.level == "Lv1");
			Assert.DoesNotContain(BoxCells(screens[3]), c => c.name == "Light Fairy");

			SaveData saved = run.LoadSave().Data;
			Assert.Equal(1, saved.characterBox.characterDataList.Count(c => c.ID == 18 && c.level == 1));
			Assert.Contains(saved.gallery.list, g => g.ID == 18);
			Assert.Equal(1, saved.itemBox.itemDataList.Single(i => i.ID == 4).Count);
			Assert.Equal(0, saved.itemBox.itemDataList.Single(i => i.ID == 10).Count);
			Assert.Equal(1, saved.score.EvolutionCount);
			Assert.Equal(900000, saved.user.CoinCount);
		}

		[Fact]
		public void Evolve_Refusals_NoTargetNoEvolutionAndNoItems()
		{
			HostRun run = new HostRun();
			run.EditSave(save => save.characterBox.characterDataList.Single(c => c.ID == 8).level = 15);
			string[] screens = Play(run, 3,
				"call MainScene.OnMenuButton EvolutionPage\ncall EvolutionPage.OnStartButton\nshow\n" +
				"call EvolutionPage.OnTargetClick\ntap CharacterCell#0\nshow\ncall DialogBox.OnLeftButtonClick\n" +
				"tap CharacterCell#3\ncall EvolutionPage.OnStartButton\nshow\n");
			// Start before a target is picked does nothing.
			Assert.Contains("EvolutionPage(Clone)", screens[0]);
			Assert.DoesNotContain("DialogBox", screens[0]);
			Assert.Contains("DialogBox(Clone)/messageText: This character cannot evolve.", screens[1]);
			Assert.Contains("DialogBox(Clone)/messageText: You do not have the materials to evolve.", screens[2]);
			Assert.Contains("Canvas/Header/Coin: 1000000c", screens[2]);
			Assert.Equal(1, run.LoadSave().Data.characterBox.characterDataList.Count(c => c.ID == 8));
		}

		[Fact]
		public void TeamEdit_SlidToTeamPickedAndUsedForQuests()
		{
			HostRun run = new HostRun();
			const string QUEST = "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnSinglePlay\n" +
				"call QuestTypeSelect.OnNormalQuestButton\ntap QuestAreaItem#0\ntap QuestAreaItem#0\ntap QuestItem#0\n" +
				"call TeamSelectPage.OnOkButtonClick\n";
			// Slide to the second team (empty), put the Night Sparrow in its first slot: the quest is refused.
			string[] screens = Play(run, 3,
				"call MainScene.OnMenuButton TeamEditPage\ndrag 500 600 100 600\n" +
				"call TeamMemberBox.OnClick 0\ntap CharacterCell#8\n" +
				"call MainScene.OnMenuButton HomePage\nshow\n" + QUEST + "show\n" +
				"call DialogBox.OnLeftButtonClick\ncall MainScene.OnMenuButton TeamEditPage\n" +
				"call TeamMemberBox.OnClick 1\ntap CharacterCell#1\n" +
				"call TeamMemberBox.OnClick 2\ntap CharacterCell#3\n" +
				"call TeamMemberBox.OnClick 3\ntap CharacterCell#5\nshow\n");
			Assert.Contains("HomePage(Clone)/characterName: Night Sparrow", screens[0]);
			Assert.Contains("DialogBox(Clone)/messageText: A team needs 4 members.", screens[1]);
			string team = Team(screens[2]);
			Assert.Contains("iconParents0/CharacterCell(Clone)/charaIconParent/9(Clone)/Name: Night Sparrow", team);
			Assert.Contains("iconParents1/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", team);
			Assert.Contains("iconParents2/CharacterCell(Clone)/charaIconParent/7(Clone)/Name: River Kappa", team);
			Assert.Contains("iconParents3/CharacterCell(Clone)/charaIconParent/6(Clone)/Name: Forest Witch", team);

			// Saved, team and choice: a new start's home shows that team, and its quest starts.
			string output = run.RunFromHub("show\n" + QUEST + "show\n");
			screens = HostRun.Screens(output, 2);
			Assert.Contains("HomePage(Clone)/characterName: Night Sparrow", screens[0]);
			Assert.DoesNotContain("A team needs 4 members.", output);
			Assert.True(screens[1].StartsWith("NowLoading") || screens[1].StartsWith("GamePlay"), screens[1]);
			SaveData saved = run.LoadSave().Data;
			Assert.Equal(1, saved.user.TeamID);
		}

		/// <summary>Boots the run to the hub, plays the commands, checks how many screens `show` printed and that nothing threw.</summary>
		private static string[] Play(HostRun run, int count, string commands)
		{
			string output = run.RunFromHub(commands);
			string[] screens = HostRun.Screens(output, count);
			Assert.DoesNotContain("Exception", output);
			return screens;
		}

		/// <summary>The team page's lines of a screen.</summary>
		private static string Team(string screen)
		{
			return string.Join("\n", screen.Split('\n').Where(l => l.Contains("TeamMemberBox")));
		}

		/// <summary>The character box's visible cells, in order.</summary>
		private static List<Cell> BoxCells(string screen)
		{
			List<Cell> cells = new List<Cell>();
			foreach (string line in screen.Split('\n'))
			{
				Match m = Regex.Match(line, @"^Canvas/CharacterBox/cellParent/Cell/(charaIconParent/\d+\(Clone\)/Name|text|selectImageObj/Mark): (.*)$");
				if (!m.Success)
				{
					continue;
				}
				string value = m.Groups[2].Value.TrimEnd('\r');
				if (m.Groups[1].Value == "text")
				{
					cells[cells.Count - 1].level = value;
				}
				else if (m.Groups[1].Value == "selectImageObj/Mark")
				{
					cells[cells.Count - 1].selected = true;
				}
				else
				{
					cells.Add(new Cell { name = value });
				}
			}
			return cells;
		}

		private static string[] Names(string screen)
		{
			return BoxCells(screen).Select(c => c.name).ToArray();
		}
	}
}

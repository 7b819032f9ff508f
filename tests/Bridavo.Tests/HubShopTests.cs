using System.Collections.Generic;
using System.Linq;
using MelmeRa;
using MelmeRa.BridavoMath;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The hub's shop jobs, run through the host as the player does: gacha, trade, missions, items and box slots.
	/// </summary>
	public class HubShopTests
	{
		private const string GATYA = "call MainScene.OnMenuButton GatyaSelectPage\n";
		private const string OK = "call DialogBox.OnLeftButtonClick\n";
		private const string TRADE = "call MainScene.OnMenuButton TradePage\nwait 1\n";

		[Fact]
		public void Gacha_SingleAnd10OfBothKinds_FillTheBoxAndSpendCoins()
		{
			HostRun host = new HostRun();
			string output = Play(host, GATYA + "call GatyaSelectPage.OnProbability\nshow\ncall ProbabilityDlg.OnClose\n"
				+ "call GatyaSelectPage.OnSingle\nshow\n" + OK + "call GatyaPage.OnClick\nwait 2\ncall GatyaPage.OnClick\nshow\n"
				+ "tap CharacterCell#0\nshow\ncall CharacterView.OnReturnButton\ncall GatyaResultPage.OnButtonClick\n"
				+ Draw("OnSingleMoney") + Draw("OnRapid10") + Draw("OnRapid10Money")
				+ "call MainScene.OnMenuButton CharacterBoxPage\nwait 1\nshow\n");
			string[] screens = HostRun.Screens(output, 8);

			Assert.Contains("ProbabilityDlg(Clone)/goldGacha.texts0: 30%", screens[0]);
			Assert.Contains("ProbabilityDlg(Clone)/coinGacha.texts5: 2%", screens[0]);
			Assert.Contains("Draw once for 5 gold coins?", screens[1]);
			// The first gold draw of a save is always the special rank 5.
			Assert.Contains(Assert.Single(ResultIcons(screens[2])), new[] { "Scarlet Vampire", "Mountain Hermit" });
			Assert.Contains("Canvas/Header/Gold: 95G", screens[2]);
			// A tap on the icon shows the character.
			string drawn = ResultIcons(screens[2])[0];
			Assert.Contains(Lines(screens[3]), l => l.StartsWith("CharacterView(Clone)/nameText: No.") && l.EndsWith(" " + drawn));
			Assert.Single(ResultIcons(screens[4]));
			Assert.Contains("Canvas/Header/Coin: 999000c", screens[4]);
			Assert.Equal(10, ResultIcons(screens[5]).Count);
			Assert.Contains("Canvas/Header/Gold: 45G", screens[5]);
			Assert.Equal(10, ResultIcons(screens[6]).Count);
			Assert.Contains("Canvas/Header/Coin: 989000c", screens[6]);
			Assert.Contains("boxCountText: 27", screens[7]);

			// The draws are saved: a restart shows the same balance and box.
			output = Play(host, "call MainScene.OnMenuButton CharacterBoxPage\nwait 1\nshow\n");
			Assert.Contains("Canvas/Header/Gold: 45G", output);
			Assert.Contains("Canvas/Header/Coin: 989000c", output);
			Assert.Contains("boxCountText: 27", output);
		}

		[Fact]
		public void Gacha_TooFewGoldCoinsOrAFullBox_IsRefused()
		{
			// Two gold 10-draws spend all 100 gold coins; eight coin 10-draws then take the box past its 100 slots.
			string commands = GATYA + Draw("OnRapid10") + Draw("OnRapid10") + "call GatyaSelectPage.OnSingle\nshow\n" + OK;
			for (int i = 0; i < 8; i++)
			{
				commands += Draw("OnRapid10Money");
			}
			commands += "call GatyaSelectPage.OnSingleMoney\nshow\n" + OK + "call MainScene.OnMenuButton CharacterBoxPage\nwait 1\nshow\n";
			string[] screens = HostRun.Screens(Play(new HostRun(), commands), 13);

			Assert.Contains("Not enough gold coins.", screens[2]);
			Assert.Contains("Canvas/Header/Gold: 0G", screens[2]);
			Assert.Contains("The character box is full.", screens[11]);
			Assert.Contains("Canvas/Header/Coin: 920000c", screens[11]);
			Assert.Contains("boxCountText: 105", screens[12]);
		}

		[Fact]
		public void Trade_GivesACharacterForTheReward_RefusesWhatFailsTheRules()
		{
			HostRun host = new HostRun();
			// With the five starters only, a trade would leave too few.
			string output = Play(host, TRADE + "tap TradeItem#0\ntap CharacterCell#0\nshow\n" + OK
				+ GATYA + "call GatyaSelectPage.OnSingle\n" + OK + "call GatyaPage.OnSkipButton\ncall GatyaResultPage.OnButtonClick\n"
				+ TRADE + "tap TradeItem#2\nshow\n");
			string[] screens = HostRun.Screens(output, 2);
			Assert.Contains("Too few characters would be left in the box.", screens[0]);
			List<string> box = BoxCells(screens[1]);
			Assert.Equal(6, box.Count);
			int kappa = box.IndexOf("River Kappa Lv10");
			int shrine = box.IndexOf("Shrine Apprentice Lv10");
			int sparrow = box.IndexOf("Night Sparrow Lv10");
			// The gold draw: rank 5, luck 1 to 4.
			int drawn = box.FindIndex(c => c.EndsWith(" Lv1"));

			// Great Exp Spirit x2 wants rank 2 and luck 5.
			output = Play(host, TRADE + "tap TradeItem#2\n" + Tap(kappa) + "show\n" + OK + Tap(drawn) + "show\n" + OK
				+ "hold CharacterCell#" + shrine + "\ncall CharacterView.OnLockButtonClick\ncall CharacterView.OnReturnButton\n" + Tap(shrine) + "show\n"
				+ Tap(sparrow) + "show\n" + OK + "show\n" + OK + "tap TradeItem#1\nshow\n");
			screens = HostRun.Screens(output, 6);
			Assert.Contains("This character's rank is too low.", screens[0]);
			Assert.Contains("This character's luck is too low.", screens[1]);
			Assert.DoesNotContain("DialogBox", screens[2]);
			Assert.Contains("Trade this character for Great Exp Spirit?", screens[3]);
			Assert.Contains("You received Great Exp Spirit.", screens[4]);
			box = BoxCells(screens[5]);
			Assert.Equal(7, box.Count);
			Assert.DoesNotContain("Night Sparrow Lv10", box);
			Assert.Equal(2, box.Count(c => c == "Great Exp Spirit Lv1"));

			// Rainbow Gem x1 wants rank 3: the drawn character goes, the gem shows in the item list.
			output = Play(host, TRADE + "tap TradeItem#1\nshow\n" + Tap(box.FindIndex(c => c.EndsWith(" Lv1") && !c.StartsWith("Great"))) + OK + OK
				+ "call MainScene.OnMenuButton ItemPage\nwait 1\nshow\ncall MainScene.OnMenuButton CharacterBoxPage\nwait 1\nshow\n");
			screens = HostRun.Screens(output, 3);
			Assert.Equal(box, BoxCells(screens[0]));
			Assert.Contains("ItemListItam(Clone)/nameText: Rainbow Gem", screens[1]);
			Assert.Contains("ItemListItam(Clone)/countText: x1", screens[1]);
			Assert.Contains("boxCountText: 6", screens[2]);
		}

		[Fact]
		public void Missions_AMetMissionIsClaimedOnceForItsReward()
		{
			HostRun host = new HostRun();
			string output = Play(host, "call MainScene.OnMenuButton MissionPage\nwait 1\nshow\ntap MissionItem#0\nshow\n" + OK + "wait 1\nshow\n");
			string[] screens = HostRun.Screens(output, 3);
			// Only the met mission wears the clear mark.
			Assert.Contains("MissionItem(Clone)/nameText: Reach rank 1", screens[0]);
			Assert.Equal(1, Count(screens[0], "clearMark/Label: Clear!"));
			Assert.Contains("You received Gold coins x5.", screens[1]);
			Assert.Contains("Canvas/Header/Gold: 105G", screens[2]);
			Assert.DoesNotContain("Reach rank 1", screens[2]);
			// Claiming it opened the next one, not met yet.
			Assert.Contains("MissionItem(Clone)/nameText: Reach rank 5", screens[2]);
			Assert.Equal(0, Count(screens[2], "clearMark/Label: Clear!"));

			output = Play(host, "call MainScene.OnMenuButton MissionPage\nwait 1\nshow\n");
			Assert.Contains("Canvas/Header/Gold: 105G", output);
			Assert.Contains("MissionItem(Clone)/nameText: Reach rank 5", output);
			Assert.DoesNotContain("Reach rank 1", output);
		}

		[Fact]
		public void Shop_GoldCoinsBuyBoxSlots_TooFewAreRefused()
		{
			HostRun host = new HostRun();
			string commands = "call MainScene.OnMenuButton ShopPage\ncall ShopPage.OnExtensionBox\nshow\ncall BoxExtensionDlg.OnButton 10\nshow\n" + OK + "show\n" + OK;
			// Nine more buys of 10 spend the rest of the 100 gold coins.
			for (int i = 0; i < 9; i++)
			{
				commands += "call BoxExtensionDlg.OnButton 10\n" + OK + OK;
			}
			commands += "call BoxExtensionDlg.OnButton 1\nshow\n";
			string[] screens = HostRun.Screens(Play(host, commands), 4);
			Assert.Contains("+5 slots for 1 gold coins", screens[0]);
			Assert.Contains("+50 slots for 10 gold coins", screens[0]);
			Assert.Contains("Add 50 slots to the box?", screens[1]);
			Assert.Contains("The box grew by 50 slots.", screens[2]);
			Assert.Contains("Canvas/Header/Gold: 90G", screens[2]);
			Assert.Contains("Not enough coins.", screens[3]);
			Assert.Contains("Canvas/Header/Gold: 0G", screens[3]);

			string output = Play(host, "call MainScene.OnMenuButton CharacterBoxPage\nwait 1\nshow\n");
			Assert.Contains("boxMaxCountText: 600", output);
			Assert.Contains("Canvas/Header/Gold: 0G", output);
		}

		[Fact]
		public void GachaMachine_RollsRanksByTheOddsAndChargesOnlyWhenCoinsSuffice()
		{
			// Odds for ranks 1 to 6 as in the Probability table: rank 6 takes points 0-1, rank 5 points 2-6, and so on.
			int[] odds = { 30, 25, 25, 13, 5, 2 };
			int[] expected = { 6, 6, 5, 5, 4, 3, 2, 1, 1 };
			int[] points = { 0, 1, 2, 6, 7, 20, 45, 70, 99 };
			for (int i = 0; i < points.Length; i++)
			{
				GachaMachine machine = new GachaMachine(new FixedRandom(points[i]));
				machine.probabilitys.AddRange(odds);
				machine.specialProbability = 0;
				int coin = 12;
				int rank = 0;
				Assert.True(machine.Gacha(ref coin, 5, (r, special) => rank = r));
				Assert.Equal(expected[i], rank);
				Assert.Equal(7, coin);
			}

			// A point under the special probability gives the special rank 5.
			GachaMachine first = new GachaMachine(new FixedRandom(99));
			first.probabilitys.AddRange(odds);
			first.specialProbability = 100;
			bool wasSpecial = false;
			int gotRank = 0;
			int coins = 5;
			Assert.True(first.Gacha(ref coins, 5, (r, special) => { gotRank = r; wasSpecial = special; }));
			Assert.True(wasSpecial);
			Assert.Equal(5, gotRank);

			// Short of the bet: no draw and nothing charged.
			int few = 999;
			bool called = false;
			Assert.False(first.Gacha(ref few, 1000, (r, special) => called = true));
			Assert.False(called);
			Assert.Equal(999, few);
		}

		/// <summary>Boots to the hub, plays the commands and checks that each reached its target and nothing threw.</summary>
		private static string Play(HostRun host, string commands)
		{
			string output = host.RunFromHub(commands);
			Assert.DoesNotContain("Exception", output);
			Assert.DoesNotContain("no active ", output);
			return output;
		}

		/// <summary>Opens the confirmation for that GatyaSelectPage button, confirms, skips the reveal, shows the result and closes it.</summary>
		private static string Draw(string button)
		{
			return "call GatyaSelectPage." + button + "\n" + OK + "call GatyaPage.OnSkipButton\nshow\ncall GatyaResultPage.OnButtonClick\n";
		}

		private static string Tap(int cell)
		{
			Assert.True(cell >= 0);
			return "tap CharacterCell#" + cell + "\n";
		}

		/// <summary>Names on the gacha result page's icons.</summary>
		private static List<string> ResultIcons(string screen)
		{
			return Lines(screen).Where(l => l.StartsWith("Canvas/UI_Main/GatyaResultPage(Clone)/") && l.Contains("/Name: "))
				.Select(l => l.Substring(l.IndexOf("/Name: ") + 7)).ToList();
		}

		/// <summary>The character box's cells in screen (tap) order, as "name LvN".</summary>
		private static List<string> BoxCells(string screen)
		{
			List<string> cells = new List<string>();
			string name = null;
			foreach (string line in Lines(screen).Where(l => l.StartsWith("Canvas/CharacterBox/cellParent/Cell/")))
			{
				if (line.Contains("/Name: "))
				{
					name = line.Substring(line.IndexOf("/Name: ") + 7);
				}
				else if (line.StartsWith("Canvas/CharacterBox/cellParent/Cell/text: "))
				{
					cells.Add(name + " " + line.Substring(line.IndexOf(": ") + 2));
					name = null;
				}
			}
			return cells;
		}

		private static int Count(string screen, string text)
		{
			return Lines(screen).Count(l => l.EndsWith(text));
		}

		private static string[] Lines(string screen)
		{
			return screen.Replace("\r", "").Split('\n');
		}

		/// <summary>An IRandom whose integer ranges always give one point.</summary>
		private sealed class FixedRandom : IRandom
		{
			private readonly int m_point;

			public FixedRandom(int point)
			{
				m_point = point;
			}

			public uint Next()
			{
				return (uint)m_point;
			}

			public int Range(int min, int max)
			{
				return m_point;
			}

			public float NextF()
			{
				return 0f;
			}

			public float Range(float min, float max)
			{
				return min;
			}
		}
	}
}

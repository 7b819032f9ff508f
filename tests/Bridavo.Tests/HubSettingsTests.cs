using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The hub's navigation, home, name, sound, language, score, version, text and ads pages, run from the hub through
	/// the host's commands. The sound and ads runs go through InProcessHost, so the test can read the mixer and set the
	/// ad stand-in's result.
	/// </summary>
	public class HubSettingsTests
	{
		/// <summary>How show prints a marked (selected colour) button.</summary>
		private const string MARKED = " [button]: #FFD94C";

		/// <summary>Opens a page of the Other menu.</summary>
		private static string Other(string page)
		{
			return "call MainScene.OnMenuButton OtherPage\ncall OtherPage.OnPageChange " + page + "\n";
		}

		private static void AssertNoError(string output)
		{
			Assert.DoesNotContain("Exception", output);
			Assert.DoesNotContain("error:", output);
			Assert.DoesNotContain("no active", output);
		}

		[Fact]
		public void Navigation_MenuButtonsOpenAndMarkTheirPages_ReturnAndEscapeGoBack()
		{
			string output = new HostRun().RunFromHub(
				"call MainScene.OnMenuButton PlayModeSelectPage\nshow\nkey Escape\nshow\n"
				+ "call MainScene.OnMenuButton CharacterBoxPage\nshow\ncall CharacterBoxPage.OnReturnPage\nshow\n"
				+ "call MainScene.OnMenuButton GatyaSelectPage\nshow\nkey Escape\nshow\n"
				+ "call MainScene.OnMenuButton ShopPage\nshow\ncall ShopPage.OnReturnPage\nshow\n"
				+ "call MainScene.OnMenuButton OtherPage\nshow\ncall OtherPage.OnPageChange VersionPage\nshow\nkey Escape\nshow\n"
				+ "key Escape\nshow\n");
			AssertNoError(output);
			string[] screens = HostRun.Screens(output, 12);
			string[] buttons = { "QuestButton", "CharacterButton", "GatyaButton", "ShopButton" };
			for (int i = 0; i < buttons.Length; i++)
			{
				// The menu page is open with its button marked (and only it), then return or Escape goes home.
				Assert.Contains("MainMenu/" + buttons[i] + MARKED, screens[2 * i]);
				Assert.Single(screens[2 * i].Split('\n'), l => l.Contains(MARKED));
				Assert.Contains("HomePage(Clone)/characterName", screens[1 + 2 * i]);
				Assert.Contains("MainMenu/HomeButton" + MARKED, screens[1 + 2 * i]);
				Assert.DoesNotContain("MainMenu/" + buttons[i] + MARKED, screens[1 + 2 * i]);
			}
			Assert.Contains("Canvas/CharacterBox/boxCountText: 5", screens[2]);
			Assert.DoesNotContain("CharacterBox/", screens[3]);
			// Other, one of its pages (still under Other), Escape back to Other, and Escape again home.
			Assert.Contains("MainMenu/OtherButton" + MARKED, screens[8]);
			Assert.Contains("VersionPage(Clone)/versionText: Ver.1.0", screens[9]);
			Assert.Contains("MainMenu/OtherButton" + MARKED, screens[9]);
			Assert.DoesNotContain("VersionPage", screens[10]);
			Assert.Contains("MainMenu/OtherButton" + MARKED, screens[10]);
			Assert.Contains("HomePage(Clone)/characterName", screens[11]);
		}

		[Fact]
		public void Home_TeamMembersSlideBy_EscapeAsksToQuitAndQuittingEnds()
		{
			HostRun run = new HostRun();
			// The third member was sold in earlier play: its slot is empty.
			run.EditSave(save => save.team.team_1.guidArray[2] = string.Empty);
			string output = run.RunFromHub(
				"show\ndrag 500 600 200 600\nshow\ndrag 200 600 500 600\ndrag 200 600 500 600\nshow\n"
				+ "drag 500 600 450 600\nshow\ndrag 200 600 500 600\nshow\n"
				+ "key Escape\nshow\ncall DialogBox.OnRightButtonClick\nshow\nkey Escape\ncall DialogBox.OnLeftButtonClick\nshow\n");
			AssertNoError(output);
			// The last show comes after quitting: the program has ended.
			string[] screens = HostRun.Screens(output, 7);
			Assert.Contains("HomePage(Clone)/characterName: Shrine Apprentice", screens[0]);
			Assert.Contains("HomePage(Clone)/level: Lv10", screens[0]);
			Assert.Contains("HomePage(Clone)/power: Luck:5", screens[0]);
			Assert.Contains("HomePage(Clone)/status/attackText: 1500", screens[0]);
			Assert.Equal(2, screens[0].Split('\n').Count(l => l.Contains("HomePage(Clone)/rank/") && l.EndsWith("★")));
			// A slide to the left shows the next member, two to the right wrap to the last.
			Assert.Contains("HomePage(Clone)/characterName: Forest Witch", screens[1]);
			Assert.Contains("HomePage(Clone)/status/attackText: 1801", screens[1]);
			Assert.Contains("HomePage(Clone)/characterName: Light Fairy", screens[2]);
			Assert.Contains("HomePage(Clone)/status/speedText: 204.00km/h", screens[2]);
			Assert.Equal(1, screens[2].Split('\n').Count(l => l.Contains("HomePage(Clone)/rank/") && l.EndsWith("★")));
			// A drag shorter than the box's sensitivity keeps the member.
			Assert.Contains("HomePage(Clone)/characterName: Light Fairy", screens[3]);
			Assert.Contains("HomePage(Clone)/level: Lv", screens[3]);
			// The empty slot after it shows no name, level or luck.
			Assert.DoesNotContain("HomePage(Clone)/characterName", screens[4]);
			Assert.DoesNotContain("HomePage(Clone)/level", screens[4]);
			Assert.DoesNotContain("HomePage(Clone)/power", screens[4]);
			Assert.Contains("DialogBox(Clone)/messageText: Quit the game?", screens[5]);
			Assert.DoesNotContain("DialogBox", screens[6]);
			Assert.Contains("HomePage(Clone)/", screens[6]);
		}

		[Fact]
		public void Name_TypedNameShowsInHeaderAndSurvivesRestart()
		{
			HostRun host = new HostRun();
			string first = host.RunFromHub(Other("NamePage") + "show\ntype NamePage Alice\nshow\nkey Escape\nshow\n");
			AssertNoError(first);
			string[] screens = HostRun.Screens(first);
			Assert.Contains("NamePage(Clone)/name [input]: User", screens[0]);
			Assert.Contains("Canvas/Header/UserName: Alice", screens[1]);
			Assert.Contains("MainMenu/OtherButton" + MARKED, screens[2]);
			Assert.DoesNotContain("NamePage", screens[2]);

			string second = host.RunFromHub("show\n" + Other("NamePage") + "show\n");
			Assert.Contains("Canvas/Header/UserName: Alice", HostRun.Screens(second)[0]);
			Assert.Contains("NamePage(Clone)/name [input]: Alice", HostRun.Screens(second)[1]);
		}

		[Fact]
		public void Sound_SlidersSetTheMixerAndSurviveRestart()
		{
			HostRun host = new HostRun();
			InProcessHost first = new InProcessHost();
			string output = first.Run(host.dataPath, HostRun.TO_HUB + Other("SoundPage")
				+ "show\nslide Slider#0 0.25\nslide Slider#1 0.5\nkey Escape\n");
			AssertNoError(output);
			Assert.Contains("SoundPage(Clone)/bgmSlider [slider]: 0.9", output);
			Assert.Contains("SoundPage(Clone)/seSlider [slider]: 0.9", output);
			// 0..1 maps to -80..0 dB.
			Assert.Equal(-60f, first.MixerLevel("BGMVol"), 3);
			Assert.Equal(-40f, first.MixerLevel("SEVol"), 3);
			first.Unload();

			InProcessHost second = new InProcessHost();
			output = second.Run(host.dataPath, HostRun.TO_HUB);
			Assert.Equal(-60f, second.MixerLevel("BGMVol"), 3);
			Assert.Equal(-40f, second.MixerLevel("SEVol"), 3);
			second.Unload();

			output = host.RunFromHub(Other("SoundPage") + "show\n");
			Assert.Contains("SoundPage(Clone)/bgmSlider [slider]: 0.25", output);
			Assert.Contains("SoundPage(Clone)/seSlider [slider]: 0.5", output);
		}

		[Fact]
		public void Language_FilesOfTheDataFolderListed_ChoosingOneLoadsItsTextAndReloadsHub()
		{
			HostRun host = new HostRun();
			Directory.CreateDirectory(Path.Combine(host.dataPath, "Language"));
			string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Language", "Default.txt"));
			File.WriteAllText(Path.Combine(host.dataPath, "Language", "English.txt"), text.Replace(">Luck<", ">Fortune<"));

			string output = host.RunFromHub(Other("LanguagePage") + "show\ntap ImageTextMenuItem#0\nshow\n"
				+ Other("LanguagePage") + "tap ImageTextMenuItem#1\nshow\n");
			AssertNoError(output);
			string[] screens = HostRun.Screens(output);
			string[] rows = screens[0].Split('\n').Where(l => l.Contains("ImageTextMenuItem(Clone)/text: ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).ToArray();
			Assert.Equal(new[] { "Default", "English" }, rows.OrderBy(r => r).ToArray());
			// Each choice closes the page and reopens the hub's home page in that language.
			string english = screens[1 + Array.IndexOf(rows, "English")];
			string defaultText = screens[1 + Array.IndexOf(rows, "Default")];
			Assert.Contains("HomePage(Clone)/power: Fortune:5", english);
			Assert.Contains("MainMenu/HomeButton" + MARKED, english);
			Assert.DoesNotContain("LanguagePage", english);
			Assert.Contains("HomePage(Clone)/power: Luck:5", defaultText);
			Assert.DoesNotContain("LanguagePage", defaultText);
		}

		[Fact]
		public void ScoreVersionAndTextPages_ShowTheSaveRecordsVersionAndText()
		{
			string output = new HostRun().RunFromHub(Other("ScorePage") + "show\nkey Escape\ncall OtherPage.OnPageChange TextPage\nshow\n");
			AssertNoError(output);
			string[] screens = HostRun.Screens(output);
			string today = DateTime.Now.ToString("MM/dd/yyyy");
			Assert.Matches(@"ScorePage\(Clone\)/totalPlayTime: 00:00:\d\d", screens[0]);
			Assert.Contains("ScorePage(Clone)/playStartDateTime: " + today, screens[0]);
			Assert.Contains("ScorePage(Clone)/lastPlayDateTime: " + today, screens[0]);
			Assert.Contains("ScorePage(Clone)/totalClearCount: 0", screens[0]);
			Assert.Contains("ScorePage(Clone)/totalPlayCount: 0", screens[0]);
			Assert.Contains("ScorePage(Clone)/maxHitCount: 0", screens[0]);
			Assert.Contains("ScorePage(Clone)/evolutionCount: 0", screens[0]);
			Assert.Contains("TextPage(Clone)/text: Flick your team's balls", screens[1]);
		}

		[Fact]
		public void Ads_WatchedAdGivesGoldAndCoinsAndSaves_NoAdGivesNothing()
		{
			HostRun host = new HostRun();
			InProcessHost watched = new InProcessHost();
			watched.SetAdResult("Finished");
			string output = watched.Run(host.dataPath, HostRun.TO_HUB + Other("AdsPage") + "call AdsPage.OnClick\nshow\n");
			watched.Unload();
			AssertNoError(output);
			Assert.Contains("AdsPage(Clone)/text: 金貨 10枚、銅貨 10000枚 入手しました。", output);
			Assert.Contains("Canvas/Header/Coin: 1010000c", output);
			Assert.Contains("Canvas/Header/Gold: 110G", output);

			// A normal start: the stand-in has no ad, so the reward saved above stays and nothing is added.
			output = host.RunFromHub("show\n" + Other("AdsPage") + "call AdsPage.OnClick\nshow\n");
			AssertNoError(output);
			string[] screens = HostRun.Screens(output);
			Assert.Contains("Canvas/Header/Coin: 1010000c", screens[0]);
			Assert.Contains("Canvas/Header/Gold: 110G", screens[0]);
			Assert.Contains("AdsPage(Clone)/text: 広告の在庫がありません。", screens[1]);
			Assert.Contains("Canvas/Header/Coin: 1010000c", screens[1]);
			Assert.Contains("Canvas/Header/Gold: 110G", screens[1]);
		}

		/// <summary>
		/// Runs the host's Program.Main inside this test process, in an assembly load context of its own: the engine
		/// stand-in, the game and the host are loaded afresh (new statics, as in a new process), so the test can set a
		/// host hook before the start (the ad's result) and read the engine's state after it. Only a test reaches this;
		/// no start of the host sets the hook.
		/// </summary>
		private sealed class InProcessHost : AssemblyLoadContext
		{
			private static readonly string[] OWN = { "UnityEngine", "Bridavo", "Bridavo.Host" };

			public InProcessHost() : base("HubSettingsTests", true)
			{
			}

			protected override Assembly Load(AssemblyName name)
			{
				return Array.IndexOf(OWN, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
			}

			private Type Get(string assembly, string type)
			{
				return LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, true);
			}

			/// <summary>Sets what the ad stand-in's Show reports (UnityEngine.Advertisements.Advertisement.testResult).</summary>
			public void SetAdResult(string result)
			{
				Type showResult = Get("UnityEngine", "UnityEngine.Advertisements.ShowResult");
				Get("UnityEngine", "UnityEngine.Advertisements.Advertisement").GetField("testResult").SetValue(null, Enum.Parse(showResult, result));
			}

			/// <summary>Runs the host on the data folder with the commands on standard input; returns what it printed.</summary>
			public string Run(string dataPath, string commands)
			{
				string oldPath = Environment.GetEnvironmentVariable("BRIDAVO_DATA_PATH");
				TextReader oldIn = Console.In;
				TextWriter oldOut = Console.Out;
				StringWriter output = new StringWriter();
				Environment.SetEnvironmentVariable("BRIDAVO_DATA_PATH", dataPath);
				Console.SetIn(new StringReader(commands));
				Console.SetOut(output);
				try
				{
					Get("Bridavo.Host", "Bridavo.Host.Program").GetMethod("Main").Invoke(null, new object[] { new string[0] });
				}
				finally
				{
					Console.SetIn(oldIn);
					Console.SetOut(oldOut);
					Environment.SetEnvironmentVariable("BRIDAVO_DATA_PATH", oldPath);
				}
				return output.ToString();
			}

			/// <summary>The level (dB) of an exposed parameter of the hub's audio mixer (MainScene's).</summary>
			public float MixerLevel(string parameter)
			{
				Type mainScene = Get("Bridavo", "MelmeRa.BridavoScene.MainScene");
				object main = mainScene.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
				object mixer = mainScene.GetField("m_audioMix", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
				object[] args = { parameter, null };
				Assert.True((bool)mixer.GetType().GetMethod("GetFloat").Invoke(mixer, args));
				return (float)args[1];
			}
		}
	}
}

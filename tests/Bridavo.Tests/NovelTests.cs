/*
 * Plays novel scripts and checks what each screen shows. Two tests go through RunHost, which
 * passes the commands to HostRun as one newline-joined input, splits the printed output on "scene:
 * " and keeps one part per `show` of scene Novel, so screens[i] is the i-th show. The locale test
 * does not use the host process: it resets EngineHost, loads the Novel scene in process and calls
 * NovelEngine directly inside CSVTableTests.OnACommaDecimalDevice. RepoRoot finds the shipped
 * example by walking up from the test output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bridavo.Host;
using MelmeRa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The novel example (host/Novel/example.txt) played in the built host's scene "Novel" with the player's commands on
	/// standard input, as from the README's command.
	/// </summary>
	public class NovelTests
	{
		[Fact]
		public void Example_PickingTheRiver_ShowsSpeakersLinesChoicesAndOnlyTheRiverBranch()
		{
			// The example script is read from the repository tree, not from the output folder, so
			// the repository root has to be found first.
			string repo = RepoRoot();
			// Each `show` prints one screen, so the five shows give screens 0 to 4: two advances,
			// the choice list, the screen after tapping TalkItem#1, and one more advance.
			List<string> screens = RunHost(Path.Combine(repo, "host", "Novel", "example.txt"),
				"show",
				"call NovelEngine.OnNextButton",
				"show",
				"call NovelEngine.OnNextButton",
				"show",
				"tap TalkItem#1",
				"show",
				"call NovelEngine.OnNextButton",
				"show");

			// Any missing or extra `show` output would shift every index checked below.
			Assert.Equal(5, screens.Count);
			Assert.Contains("NovelCanvas/Name: Mira", screens[0]);
			Assert.Contains("NovelCanvas/Talk: Good morning! The road splits here.", screens[0]);
			Assert.Contains("NovelCanvas/Name: Toma", screens[1]);
			Assert.Contains("NovelCanvas/Talk: Which way shall we go?", screens[1]);
			Assert.Contains("TalkItem(Clone)/Text: Take the forest path", screens[2]);
			Assert.Contains("TalkItem(Clone)/Text: Take the river path", screens[2]);
			Assert.Contains("NovelCanvas/Name: Toma", screens[3]);
			Assert.Contains("NovelCanvas/Talk: The river, then. Mind the stones.", screens[3]);
			// Once a choice is picked, no choice item may still be on screen.
			Assert.DoesNotContain("TalkItem", screens[3]);
			Assert.Contains("NovelCanvas/Name: Mira", screens[4]);
			Assert.Contains("NovelCanvas/Talk: Let's go!", screens[4]);
			// The forest line must not appear on any screen, so only the picked branch was played.
			Assert.DoesNotContain(screens, s => s.Contains("The forest it is"));
		}

		[Fact]
		public void Dialogue_WithAngleBracketsThatStartNoTag_IsTypedAsText()
		{
			string script = Path.Combine(new HostRun().dataPath, "brackets.txt");
			// Both dialogue lines hold '<' outside any tag, and [clear] ends the first page so
			// each line lands on its own screen.
			File.WriteAllText(script, "Two < three.\n[clear]\n<Hello> there.\n");
			List<string> screens = RunHost(script, "show", "call NovelEngine.OnNextButton", "show");

			Assert.Equal(2, screens.Count);
			Assert.Contains("NovelCanvas/Talk: Two < three.", screens[0]);
			Assert.Contains("NovelCanvas/Talk: <Hello> there.", screens[1]);
		}

		[Fact]
		public void Example_OnACommaDecimalLocale_ShowsTomaInTheScriptsColour()
		{
			// Under a comma-decimal culture, a culture-dependent float parse would not read "0.8"
			// as 0.8, so finding 0.8f in some renderer's red channel shows the script's colour was
			// parsed as written.
			CSVTableTests.OnACommaDecimalDevice(() =>
			{
				// The state is reset before the scenes are registered and loaded, so nothing from
				// an earlier test carries into this scene.
				EngineHost.Reset();
				Scenes.RegisterAll();
				SceneManager.LoadSceneNow(NovelSceneBuilder.SCENE);
				// Two seconds of engine time let the first page finish before the button moves on
				// to the line that shows Toma.
				EngineHost.Run(2f);
				UnityEngine.Object.FindObjectOfType<NovelEngine>().OnNextButton();
				EngineHost.Run(2f);
				// [show name="toma" rgb="0.8,0.8,1"]
				Assert.Contains(0.8f, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.color.r));
			});
		}

		/// <summary>The folder holding Bridavo.sln, above the test's output folder.</summary>
		private static string RepoRoot()
		{
			// The walk stops at the filesystem root, where Parent is null.
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Bridavo.sln")))
				{
					return d.FullName;
				}
			}
			// Reached only if no folder above the output folder holds the solution file.
			throw new InvalidOperationException("Bridavo.sln not found above " + AppContext.BaseDirectory);
		}

		/// <summary>Plays the script in the host's scene Novel with the commands; returns what each `show` printed.</summary>
		private static List<string> RunHost(string script, params string[] commands)
		{
			// The trailing newline ends the last command as well, so every command is a complete
			// line.
			string output = new HostRun().Run(string.Join("\n", commands) + "\n", "Novel", script);
			List<string> screens = new List<string>();
			// '\r' is removed first so that Windows line ends cannot break the "Novel\n" check;
			// the text before the first "scene: " marker is then dropped by that same check.
			foreach (string part in output.Replace("\r", "").Split("scene: "))
			{
				if (part.StartsWith("Novel\n"))
				{
					screens.Add(part);
				}
			}
			return screens;
		}
	}
}

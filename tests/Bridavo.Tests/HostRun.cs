using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MelmeRa;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// Runs the built host (the start) in a process of its own, with a fresh data folder, the player's commands on
	/// standard input, and returns what it printed. The folder is kept, so a second run continues the same save, which
	/// the tests read and change through the game's save class; the output is cut into the screens `show` printed.
	/// </summary>
	public sealed class HostRun
	{
		/// <summary>Boots to the hub: waits for the Title, touches it, waits for the hub.</summary>
		public const string TO_HUB = "wait 3\ncall TitleScene.OnTouch\nwait 2\n";

		public string dataPath { get; private set; }

		/// <summary>Points persistentDataPath at a folder of the tests' own before the engine first reads it.</summary>
		[ModuleInitializer]
		internal static void UseTestDataPath()
		{
			if (Environment.GetEnvironmentVariable("BRIDAVO_DATA_PATH") == null)
			{
				Environment.SetEnvironmentVariable("BRIDAVO_DATA_PATH", Path.Combine(Path.GetTempPath(), "bridavo-tests-" + Guid.NewGuid().ToString("N")));
			}
		}

		public HostRun()
		{
			dataPath = Path.Combine(Path.GetTempPath(), "bridavo-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
		}

		/// <summary>Starts the host with its arguments (none: the default scene), types the commands, returns its output.</summary>
		public string Run(string commands, params string[] args)
		{
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Bridavo.Host.dll"));
			foreach (string arg in args)
			{
				info.ArgumentList.Add(arg);
			}
			info.Environment["BRIDAVO_DATA_PATH"] = dataPath;
			using (Process process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write(commands.Replace("\r", ""));
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				if (!process.WaitForExit(300000))
				{
					process.Kill(true);
				}
				return output + error.Result;
			}
		}

		/// <summary>Boots to the hub (Title, then a touch) before the commands.</summary>
		public string RunFromHub(string commands)
		{
			return Run(TO_HUB + commands);
		}

		/// <summary>The screens `show` printed, each from its scene name on (line ends as "\n").</summary>
		public static string[] Screens(string output)
		{
			return output.Replace("\r", "").Split("scene: ").Skip(1).ToArray();
		}

		/// <summary>The screens `show` printed, checked to be that many.</summary>
		public static string[] Screens(string output, int count)
		{
			string[] screens = Screens(output);
			Assert.True(screens.Length == count, output);
			return screens;
		}

		/// <summary>The run's save read through the game's save class (a fresh save when the game wrote none yet).</summary>
		public MySave<SaveData> LoadSave()
		{
			MySave<SaveData> save = new MySave<SaveData>(MasterDB.SAVE_DATA_KEY);
			string file = Path.Combine(dataPath, "Save.data");
			if (File.Exists(file))
			{
				File.Copy(file, Path.Combine(Application.persistentDataPath, "Save.data"), true);
				save.Load("Save.data", true);
			}
			return save;
		}

		/// <summary>Changes the run's save as earlier play would have, through the game's save class.</summary>
		public void EditSave(Action<SaveData> edit)
		{
			MySave<SaveData> save = LoadSave();
			edit(save.Data);
			save.Save("Save.data", true);
			File.Copy(Path.Combine(Application.persistentDataPath, "Save.data"), Path.Combine(dataPath, "Save.data"), true);
		}
	}
}

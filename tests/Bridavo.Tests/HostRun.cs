using System;
using System.Diagnostics;
using System.IO;

namespace Bridavo.Tests
{
	/// <summary>
	/// Runs the built host (the start) in a process of its own, with a fresh data folder, the player's commands on
	/// standard input, and returns what it printed. The folder is kept, so a second run continues the same save.
	/// </summary>
	public sealed class HostRun
	{
		public string dataPath { get; private set; }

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
			return Run("wait 3\ncall TitleScene.OnTouch\nwait 2\n" + commands);
		}
	}
}

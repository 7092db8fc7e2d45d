using System;
using System.Diagnostics;
using System.IO;

// The in-process tests share the engine stand-in's one static world, so they run one at a time.
[Xunit.CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Runs the game from its start, as `dotnet run --project host` does, in a process of its own.
public static class HostRun
{
	public static string NewDataPath()
	{
		return Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
	}

	// The host's output for these commands, with a save folder (a fresh one if none), a fixed random seed
	// and other settings.
	public static string Run(string input, string dataPath = null, params string[] settings)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		start.Environment["GAME_DATA_PATH"] = dataPath ?? NewDataPath();
		start.Environment["GAME_RANDOM_SEED"] = "1";
		for (int i = 0; i + 1 < settings.Length; i += 2)
		{
			start.Environment[settings[i]] = settings[i + 1];
		}
		using Process host = Process.Start(start);
		host.StandardInput.Write(input);
		host.StandardInput.Close();
		string output = host.StandardOutput.ReadToEnd();
		host.WaitForExit();
		return output;
	}

	// What the last `screen` command printed.
	public static string LastScreen(string output)
	{
		return output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
	}
}

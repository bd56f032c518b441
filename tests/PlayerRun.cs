using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the player as a user does: a child process with its own --data folder, typed commands on standard
/// input, and a fixed ordinary date (faketime) unless the test names another.</summary>
public sealed class PlayerRun
{
	public string output, errors;
	public readonly string data;

	/// <summary>A device of its own; one made with <paramref name="sameCloud"/> sits beside that one and shares its cloud.</summary>
	public PlayerRun(string name, PlayerRun sameCloud = null)
	{
		string parent = sameCloud != null ? Path.GetDirectoryName(sameCloud.data) : Path.Combine(Path.GetTempPath(), "player-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		data = Path.Combine(parent, name);
		Directory.CreateDirectory(data);
	}

	public string Run(string commands, string date = "2026-03-10 12:00:00", string lang = "en_US.UTF-8", params string[] args)
	{
		ProcessStartInfo start = new ProcessStartInfo("faketime");
		start.ArgumentList.Add("-f");
		start.ArgumentList.Add("@" + date);
		start.ArgumentList.Add("dotnet");
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(data);
		foreach (string a in args)
			start.ArgumentList.Add(a);
		start.Environment["LANG"] = lang;
		start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
		using (Process p = Process.Start(start))
		{
			var err = p.StandardError.ReadToEndAsync();
			var read = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
			p.StandardInput.Close();
			if (!p.WaitForExit(300000))
				p.Kill(true);
			output = read.Result;
			errors = err.Result;
		}
		return output;
	}

	/// <summary>The last screen printed.</summary>
	public string Screen { get { int at = output.LastIndexOf("== screen:"); return at < 0 ? "" : output.Substring(at); } }
}

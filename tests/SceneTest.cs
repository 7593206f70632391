using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the host example's scene with fresh PlayerPrefs; web requests go to a closed port unless a server is set.</summary>
public abstract class SceneTest : IDisposable
{
	protected const string Closed = "http://127.0.0.1:1";
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter Output = new StringWriter();
	protected Manager Manager;

	protected SceneTest()
	{
		PlayerPrefs.FilePath = Path.GetTempFileName();
		File.Delete(PlayerPrefs.FilePath);
		Environment.SetEnvironmentVariable("http_proxy", Closed);
		Console.SetOut(Output);
		Manager = Host.Build("127.0.0.1");
	}

	/// <summary>The app quits, which saves PlayerPrefs, and starts again.</summary>
	protected void Restart(string pingAddress = "127.0.0.1")
	{
		PlayerPrefs.Save();
		Manager = Host.Build(pingAddress);
	}

	protected static void Run(params string[] lines)
	{
		foreach (var line in lines)
			Host.Run(line);
	}

	protected static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);

	protected static string Text(string name) => Find(name).GetComponent<UILabel>().text;

	protected static bool Shown(string name) => Find(name).activeSelf;

	protected int Count(string text) => Output.ToString().Split('\n').Count(line => line.Contains(text));

	public virtual void Dispose()
	{
		Console.SetOut(console);
		File.Delete(PlayerPrefs.FilePath);
	}
}

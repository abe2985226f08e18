using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A clean engine with the Menu scene loaded through example/'s scene code.</summary>
public abstract class Scene : IDisposable
{
	protected Scene()
	{
		Engine.Clear();
		PlayerPrefs.Load(null);
		GoogleIAB.SetPaidForTest(false);
		Setting.lastCoins = 0;
		Setting.playerTicket = 0;
		Setting.multiMode = false;
		SystemInfo.deviceUniqueIdentifier = "p1";
		Engine.sceneBuilder = Scenes.Build;
		Engine.LoadLevel("Menu");
		Frames(0.1f);
	}

	public virtual void Dispose() { Engine.Clear(); }

	/// <summary>Runs frames of 50 ms of game time.</summary>
	protected static void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += 0.05f)
			Engine.Frame(0.05f);
	}

	/// <summary>Runs frames until the condition holds, waiting for the network in real time.</summary>
	protected static void Until(Func<bool> condition)
	{
		for (int i = 0; i < 500 && !condition(); i++)
		{
			Thread.Sleep(10);
			Engine.Frame(0.02f);
		}
		Assert.True(condition());
	}

	protected static T Get<T>(string path) where T : class { return GameObject.Find(path).GetComponent<T>(); }
	protected static string Text(string path) { return Get<UILabel>(path).text; }
	protected static bool Shown(string path) { return GameObject.Find(path) != null; }
	protected static bool Logged(string text) { lock (Engine.log) return Engine.log.Any(l => l.Contains(text)); }

	/// <summary>A tap, as NGUI's button message calls the method.</summary>
	protected static void Tap(string path, string method, params string[] args) { Program.Tap(path, method, args); }
}

// The start: does Unity's part for the scripts. Builds the Menu scene, runs the frame loop at about
// 30 frames a second and takes typed lines as a player's taps (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Drives the scripts from a console. Main reads the server, device id, device name and prefs
/// options, loads the prefs, registers Scenes.Build and loads the Menu level, then calls
/// Engine.Frame about every 33 ms until quit is requested. A background thread feeds console lines
/// into a blocking queue, and the loop takes at most one command per frame, so typed taps
/// interleave with frames as a player's would. Tap, Look and Broadcast find objects by path and
/// then call their methods through Engine.Call, send them OnApplicationPause or print them.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = null;
		// Options come in name-value pairs. The bound i + 1 < args.Length drops a trailing name
		// that has no value, and an unknown name is skipped together with its value.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--server")
			{
				// The value is host:port, split at the colon, so "host:9000" gives host "host" and
				// port 9000.
				Setting.serverHost = args[i + 1].Split(':')[0];
				Setting.serverPort = int.Parse(args[i + 1].Split(':')[1]);
			}
			else if (args[i] == "--id")
				SystemInfo.deviceUniqueIdentifier = args[i + 1];
			else if (args[i] == "--name")
				SystemInfo.deviceName = args[i + 1];
			else if (args[i] == "--prefs")
				prefs = args[i + 1];
		}
		PlayerPrefs.Load(prefs);
		// Set before the first LoadLevel so that the Menu level is built by Scenes.Build.
		Engine.sceneBuilder = Scenes.Build;
		Engine.LoadLevel("Menu");

		BlockingCollection<string> input = new BlockingCollection<string>();
		// Console reads block, so they run on their own thread. CompleteAdding at end of input
		// lets the loop see IsCompleted, and IsBackground keeps the reader from holding the
		// process open.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Engine.quitRequested)
		{
			// The 33 ms sleep plus the frame's work gives roughly 30 frames a second. Frame
			// receives the measured time since the last frame, not the nominal 33 ms.
			Thread.Sleep(33);
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)(now - last));
			last = now;
			string command;
			// While a wait is pending, no command is taken but frames keep running. For example,
			// "wait 2.5" at now = 10 holds commands until now reaches 12.5.
			if (now < waitUntil || !input.TryTake(out command))
			{
				// The loop ends only when input is closed, the queue is drained and any wait has
				// elapsed, so a trailing wait still runs its frames.
				if (input.IsCompleted && now >= waitUntil)
					break;
				continue;
			}
			string[] words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				break;
			// The wait seconds parse with invariant culture, so the decimal mark is always ".".
			// The other words are dispatched as "look [path]", "pause"/"resume", "click path"
			// (OnClick with no arguments) or "path method args...". Anything else is echoed back
			// after "?".
			if (words[0] == "wait")
				waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
			else if (words[0] == "look")
				Look(words.Length > 1 ? words[1] : null);
			else if (words[0] == "pause" || words[0] == "resume")
				foreach (GameObject root in Engine.Roots())
					Broadcast(root, words[0] == "pause");
			else if (words[0] == "click" && words.Length > 1)
				Tap(words[1], "OnClick", new string[0]);
			else if (words.Length > 1)
				Tap(words[0], words[1], words.Skip(2).ToArray());
			else
				Console.WriteLine("? " + command);
		}
	}

	/// <summary>Calls the method on the components of the object at the path, as NGUI's button message does.</summary>
	public static void Tap(string path, string method, string[] args)
	{
		// GameObject.Find returns only active objects, which is what the message reports.
		GameObject go = GameObject.Find(path);
		if (go == null)
		{
			Console.WriteLine("no active object " + path);
			return;
		}
		bool found = false;
		// GetComponentsInChildren also returns the object's own components. The filter keeps only
		// those on go itself, so children are never tapped.
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == go))
		{
			// Takes the first method, public or not, that has the name and the argument count.
			// Overloads of equal arity resolve to whichever one reflection lists first.
			MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null)
				continue;
			found = true;
			ParameterInfo[] parameters = m.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				values[i] = Value(args[i], parameters[i].ParameterType);
			// A null here can only come from a GameObject argument that was not found, and Value
			// has already printed why. The tap then stops without calling this component.
			if (values.Contains(null))
				return;
			// Every matching component on the object is called, not just the first.
			Engine.Call(mb, method, values);
		}
		if (!found)
			Console.WriteLine("no method " + method + " with " + args.Length + " arguments on " + path);
	}

	/// <summary>
	/// Converts one typed word to the parameter's type. A GameObject is found by path, with an
	/// optional leading "@". An enum is parsed by name. Any other type goes through
	/// Convert.ChangeType with invariant culture, so "3" becomes int 3 and "true" becomes bool
	/// true.
	/// </summary>
	static object Value(string text, Type type)
	{
		if (type == typeof(GameObject))
		{
			GameObject go = GameObject.Find(text.TrimStart('@'));
			if (go == null)
				Console.WriteLine("no active object " + text);
			return go;
		}
		if (type.IsEnum)
			return Enum.Parse(type, text);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Walks the tree depth first. An inactive object stops the descent, so its children get no
	/// message.
	/// </summary>
	static void Broadcast(GameObject go, bool paused)
	{
		if (!go.activeInHierarchy)
			return;
		go.SendMessage("OnApplicationPause", paused);
		for (int i = 0; i < go.transform.childCount; i++)
			Broadcast(go.transform.GetChild(i).gameObject, paused);
	}

	/// <summary>Prints each active object's path with what it shows.</summary>
	public static void Look(string path)
	{
		Console.WriteLine("--- " + Engine.loadedLevel + " ---");
		// With no path, every root tree is printed. A path that finds no active object prints only
		// the header.
		if (path == null)
			foreach (GameObject root in Engine.Roots())
				Look(root, root.name);
		else if (GameObject.Find(path) != null)
			Look(GameObject.Find(path), path);
	}

	/// <summary>
	/// Writes one line per active object: its path, then its label text, sprite name and color,
	/// texture name, a disabled collider, a non-unit x/y scale and the last played animation, each
	/// only when present. Children follow with the path extended by "/name", so the output is a
	/// pre-order walk.
	/// </summary>
	static void Look(GameObject go, string path)
	{
		if (!go.activeInHierarchy)
			return;
		StringBuilder line = new StringBuilder(path);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
			line.Append(" \"" + label.text + "\"");
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null)
			line.Append(" sprite=" + sprite.spriteName + " " + sprite.color);
		UITexture texture = go.GetComponent<UITexture>();
		if (texture != null)
			line.Append(" texture=" + (texture.mainTexture == null ? "none" : texture.mainTexture.name));
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
			line.Append(" (disabled)");
		if (go.transform.localScale.x != 1 || go.transform.localScale.y != 1)
			line.Append(" scale=" + go.transform.localScale);
		Animation animation = go.GetComponent<Animation>();
		if (animation != null && animation.lastPlayed != null)
			line.Append(" played=" + animation.lastPlayed);
		Console.WriteLine(line);
		for (int i = 0; i < go.transform.childCount; i++)
			Look(go.transform.GetChild(i).gameObject, path + "/" + go.transform.GetChild(i).name);
	}
}

// The start: does Unity's part. Registers the scene builders, starts "Splash", runs frames of 1/60 s
// and reads the commands `wait S`, `tap NAME`, `swipe X1 Y1 X2 Y2 [S]`, `tilt X [Y Z]`, `back`, `pause`, `resume`,
// `screen` and `quit`, one a line, until the end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;

public static class Host
{
	public static void Main(string[] args)
	{
		Run(Console.In, Console.Out);
	}

	public static void Run(TextReader input, TextWriter output)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.RegisterScene("Splash", ScenesSplash.Build);
		EngineHost.RegisterScene("Loader", ScenesLoader.Build);
		EngineHost.RegisterScene("Menu", ScenesMenu.Build);
		EngineHost.RegisterScene("Game", ScenesGame.Build);
		EngineHost.Start("Splash");
		EngineHost.Frame();
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			output.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "wait":
					EngineHost.RunSeconds(Number(words, 1, 1f));
					break;
				case "tap":
					Tap(string.Join(" ", words, 1, words.Length - 1), output);
					break;
				case "swipe":
					Swipe(Number(words, 1, 0f), Number(words, 2, 0f), Number(words, 3, 0f), Number(words, 4, 0f), Number(words, 5, 0.2f));
					break;
				case "tilt":
					EngineHost.SetAcceleration(new Vector3(Number(words, 1, 0f), Number(words, 2, 0f), Number(words, 3, 0f)));
					break;
				case "back":
					EngineHost.PressKey(KeyCode.Escape);
					EngineHost.Frame();
					break;
				case "pause":
				case "resume":
					EngineHost.Pause(words[0] == "pause");
					break;
				case "screen":
					foreach (GameObject root in EngineHost.RootObjects())
						Print(root, 0, output);
					break;
				case "quit":
					return;
				default:
					output.WriteLine("unknown command: " + words[0]);
					break;
			}
		}
	}

	static float Number(string[] words, int index, float fallback)
	{
		return index < words.Length ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
	}

	// A touch down and up on the last active object of that name ("Parent/Name" for the one under that parent):
	// EasyTouch picks it for the tap.
	static void Tap(string name, TextWriter output)
	{
		GameObject target = null;
		foreach (GameObject root in EngineHost.RootObjects())
			target = FindLast(root, name) ?? target;
		if (target == null)
		{
			output.WriteLine("no active object: " + name);
			return;
		}
		Vector3 point = Camera.main != null ? Camera.main.WorldToScreenPoint(target.transform.position) : Vector3.zero;
		EasyTouch.forcedPickedObject = target;
		EngineHost.TouchBegin(point.x, point.y);
		EngineHost.Frame();
		EngineHost.TouchEnd(point.x, point.y);
		EngineHost.Frame();
		EasyTouch.forcedPickedObject = null;
	}

	static GameObject FindLast(GameObject go, string name)
	{
		if (!go.activeInHierarchy)
			return null;
		int slash = name.LastIndexOf('/');
		bool match = slash < 0 ? go.name == name : go.name == name.Substring(slash + 1) && go.transform.parent != null && go.transform.parent.name == name.Substring(0, slash);
		GameObject found = match ? go : null;
		foreach (Transform child in go.transform)
			found = FindLast(child.gameObject, name) ?? found;
		return found;
	}

	// A finger drawn from (x1, y1) to (x2, y2) in screen pixels over the given seconds.
	static void Swipe(float x1, float y1, float x2, float y2, float seconds)
	{
		int steps = Math.Max(1, (int)Math.Round(seconds * 60f));
		EngineHost.TouchBegin(x1, y1);
		EngineHost.Frame();
		for (int i = 1; i <= steps; i++)
		{
			float t = (float)i / steps;
			EngineHost.TouchMove(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
			EngineHost.Frame();
		}
		EngineHost.TouchEnd(x2, y2);
		EngineHost.Frame();
	}

	// The active objects that show something (texts, sprites) with the objects above them, indented.
	static bool Print(GameObject go, int depth, TextWriter output)
	{
		if (!go.activeInHierarchy)
			return false;
		string shown = Shown(go);
		StringWriter below = new StringWriter();
		bool any = false;
		foreach (Transform child in go.transform)
			any |= Print(child.gameObject, depth + 1, below);
		if (shown == null && !any)
			return false;
		output.WriteLine(new string(' ', depth * 2) + go.name + (string.IsNullOrEmpty(shown) ? "" : ": " + shown));
		output.Write(below.ToString());
		return true;
	}

	// The text the object shows, "" for a sprite, null for nothing.
	static string Shown(GameObject go)
	{
		TextMeshPro tmp = go.GetComponent<TextMeshPro>();
		if (tmp != null && tmp.enabled)
			return (tmp.text ?? "").Replace("\n", "\\n");
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null)
			return mesh.text.Replace("\n", "\\n");
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		if (sprite != null && sprite.enabled && sprite.sprite != null)
			return "";
		return null;
	}
}

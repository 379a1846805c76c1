// The start: does the scene's part for the stand-in engine, whose scene 0 holds the menu, and
// drives its loop from commands on standard input, one a line. See the README for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program {
	static float Number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Scene 0 holds what the scene held: the menu.
	/// </summary>
	public static void RegisterScenes() {
		Engine.scenes.Add(() => MenuManager.Get());
	}

	public static void Main() {
		RegisterScenes();
		Application.LoadLevel(0);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			string[] w = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try {
				Run(w);
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	static void Run(string[] w) {
		if (w.Length == 0)
			return;
		if (w[0] == "frames") {
			for (int i = 0; i < int.Parse(w[1]) && !Engine.quit; i++)
				Engine.Frame();
		} else if (w[0] == "key") {
			Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
		} else if (w[0] == "button") {
			Input.PressButton(w[1]);
		} else if (w[0] == "axis") {
			// Axis names may hold a space, as "Mouse ScrollWheel" does.
			Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), Number(w[w.Length - 1]));
		} else if (w[0] == "mouse") {
			Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
		} else if (w[0] == "click") {
			GUI.click = new Vector3(Number(w[1]), Number(w[2]), 0);
		} else if (w[0] == "gui") {
			foreach (KeyValuePair<string, KeyValuePair<Rect, string>> d in GUI.drawn)
				Console.WriteLine(d.Key + " " + d.Value.Key + " " + d.Value.Value.Replace("\n", " / "));
		} else if (w[0] == "where") {
			foreach (GameObject g in Engine.objects)
				if (g.tag == w[1])
					Console.WriteLine(g.name + " " + g.transform.position);
		} else {
			Console.WriteLine("unknown command: " + w[0]);
		}
	}
}

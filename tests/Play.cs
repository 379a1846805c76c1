using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the start program does: with its scenes, where scene 0 holds the menu, a level opens by a click on
/// its button, and input goes in between frames.
/// </summary>
static class Play {
	static Play() {
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		Program.RegisterScenes();
	}

	public static void Menu() {
		Global.showEnemyState = Global.showAStar = Global.debug = false;
		Global.showFOV = true;
		Engine.quit = false;
		foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse ScrollWheel" })
			Input.SetAxis(axis, 0);
		Application.LoadLevel(0);
		Frames(1);
	}

	public static GameObject Open(string level) {
		Menu();
		Click(level);
		Frames(1);
		return Tagged("Player")[0];
	}

	public static void Frames(int n) {
		for (int i = 0; i < n; i++)
			Engine.Frame();
		Assert.Equal(0, Engine.exceptions);
	}

	public static void Seconds(float s) {
		Frames((int)(s / 0.02f));
	}

	public static List<string> Texts(string kind) {
		return GUI.drawn.Where(d => d.Key == kind).Select(d => d.Value.Value).ToList();
	}

	public static bool Shows(string text) {
		return GUI.drawn.Any(d => d.Value.Value.Contains(text));
	}

	/// <summary>
	/// Clicks the middle of the button whose text starts so, in the next frame.
	/// </summary>
	public static void Click(string text) {
		Rect r = GUI.drawn.First(d => d.Key == "Button" && d.Value.Value.StartsWith(text)).Value.Key;
		GUI.click = new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0);
		Frames(1);
	}

	public static GameObject[] Tagged(string tag) {
		return Engine.objects.Where(g => g.tag == tag).ToArray();
	}

	/// <summary>
	/// Puts the mouse over a point of the ground.
	/// </summary>
	public static void Aim(Vector3 p) {
		Vector3 v = Camera.main.WorldToViewportPoint(p);
		Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
	}

	public static void Walk(float h, float v, float seconds) {
		Input.SetAxis("Horizontal", h);
		Input.SetAxis("Vertical", v);
		Seconds(seconds);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 0);
	}

	public static void Press(string button) {
		Input.PressButton(button);
		Frames(1);
	}

	/// <summary>
	/// A whole slash towards a point of the ground.
	/// </summary>
	public static void Slash(Vector3 at) {
		Aim(at);
		Press("Fire1");
		Seconds(0.3f);
	}

	public static void Key(KeyCode key) {
		Input.Press(key);
		Frames(1);
	}

	public static void Weapon(string name) {
		Key(KeyCode.Space);
		Frames(1);
		Click(name);
		Frames(1);
	}

	/// <summary>
	/// Each guard's state as E shows it above the guard.
	/// </summary>
	public static List<string> States() {
		Global.showEnemyState = true;
		Frames(1);
		return Texts("Label").Where(t => t == ":)" || t == "!" || t == "?" || t == "h" || t == "->X").ToList();
	}
}

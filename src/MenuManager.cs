/*
 * Draws the main menu with Unity's immediate-mode GUI: a background, a title, a Quit button and
 * one button per level. Each level button shows the level's name and any saved time and kill
 * count. Clicking a level asks LevelManager to load it, and the menu stops drawing once a load
 * succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MenuManager : MonoBehaviour {

	public enum GameState {Menu, Play}

	public GameState gameState;
	private LevelManager levelManager;

	private List<string> levelNames;

	private GUISkin skin;

	public Texture2D back;

	public static MenuManager Get() {
		GameObject menuManager = GameObject.FindGameObjectWithTag("MenuManager");
		if (menuManager == null)
			menuManager = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/menuManager"));
		return menuManager.GetComponent<MenuManager>();
	}

	// Use this for initialization
	void Start () {
		skin = (GUISkin) Resources.Load("baseSkin");
		gameState = GameState.Menu;
		levelManager = LevelManager.Get();
		levelNames = levelManager.GetLevelList();
	}
	
	// Update is called once per frame
	void Update () {
	}

	private string GetLevelStats(string name) {
		// Stats appear only when a time is saved. With 12.5 s and 3 kills the suffix is " - 12.50s
		// | 3x".
		if (PlayerPrefs.HasKey(name + "*Time")) {
			float time = PlayerPrefs.GetFloat(name + "*Time");
			int kills = PlayerPrefs.GetInt(name + "*Kills");
			return " - " + time.ToString("0.00") + "s | " + kills + "x";
		}
		return string.Empty;
	}

	void OnGUI() {
		if (gameState == GameState.Menu) {
			float w = Screen.width, h = Screen.height;
			GUI.skin = skin;
			GUI.skin.button.fontSize = (int)(h * 0.03125f);
			GUI.skin.label.fontSize = (int)(h * 0.083333333333333333333333f);

			int nbCols = 6, nbRows = 3;
			float marginW = 0.05f * w, marginH = 0.05f * h;
			// nbRows is the number of columns across and nbCols the number of buttons down each
			// column. At 1000 px wide, marginW is 50 and blockW = (1000 - 4 * 50) / 3 ≈ 266.7.
			float blockW = (w - (nbRows + 1) * marginW) / nbRows, blockH = (0.85f * h - (nbCols + 1) * marginH) / nbCols;

			// Draw bg
			GUI.DrawTexture(new Rect(0, 0, w, h), back);

			// Draw quit button
			if (GUI.Button(new Rect(marginW + (nbRows - 1) * (blockW + marginW), 0.05f * h, blockW, blockH), "Quit"))
				Application.Quit();

			// Title label
			GUI.Label(new Rect(marginW, marginH, w, 0.15f * h), "World Of Ninjas");

			// Draw each button with its image and the name of the level as text
			for (int i = 0; i < levelNames.Count; i++) {
				// Integer division to get the row and the col
				int row = (i / nbCols), col = i % nbCols;
				// Level button
				if (GUI.Button(new Rect(marginW + row * (blockW + marginW), 0.15f * h + marginH + col * (marginH + blockH), blockW, blockH), Path.GetFileNameWithoutExtension(levelNames[i]) + GetLevelStats(levelNames[i])) && LevelManager.Get().LoadLevel(levelNames[i])) {
					// The && calls LoadLevel only after a click, and the state changes only if
					// that load succeeds. As a layout example, level i = 7 gives row 1 and col 1:
					// the second column from the left, second slot down.
					gameState = GameState.Play;
				}
			}
		}
	}
}

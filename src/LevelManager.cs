/*
 * Builds a level from a PNG in the Levels folder. Each pixel's color, matched within 0.1 per
 * channel, picks a prefab and a block Type, and the results fill a grid indexed [y, x]. Awake
 * gathers the files that pass CheckLevel, which requires exactly one player-colored pixel.
 * LoadLevel rebuilds the scene objects from scratch, and ReLoadLevel and LoadNextLevel reuse the
 * stored file name. Get finds the instance by tag or creates it from a prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LevelManager : MonoBehaviour {
	public static Color playerColor = Color.blue;
	public static Color enemyColor = Color.red;
	public static Color wallColor = new Color(0.5f, 0.5f, 0.5f);
	public static Color pathColor = new Color(1, 1, 0);
	public static Color goalColor = new Color(1, 1, 1);
	public static Color lifeColor = new Color(1, 0, 1);
	public static Color arrowColor = new Color(1, 0.25f, 1);
	public static Color bombColor = new Color(1, 0.5f, 1);
	public static Color mineColor = new Color(1, 0.75f, 1);


	/// <summary>
	/// Indexed [y, x], so GetHeight reads dimension 0 and GetWidth reads dimension 1.
	/// </summary>
	public Block[,] level;
	private string fileName;
	private List<string> levelNames;

	private GameObject dynamicsParent;
	private int nbGoalsMax = 0;

	private int playerX, playerY;

	public int GetNbGoalsMax() {
		return nbGoalsMax;
	}

	public int GetWidth() {
		return level.GetLength(1);
	}

	public int GetHeight() {
		return level.GetLength(0);
	}

	public GameObject GetDynamicsParent() {
		return dynamicsParent;
	}

	public string GetLevelName() {
		return fileName;
	}

	public static LevelManager Get() {
		GameObject levelManager = GameObject.FindGameObjectWithTag("LevelManager");
		if (levelManager == null)
			levelManager = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/levelManager"));
		return levelManager.GetComponent<LevelManager>();
	}

	public List<string> GetLevelList() {
		return levelNames;
	}

	// Get the list of all levels
	private void LoadLevelList() {
		levelNames = new List<string>(Directory.GetFiles("Levels", "*.png"));
		levelNames.Sort(string.CompareOrdinal);
		// Files that fail to decode or lack exactly one player pixel are dropped. The list then
		// holds only loadable levels, in ordinal name order.
		levelNames.RemoveAll((string s) => (CheckLevel(s) == null));
		Debug.Log("Found " + levelNames.Count + " levels");
	}

	// Check if two color are "equals" wit error margin
	private bool colorEqual(Color c, Color refC) {
		// Each channel must differ by less than 0.1. The pink item colors lie 0.25 apart in green,
		// so their matches never overlap; (1, 0.3, 1), for example, matches only the arrow color.
		float errorMargin = 0.1f;
		float dr = Mathf.Abs(c.r - refC.r), dg = Mathf.Abs(c.g - refC.g), db = Mathf.Abs(c.b - refC.b);
		return dr < errorMargin && dg < errorMargin && db < errorMargin;
	}

	// Create a prefab from his name at (x,y) from parent
	private void CreateObject(int x, int y, string name, Type type, Transform parent) {
		GameObject g = null;
		if (name != null) {
			g = (GameObject)Instantiate(Resources.Load(name), new Vector3(x, 0, y), Quaternion.identity);
			g.transform.parent = parent;
		}
		// Every cell gets a Block, with a null object for empty floor.
		level[y, x] = new Block(g, type);
	}
	// Create a prefab from his color at (x,y) from parent
	private void CreateObject(int x, int y, Color c, Transform p) {
		if (colorEqual(c, playerColor)) {
			CreateObject(x, y, "Prefabs/Characters/playerRoot", Type.Free, p);
		} else if (colorEqual(c, enemyColor)) {
			CreateObject(x, y, "Prefabs/Characters/ennemyRoot", Type.Free, p);
		} else if (colorEqual(c, wallColor)) {
			CreateObject(x, y, "Prefabs/wallRoot", Type.Obstacle, p);
		} else if (colorEqual(c, pathColor)) {
			CreateObject(x, y, "Prefabs/testRoot", Type.Path, p);
		} else if (colorEqual(c, goalColor)) {
			CreateObject(x, y, "Prefabs/Items/goalRoot", Type.Free, p);
			// Goals are counted as they are placed, and LoadLevel resets the count before the
			// loop.
			nbGoalsMax++;
		} else if (colorEqual(c, arrowColor)) {
			CreateObject(x, y, "Prefabs/Items/arrowPickUpRoot", Type.Free, p);
		} else if (colorEqual(c, lifeColor)) {
			CreateObject(x, y, "Prefabs/Items/lifePickUpRoot", Type.Free, p);
		} else if (colorEqual(c, mineColor)) {
			CreateObject(x, y, "Prefabs/Items/minePickUpRoot", Type.Free, p);
		} else if (colorEqual(c, bombColor)) {
			CreateObject(x, y, "Prefabs/Items/bombPickUpRoot", Type.Free, p);
		} else {
			CreateObject(x, y, null, Type.Free, p);
		}
	}

	public Texture2D CheckLevel(string fileName) {
		Texture2D level = new Texture2D(4, 4);
		if (!level.LoadImage(File.ReadAllBytes(fileName)))
			return null;
		int nbPlayer = 0, width = level.width;
		// GetPixels lays rows out from the bottom-left, so y = 0 is the image's bottom row and
		// pixel (x, y) sits at index y * width + x.
		Color[] pixs = level.GetPixels();
		for (int y = 0; y < level.height; y++) {
			for (int x = 0; x < level.width; x++) {
				if (colorEqual(pixs[y * width + x], playerColor)) {
					// Records the last player pixel seen. With the count check below, any level
					// that passes leaves the position of its single player here.
					playerX = x;
					playerY = y;
					nbPlayer++;
				}
			}
		}
		if (nbPlayer != 1) {
			Debug.Log("Not one player on level " + fileName);
			return null;
		}
		return level;
	}

	// Load the level from fileName
	public bool LoadLevel(string fileName) {
		Texture2D level = CheckLevel(fileName);
		if (level == null) {
			return false;
		}
		Time.timeScale = 1;
		this.fileName = fileName;

		// Old level objects are destroyed immediately, so the same-named replacements created next
		// are the only ones Find can return.
		dynamicsParent = GameObject.Find("levelDynamics");
		if (dynamicsParent != null)
			DestroyImmediate(dynamicsParent);
		dynamicsParent = new GameObject("levelDynamics");

		GameObject levelParent = GameObject.Find("level");
		if (levelParent != null)
			DestroyImmediate(levelParent);
		levelParent = new GameObject("level");


		//Create the 2DArray of blocks
		this.level = new Block[level.height, level.width];
		nbGoalsMax = 0;
		Color[] pixs = level.GetPixels();
		int width = level.width;
		for (int y = 0; y < level.height; y++) {
			for (int x = 0; x < level.width; x++) {
				CreateObject(x, y, pixs[y * width + x], levelParent.transform);
			}
		}

		GameObject camera = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
		camera.transform.parent = levelParent.transform;

		GameObject light = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/defaultLight"));
		light.transform.parent = levelParent.transform;

		return true;
	}

	public bool ReLoadLevel() {
		return LoadLevel(fileName);
	}

	public bool LoadNextLevel() {
		for (int i = 0; i < levelNames.Count; i++) {
			// Advances only when the current file is in the list and is not the last entry.
			// Otherwise nothing loads and the method returns false.
			if (levelNames[i] == fileName && i < levelNames.Count - 1) {
				fileName = levelNames[i + 1];
				return LoadLevel(fileName);
			}
		}
		return false;
	}

	void Awake() {
		LoadLevelList();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnGUI() {
	}
}

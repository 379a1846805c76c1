/*
 * Static switches and key bindings that all scripts share, such as whether the field of view is
 * drawn.
 */
using UnityEngine;

public class Global
{
	public static bool showFOV = true;
	public static bool debug = false;
	public static bool showAStar = false;
	public static bool showEnemyState = false;
	public static KeyCode aStarKey = KeyCode.A;
	public static KeyCode enemyStateKey = KeyCode.E;
	public static KeyCode screenshotKey = KeyCode.F1;
	public static KeyCode fovKey = KeyCode.F;
}

// Stand-in for the engine's input: the host presses keys and buttons for one frame, holds axes
// and sets the mouse position.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode { A, E, F, F1, Escape, Space }

	public static class Input {
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static HashSet<string> buttons = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// In pixels, origin bottom left.
		/// </summary>
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key);
		}

		public static bool GetButtonDown(string name) {
			return buttons.Contains(name);
		}

		public static float GetAxis(string name) {
			float v;
			return axes.TryGetValue(name, out v) ? v : 0;
		}

		/// <summary>
		/// Down for the next frame only.
		/// </summary>
		public static void Press(KeyCode key) {
			keys.Add(key);
		}

		public static void PressButton(string name) {
			buttons.Add(name);
		}

		/// <summary>
		/// Held until set again.
		/// </summary>
		public static void SetAxis(string name, float value) {
			axes[name] = value;
		}
	}
}

// Stand-in for the engine's immediate GUI: nothing is drawn, each call is kept for the frame so
// that the host can print it, and a button answers a click inside its rect.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperRight, MiddleCenter, LowerLeft }

	public class GUIStyle {
		public int fontSize;
		public TextAnchor alignment;
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public static class GUI {
		static GUISkin defaultSkin = new GUISkin(), current = defaultSkin;

		/// <summary>
		/// What the last frame's OnGUI calls drew: kind, rect and text.
		/// </summary>
		public static List<KeyValuePair<string, KeyValuePair<Rect, string>>> drawn = new List<KeyValuePair<string, KeyValuePair<Rect, string>>>();

		/// <summary>
		/// A click for the next frame, origin top left; the first button under it takes it.
		/// </summary>
		public static Vector3? click;

		/// <summary>
		/// Null gives the default skin.
		/// </summary>
		public static GUISkin skin {
			get { return current; }
			set { current = value == null ? defaultSkin : value; }
		}

		static void Draw(string kind, Rect r, string text) {
			drawn.Add(new KeyValuePair<string, KeyValuePair<Rect, string>>(kind, new KeyValuePair<Rect, string>(r, text)));
		}

		public static bool Button(Rect r, string text) {
			Draw("Button", r, text);
			if (click == null || !r.Contains(click.Value))
				return false;
			click = null;
			return true;
		}

		public static void Label(Rect r, string text) {
			Draw("Label", r, text);
		}

		public static void Box(Rect r, string text) {
			Draw("Box", r, text);
		}

		public static void DrawTexture(Rect r, Texture t) {
			Draw("Texture", r, t == null ? string.Empty : t.name);
		}
	}
}

// Stand-in for the engine's rendering types. There is no renderer: materials and textures are
// kept as data, and the camera only maps between the screen and the world.
using StbImageSharp;

namespace UnityEngine {
	public class Material : Object {
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Component {
		Material current;

		/// <summary>
		/// A renderer with no material gets a blank one of its own.
		/// </summary>
		public Material material {
			get { return current ?? (current = new Material()); }
			set { current = value; }
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		Color[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>
		/// Decodes a PNG or another image and takes its size; false for bytes that are not an image.
		/// </summary>
		public bool LoadImage(byte[] data) {
			ImageResult image;
			try {
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			} catch (System.Exception) {
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			byte[] d = image.Data;
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
				}
			}
			return true;
		}

		/// <summary>
		/// Rows from the image's bottom up.
		/// </summary>
		public Color[] GetPixels() {
			return (Color[])pixels.Clone();
		}
	}

	public static class Screen {
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	/// <summary>
	/// Orthographic over the whole screen, orthographicSize being half the view's height in world units.
	/// </summary>
	public class Camera : Component {
		public float orthographicSize = 5;

		public static Camera main {
			get {
				GameObject g = Engine.objects.Find(o => o.tag == "MainCamera" && o.GetComponent<Camera>() != null);
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// From a screen point, origin bottom left, along the camera's forward.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 offset = new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize, 0);
			return new Ray(transform.position + transform.rotation * offset, transform.forward);
		}

		/// <summary>
		/// 0 to 1 across the view, origin bottom left; z is the distance in front of the camera.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / halfWidth / 2 + 0.5f, l.y / orthographicSize / 2 + 0.5f, l.z);
		}
	}
}

// Stand-in for the game engine's screen, sound and input: placeholders that hold their values;
// nothing is drawn or heard. The host sets the input.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object { }

	public class AudioClip : Object { }

	public class Renderer : Component {
		internal bool isOn = true;
		public Material material;

		public bool enabled { get { return isOn; } set { isOn = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour {
		// Looks straight down: screen x and y are world x and z.
		public Ray ScreenPointToRay(Vector3 screen) {
			return new Ray(new Vector3(screen.x, transform.position.y, screen.y), new Vector3(0, -1, 0));
		}
	}

	public class Canvas : Behaviour {
		public Camera worldCamera;
	}

	public class ParticleSystem : Component {
		public void Play() { }
		public void Stop() { }
	}

	// Nothing is animated here.
	public class Animator : Behaviour {
		public void SetBool(string name, bool value) { }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static bool leftButton;

		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

		public static bool GetMouseButton(int button) { return button == 0 && leftButton; }

		// The host's part: what the player presses.
		public static void SetAxis(string name, float value) { axes[name] = value; }

		public static void SetMouseButton(bool held) { leftButton = held; }

		internal static void Reset() {
			axes.Clear();
			leftButton = false;
			mousePosition = Vector3.zero;
		}
	}

	namespace UI {
		public class Text : Behaviour {
			public string text = "";
			public Color color = new Color(1, 1, 1);
		}

		public class Button : Behaviour { }

		public class Slider : Behaviour {
			public float value;
		}

		// What is typed shows in its text component, as the engine's field draws it.
		public class InputField : Behaviour {
			public Text textComponent;
			string typed = "";

			public string text {
				get { return typed; }
				set {
					typed = value;
					if (textComponent != null)
						textComponent.text = value;
				}
			}
		}

		public class RawImage : Behaviour { }
	}
}

namespace UnityStandardAssets.CrossPlatformInput {
	// The on-screen stick reads the same axes as the keys.
	public static class CrossPlatformInputManager {
		public static float GetAxis(string name) { return UnityEngine.Input.GetAxis(name); }
	}
}

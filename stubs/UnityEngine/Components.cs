// Stand-in for the Unity engine: camera, rendering, audio, particles, animation, navigation and UI
// components. Rendering draws nothing; the components keep the state that scripts give them.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Component c in Engine.components) {
					Camera cam = c as Camera;
					if (cam != null && cam.isActiveAndEnabled && cam.tag == "MainCamera") return cam;
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Perspective projection over the screen's size; z is the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float sx = p.x / (p.z * tan * aspect), sy = p.y / (p.z * tan);
			return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, p.z);
		}
	}

	public class Light : Behaviour { }

	public class Renderer : Component {
		public bool enabled = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer {
		public float time = 5f;
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];

		public void SetPosition (int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition (int index) { return positions[index]; }
	}

	public class ParticleSystem : Component {
		public float time;
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		// No particle is drawn, so there are none to clear.
		public void Clear () { }
	}

	public class AudioClip : Object {
		public float length { get; private set; }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public int priority = 128;
		float playedAt = float.NegativeInfinity;

		public void Play () { playedAt = Time.time; }
		public bool isPlaying { get { return clip != null && Time.time - playedAt < clip.length; } }
	}

	public class AnimationClip : Object {
		// Unity works the length out from the clip's curves; a placeholder clip is given it.
		public float length { get; set; }
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		float playedAt = float.NegativeInfinity;

		public bool Play () { playedAt = Time.time; return clip != null; }
		public bool isPlaying { get { return clip != null && Time.time - playedAt < clip.length; } }
	}

	public struct AnimatorStateInfo {
		internal string stateName;

		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
		public bool IsName (string name) { return name == stateName || name == "Base Layer." + stateName; }
	}

	/// <summary>There is no controller asset: the state changes only through Play.</summary>
	public class Animator : Behaviour {
		public float speed = 1f;
		string state = "";
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, bool> bools = new Dictionary<int, bool>();

		public static int StringToHash (string name) {
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void Play (string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) { return new AnimatorStateInfo { stateName = state }; }
		public bool IsInTransition (int layerIndex) { return false; }

		public void SetFloat (int id, float value) { floats[id] = value; }
		public void SetFloat (string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetBool (int id, bool value) { bools[id] = value; }
		public void SetBool (string name, bool value) { SetBool(StringToHash(name), value); }
	}

	/// <summary>There is no navigation mesh: the agent walks a straight line on its own height.</summary>
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool updatePosition = true, updateRotation = true;
		public Vector3 destination { get; private set; }
		public Vector3 velocity { get; private set; }
		bool hasPath;

		public float remainingDistance {
			get {
				if (!hasPath) return 0f;
				Vector3 d = destination - transform.position;
				d.y = 0;
				return d.magnitude;
			}
		}

		public bool SetDestination (Vector3 target) {
			destination = target;
			hasPath = true;
			return true;
		}

		internal void Step () {
			float left = remainingDistance;
			velocity = Vector3.zero;
			if (!hasPath || left <= stoppingDistance || !updatePosition) return;
			Vector3 dir = destination - transform.position;
			dir.y = 0;
			dir = dir.normalized;
			float step = Mathf.Min(speed * Time.deltaTime, left);
			velocity = dir * (step / Time.deltaTime);
			transform.position += dir * step;
			if (updateRotation && step > 0) transform.rotation = Quaternion.LookRotation(dir);
		}
	}

	public class Texture : Object { }
	public class RenderTexture : Texture { }

	public class Shader : Object {
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material (Shader shader) { this.shader = shader; }
		public void SetFloat (string name, float value) { floats[name] = value; }
	}

	/// <summary>Rendering draws nothing.</summary>
	public static class Graphics {
		public static void Blit (Texture source, RenderTexture dest, Material mat) { }
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic { }
	public class RawImage : MaskableGraphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem : MonoBehaviour { }

	public class PointerEventData {
		public PointerEventData (EventSystem eventSystem) { }
	}

	public interface IPointerDownHandler {
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler {
		void OnPointerUp (PointerEventData eventData);
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction ();
}

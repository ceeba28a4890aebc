// Stand-in for the Unity engine's built-in components: Physics.Raycast against the scene's enabled box
// colliders, a Camera with a plain projection, and art components (Renderer, Material, Animation,
// Animator, AudioSource, ParticleSystem, TextMesh) that hold the state set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Intersects(Bounds b)
		{
			return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit { distance = maxDistance };
			bool found = false;
			foreach (GameObject go in EngineHost.Scene.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && Slab(ray, col.bounds, out float d) && d <= hit.distance)
					{
						hit = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = col };
						found = true;
					}
			}
			return found;
		}

		static bool Slab(Ray ray, Bounds b, out float t)
		{
			float near = 0f, far = Mathf.Infinity;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) { t = 0; return false; } continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				near = System.MathF.Max(near, t1); far = System.MathF.Min(far, t2);
				if (near > far) { t = 0; return false; }
			}
			t = near;
			return true;
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.Scene)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.camera != null) return go.camera;
				return null;
			}
		}
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		float aspect { get { return (float)Screen.width / Screen.height; } }
		float Half(float depth) { return orthographic ? orthographicSize : depth * System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = Half(v.z);
			return new Vector3((v.x / (h * aspect) + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = Half(p.z);
			return transform.position + transform.rotation * new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, p.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : (near - transform.position).normalized);
		}
	}

	public class Texture : Object { }
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material[] materials { get { return new[] { material }; } set { material = value[0]; } }
	}

	public class AnimationClip : Object { public float length = 1f; }
	public class AnimationState
	{
		public string name;
		public float speed = 1f, time;
		public float length = 1f;
	}

	// Holds the clip asked to play; a clip plays for its length at its speed.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string clip;
		float endTime;

		public AnimationState this[string name]
		{
			get { if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name }; return s; }
		}
		public AnimationClip GetClip(string name) { return new AnimationClip { name = name, length = this[name].length }; }
		public bool Play() { return Play(clip ?? ""); }
		public bool Play(string name)
		{
			clip = name;
			AnimationState s = this[name];
			endTime = Time.time + s.length / System.MathF.Max(s.speed, 0.001f);
			return true;
		}
		public void Stop() { endTime = 0f; }
		public bool isPlaying { get { return clip != null && Time.time < endTime; } }
	}

	public class Animator : Behaviour
	{
		public Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}
}

// Stand-in for the Unity engine, with the members that src/, the example and the tests call.
// Engine.Step is its frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		// Clones the object's tree and points references inside the tree at the copies.
		public static Object Instantiate(Object original)
		{
			var copies = new Dictionary<Object, Object>();
			(original as GameObject ?? ((Component)original).gameObject).CopyTree(null, copies);
			foreach (Component component in copies.Values.OfType<Component>())
				for (Type t = component.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo field in t.GetFields(c_flags))
						if (field.GetValue(component) is Object target && copies.TryGetValue(target, out Object inTree))
							field.SetValue(component, inTree);
			foreach (GameObject copy in copies.Values.OfType<GameObject>()) copy.Notify(copy.activeSelf);
			return copies[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform transform = (copy as GameObject ?? ((Component)copy).gameObject).transform;
			transform.position = position;
			transform.rotation = rotation;
			return copy;
		}

		internal const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_all = new List<GameObject>();
		List<Component> m_components = new List<Component>();
		public Transform transform { get; private set; }
		public int layer;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			s_all.Add(this);
		}

		public void SetActive(bool value)
		{
			// Only this object's own behaviours are notified here. In Unity, switching a parent
			// off also disables the behaviours of its children, which here keep running.
			if (value != activeSelf) Notify(activeSelf = value);
		}

		// Awake and OnEnable, or OnDisable.
		internal void Notify(bool active)
		{
			foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToArray()) behaviour.SetLive(active);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.m_gameObject = this;
			m_components.Add(component);
			if (component is MonoBehaviour behaviour && activeSelf) behaviour.SetLive(true);
			return component;
		}

		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();
		internal IEnumerable<MonoBehaviour> Behaviours => m_components.OfType<MonoBehaviour>().Where(b => b.m_bEnabled);

		public void SendMessage(string methodName, object value)
		{
			// A message that no behaviour receives is dropped silently here, whereas Unity's
			// SendMessage by default logs an error for it.
			foreach (MonoBehaviour behaviour in Behaviours.ToArray()) behaviour.Call(methodName, value);
		}

		internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = (GameObject)MemberwiseClone();
			copies[this] = copy;
			copy.m_components = new List<Component>();
			foreach (Component component in m_components)
			{
				Component clone = component.Clone();
				clone.m_gameObject = copy;
				copy.m_components.Add(clone);
				copies[component] = clone;
			}
			copy.transform = (Transform)copies[transform];
			copy.transform.m_children = new List<Transform>();
			copy.transform.m_parent = parent;
			parent?.m_children.Add(copy.transform);
			foreach (Transform child in transform.m_children) child.gameObject.CopyTree(copy.transform, copies);
			s_all.Add(copy);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Camera camera => GetComponent<Camera>();
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		internal virtual Component Clone() => (Component)MemberwiseClone();
	}

	public class MonoBehaviour : Component
	{
		class Routine { public IEnumerator m_enumerator; public float m_fResume; public int m_iFrame; }
		List<Routine> m_routines = new List<Routine>();
		bool m_bAwake, m_bStarted;
		internal bool m_bEnabled;

		internal override Component Clone()
		{
			MonoBehaviour clone = (MonoBehaviour)base.Clone();
			clone.m_routines = new List<Routine>();
			clone.m_bAwake = clone.m_bStarted = clone.m_bEnabled = false;
			return clone;
		}

		internal void SetLive(bool live)
		{
			if (live && !m_bAwake) { m_bAwake = true; Call("Awake"); }
			if (live == m_bEnabled) return;
			m_bEnabled = live;
			if (live) Call("OnEnable");
			else { m_routines.Clear(); Call("OnDisable"); }
		}

		// Unity calls its messages by name, whatever their access.
		internal void Call(string methodName, params object[] args)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(methodName, c_flags);
				if (method == null) continue;
				method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
				return;
			}
		}

		internal void Frame(string methodName)
		{
			if (!m_bEnabled) return;
			if (!m_bStarted) { m_bStarted = true; Call("Start"); }
			if (methodName == null) Resume();
			else Call(methodName);
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Routine started = new Routine { m_enumerator = routine };
			m_routines.Add(started);
			Advance(started);
		}

		public void StopAllCoroutines() => m_routines.Clear();

		void Resume()
		{
			foreach (Routine routine in m_routines.ToArray())
				if (m_routines.Contains(routine) && routine.m_iFrame < Engine.s_iFrame && routine.m_fResume <= Time.time) Advance(routine);
		}

		void Advance(Routine routine)
		{
			if (!routine.m_enumerator.MoveNext()) { m_routines.Remove(routine); return; }
			routine.m_iFrame = Engine.s_iFrame;
			routine.m_fResume = Time.time + ((routine.m_enumerator.Current as WaitForSeconds)?.seconds ?? 0);
		}
	}

	public static class Engine
	{
		internal static int s_iFrame;

		/// <summary>
		/// Unlike Unity, a step runs no FixedUpdate and detects no triggers or collisions. Bodies
		/// move only by their velocity, after Update, with no gravity even when useGravity is set.
		/// </summary>
		public static void Step(float deltaTime)
		{
			s_iFrame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] behaviours = GameObject.s_all.SelectMany(g => g.Behaviours).ToArray();
			foreach (MonoBehaviour behaviour in behaviours) behaviour.Frame("Update");
			foreach (MonoBehaviour behaviour in behaviours) behaviour.Frame(null);
			foreach (Rigidbody body in GameObject.s_all.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Rigidbody>()))
			{
				Vector3 move = body.velocity * deltaTime;
				if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0;
				body.position += move;
			}
			foreach (MonoBehaviour behaviour in behaviours) behaviour.Frame("LateUpdate");
		}
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => m_parent;
			set
			{
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
			}
		}

		public Vector3 position
		{
			// Parent scale is ignored here, while Unity's world position includes the parents'
			// scale.
			get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
			set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
		}

		public Quaternion rotation
		{
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		public Vector3 localEulerAngles => localRotation.eulerAngles;
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => Normalize(this);
		public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v / v.magnitude : zero;
		public static float Angle(Vector3 from, Vector3 to)
		{
			float lengths = from.magnitude * to.magnitude;
			if (lengths < 1e-15f) return 0;
			return MathF.Acos(Math.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / lengths, -1, 1)) * 180 / MathF.PI;
		}
		internal N.Vector3 N => new N.Vector3(x, y, z);
		internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
	}

	public record struct Vector2(float x, float y);

	public struct Quaternion
	{
		N.Quaternion m_q;
		Quaternion(N.Quaternion q) { m_q = q; }
		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.m_q * b.m_q);
		public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(N.Vector3.Transform(v.N, q.m_q));
		public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.m_q));
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.m_q, b.m_q, Mathf.Clamp01(t)));
		const float c_fRad = MathF.PI / 180;

		// Unity's order: Z first, then X, then Y, which is System.Numerics' roll, pitch, yaw.
		internal static Quaternion Euler(Vector3 degrees) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(degrees.y * c_fRad, degrees.x * c_fRad, degrees.z * c_fRad));

		public Vector3 eulerAngles
		{
			get
			{
				N.Quaternion q = m_q;
				float x = MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
				float y = MathF.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y));
				float z = MathF.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z));
				return new Vector3(Degrees(x), Degrees(y), Degrees(z));
			}
			set => m_q = Euler(value).m_q;
		}

		static float Degrees(float radians) => ((radians / c_fRad) % 360 + 360) % 360;

		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			return Euler(new Vector3(MathF.Asin(-f.y) / c_fRad, MathF.Atan2(f.x, f.z) / c_fRad, 0));
		}
	}

	public static class Mathf
	{
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static int Max(int a, int b) => Math.Max(a, b);
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is a fixed 1024×768, unlike Unity, which reports the actual window size.
		/// </summary>
		public const int width = 1024, height = 768;
	}

	public static class Application
	{
		// One folder a program, as Unity keeps one a product.
		public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-" + Assembly.GetEntryAssembly().GetName().Name)).FullName;
	}

	public record struct Rect(float x, float y, float width, float height);
	public record struct Color(float r, float g, float b, float a);

	public record WaitForSeconds(float seconds);

	public record struct Keyframe(float time, float value);

	public class AnimationCurve
	{
		Keyframe[] m_keys;
		public AnimationCurve(params Keyframe[] keys) { m_keys = keys; }
		public float Evaluate(float time)
		{
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
				if (time <= m_keys[i].time)
					return Mathf.Lerp(m_keys[i - 1].value, m_keys[i].value, (time - m_keys[i - 1].time) / (m_keys[i].time - m_keys[i - 1].time));
			return m_keys[m_keys.Length - 1].value;
		}
	}

	public class Animation : Component
	{
		public float length = 1;
		float m_fEnd = float.MinValue;
		public bool isPlaying => Time.time < m_fEnd;
		public void Play() { m_fEnd = Time.time + length; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		float m_fVolume = 1;
		public AudioClip clip;
		public float volume { get => m_fVolume; set => m_fVolume = Mathf.Clamp01(value); }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true here until Stop, whereas in Unity it turns false when the clip
		/// ends. PlayOneShot plays and records nothing.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public void Emit() { }
	}

	public class Collider : Component { }

	public record Collision(GameObject gameObject, Vector3 relativeVelocity);

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void MovePosition(Vector3 position) { this.position = position; }
		public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
	}

	public class Camera : Component
	{
		public static Camera main { get; private set; }
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5;
		/// <summary>
		/// The first Camera constructed becomes main, unlike Unity, which returns the enabled
		/// camera tagged MainCamera.
		/// </summary>
		public Camera() { main ??= this; }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float width = rect.width * Screen.width, height = rect.height * Screen.height;
			// This stub always uses an orthographic projection, whatever the camera's settings; in
			// Unity a camera is perspective unless set to orthographic.
			return new Vector3(rect.x * Screen.width + (local.x / (orthographicSize * width / height) + 1) / 2 * width,
				rect.y * Screen.height + (local.y / orthographicSize + 1) / 2 * height, local.z);
		}
	}

	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

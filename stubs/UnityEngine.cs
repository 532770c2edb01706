// Stand-in for the Unity engine: only what the scripts, the other stand-ins and the example call.
// EngineLoop is this stand-in's own: the example and the tests call EngineLoop.Frame() where Unity would run a frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;
		public override string ToString() => name;

		public static void Destroy(Object obj)
		{
			// Destruction happens at once here, whereas Unity waits until the end of the frame. A
			// destroyed Component only gets its flag set, with no OnDisable, no OnDestroy and no
			// removal from its GameObject, all of which Unity does.
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
				go.transform.parent = null;
				foreach (Component c in go.components) EngineLoop.Call(c, "OnDisable");
				foreach (Component c in go.components) EngineLoop.Call(c, "OnDestroy");
				foreach (Component c in go.components) c.destroyed = true;
			}
			obj.destroyed = true;
		}
	}

	public class ScriptableObject : Object { }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			components.Add(component);
			if (component is MonoBehaviour behaviour) EngineLoop.behaviours.Add(behaviour);
			EngineLoop.Call(component, "Awake");
			EngineLoop.Call(component, "OnEnable");
			return component;
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() where T : class =>
			GetComponent<T>() ?? transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() where T : class => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component
	{
		Transform parentTransform;
		public readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			if (coroutine.Step()) EngineLoop.coroutines.Add(coroutine);
			return coroutine;
		}

		public void StopCoroutine(Coroutine coroutine) => coroutine.stopped = true;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool stopped;

		/// <summary>
		/// The yielded value is never read, so each yield resumes on the next frame whatever it
		/// returns; Unity waits on values such as WaitForSeconds or another Coroutine.
		/// </summary>
		internal bool Step() => !stopped && owner && routine.MoveNext();
	}

	public static class EngineLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		// One frame: time moves on, new behaviours start, every behaviour updates, coroutines step.
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			behaviours.RemoveAll(b => !b);
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started).ToArray())
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray()) if (!c.Step()) coroutines.Remove(c);
		}

		internal static void Call(object target, string method)
		{
			for (System.Type type = target.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (m == null) continue;
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Fixed at 0.02 here, so 50 frames make one second of Time.time; in Unity, deltaTime is
		/// the measured length of the previous frame.
		/// </summary>
		public static float deltaTime = 0.02f;
	}

	public static class Application
	{
		public static bool isPlaying => true;
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Log("Warning: " + string.Format(format, args));
		public static void LogError(object message) => Log("Error: " + message);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) => new Vector3(
			Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime),
			Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime),
			Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public static class Mathf
	{
		// A critically damped spring that reaches the target in about smoothTime.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			// Unlike Unity's version, this has no maxSpeed clamp and no check that stops the
			// result from overshooting the target.
			float omega = 2f / smoothTime, x = omega * Time.deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target, temp = (currentVelocity + omega * change) * Time.deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			return target + (change + temp) * exp;
		}

		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime) =>
			SmoothDamp(current, current + ((target - current) % 360f + 540f) % 360f - 180f, ref currentVelocity, smoothTime);
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static object FromJson(string json, System.Type type) => JsonSerializer.Deserialize(json, type, options);
	}

	public enum HumanBodyBones { Chest }

	public class Animator : Component
	{
		readonly Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();

		public Transform GetBoneTransform(HumanBodyBones bone)
		{
			// Any bone is created on its first request as a new child object; Unity returns the
			// rig's existing bone, or null when the Animator is not humanoid.
			if (!bones.TryGetValue(bone, out Transform t))
			{
				bones[bone] = t = new GameObject(bone.ToString()).transform;
				t.parent = transform;
			}
			return t;
		}
	}

	public class RequireComponent : System.Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent adds no required component, whereas Unity adds it
		/// first.
		/// </summary>
		public RequireComponent(System.Type type) { }
	}

	public class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		System.Action<T0> listeners;

		public void AddListener(System.Action<T0> call) => listeners += call;
		public void RemoveListener(System.Action<T0> call) => listeners -= call;
		public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
	}

	public class UnityEvent<T0, T1>
	{
		System.Action<T0, T1> listeners;

		public void AddListener(System.Action<T0, T1> call) => listeners += call;
		public void RemoveListener(System.Action<T0, T1> call) => listeners -= call;
		public void Invoke(T0 arg0, T1 arg1) => listeners?.Invoke(arg0, arg1);
	}
}

// Stand-in for the Unity engine (UnityEngine.dll), not Unity itself: the object model that the TalriNix
// SDK calls (GameObject, components, coroutines) and EngineLoop, which plays the engine's part: Awake and
// OnEnable on AddComponent, Start before the first Update, Update, coroutines, OnGUI, end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static void Destroy(Object obj)
		{
			EngineLoop.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public void SendMessage(string methodName, object value)
		{
			gameObject.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component
	{
		bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if(enabled_ == value)
					return;
				enabled_ = value;
				EngineLoop.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)EngineLoop.Find(GetType(), methodName).Invoke(this, null));
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingFor;
	}

	public class WaitForEndOfFrame
	{
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.name = name;
			component.gameObject = this;
			components.Add(component);
			EngineLoop.Added(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SendMessage(string methodName, object value)
		{
			foreach(Component component in components.ToArray())
				EngineLoop.Call(component, methodName, value);
		}

		public static GameObject Find(string name)
		{
			return EngineLoop.objects.Find(o => o.name == name);
		}
	}

	/// <summary>The engine's part: frames over the scene's GameObjects.</summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> notStarted = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static int frameCount { get; private set; }

		/// <summary>Runs frames of <paramref name="deltaTime"/> seconds in real time for <paramref name="seconds"/>.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 30)
		{
			for(float t = 0; t < seconds; t += deltaTime)
			{
				Frame(deltaTime);
				Thread.Sleep((int)(deltaTime * 1000));
			}
		}

		/// <summary>One frame: Start, Update, coroutines, OnGUI, end of frame.</summary>
		public static void Frame(float deltaTime = 1f / 30)
		{
			Time.deltaTime = deltaTime;
			frameCount++;
			foreach(Behaviour behaviour in notStarted.ToArray())
			{
				notStarted.Remove(behaviour);
				Call(behaviour, "Start");
			}
			foreach(Behaviour behaviour in Live())
				Call(behaviour, "Update");
			Resume(c => !(c.waitingFor is WaitForEndOfFrame) && (!(c.waitingFor is WWW) || ((WWW)c.waitingFor).isDone));
			GUI.BeginFrame();
			foreach(Behaviour behaviour in Live())
				Call(behaviour, "OnGUI");
			GUI.EndFrame();
			Resume(c => c.waitingFor is WaitForEndOfFrame);
		}

		/// <summary>Destroys every GameObject of the scene.</summary>
		public static void Reset()
		{
			foreach(GameObject gameObject in objects.ToArray())
				Destroy(gameObject);
			coroutines.Clear();
			notStarted.Clear();
		}

		static IEnumerable<Behaviour> Live()
		{
			return objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<Behaviour>()
				.Where(b => b.enabled && !b.destroyed && !notStarted.Contains(b));
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach(Coroutine coroutine in coroutines.ToArray())
				if(ready(coroutine))
				{
					coroutines.Remove(coroutine);
					Step(coroutine);
				}
		}

		static void Step(Coroutine coroutine)
		{
			try
			{
				if(!coroutine.routine.MoveNext())
					return;
			}
			catch(Exception e)
			{
				Debug.LogError(e.ToString());
				return;
			}
			coroutine.waitingFor = coroutine.routine.Current;
			coroutines.Add(coroutine);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
			Step(coroutine);
			return coroutine;
		}

		internal static void Added(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			Call(component, "Awake");
			if(behaviour == null || component.destroyed)
				return;
			if(behaviour.enabled)
				Call(component, "OnEnable");
			notStarted.Add(behaviour);
		}

		internal static void Destroy(Object obj)
		{
			if(obj == null || obj.destroyed)
				return;
			obj.destroyed = true;
			GameObject gameObject = obj as GameObject;
			if(gameObject != null)
			{
				foreach(Component component in gameObject.components.ToArray())
					Destroy(component);
				objects.Remove(gameObject);
				return;
			}
			Component destroyed = (Component)obj;
			if(destroyed is Behaviour && ((Behaviour)destroyed).enabled)
				Call(destroyed, "OnDisable");
			Call(destroyed, "OnDestroy");
			destroyed.gameObject.components.Remove(destroyed);
			notStarted.Remove(destroyed as Behaviour);
			coroutines.RemoveAll(c => c.owner == destroyed);
		}

		internal static MethodInfo Find(Type type, string methodName)
		{
			for(; type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if(method != null)
					return method;
			}
			return null;
		}

		/// <summary>Sends a message to a component, as the engine does: a missing method is no error.</summary>
		internal static void Call(Component component, string methodName, params object[] args)
		{
			MethodInfo method = Find(component.GetType(), methodName);
			if(method == null)
				return;
			try
			{
				object result = method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
				if(result is IEnumerator)
					StartCoroutine((MonoBehaviour)component, (IEnumerator)result);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}
	}
}

// Stand-in for the Unity engine, which can't be had here: only the members that the plug-in
// calls, and a small frame loop (Engine) that the example and the tests drive in place of the
// game's own. It renders nothing: each GUI control drawn in a frame becomes a line of text.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null;

        // Nothing is unloaded here, so every object already outlives scene loads.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => Engine.behaviours.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; } = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        // As in Unity, a MonoBehaviour's Awake runs at once.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get => gameObject?.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The game's frame loop, driven by the host part: each frame advances the clock, starts new
    /// behaviours, calls Update, steps the coroutines that are due, then draws OnGUI into Screen.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<IEnumerator, float> coroutines = new Dictionary<IEnumerator, float>();
        internal static KeyCode pressed;
        internal static string clicked;

        public static float Time { get; private set; }

        // The lines drawn by OnGUI in the last frame.
        public static List<string> Screen { get; } = new List<string>();

        // Plays a frame of the given seconds, with the key pressed and the control (by its text) clicked.
        public static void Frame(float seconds, KeyCode key = KeyCode.None, string click = null)
        {
            Time += seconds;
            pressed = key;
            clicked = click;
            MonoBehaviour[] frame = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in frame)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (var (routine, resumeAt) in coroutines.ToArray())
            {
                if (resumeAt <= Time) Step(routine);
            }
            Screen.Clear();
            foreach (MonoBehaviour behaviour in frame) Call(behaviour, "OnGUI");
            pressed = KeyCode.None;
            clicked = null;
        }

        // Drops every behaviour and coroutine, as quitting the game does.
        public static void Reset()
        {
            behaviours.Clear();
            coroutines.Clear();
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        // Runs a coroutine to its next yield; a WaitForSeconds puts it off until the clock passes it.
        internal static void Step(IEnumerator routine)
        {
            if (!routine.MoveNext()) coroutines.Remove(routine);
            else coroutines[routine] = Time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            behaviour.GetType().GetMethod(method, flags)?.Invoke(behaviour, null);
        }
    }

    public enum KeyCode
    {
        None = 0,
        F1 = 282
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == Engine.pressed;
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            Engine.Screen.Add($"[window] {text}");
            func(id);
            return screenRect;
        }

        public static void Label(string text) => Engine.Screen.Add(text);

        public static bool Toggle(bool value, string text)
        {
            Engine.Screen.Add($"[{(value ? "x" : " ")}] {text}");
            return text == Engine.clicked ? !value : value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            Engine.Screen.Add($"[slider {leftValue}-{rightValue}] {value}");
            return value;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            Engine.Screen.Add("[scroll]");
            return scrollPosition;
        }

        public static void EndScrollView() => Engine.Screen.Add("[/scroll]");
    }

    // Named by Plugin.cs's usings only.
    public class GraphicsBuffer { }
}

namespace UnityEngine.SceneManagement
{
    // Named by Plugin.cs's usings only.
    public static class SceneManager { }
}

// Stands in for the engine: the frame loop that a host drives, and the engine's static services.
// PlayerPrefs are kept in PlayerPrefs.txt in the working directory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: it presses keys and runs frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();

        /// <summary>
        /// The key counts as pressed during the next frame.
        /// </summary>
        public static void Press(KeyCode key) => Input.pressed.Add(key);

        /// <summary>
        /// Starts, Updates, coroutines, physics, destroys; then the pressed keys are released.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(b => !b.started && b.awoken && b.enabled).ToList()).Count > 0)
                foreach (var behaviour in starting)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (var behaviour in Behaviours())
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())
                    coroutines.Remove(coroutine);
            // Physics takes one step per frame with that frame's deltaTime, after Update; Unity
            // steps physics at a fixed timestep before Update.
            Physics.Step(deltaTime);
            for (int i = 0; i < destroyQueue.Count; i++)
                DestroyNow(destroyQueue[i]);
            destroyQueue.Clear();
            Input.pressed.Clear();
        }

        static List<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().ToList();

        static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed)
                return;
            foreach (var child in gameObject.transform.children.ToList())
                DestroyNow(child.gameObject);
            foreach (var component in gameObject.components)
            {
                if (component is MonoBehaviour { awoken: true } behaviour)
                    Call(behaviour, "OnDestroy");
                component.destroyed = true;
            }
            gameObject.destroyed = true;
            gameObject.transform.Attach(null);
            GameObject.all.Remove(gameObject);
        }

        /// <summary>
        /// Calls a behaviour's message method by name, if it has one; an exception is logged, as
        /// the engine does, and the frame goes on.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, Methods);
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message}");
                }
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only two keys are defined here, unlike Unity's KeyCode, which names every key.
    /// </summary>
    public enum KeyCode
    {
        R,
        S
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static readonly Dictionary<string, int> values = File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Each SetInt rewrites the whole file, whereas Unity holds changes until
            // PlayerPrefs.Save or quit.
            File.WriteAllLines(FileName, values.Select(pair => $"{pair.Key}={pair.Value}"));
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// From min up to, but not including, max.
        /// </summary>
        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }

    public static class Application
    {
        /// <summary>
        /// Setting this changes nothing here, since the host runs frames; Unity paces frames by it.
        /// </summary>
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

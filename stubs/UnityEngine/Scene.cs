// Stands in for the Unity engine: a plain replacement, written from what the scripts call, that
// lets them run. The running scene and its frame loop, time, coroutine waits, the log and
// Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The running scene: each frame starts new scripts, updates them, resumes coroutines, moves the
    /// rigidbodies, sends trigger messages and then destroys what is due.
    /// </summary>
    public static class Scene
    {
        internal const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject target, float at)> doomed = new List<(GameObject, float)>();
        private static List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        // Runs the scene for the given scene seconds, one frame a step.
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
            {
                Frame();
                Time.time += Time.deltaTime;
            }
        }

        // Empties the scene, its assets and its clock.
        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            contacts.Clear();
            Resources.assets.Clear();
            Time.time = 0f;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        private static void Frame()
        {
            MonoBehaviour[] behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Send(behaviour, "Update");
            }

            foreach (Routine routine in routines.ToArray())
            {
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.resumeAt <= Time.time)
                {
                    Step(routine);
                }
            }

            foreach (Rigidbody2D body in objects.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            Touch();

            foreach ((GameObject target, float at) in doomed.Where(d => d.at <= Time.time).ToArray())
            {
                doomed.Remove((target, at));
                if (objects.Remove(target))
                {
                    Collider2D gone = target.GetComponent<Collider2D>();
                    foreach ((Collider2D a, Collider2D b) in contacts.Where(c => c.Item1 == gone || c.Item2 == gone).ToArray())
                    {
                        contacts.Remove((a, b));
                        Send(a == gone ? b.gameObject : a.gameObject, "OnTriggerExit2D", gone);
                    }
                    target.destroyed = true;
                    target.components.ForEach(c => c.destroyed = true);
                }
            }
        }

        // Sends OnTriggerEnter2D to both colliders when two circles start to overlap and
        // OnTriggerExit2D when they stop.
        private static void Touch()
        {
            Collider2D[] colliders = objects.Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToArray();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    bool touching = Vector2.Distance(a.transform.position, b.transform.position) <= a.radius * a.transform.localScale.x + b.radius * b.transform.localScale.x;
                    if (touching == contacts.Contains((a, b)))
                    {
                        continue;
                    }
                    string message = touching ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                    if (touching)
                    {
                        contacts.Add((a, b));
                    }
                    else
                    {
                        contacts.Remove((a, b));
                    }
                    Send(a.gameObject, message, b);
                    Send(b.gameObject, message, a);
                }
            }
        }

        private static void Send(GameObject target, string message, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>())
            {
                Send(behaviour, message, other);
            }
        }

        // Calls a script's method by name; as in the engine, what it throws is logged and the scene
        // goes on.
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            try
            {
                behaviour.GetType().GetMethod(message, Members)?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Runs a coroutine up to its next yield.
        private static void Step(Routine routine)
        {
            try
            {
                if (routine.body.MoveNext())
                {
                    routine.resumeAt = Time.time + ((WaitForSeconds)routine.body.Current).seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.InnerException ?? e);
            }
            routines.Remove(routine);
        }
    }

    /// <summary>
    /// Scene time, which moves at a fixed step of 1/64 second a frame.
    /// </summary>
    public static class Time
    {
        public const float deltaTime = 1f / 64;

        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Prints each line with the scene time.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Print("", message);
        }

        public static void LogWarning(object message)
        {
            Print("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Print("Error: ", message);
        }

        private static void Print(string level, object message)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}] {1}{2}", Time.time, level, message));
        }
    }

    /// <summary>
    /// The assets that the start registers under a path.
    /// </summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return assets.TryGetValue(path, out Object asset) ? asset as T : null;
        }
    }
}

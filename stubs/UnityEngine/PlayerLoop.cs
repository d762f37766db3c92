// Stand-in for the Unity engine (UnityEngine): the player loop, which its host (the example or a
// test) runs a frame at a time, coroutines, and the engine's static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: runs frames and holds what the host puts in (resources) or
    /// reads back (a quit, an opened URL; the loaded level is Application.loadedLevelName).
    /// </summary>
    public static class EngineHost
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        private static List<Routine> s_Routines = new List<Routine>();
        internal static string s_PendingLevel;
        public static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        public static bool quit;
        public static string openedURL;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle = new Coroutine();
            public object wait;
            public int frame;
            public float until;
        }

        /// <summary>
        /// One frame: Start where it is due, Update, the coroutines, those waiting for the end of
        /// the frame, then a level load that was asked for.
        /// </summary>
        public static void Frame()
        {
            // Only Start and Update are sent, and coroutines resumed; Unity also calls
            // FixedUpdate, LateUpdate and OnGUI each frame, and none of these exist here.
            Time.frameCount++;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.enabled)
                        {
                            live.Add(b);
                        }
                    }
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (!b.m_Started && b)
                {
                    b.m_Started = true;
                    Send(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "Update", null);
                }
            }
            Resume(false);
            Resume(true);
            if (s_PendingLevel != null)
            {
                foreach (GameObject go in s_Objects)
                {
                    go.DestroyNow();
                }
                s_Objects.Clear();
                s_Routines.Clear();
                Application.loadedLevelName = s_PendingLevel;
                s_PendingLevel = null;
            }
        }

        /// <summary>
        /// Calls the target's method of that name, public or private, with the value where it takes
        /// one parameter; an IEnumerator that it returns runs as a coroutine. False where there is
        /// no such method. An exception is logged, as the engine does.
        /// </summary>
        internal static bool Send(Component target, string methodName, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name != methodName || count > 1)
                    {
                        continue;
                    }
                    try
                    {
                        IEnumerator routine = m.Invoke(target, count == 0 ? null : new object[] { value }) as IEnumerator;
                        if (routine != null)
                        {
                            StartCoroutine((MonoBehaviour)target, routine);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.InnerException ?? e);
                    }
                    return true;
                }
            }
            return false;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine();
            r.owner = owner;
            r.body = body;
            Step(r);
            if (!r.handle.m_Done)
            {
                s_Routines.Add(r);
            }
            return r.handle;
        }

        private static void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                {
                    r.handle.m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                r.handle.m_Done = true;
                return;
            }
            r.wait = r.body.Current;
            r.frame = Time.frameCount;
            WaitForSeconds seconds = r.wait as WaitForSeconds;
            if (seconds != null)
            {
                r.until = Time.time + seconds.m_Seconds;
            }
        }

        private static bool Ready(Routine r, bool endOfFrame)
        {
            if (r.wait is WaitForEndOfFrame || endOfFrame)
            {
                return r.wait is WaitForEndOfFrame && endOfFrame;
            }
            if (r.wait is WaitForSeconds)
            {
                return Time.time >= r.until;
            }
            if (r.wait is Coroutine)
            {
                return ((Coroutine)r.wait).m_Done;
            }
            if (r.wait is WWW)
            {
                return ((WWW)r.wait).isDone;
            }
            // null, 0 or anything else: the next frame.
            return Time.frameCount > r.frame;
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                // Only a destroyed owner ends a routine here; Unity also stops a behaviour's
                // coroutines when its GameObject is deactivated.
                if (!r.owner)
                {
                    s_Routines.Remove(r);
                }
                else if (Ready(r, endOfFrame))
                {
                    Step(r);
                    if (r.handle.m_Done)
                    {
                        s_Routines.Remove(r);
                    }
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class Time
    {
        private static Stopwatch s_Clock = Stopwatch.StartNew();
        internal static int frameCount;

        public static float time { get; internal set; }

        public static float deltaTime
        {
            // Fixed at a sixtieth of a second, so Time.time grows by that much per Frame call;
            // Unity measures the real time between frames.
            get { return 1f / 60f; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }
    }

    public class Application
    {
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
        public static string dataPath { get; set; }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }

        public static RuntimePlatform platform
        {
            // Always Android here, whatever the host runs on; Unity reports the actual platform.
            get { return RuntimePlatform.Android; }
        }

        /// <summary>
        /// The scene's objects go at the end of the frame, as the engine loads a level then.
        /// </summary>
        public static void LoadLevel(string name)
        {
            // The next Frame destroys every object, but no objects of the new level are created;
            // Unity would load that scene's contents.
            EngineHost.s_PendingLevel = name;
        }

        public static void Quit()
        {
            // Quit and OpenURL only record the request for the host to read; Unity actually quits
            // the player or opens the address.
            EngineHost.quit = true;
        }

        public static void OpenURL(string url)
        {
            EngineHost.openedURL = url;
        }
    }

    public class Screen
    {
        /// <summary>
        /// These start at 0 and the host may set them; Unity's width and height report the real
        /// screen size and cannot be set.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class PlayerPrefs
    {
        /// <summary>
        /// Preferences live only in memory for this process; Unity saves them to disk so they
        /// outlast a restart.
        /// </summary>
        private static Dictionary<string, object> s_Prefs = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return s_Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            s_Prefs.Remove(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return s_Prefs.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            s_Prefs[key] = value;
        }

        public static string GetString(string key)
        {
            object value;
            return s_Prefs.TryGetValue(key, out value) ? value as string ?? string.Empty : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            s_Prefs[key] = value;
        }
    }

    public class Resources
    {
        public static Object Load(string path)
        {
            Object found;
            EngineHost.resources.TryGetValue(path, out found);
            return found;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }
    }
}

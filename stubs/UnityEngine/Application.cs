// Stand-in for the Unity engine: Application (scene loading through Engine's registry), Time (simulated),
// Debug (stdout), Screen, QualitySettings, yield instructions, Resources (.json and .txt files under
// <app folder>/Resources, prefabs from Engine's registry, nothing else) and PlayerPrefs (a file in the working folder).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string loadedLevelName
        {
            get { return Engine.loadedLevel; }
        }

        public static NetworkReachability internetReachability
        {
            // Always reachable in this stub, while Unity reports the device's actual network
            // state.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            if (!Engine.HasScene(name))
                return null;
            var op = new AsyncOperation(name);
            Engine.AddWait(op);
            return op;
        }

        public static void Quit()
        {
            Engine.Quitting = true;
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return Engine.time; }
        }

        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float smoothDeltaTime
        {
            // The same as deltaTime here, while Unity smooths the value over recent frames.
            get { return Engine.FrameTime; }
        }

        // No time runs outside frames here, so this is the simulated time too.
        public static float realtimeSinceStartup
        {
            get { return Engine.time; }
        }

        public static int frameCount
        {
            get { return Engine.frameCount; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 in this stub, while Unity gives the actual screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    // A level loading in the background: progress climbs to 0.9 over a few frames and stops there while
    // allowSceneActivation is false; then the level is loaded at the end of a frame and isDone turns true.
    public class AsyncOperation
    {
        internal readonly string level;
        float progressValue;
        bool done;

        internal AsyncOperation(string level)
        {
            this.level = level;
            allowSceneActivation = true;
        }

        public bool allowSceneActivation { get; set; }

        public float progress
        {
            get { return progressValue; }
        }

        public bool isDone
        {
            get { return done; }
        }

        internal void Advance()
        {
            if (!done)
                progressValue = Math.Min(0.9f, progressValue + 0.3f);
        }

        internal bool ReadyToActivate
        {
            get { return !done && progressValue >= 0.9f && allowSceneActivation; }
        }

        internal void Activated()
        {
            progressValue = 1f;
            done = true;
        }
    }

    public class TextAsset : Object
    {
        internal string content;

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab = Engine.LoadPrefab(path);
            if (prefab != null)
                return prefab;
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                    return new TextAsset { name = Path.GetFileName(path), content = File.ReadAllText(file) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        /// <summary>
        /// Empty in this stub, so nothing is unloaded.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    // Kept in PlayerPrefs.txt in the working folder, one "key<TAB>value" a line (escaped), written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reset()
        {
            values = null;
        }

        static void Write()
        {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static string GetString(string key)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
            // Saved to the file on every call here, whereas Unity writes PlayerPrefs to disk only
            // on PlayerPrefs.Save or when the application quits.
            Write();
        }
    }
}

// Stand-in for the game engine (UnityEngine): application, screen, time, input, quality and device
// figures, logging and resources. Settings come from PUZZLE_DATA_PATH and PUZZLE_OFFLINE; the
// player sets the clock and the input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English,
        German,
        Vietnamese,
        French,
        Unknown
    }

    public enum KeyCode
    {
        None,
        Escape,
        Return,
        Space
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;

        public Touch(int fingerId, TouchPhase phase, float x, float y)
        {
            this.fingerId = fingerId;
            this.phase = phase;
            position = new Vector2(x, y);
            deltaPosition = Vector2.zero;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>The player's language; English unless a test sets another.</summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>The folder named by PUZZLE_DATA_PATH, made when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PUZZLE_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "puzzle-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>No network when PUZZLE_OFFLINE is 1.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("PUZZLE_OFFLINE") == "1"
                    ? NetworkReachability.NotReachable
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Debug.Log("Application.LoadLevel: " + name);
            Player.RequestScene(name);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Player.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            Player.OpenedUrls.Add(url);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }

        static Screen()
        {
            width = 1280;
            height = 800;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime;
            time += frameTime;
            // This advances with the frame clock, not the real clock that the engine reads.
            realtimeSinceStartup += frameTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = 0;
            time = 0;
            realtimeSinceStartup = 0;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static bool MouseHeld;
        internal static bool MouseDownThisFrame;
        internal static bool MouseUpThisFrame;
        internal static float ScrollDelta;
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button (0) is tracked, so buttons 1 and 2 always give false here,
            // unlike the engine.
            return button == 0 && MouseDownThisFrame;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && MouseHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && MouseUpThisFrame;
        }

        /// <summary>"Mouse ScrollWheel" gives this frame's scroll; other axes stay 0.</summary>
        public static float GetAxis(string axisName)
        {
            // The engine throws for an axis name not set up in its input settings and gives real
            // values for axes such as Horizontal. Here every other name gives 0.
            return axisName == "Mouse ScrollWheel" ? ScrollDelta : 0;
        }

        internal static void SetTouches(Touch[] touches)
        {
            for (var i = 0; i < touches.Length; i++)
            {
                var last = _touches.Where(t => t.fingerId == touches[i].fingerId).ToArray();
                if (last.Length > 0)
                {
                    touches[i].deltaPosition = touches[i].position - last[0].position;
                }
            }
            _touches = touches;
        }

        /// <summary>After a frame, lifted fingers are gone and the others hold still.</summary>
        internal static void EndFrame()
        {
            KeysDown.Clear();
            MouseDownThisFrame = false;
            MouseUpThisFrame = false;
            ScrollDelta = 0;
            _touches = _touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => new Touch(t.fingerId, TouchPhase.Stationary, t.position.x, t.position.y)).ToArray();
        }

        internal static void Reset()
        {
            EndFrame();
            MouseHeld = false;
            mousePosition = Vector3.zero;
            _touches = new Touch[0];
        }
    }

    public static class QualitySettings
    {
        private static int _level = 3;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }

    /// <summary>The device's figures; tests set them to stand for another device.</summary>
    public static class SystemInfo
    {
        public static int graphicsPixelFillrate = -1;
        public static int graphicsShaderLevel = 30;
        public static int graphicsMemorySize = 1024;
        public static int processorCount = 4;
    }

    /// <summary>Each log is one line on standard output.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        private static void Write(object message)
        {
            Console.WriteLine(Convert.ToString(message).Replace("\r", "").Replace("\n", " | "));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            // This is always true at once. In the engine, an unload finishes over later frames and
            // isDone turns true only then.
            get { return true; }
        }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}

// Stand-in for the Unity engine (no rendering): Time, Application, Input, Screen, Debug and Random.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDeltaTime;
		internal static float s_fixedDeltaTime = Engine.frameStep, s_timeScale = 1f;
		internal static int s_frameCount;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		// The game time of one FixedUpdate: one per frame, as long as the frame's deltaTime.
		public static float fixedDeltaTime { get { return s_fixedDeltaTime; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max(0f, value); } }
		public static int frameCount { get { return s_frameCount; } }

		static double s_timeSum, s_unscaledSum;     // summed in double so long runs don't drift

		internal static void Advance(float step)
		{
			s_frameCount++;
			s_unscaledDeltaTime = step;
			s_unscaledSum += step;
			s_unscaledTime = (float)s_unscaledSum;
			s_deltaTime = step * s_timeScale;
			s_timeSum += s_deltaTime;
			s_time = (float)s_timeSum;
			if (s_deltaTime > 0f) s_fixedDeltaTime = s_deltaTime;
		}

		internal static void Reset()
		{
			s_timeSum = s_unscaledSum = 0.0;
			s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = 0f;
			s_fixedDeltaTime = Engine.frameStep;
			s_timeScale = 1f;
			s_frameCount = 0;
		}
	}

	public sealed class Application
	{
		public static string persistentDataPath { get { return Engine.dataPath; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }

		// The scene is built during the next Engine.Frame; null (and an error) for an unknown scene.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.QueueLoad(levelName); }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position, m_PositionDelta;
		TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	// Mouse only: what Engine.SetMouse gave, seen from the next frame on.
	public sealed class Input
	{
		static Vector2 s_nextPos;
		static bool s_nextDown, s_down, s_wasDown;
		static Vector3 s_pos;
		static readonly Touch[] s_noTouches = new Touch[0];

		internal static void Set(Vector2 pos, bool down)
		{
			s_nextPos = pos;
			s_nextDown = down;
		}

		internal static void NextFrame()
		{
			s_wasDown = s_down;
			s_down = s_nextDown;
			s_pos = new Vector3(s_nextPos.x, s_nextPos.y, 0f);
		}

		internal static void Reset()
		{
			s_nextPos = Vector2.zero;
			s_pos = Vector3.zero;
			s_nextDown = s_down = s_wasDown = false;
		}

		public static Vector3 mousePosition { get { return s_pos; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down && !s_wasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_down && s_wasDown; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return s_noTouches; } }
	}

	public sealed class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout { set { } }
	}

	// Every line goes to Console.Out and to Engine.log (warnings and errors prefixed).
	public sealed class Debug
	{
		public static void Log(object message) { Engine.Write(LogType.Log, message); }
		public static void LogWarning(object message) { Engine.Write(LogType.Warning, message); }
		public static void LogError(object message) { Engine.Write(LogType.Error, message); }

		public static void LogException(Exception exception)
		{
			Engine.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
		}

		// Nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		// Pauses the editor in Unity; there is no editor here.
		public static void Break() { }
	}

	public sealed class Random
	{
		static int s_seed;
		static System.Random s_rng = new System.Random(0);

		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_rng = new System.Random(value); }
		}

		// max inclusive
		public static float Range(float min, float max) { return min + (max - min) * (float)s_rng.NextDouble(); }

		// max exclusive
		public static int Range(int min, int max) { return min >= max ? min : s_rng.Next(min, max); }
	}
}

// Stand-in for UnityEngine.Time / Debug / Application / LogType / Screen / QualitySettings (headless), fed by EngineHost.
namespace UnityEngine
{
	public static class Time
	{
		internal static double EngineTime, EngineRealtime;
		internal static float EngineScale = 1f;

		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)EngineTime; } }
		public static float timeScale { get { return EngineScale; } set { EngineScale = value; } }
		public static float realtimeSinceStartup { get { return (float)EngineRealtime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineLoop.Log(message != null ? message.ToString() : "Null", "", LogType.Log); }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback EngineLogHandler;
		internal static int EngineLevelToLoad = -1;

		public static bool isEditor { get { return EngineHost.IsEditor; } }
		public static string absoluteURL { get { return EngineHost.AbsoluteURL; } }
		public static void ExternalCall(string functionName, params object[] args) { EngineHost.ExternalCall?.Invoke(functionName, args); }
		/// <summary>
		/// Only records the index; Unity itself loads that level.
		/// </summary>
		public static void LoadLevel(int index) { EngineLevelToLoad = index; }
		public static void RegisterLogCallback(LogCallback handler) { EngineLogHandler = handler; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 800;
		public static int height { get; internal set; } = 600;
		public static bool showCursor { get; set; } = true;
	}

	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
	}
}

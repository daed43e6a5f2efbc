// Stand-in for UnityEngine.YieldInstruction / Coroutine / WaitForSeconds (headless): handles the scheduler waits on.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour EngineOwner;
		internal IEnumerator EngineRoutine;
		internal object EngineWaitOn;
		internal double EngineWaitUntil;
		internal int EngineStepFrame;
		internal bool EngineDone;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float EngineSeconds;

		public WaitForSeconds(float seconds) { EngineSeconds = seconds; }
	}
}

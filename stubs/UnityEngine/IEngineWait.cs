// Part of the headless stand-in for the Unity engine (not Unity API): a yielded object that the
// coroutine scheduler waits on until EngineDone is true (WWW, AssetBundleRequest).
namespace UnityEngine
{
	internal interface IEngineWait
	{
		bool EngineDone { get; }
	}
}

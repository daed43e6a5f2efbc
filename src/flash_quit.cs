/*
 * Shuts the running game down in stages when this component starts. It calls the host page's
 * unity_hide function, has the downloader delete its objects and destroys every other GameObject.
 * It may then tell the host page that a battle ended, and finally leaves its own object with a
 * console and a black camera. Start is a coroutine whose yields put a frame between stages. MSG
 * later reloads the first scene when the host sends the restart code.
 */
using System.Collections;

[System.Serializable]
public class flash_quit : UnityEngine.MonoBehaviour
{
	public bool dont_call_finish_battle;

	public flash_quit()
	{
		dont_call_finish_battle = false;
	}

	public IEnumerator Start()
	{
		funcs.Print("\tQUIT GAME");
		funcs.SendFlashLog("unity fq start ");
		// Checked before the teardown, since the battle object is destroyed below.
		bool in_battle = false;
		if (UnityEngine.GameObject.Find("battle") != null)
		{
			in_battle = true;
		}
		UnityEngine.Application.ExternalCall("unity_hide");
		yield return null;

		funcs.SendFlashLog("unity fq start 1");
		UnityScript.Lang.UnityRuntimeServices.Invoke(assets.downloader, "DeleteAllObjects", new object[0], typeof(UnityEngine.MonoBehaviour));
		UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
		if (objects != null)
		{
			foreach (UnityEngine.Object obj in objects)
			{
				if (obj != gameObject)
				{
					UnityEngine.Object.Destroy(obj);
				}
			}
		}
		funcs.SendFlashLog("unity fq start 2 " + in_battle + " " + dont_call_finish_battle + " " + @params.SS_SEND_FINISH_BATTLE + " " + @params.SS_FINISH_BATTLE_SHOW_STAT);
		// All three must hold, so quitting outside a battle sends nothing.
		if (in_battle && !dont_call_finish_battle && @params.SS_SEND_FINISH_BATTLE)
		{
			funcs.SendFlashLog("unity fq start 2a");
			if (@params.SS_FINISH_BATTLE_SHOW_STAT)
			{
				UnityEngine.Application.ExternalCall("unity_receive", @params.UR_FINISH_BATTLE);
			}
			else
			{
				UnityEngine.Application.ExternalCall("unity_receive", @params.UR_FINISH_BATTLE_SKIP_STATISTIC);
			}
		}
		yield return null;

		funcs.SendFlashLog("unity fq start 3");
		gameObject.AddComponent("gui_console");
		UnityEngine.Camera camera = (UnityEngine.Camera)gameObject.AddComponent(typeof(UnityEngine.Camera));
		camera.backgroundColor = new UnityEngine.Color(0f, 0f, 0f);
		funcs.SendFlashLog("unity fq start ok");
	}

	public void MSG(string data)
	{
		if (funcs.Part(data, 0, string.Empty) == "msg" && funcs.Part(data, 2, string.Empty) == @params.US_UNITY_RESTART)
		{
			funcs.SendFlashLog("UNITY RESTART");
			funcs.Print("=====================\n\n\t\t\tRESTART GAME \n\n----------------------------------------------");
			// Loads scene 0 afresh, which replaces this object too.
			UnityEngine.Application.LoadLevel(0);
			funcs.SendFlashLog("UNITY RESTART ok");
		}
	}
}

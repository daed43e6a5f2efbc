// Builds the scenes the game starts in, as the engine would load them from the game's scene files:
// the start scene ("core" with the game's page and GUI components, and "camera") and the demo scene.
using UnityEngine;

public static class StartScene
{
	/// <summary>
	/// Component names on "core", in an order in which each group's collector (flash, gui, assets)
	/// wakes after the components it collects.
	/// </summary>
	static readonly string[] coreComponents = {
		"flash_messages", "flash_commands", "flash_controls", "flash_icons", "flash",
		"gui_console", "gui_dialogs", "gui_icons", "gui_cursor", "gui_tooltip", "gui_controlpanel", "gui",
		"assets_downloader", "assets_loader", "assets",
	};

	public static GameObject Build(bool demoScene)
	{
		// Loads the game's assembly so components are found by name.
		System.Type game = typeof(flash_messages);
		GameObject camera = new GameObject("camera");
		camera.AddComponent(typeof(Camera));
		camera.AddComponent("GlowThresholdEffect");
		camera.AddComponent("ColorCorrectionEffect");
		GameObject core = new GameObject("core");
		if (demoScene)
		{
			demo d = (demo)core.AddComponent("demo");
			d.url_assets = "file://stubs/assets/";
			d.loadscreen = Blank();
			d.step2wnd = Blank();
			d.step2skin = new GUISkin();
			d.step2characters = new Texture[] { Blank(), Blank() };
			d.step4wnd = Blank();
			d.step4skin = new GUISkin();
			d.femaleConfig = "2:armor(7#77777);head(0,0,8,152)";
		}
		foreach (string name in coreComponents)
		{
			if (demoScene && name == "gui_controlpanel")
			{
				continue;
			}
			Component c = core.AddComponent(name);
			if (c is gui_dialogs dialogs)
			{
				dialogs.action_forward = new GUIStyle();
				dialogs.action_left = new GUIStyle();
				dialogs.action_right = new GUIStyle();
				dialogs.action_sputnik = new GUIStyle();
				dialogs.backstab_style = new GUIStyle();
				dialogs.fury_button = new GUIStyle();
			}
		}
		return core;
	}

	/// <summary>A blank placeholder for the scene's art.</summary>
	static Texture Blank()
	{
		return new Texture2D(16, 16);
	}
}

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
		GameObject camera = new GameObject("camera");
		camera.AddComponent(typeof(Camera));
		camera.AddComponent("GlowThresholdEffect");
		camera.AddComponent("ColorCorrectionEffect");
		GameObject core = new GameObject("core");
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
		if (demoScene)
		{
			// demo's inspector fields as the demo scene sets them; the rest keep demo's own values.
			// The pictures are blank, sized to the rects demo draws them in. Added after gui_console,
			// its Update hides the console in the frame a middle click shows it.
			demo d = (demo)core.AddComponent("demo");
			d.url_assets = "stubs/assets/";
			d.loadscreen = Blank("loadscreen", 800, 600);
			d.step2wnd = Blank("step2wnd", 480, 360);
			d.step2skin = new GUISkin();
			// male chosen: [0] left, [3] right; female chosen: [1] left, [2] right
			d.step2characters = new Texture[] { Blank("male_on", 117, 116), Blank("male_off", 117, 116), Blank("female_on", 117, 116), Blank("female_off", 117, 116) };
			d.step4wnd = Blank("step4wnd", 480, 360);
			d.step4skin = new GUISkin();
			d.femaleConfig = "2:armor(7#77777);head(0,0,8,152)";
		}
		return core;
	}

	/// <summary>A blank placeholder for the scene's art.</summary>
	static Texture Blank(string name, int width, int height)
	{
		return new Texture2D(width, height) { name = name };
	}
}

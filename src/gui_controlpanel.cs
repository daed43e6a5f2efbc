/*
 * Draws a draggable in-game control panel for editing how a character looks and for running
 * scenario commands on the player, the enemy or their pets. Update opens the panel on Return or
 * Tab once a player exists. It closes the panel on Escape, or whenever the console on the gui
 * component reports it is displayed. OnGUI draws the window through WndShow, which picks
 * WndCustomize or WndScenarios by WndTab. The Opponent and pet toggles change what
 * GetCharacterType returns, and they restart the ScenariosUpdate coroutine that rebuilds
 * scenarios_list. Panel state goes through PlayerPrefs: WndInit and CustomizeInit read it at
 * Start, WndSave writes it when the panel closes or a tab changes, and CustomizeSave writes it
 * after Load. Both panels act by sending one colon-separated string to flash.messages InternalMSG.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class gui_controlpanel : MonoBehaviour
{
	/// <summary>
	/// Gates both drawing in OnGUI and the work in ScenariosUpdate; it is cleared on close and
	/// after every scenario send.
	/// </summary>
	private bool display;
	/// <summary>
	/// Window rectangle, assigned back from GUI.Window each OnGUI so that dragging persists; it is
	/// swapped for a near full-screen rectangle when the panel opens while an inventory object
	/// exists.
	/// </summary>
	private Rect Wnd;
	/// <summary>
	/// One scroll position shared by the Character and Scenarios panels, so switching tabs keeps
	/// the same offset.
	/// </summary>
	private Vector2 WndScroll;
	/// <summary>
	/// Selected top tab: 0 is Character and 1 is Scenarios.
	/// </summary>
	private int WndTab;
	/// <summary>
	/// Tab seen on the previous draw; a mismatch with WndTab triggers a save and a list refresh.
	/// </summary>
	private int WndTabCurrent;
	/// <summary>
	/// True targets the enemy side, false the player side; this drives GetCharacterType, GetPet and
	/// the user id picked by Load.
	/// </summary>
	private bool WndEnemy;
	/// <summary>
	/// Value of WndEnemy on the previous draw, compared to detect a toggle change.
	/// </summary>
	private bool WndEnemyLast;
	private string infoText;
	/// <summary>
	/// When true, GetCharacterType returns a pet type instead of a character type.
	/// </summary>
	private bool pet;
	/// <summary>
	/// Starts opposite to pet, so the first draw without an inventory object counts as a change and
	/// refreshes the list.
	/// </summary>
	private bool petLast;
	/// <summary>
	/// Looked up from the battle object once a main camera exists; retried on each draw until
	/// found.
	/// </summary>
	private battle_camera bcamera;
	/// <summary>
	/// Component fetched by name in Start and used late-bound for console.display and
	/// styleControlpanelList.
	/// </summary>
	private object gui;
	/// <summary>
	/// Maps scenario name to command text, sorted by name; entries from the pet carry a "PET_"
	/// prefix. It stays null until ScenariosUpdate first completes for an existing character.
	/// </summary>
	private System.Collections.SortedList scenarios_list;
	/// <summary>
	/// Scenarios sub-tab: 0 is the filtered List and 1 is the free-text Exec area.
	/// </summary>
	private int scenarios_tab;
	private int scenarios_tab_current;
	/// <summary>
	/// Text typed in the Exec area, persisted under scenarios_command.
	/// </summary>
	private string scenarios_command;
	/// <summary>
	/// Slider index 0 to 5; WndScenarios maps it to a label and ScenariosReaction maps it to the
	/// code that gets sent.
	/// </summary>
	private int scenarios_reaction;
	/// <summary>
	/// Case-sensitive substring matched against list entries; an empty filter shows every entry.
	/// </summary>
	private string scenarios_filter;
	private int maneken_reaction;
	/// <summary>
	/// Each customize_* field holds a string typed as object; it is loaded from PlayerPrefs, edited
	/// through a TextField and cast back to string when saved or compared.
	/// </summary>
	private object customize_model;
	private object customize_pet;
	private object customize_pet_parameters;
	/// <summary>
	/// These three hold the pet offset as text; UpdatePetCoord fills them and the SET buttons send
	/// them.
	/// </summary>
	private string customize_pet_coords_x;
	private string customize_pet_coords_y;
	private string customize_pet_coords_z;
	private string customize_pet_size;
	private object customize_head_hairs;
	private object customize_head_hairs_color;
	private object customize_head_face;
	private object customize_head_face_color;
	private object customize_skincolor;
	private object customize_tattoo_color;
	private object customize_tattoo_head;
	private object customize_tattoo_hand_l;
	private object customize_tattoo_hand_r;
	private object customize_tattoo_torso;
	private object customize_tattoo_pelvis;
	private object customize_tattoo_boots;
	private object customize_set;
	private object customize_weapon;
	private object customize_helm;
	private object customize_hand_l;
	private object customize_hand_r;
	private object customize_torso;
	private object customize_shoulders;
	private object customize_belt;
	private object customize_pelvis;
	private object customize_boots;
	private object customize_eyes;
	private object customize_size;
	private object customize_ghost;
	/// <summary>
	/// When true, the next Character-panel draw copies the pet's current offsets into the
	/// coordinate fields and then clears it; an opponent toggle change and Load set it again.
	/// </summary>
	public bool updatePetCoord;
	public gui_controlpanel()
	{
		display = false;
		Wnd = new Rect(200f, 10f, 245f, 360f);
		WndScroll = Vector2.zero;
		WndTab = 0;
		WndTabCurrent = -1;
		WndEnemy = false;
		// Starts opposite to WndEnemy so the first draw without an inventory object sees a change,
		// unless WndInit loads true from prefs.
		WndEnemyLast = true;
		petLast = true;
		scenarios_tab = 0;
		scenarios_tab_current = -1;
		// Only a fallback: WndInit replaces it from PlayerPrefs, and GetInt returns 0 for a
		// missing key.
		scenarios_reaction = 2;
		scenarios_filter = string.Empty;
		maneken_reaction = 0;
		customize_pet_coords_x = string.Empty;
		customize_pet_coords_y = string.Empty;
		customize_pet_coords_z = string.Empty;
		customize_pet_size = "1";
		updatePetCoord = true;
	}

	public void Start()
	{
		// Window prefs load before the customize prefs; the gui component is fetched last.
		this.WndInit();
		this.CustomizeInit();
		this.gui = this.GetComponent("gui");
	}

	public void Update()
	{
		// A press while the panel is already shown does nothing; the panel opens only when it is
		// hidden and assets.player is set.
		if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.Tab)) 
		{
			if (!display)
			{
				if (!(bool)assets.player)
					return;
				// Example: on a 1920x1080 screen the window becomes x 10, y 10, width 1910, height
				// about 964.3 (1080 / 1.12), so its right edge meets the screen edge.
				if ((bool)GameObject.Find("inventory"))
					Wnd = new Rect(10f, 10f, (float)(Screen.width - 10), (float)Screen.height / 1.12f);			
				display = true;
				// Started after display is set, because ScenariosUpdate returns at once while the
				// panel is hidden.
				StartCoroutine(this.ScenariosUpdate());
			}		
		}
		// The console check runs every frame, so while the console is displayed the panel is
		// forced shut and WndSave is written on every frame.
		if (Input.GetKeyDown (KeyCode.Escape) || RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(this.gui, "console"), "display"))) 
		{
			display = false;
			this.WndSave();			
		}
	}

	public void OnGUI()
	{
		// Window id 0; the returned rectangle is stored so the drag position carries over to the
		// next frame.
		if (this.display)
			Wnd = GUI.Window (0, Wnd, new GUI.WindowFunction (WndShow), "Control panel"); 
	}

	public void WndShow(int windowID)
	{
		GUILayout.BeginHorizontal ();
		// With an inventory object present, both toggles are hidden and keep their last values.
		if (!(bool)GameObject.Find("inventory"))
		{
			this.WndEnemy = GUILayout.Toggle (WndEnemy, "Opponent");		
			// Changing side restarts the list build, and it flags the pet offsets for refresh
			// because GetPet depends on WndEnemy.
			if (this.WndEnemyLast != this.WndEnemy)
			{
				this.WndEnemyLast = this.WndEnemy;
                StartCoroutine(this.ScenariosUpdate());
				this.updatePetCoord = true;
			}
			this.pet = GUILayout.Toggle (pet, "pet");		
			// The pet toggle changes only GetCharacterType, not GetPet, so the pet offsets are not
			// flagged here.
			if (this.petLast != this.pet)
			{
				this.petLast = this.pet;
                StartCoroutine(this.ScenariosUpdate());
			}
		}
		GUILayout.Label (infoText);
		GUILayout.EndHorizontal ();
		// With an inventory object only the Character panel is offered, so the tab is forced to 0.
		if (!(bool)GameObject.Find("inventory"))
			WndTab = GUILayout.Toolbar(WndTab, new string[] {"Character", "Scenarios"}); 
		else
			WndTab = 0; 
		if (!(bool)this.bcamera && (bool)Camera.main)
		{
			GameObject battle = GameObject.Find("battle");
			if ((bool)battle)
				this.bcamera = (battle_camera)battle.GetComponent("battle_camera");
		}		
		switch (WndTab)
		{
	    	case 0: 
				this.WndCustomize(); 
				break;
		   	case 1: 			
				this.WndScenarios (); 
				break;
		}
		// Checked after the panel is drawn; because WndTabCurrent starts at -1, the first draw
		// always saves prefs and refreshes the list.
		if (this.WndTab != this.WndTabCurrent)
		{
			this.WndTabCurrent = this.WndTab;
			this.WndSave();
            StartCoroutine(this.ScenariosUpdate());
		}
		// Called last so the whole window can be dragged without taking clicks from the controls
		// drawn above it.
		GUI.DragWindow ();
	}

	/// <summary>
	/// Missing int keys read as 0, which also sets the reaction to block, and missing string keys
	/// read as empty strings.
	/// </summary>
	public void WndInit()
	{
		WndTab = PlayerPrefs.GetInt("console_wndtab");

		if (PlayerPrefs.GetInt("console_wndenemy") == 1)
			WndEnemy = true;
		else
			WndEnemy = false;

		scenarios_tab = PlayerPrefs.GetInt("console_scenarios_tab");
		scenarios_command = PlayerPrefs.GetString("scenarios_command");
		scenarios_reaction = PlayerPrefs.GetInt("console_scenarios_reaction");
		scenarios_filter = PlayerPrefs.GetString("scenarios_filter");
	}

	/// <summary>
	/// Writes the same keys WndInit reads, with WndEnemy stored as 1 or 0.
	/// </summary>
	public void WndSave()
	{
		PlayerPrefs.SetInt("console_wndtab", WndTab);

		if (WndEnemy)
			PlayerPrefs.SetInt("console_wndenemy", 1);
		else
			PlayerPrefs.SetInt("console_wndenemy", 0);

		PlayerPrefs.SetInt("console_scenarios_tab", scenarios_tab);
		PlayerPrefs.SetString("scenarios_command", scenarios_command);
		PlayerPrefs.SetInt("console_scenarios_reaction", scenarios_reaction);
		PlayerPrefs.SetString("scenarios_filter", scenarios_filter);
	}

	/// <summary>
	/// Layout: sub-tab toolbar, then a scroll view holding either the filtered list or the Exec
	/// text area, then the reaction slider shared by both.
	/// </summary>
	public void WndScenarios()
	{
		// Returns before any layout; WndShow forces tab 0 in that case anyway.
		if ((bool)GameObject.Find("inventory"))
			return;
		this.scenarios_tab = GUILayout.Toolbar(scenarios_tab, new string[] {"List", "Exec"});
		// A sub-tab switch is persisted at once.
		if (this.scenarios_tab != this.scenarios_tab_current)
		{
			this.scenarios_tab_current = this.scenarios_tab;
			this.WndSave();
		}
		// Each branch ends the scroll view itself, because the Exec branch places its Execute
		// button below the scrolled area.
		this.WndScroll = GUILayout.BeginScrollView (WndScroll);
		if (this.scenarios_tab == 0)
		{
			GUILayout.BeginHorizontal ();
			GUILayout.Label("Filter ", GUILayout.Width(30));
			this.scenarios_filter = GUILayout.TextField (scenarios_filter, 100);			
			GUILayout.EndHorizontal ();
			if (this.scenarios_list != null)
			{
				// Each list entry becomes a button labelled with its name; clicking it sends the
				// name, not the command text, and a "PET_" prefix routes the send to the pet.
				foreach(object desc in scenarios_list)
				{
					if (scenarios_filter != "")
						if (!Boo.Lang.Runtime.RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(desc, "key"), "Contains", new object[]{ scenarios_filter })))
							continue;
					if (RuntimeServices.ToBool(RuntimeServices.Invoke(typeof(GUILayout), "Button", new object[] { RuntimeServices.GetProperty(desc, "key"), RuntimeServices.GetProperty(this.gui, "styleControlpanelList") })))
						this.ScenariosSend((string)RuntimeServices.Coerce(RuntimeServices.GetProperty(desc, "key"), typeof(string)));
				}
			}
			// Maneken buttons appear only when the selected character object has a character
			// component that also carries maneken_impl.
			string node = this.GetCharacterType();
			object script = RuntimeServices.Invoke(assets.GetCharOfType(node), "GetComponent", new object[]{ "character" });
			if (RuntimeServices.ToBool(script))
			{
				maneken_impl maneken = RuntimeServices.Invoke(script, "GetComponent", new object[]{ typeof(maneken_impl) }) as maneken_impl;
				if ((bool)maneken)
				{
					bool maneken_listed = false;
					if (this.scenarios_list != null)
					{
						foreach (object desc in scenarios_list)
						{
							// Command text for this entry, read back from the list by its own key.
							object command = scenarios_list[RuntimeServices.GetProperty(desc, "key")];
							int v = 0;
							// Scans the command for every "#maneken(hp,target);" call. Example:
							// "x#maneken(50,boss);" gives i at the '#', j at the comma and v at
							// ");". hp is the 9 characters after i up to j, here "50", and target
							// is the text between j and v, here "boss". The next search starts at
							// v + 1, and the loop stops at the first missing piece.
							for (int i = 0; i != -1; i = v + 1)
							{
								i = RuntimeServices.UnboxInt32(RuntimeServices.Invoke(command, "IndexOf", new object[] { "#maneken(", i }));
								if (i == -1)
									break;
								int j = RuntimeServices.UnboxInt32(RuntimeServices.Invoke(command, "IndexOf", new object[] { ",", i }));
								if (j == -1)
									break;
								v = RuntimeServices.UnboxInt32(RuntimeServices.Invoke(command, "IndexOf", new object[] { ");", j + 1 }));
								if (v == -1)
									break;
								object target = RuntimeServices.Invoke(command, "Substring", new object[] { j + 1, v - j - 1 });
								// The hp text must parse as a float; float.Parse throws on
								// anything else, such as "a5".
								float hp = float.Parse((string)RuntimeServices.Coerce(RuntimeServices.Invoke(command, "Substring", new object[] { i + 9, j - i - 9 }), typeof(string)));
								// Example label: "intro::maneken::50->boss"; the filter is matched
								// against this label, not only the scenario name.
								object label = RuntimeServices.GetProperty(desc, "key") + "::maneken::" + hp + "->" + target;
								if (scenarios_filter != "")
									if (!Boo.Lang.Runtime.RuntimeServices.ToBool(RuntimeServices.Invoke(label, "Contains", new object[]{ scenarios_filter })))
										continue;
								maneken_listed = true;
								// Clicking a maneken button sets the opponent hp stage to that
								// call's hp value.
								if (RuntimeServices.ToBool(RuntimeServices.Invoke(typeof(GUILayout), "Button", new object[] { label, RuntimeServices.GetProperty(this.gui, "styleControlpanelList") })))
									@params.opponent_hp_stage = hp;
							}
						}
					}
					// Shown only when at least one maneken label passed the filter; it resets the
					// hp stage to 0.
					if (maneken_listed && GUILayout.Button("No manekens", (GUIStyle)RuntimeServices.GetProperty(this.gui, "styleControlpanelList")))
						@params.opponent_hp_stage = 0f;
				}
			}
			GUILayout.EndScrollView ();
		}
		else
		{
			// Free text is sent as a whole when Execute is clicked.
			this.scenarios_command = GUILayout.TextArea (scenarios_command, GUILayout.ExpandWidth (true));
			GUILayout.EndScrollView ();
			if (GUILayout.Button ("Execute"))			
				this.ScenariosSend(this.scenarios_command);		
		}
		// Indexes outside 0 to 5 leave the label empty but still show the number.
		string reaction_label = "";
		if (this.scenarios_reaction == 0)
			reaction_label = "block";
		if (this.scenarios_reaction == 1)
			reaction_label = "dodge";
		if (this.scenarios_reaction == 2)
			reaction_label = "damage";
		if (this.scenarios_reaction == 3)
			reaction_label = "power dmg";
		if (this.scenarios_reaction == 4)
			reaction_label = "death ";
		if (this.scenarios_reaction == 5)
			reaction_label = "power death";
		GUILayout.Label (reaction_label + " (" + this.scenarios_reaction + ")");
		// Ceil rounds any fractional drag up. Example: a slider value of 2.1 becomes 3 (power
		// dmg), while exactly 2 stays damage.
		this.scenarios_reaction = (int)Mathf.Ceil(GUILayout.HorizontalSlider(this.scenarios_reaction, 0f, 5f));
	}

	/// <summary>
	/// The message format is CODE:user_id:opponent_id:scenario:reaction:0:random. The opponent is
	/// the other side's character, or an empty string when no side matches. The random part comes
	/// from the int overload of Random.Range, so it lies between -100 and -13, e.g. "-57". Ceil
	/// leaves that value unchanged.
	/// </summary>
	public void ScenariosSend(string scenario)
	{
		// Every space is removed as well as newlines, so scenario names and commands cannot keep
		// spaces.
		scenario = scenario.Replace("\n", string.Empty);
		scenario = scenario.Replace(" ", string.Empty);
		string user_id;
		object opponent_id;
		if (scenario.StartsWith("PET_"))
		{
			// After "PET_" is stripped, the target is the pet on the side chosen by WndEnemy,
			// whatever the pet toggle says. If no pet is found, nothing is sent but the panel
			// still closes.
			scenario = scenario.Substring(4);
			UnityEngine.GameObject pet = GetPet();
			if ((bool)pet)
			{
				// The opponent is set only for pets named pet_player or pet_enemy; any other name
				// leaves it empty.
				user_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(pet.GetComponent("character_pet"), "user_id"), typeof(string));
				opponent_id = "";
				if (pet.name == "pet_player")
					opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("enemy"), "GetComponent", new object[] {"character"}), "user_id"), typeof(string));
				if (pet.name == "pet_enemy")
					opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("player"), "GetComponent", new object[] {"character"}), "user_id"), typeof(string));
				UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{
					@params.US_PET_SCENARIO + ":" + user_id + ":" + opponent_id + ":" + scenario + ":" + 
					this.ScenariosReaction() + ":0:" + Mathf.Ceil(UnityEngine.Random.Range(-100, -12)).ToString()
				}, typeof(MonoBehaviour));
			}
		}
		else if (Boo.Lang.Runtime.RuntimeServices.ToBool(RuntimeServices.Invoke(assets.GetCharOfType(GetCharacterType()), "GetComponent", new object[]{ "character" })))
		{
			// Reached when the selected type's object has a character component; the user id comes
			// from that component.
			user_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType(GetCharacterType()), "GetComponent", new object[]{ "character" }), "user_id"), typeof(string));
			opponent_id = "";
			if (this.GetCharacterType() == "player")
				opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("enemy"), "GetComponent", new object[]{ "character" }), "user_id"), typeof(string));
			if (this.GetCharacterType() == "enemy")
				opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("player"), "GetComponent", new object[]{ "character" }), "user_id"), typeof(string));			
			UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{
				@params.US_CHAR_SCENARIO + ":" + user_id + ":" + opponent_id + ":" + scenario + ":" + 
				this.ScenariosReaction() + ":0:" + Mathf.Ceil(UnityEngine.Random.Range(-100, -12)).ToString()
			}, typeof(MonoBehaviour));
		}
		else
		{
			// Fallback when the selected object has no character component; it is treated as a pet
			// and read through character_pet.
			user_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType(GetCharacterType()), "GetComponent", new object[]{ "character_pet" }), "user_id"), typeof(string));
			opponent_id = "";
			if (this.GetCharacterType() == "playerpet")
				opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("enemy"), "GetComponent", new object[]{ "character" }), "user_id"), typeof(string));
			if (this.GetCharacterType() == "enemypet")
				opponent_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.Invoke(assets.GetCharOfType("player"), "GetComponent", new object[]{ "character" }), "user_id"), typeof(string));
			UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{
				@params.US_PET_SCENARIO + ":" + user_id + ":" + opponent_id + ":" + scenario + ":" + 
				this.ScenariosReaction() + ":0:" + Mathf.Ceil(UnityEngine.Random.Range(-100, -12)).ToString()
			}, typeof(MonoBehaviour));
		}
        // Runs after every branch, so any send closes the panel and persists its state.
        display = false;
        this.WndSave();
	}
	
	/// <summary>
	/// Maps the slider index 0 to 5 to the reaction code in the message, in the same order as the
	/// labels in WndScenarios. Any other index returns null, which adds nothing to the message
	/// string.
	/// </summary>
	public string ScenariosReaction()
	{
		string reaction = null;
		if (this.scenarios_reaction == 0)
			reaction = "17";
		if (this.scenarios_reaction == 1)
			reaction = "1";
		if (this.scenarios_reaction == 2)
			reaction = "2";
		if (this.scenarios_reaction == 3)
			reaction = "6";
		if (this.scenarios_reaction == 4)
			reaction = "8";
		if (this.scenarios_reaction == 5)
			reaction = "14";
		return reaction;
	}

	/// <summary>
	/// Runs only while the panel is shown, and it checks that only before waiting one frame.
	/// Several runs can overlap; each builds its own list, and the last to finish replaces
	/// scenarios_list.
	/// </summary>
	public IEnumerator ScenariosUpdate()
	{
		if (!this.display)
			yield break;
		yield return null;
		string character = this.GetCharacterType();
		object objchar = assets.GetCharOfType(character);
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(objchar))
		{
			object script = RuntimeServices.Invoke(objchar, "GetComponent", new object[]{ "character" });
			// Pet types have no character component, so character_pet is tried next.
			if (!Boo.Lang.Runtime.RuntimeServices.ToBool(script))
				script = RuntimeServices.Invoke(objchar, "GetComponent", new object[]{ "character_pet" });
			System.Collections.SortedList list = new System.Collections.SortedList();
			// Copies the scenarios_cache pairs into a new SortedList, which keeps the List buttons
			// in key order.
			foreach (object entry in (IEnumerable)RuntimeServices.GetProperty(RuntimeServices.GetProperty(script, "scenarios"), "scenarios_cache"))
				list[RuntimeServices.GetProperty(entry, "Key")] = RuntimeServices.GetProperty(entry, "Value");
			this.infoText = "id: " + RuntimeServices.GetProperty(script, "user_id") + ", model: " + RuntimeServices.GetProperty(script, "model_id");
			// The pet from GetPet is merged under "PET_" keys. When the selected type is itself
			// that pet, its scenarios appear twice: once plain and once prefixed.
			UnityEngine.GameObject pet = this.GetPet();
			if ((bool)pet)
			{
				script = pet.GetComponent("character_pet");
				if (Boo.Lang.Runtime.RuntimeServices.ToBool(script))
				{
					foreach (object entry in (IEnumerable)RuntimeServices.GetProperty(RuntimeServices.GetProperty(script, "scenarios"), "scenarios_cache"))
						list["PET_" + RuntimeServices.GetProperty(entry, "Key")] = RuntimeServices.GetProperty(entry, "Value");
				}
			}
			// Replaced only when the character object exists; otherwise the previous list stays on
			// screen.
			this.scenarios_list = list;
		}
	}

	/// <summary>
	/// The object name depends only on WndEnemy; the pet toggle plays no part.
	/// </summary>
	public UnityEngine.GameObject GetPet()
	{
		return GameObject.Find(funcs.PetName(!this.WndEnemy));
	}

	/// <summary>
	/// Missing keys fall back to "0", except size, which falls back to "1", and pet id and pet
	/// parameters, which fall back to empty strings.
	/// </summary>
	public void CustomizeInit()
	{
		this.customize_model = PlayerPrefs.GetString("console_customize_model", "0");
		this.customize_pet = PlayerPrefs.GetString("console_customize_pet");
		this.customize_pet_parameters = PlayerPrefs.GetString("console_customize_pet_parameters");
		this.customize_head_hairs = PlayerPrefs.GetString("console_customize_head_hairs", "0");
		this.customize_head_hairs_color = PlayerPrefs.GetString("console_customize_head_hairs_color", "0");
		this.customize_head_face = PlayerPrefs.GetString("console_customize_head_face", "0");
		this.customize_head_face_color = PlayerPrefs.GetString("console_customize_head_face_color", "0");
		this.customize_skincolor = PlayerPrefs.GetString("console_customize_skincolor", "0");
		this.customize_tattoo_color = PlayerPrefs.GetString("console_customize_tattoo_color", "0");
		this.customize_tattoo_head = PlayerPrefs.GetString("console_customize_tattoo_head", "0");
		this.customize_tattoo_hand_l = PlayerPrefs.GetString("console_customize_tattoo_hand_l", "0");
		this.customize_tattoo_hand_r = PlayerPrefs.GetString("console_customize_tattoo_hand_r", "0");
		this.customize_tattoo_torso = PlayerPrefs.GetString("console_customize_tattoo_torso", "0");
		this.customize_tattoo_pelvis = PlayerPrefs.GetString("console_customize_tattoo_pelvis", "0");
		this.customize_tattoo_boots = PlayerPrefs.GetString("console_customize_tattoo_boots", "0");
		this.customize_set = PlayerPrefs.GetString("console_customize_set", "0");
		this.customize_weapon = PlayerPrefs.GetString("console_customize_weapon", "0");
		this.customize_helm = PlayerPrefs.GetString("console_customize_helm", "0");
		this.customize_hand_l = PlayerPrefs.GetString("console_customize_hand_l", "0");
		this.customize_hand_r = PlayerPrefs.GetString("console_customize_hand_r", "0");
		this.customize_torso = PlayerPrefs.GetString("console_customize_torso", "0");
		this.customize_shoulders = PlayerPrefs.GetString("console_customize_shoulders", "0");
		this.customize_belt = PlayerPrefs.GetString("console_customize_belt", "0");
		this.customize_pelvis = PlayerPrefs.GetString("console_customize_pelvis", "0");
		this.customize_boots = PlayerPrefs.GetString("console_customize_boots", "0");
		this.customize_eyes = PlayerPrefs.GetString("console_customize_eyes", "0");
		this.customize_size = PlayerPrefs.GetString("console_customize_size", "1");
		this.customize_ghost = PlayerPrefs.GetString("console_customize_ghost", "0");
	}

	/// <summary>
	/// Each cast holds because every field is assigned only strings, from GetString, TextField or
	/// literals.
	/// </summary>
	public void CustomizeSave()
	{
		PlayerPrefs.SetString("console_customize_model", (string)this.customize_model);
		PlayerPrefs.SetString("console_customize_pet", (string)this.customize_pet);
		PlayerPrefs.SetString("console_customize_pet_parameters", (string)this.customize_pet_parameters);
		PlayerPrefs.SetString("console_customize_head_hairs", (string)this.customize_head_hairs);
		PlayerPrefs.SetString("console_customize_head_hairs_color", (string)this.customize_head_hairs_color);
		PlayerPrefs.SetString("console_customize_head_face", (string)this.customize_head_face);
		PlayerPrefs.SetString("console_customize_head_face_color", (string)this.customize_head_face_color);
		PlayerPrefs.SetString("console_customize_skincolor", (string)this.customize_skincolor);
		PlayerPrefs.SetString("console_customize_tattoo_color", (string)this.customize_tattoo_color);
		PlayerPrefs.SetString("console_customize_tattoo_head", (string)this.customize_tattoo_head);
		PlayerPrefs.SetString("console_customize_tattoo_hand_l", (string)this.customize_tattoo_hand_l);
		PlayerPrefs.SetString("console_customize_tattoo_hand_r", (string)this.customize_tattoo_hand_r);
		PlayerPrefs.SetString("console_customize_tattoo_torso", (string)this.customize_tattoo_torso);
		PlayerPrefs.SetString("console_customize_tattoo_pelvis", (string)this.customize_tattoo_pelvis);
		PlayerPrefs.SetString("console_customize_tattoo_boots", (string)this.customize_tattoo_boots);
		PlayerPrefs.SetString("console_customize_set", (string)this.customize_set);
		PlayerPrefs.SetString("console_customize_weapon", (string)this.customize_weapon);
		PlayerPrefs.SetString("console_customize_helm", (string)this.customize_helm);
		PlayerPrefs.SetString("console_customize_hand_l", (string)this.customize_hand_l);
		PlayerPrefs.SetString("console_customize_hand_r", (string)this.customize_hand_r);
		PlayerPrefs.SetString("console_customize_torso", (string)this.customize_torso);
		PlayerPrefs.SetString("console_customize_shoulders", (string)this.customize_shoulders);
		PlayerPrefs.SetString("console_customize_belt", (string)this.customize_belt);
		PlayerPrefs.SetString("console_customize_pelvis", (string)this.customize_pelvis);
		PlayerPrefs.SetString("console_customize_boots", (string)this.customize_boots);
		PlayerPrefs.SetString("console_customize_eyes", (string)this.customize_eyes);
		PlayerPrefs.SetString("console_customize_size", (string)this.customize_size);
		PlayerPrefs.SetString("console_customize_ghost", (string)this.customize_ghost);
	}

	/// <summary>
	/// Null axes are passed through as null to the pet's SetOffset; each SET button fills in only
	/// its own axis.
	/// </summary>
	public void SetPetCoord(object x, object y, object z)
	{
		UnityEngine.GameObject pet = this.GetPet();
		if ((bool)pet)
			UnityRuntimeServices.Invoke(pet.GetComponent("character_pet"), "SetOffset", new object[] {x, y, z}, typeof(MonoBehaviour));
	}

	/// <summary>
	/// The flag stays set until a pet exists, so the copy is retried on every Character-panel draw
	/// until then.
	/// </summary>
	public void UpdatePetCoord()
	{
		if (!this.updatePetCoord)
			return;
		UnityEngine.GameObject pet = this.GetPet();
		if ((bool)pet)
		{
			character_pet script = (character_pet)pet.GetComponent("character_pet");
			this.customize_pet_coords_x = script.offset_x.ToString();
			this.customize_pet_coords_y = script.offset_y.ToString();
			this.customize_pet_coords_z = script.offset_z.ToString();
			this.updatePetCoord = false;
		}
	}

	/// <summary>
	/// Draws one label and text field row per customize value inside the scroll view, then a Load
	/// button that builds and sends the character command.
	/// </summary>
	public void WndCustomize()
	{
        int label_width = 90;
		WndScroll = GUILayout.BeginScrollView (WndScroll);
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("model id", GUILayout.MaxWidth(label_width));
		this.customize_model = GUILayout.TextField((string)this.customize_model);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("pet id", GUILayout.MaxWidth(label_width));
		this.customize_pet = GUILayout.TextField((string)this.customize_pet);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("pet parameters", GUILayout.MaxWidth(label_width));
		this.customize_pet_parameters = GUILayout.TextField((string)this.customize_pet_parameters);
		GUILayout.EndHorizontal ();
		// Runs before the coordinate fields are drawn, so refreshed offsets show in the same
		// frame.
		this.UpdatePetCoord();
		GUILayout.BeginHorizontal ();
		GUILayout.Label (" pet coord x", GUILayout.MaxWidth(label_width));
		this.customize_pet_coords_x = GUILayout.TextField(this.customize_pet_coords_x);
		if (GUILayout.Button ("SET"))
			this.SetPetCoord(this.customize_pet_coords_x, null, null);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label (" pet coord y", GUILayout.MaxWidth(label_width));
		this.customize_pet_coords_y = GUILayout.TextField(this.customize_pet_coords_y);
		if (GUILayout.Button ("SET"))
			this.SetPetCoord(null, this.customize_pet_coords_y, null);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label (" pet coord z", GUILayout.MaxWidth(label_width));
		this.customize_pet_coords_z = GUILayout.TextField(this.customize_pet_coords_z);
		if (GUILayout.Button ("SET"))
			this.SetPetCoord(null, null, this.customize_pet_coords_z);
		GUILayout.EndHorizontal ();
		GUILayout.Label ("ARMOR:");
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("both set", GUILayout.MaxWidth(label_width));
		this.customize_set = GUILayout.TextField((string)this.customize_set);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("weapon", GUILayout.MaxWidth(label_width));
		this.customize_weapon = GUILayout.TextField((string)this.customize_weapon);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("eyes", GUILayout.MaxWidth(label_width));
		this.customize_eyes = GUILayout.TextField((string)this.customize_eyes);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("helm", GUILayout.MaxWidth(label_width));
		this.customize_helm = GUILayout.TextField((string)this.customize_helm);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("hand_l", GUILayout.MaxWidth(label_width));
		this.customize_hand_l = GUILayout.TextField((string)this.customize_hand_l);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("hand_r", GUILayout.MaxWidth(label_width));
		this.customize_hand_r = GUILayout.TextField((string)this.customize_hand_r);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("torso", GUILayout.MaxWidth(label_width));
		this.customize_torso = GUILayout.TextField((string)this.customize_torso);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("shoulders", GUILayout.MaxWidth(label_width));
		this.customize_shoulders = GUILayout.TextField((string)this.customize_shoulders);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("belt", GUILayout.MaxWidth(label_width));
		this.customize_belt = GUILayout.TextField((string)this.customize_belt);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("pelvis", GUILayout.MaxWidth(label_width));
		this.customize_pelvis = GUILayout.TextField((string)this.customize_pelvis);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("boots", GUILayout.MaxWidth(label_width));
		this.customize_boots = GUILayout.TextField((string)this.customize_boots);
		GUILayout.EndHorizontal ();
		GUILayout.Label ("FACE:");
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("hairs", GUILayout.MaxWidth(label_width));
		this.customize_head_hairs = GUILayout.TextField((string)this.customize_head_hairs);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("hairs color id", GUILayout.MaxWidth(label_width));
		this.customize_head_hairs_color = GUILayout.TextField((string)this.customize_head_hairs_color);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("face", GUILayout.MaxWidth(label_width));
		this.customize_head_face = GUILayout.TextField((string)this.customize_head_face);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("face color id", GUILayout.MaxWidth(label_width));
		this.customize_head_face_color = GUILayout.TextField((string)this.customize_head_face_color);
		GUILayout.EndHorizontal ();
		GUILayout.Label ("SKIN:");
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("skin color", GUILayout.MaxWidth(label_width));
		this.customize_skincolor = GUILayout.TextField((string)this.customize_skincolor);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo color", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_color = GUILayout.TextField((string)this.customize_tattoo_color);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo head", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_head = GUILayout.TextField((string)this.customize_tattoo_head);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo hand_l", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_hand_l = GUILayout.TextField((string)this.customize_tattoo_hand_l);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo hand_r", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_hand_r = GUILayout.TextField((string)this.customize_tattoo_hand_r);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo torso", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_torso = GUILayout.TextField((string)this.customize_tattoo_torso);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo pelvis", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_pelvis = GUILayout.TextField((string)this.customize_tattoo_pelvis);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("tattoo boots", GUILayout.MaxWidth(label_width));
		this.customize_tattoo_boots = GUILayout.TextField((string)this.customize_tattoo_boots);
		GUILayout.EndHorizontal ();
		GUILayout.Label ("OTHER:");
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("size", GUILayout.MaxWidth(label_width));
		this.customize_size = GUILayout.TextField((string)this.customize_size);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("ghost", GUILayout.MaxWidth(label_width));
		this.customize_ghost = GUILayout.TextField((string)this.customize_ghost);
		GUILayout.EndHorizontal ();
		GUILayout.EndScrollView ();
		// Clicking Load flags the pet offsets for refresh, then builds an armor;skin;head;size
		// command, picks a target user id and sends either a full model load or a parameters-only
		// update.
		if (GUILayout.Button ("Load"))
		{
			this.updatePetCoord = true;
			// Example: hairs 3, hair color 1, face 2, face color 0 give "head(3,1,2,0)".
			object str_head = "head(" + this.customize_head_hairs + "," + this.customize_head_hairs_color + "," + this.customize_head_face + "," + this.customize_head_face_color + ")";
			// Only the skin color defaults to "0"; empty tattoo fields stay as empty slots between
			// commas.
			if ((string)this.customize_skincolor == "")
				this.customize_skincolor = "0";
			object str_skin = "skin(" + this.customize_skincolor + "," + this.customize_tattoo_color + "," + this.customize_tattoo_head + "," + this.customize_tattoo_hand_l + "," + this.customize_tattoo_hand_r + "," + this.customize_tattoo_torso + "," + this.customize_tattoo_pelvis + "," + this.customize_tattoo_boots + ")";
			string str_armor = "";
			// A set other than "" or "0" becomes one "set#2047" piece and is copied into every
			// slot field. The set field is then cleared, so the next Load goes through the
			// per-slot path.
			if ((string)this.customize_set != "" && (string)this.customize_set != "0")
			{	// if set used
				str_armor = this.customize_set + "#2047";
				this.customize_weapon = this.customize_set;
				this.customize_helm = this.customize_set;
				this.customize_hand_l = this.customize_set;
				this.customize_hand_r = this.customize_set;
				this.customize_torso = this.customize_set;
				this.customize_shoulders = this.customize_set;
				this.customize_belt = this.customize_set;
				this.customize_pelvis = this.customize_set;
				this.customize_boots = this.customize_set;
				this.customize_eyes = this.customize_set;
				this.customize_set = string.Empty;
			}
			else
			{
				// Each non-empty slot adds "value#code,". Example: weapon 5 and helm 7 with the
				// other slots empty give "5#2049,7#4098,".
				if ((string)this.customize_weapon != "")	
					str_armor += this.customize_weapon + "#2049,";
				if ((string)this.customize_helm != "")		
					str_armor += this.customize_helm + "#4098,";
				if ((string)this.customize_hand_l != "")	
					str_armor += this.customize_hand_l + "#4100,";
				if ((string)this.customize_hand_r != "")
					str_armor += this.customize_hand_r + "#8200,";
				if ((string)this.customize_torso != "")
					str_armor += this.customize_torso + "#2064,";
				if ((string)this.customize_shoulders != "")
					str_armor += this.customize_shoulders + "#4128,";
				if ((string)this.customize_belt != "")
					str_armor += this.customize_belt + "#4160,";
				if ((string)this.customize_pelvis != "")
					str_armor += this.customize_pelvis + "#4224,";
				if ((string)this.customize_boots != "")
					str_armor += this.customize_boots + "#8448,";
				if ((string)this.customize_eyes != "")
					str_armor += this.customize_eyes + "#8704,";
			}
			// With every slot empty, no armor part is built and the command starts with ";".
			if (str_armor != "")
			{	// remove last comma
				// Example: "5#2049,7#4098," becomes "armor(5#2049,7#4098)".
				if (str_armor.Substring(str_armor.Length - 1, 1) == ",")
					str_armor = str_armor.Substring(0, str_armor.Length - 1);
				str_armor = "armor(" + str_armor + ")";
			}
			// Example result: "armor(5#2049);skin(0,0,0,0,0,0,0,0);head(3,1,2,0);size(1)".
			object str_char = str_armor + ";" + str_skin + ";" + str_head + ";size(" + this.customize_size + ")";
			// Any ghost value other than "0" is appended, and an empty ghost field adds "ghost()".
			if ((string)this.customize_ghost != "0")
				str_char += ";ghost(" + this.customize_ghost + ")";
			// An inventory_center object forces the player side, and WndEnemy stays false
			// afterwards.
			if ((bool)GameObject.Find("inventory_center"))
				this.WndEnemy = false;
			object user_id = null;
			// Uses the enemy's id only when the Opponent toggle is on and an enemy exists;
			// otherwise the player's id. It stays null if neither is set.
			if (this.WndEnemy && (bool)assets.enemy)
				user_id = RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "user_id");
			else if ((bool)assets.player)
				user_id = RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id");
			object load_cmd;
			// A non-empty model id that differs from the character's model_original_id selects the
			// full load command; an empty or unchanged model sends only the parameters.
			if ((string)this.customize_model != "" && RuntimeServices.GetProperty(funcs.GetUserOrEnemyCharacterScript((string)RuntimeServices.Coerce(user_id, typeof(string))), "model_original_id").ToString() != (string)this.customize_model)
			{   // if model changed
				// A pet id or pet parameters value that converts to false, such as null, becomes
				// an empty string so the command keeps its field count.
				if (!Boo.Lang.Runtime.RuntimeServices.ToBool(this.customize_pet))
					this.customize_pet = string.Empty;
				if (!Boo.Lang.Runtime.RuntimeServices.ToBool(this.customize_pet_parameters))
					this.customize_pet_parameters = string.Empty;
				UnityEngine.Debug.Log(this.customize_pet + ":" + this.customize_pet_parameters);
				load_cmd = @params.US_LOAD_CHAR + ":" + user_id + ":" + this.customize_model + ":" + str_char + 
							 ":" + this.customize_pet + ":" + this.customize_pet_parameters;
				UnityEngine.Debug.Log(load_cmd);
			}
			else
			{
				load_cmd = @params.US_CHAR_PARAMS + ":" + user_id + ":" + str_char + 
							 ":" + this.customize_pet + ":" + this.customize_pet_parameters;
			}
			// The command is sent before the fields are saved, so the set-to-slot copy above is
			// what gets stored in PlayerPrefs.
			UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{ load_cmd}, typeof(MonoBehaviour));
			this.CustomizeSave();
		}
	}

	/// <summary>
	/// Returns one of four names: enemypet, playerpet, enemy or player. The pet toggle picks pet or
	/// character, and WndEnemy picks the side.
	/// </summary>
	public string GetCharacterType()
	{
		string character_type = null;
		if(this.pet) 
		{
			character_type = "enemypet";
			if(this.WndEnemy) 
				character_type = "enemypet"; 
			else 
				character_type = "playerpet";
		} 
		else 
		{
			if(this.WndEnemy) 
				character_type = "enemy"; 
			else 
				character_type = "player";
		}
		return character_type;
	}

	public void Main()
	{
	}	
}

/*
 * Draws the battle overlay on each OnGUI pass: wait screens, the attack and block buttons with
 * their countdown, the fury gauge, the backstab indicator, the damage counter, a yes/no dialog, a
 * message box and the finish screen. Other code sets the public fields (timeouts, battle_action,
 * dialog text, battle_finish, backstab). Update counts the timers down in real time, and OnGUI
 * reads them. OnGUI looks up the gui_battle asset by name, stops if it is absent, and then runs
 * the drawing steps in a fixed order, because the wait screens turn battle_action off before the
 * action buttons read it. User choices go out through flash.Send with codes from @params, and
 * paired flags make the display and hide notifications go out once per change.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class  gui_dialogs : MonoBehaviour {
    public dynamic gui;
    /// <summary>
    /// Found by GetGUI and tested as a Unity object, so a destroyed asset counts as missing and is
    /// searched for again on the next pass.
    /// </summary>
    public dynamic gui_battle = null;
    public bool battle_wait_opponent = false;
    /// <summary>
    /// Grows by the real delta time on every OnGUI call while the wait overlay qualifies, and drops
    /// back to 0 as soon as it does not.
    /// </summary>
    public float battle_wait_opponent_timer = 0;
    public float battle_wait_opponent_timeout = 5;
    /// <summary>
    /// True means UCB_WAIT_OPPONENT has not yet been sent for the current wait. WaitOpponent sets
    /// it again once the wait ends, so each new wait notifies once.
    /// </summary>
    public bool battle_wait_opponent_callback = true;
    /// <summary>
    /// "-1" means nothing is pending. WaitBattle and BattleFinishDialog hand a pending value to
    /// SendToFlashProcessFinish, then put back "-1".
    /// </summary>
    public string battle_wait_opponent_msg = "-1";
    public bool battle_wait_battle = false;
    /// <summary>
    /// 2 and 3 pick the ended and closed images, -1 means no finish screen, and any other value
    /// shows the victory image.
    /// </summary>
    public int battle_finish = -1; // 0 - defeat, 1 - victory
    public bool battle_action = false;
    /// <summary>
    /// "0" loads the plain button styles and then becomes "-1", which keeps the loaded styles. "1",
    /// "2" and "3" highlight left, forward or right as the next move, matching the action numbers
    /// those buttons send.
    /// </summary>
    public string action_next = "0";
    public int action_last = -1;
    public GUIStyle action_forward;
    public GUIStyle action_left;
    public GUIStyle action_right;
    public GUIStyle action_sputnik;
    /// <summary>
    /// When true, the next press also sets action_ignore_next_message. ResetActionButtons clears
    /// both flags.
    /// </summary>
    public bool action_displayed_from_react = false;
    public bool action_ignore_next_message = false;
    /// <summary>
    /// With action_hided, this keeps UCB_DISPLAY_ACTION and UCB_HIDE_ACTION to one send per change,
    /// even though ActionButtons runs every pass.
    /// </summary>
    public bool action_displayed = false;
    public bool action_hided = false;
    public float timeout = 0; // current user timeout
    public float opponent_timeout = 0; // current opponent timeout
    public string message = String.Empty;
    public bool message_critical = false;
    public Rect message_window;
    public string dialog = String.Empty;
    public string dialog_title = String.Empty;
    public string dialog_key = String.Empty;
    public string dialog_command = String.Empty;
    public Rect dialog_window;
    /// <summary>
    /// Total length of the backstab window, or -1 when none. backstab_current is the time left and
    /// counts down in Update only while this is above -1.
    /// </summary>
    public float backstab = -1;
    public float backstab_current = -1;
    public GUIStyle backstab_style;
    public bool backstab_display = false;
    public string infotext = null;
    public float infotext_timer = 0;
    public float fury = 0;
    public float fury_width = 0;
    /// <summary>
    /// Pixels of gauge per fury point, so 100 fury gives a 144 px bar.
    /// </summary>
    public float fury_unit = 1.44f;
    public GUIStyle fury_button;
    public int damage = 0;
    public int damage_displayed = 0;
    /// <summary>
    /// -1 means no defense phase. Update keeps lowering it while it is above -1, so it can pass
    /// below 0 before other code resets it.
    /// </summary>
    public float defense_timeout = -1;
    /// <summary>
    /// Used only to log once when the action panel disappears.
    /// </summary>
    public bool drawn = false;
    /// <summary>
    /// Block choice in a sputnik battle: 1 left, 2 middle, 3 right, -1 none.
    /// </summary>
    public int block_active_index = -1;
    /// <summary>
    /// The value "17" selects the alternate defense textures in WaitDefense and DisplayTimeouts.
    /// </summary>
    public string battle_type = null;
    /// <summary>
    /// Which countdown DisplayTimeouts showed last: 0 defense, 1 backstab, 2 opponent, -1 off. It
    /// is used only to log the first pass of each mode.
    /// </summary>
    public int last_timeout = -1;
    /// <summary>
    /// Boxed copies of backstab and backstab_display. They start null, so the first ShowBackstab
    /// call always logs.
    /// </summary>
    public object last_backstab, last_backstab_display;

    /// <summary>
    /// Each step reads flags that earlier steps may have changed in the same pass. WaitOpponent and
    /// WaitBattle clear battle_action before ActionButtons tests it. BattleFinishDialog runs after
    /// ActionButtons, so its clearing takes effect on the next pass.
    /// </summary>
    public void OnGUI () {
        GetGUI();
        if (!(UnityEngine.Object)gui_battle) return;
        WaitOpponent();
        WaitBattle();
        WaitDefense();
        ActionButtons();
        BattleFinishDialog();
        ShowMessage();
        ShowDialog();
        ShowInfo();
        ShowBackstab();
        ShowDamage();
    }

    /// <summary>
    /// Counts the timers down with real time. timeout and opponent_timeout stop once they reach or
    /// pass 0. defense_timeout runs until it passes -1. backstab_current keeps falling below 0
    /// while a backstab window is open.
    /// </summary>
    public void Update(){
        if(backstab > -1){
            backstab_current -= funcs.RealDeltaTime();
        }
        if(timeout > 0){
            timeout -= funcs.RealDeltaTime();
        }
        if(opponent_timeout > 0){
            opponent_timeout -= funcs.RealDeltaTime();
        }
        if (defense_timeout > -1) defense_timeout -= funcs.RealDeltaTime();
    }

    /// <summary>
    /// Keeps retrying the name-based lookups on every pass until the gui_battle object exists. gui
    /// is refreshed only during those retries.
    /// </summary>
    public void GetGUI () {
        if (!(UnityEngine.Object)gui_battle) {
            gui = GetComponent("gui");
            GameObject gui_battle_obj = GameObject.Find("gui_battle");
            if (gui_battle_obj) gui_battle = gui_battle_obj.GetComponent("asset_gui_battle");
        }
    }

    /// <summary>
    /// Formats as mm:ss. For example, 125.7 gives minutes 2 and seconds floor(5.7)=5, padded to
    /// "02:05". Minutes of 100 or more print with all their digits. Callers pass only positive
    /// values.
    /// </summary>
    public string TimeoutFormated (float timeout) {
        int minutes = (int)Mathf.Floor(timeout / 60);
        string seconds = Mathf.Floor(timeout - minutes * 60).ToString();
        if (seconds.Length == 1) seconds = "0" + seconds;
        return (minutes < 10 ? "0" : String.Empty) + minutes + ":" + seconds;
    }

    /// <summary>
    /// The two modes differ only in the backstab test. In a sputnik battle, a backstab of 0 still
    /// lets the wait overlay show, while in other battles any backstab other than -1 hides it.
    /// </summary>
    public bool IsShowWaitOpponent(){
        if(@params.is_sputnik_battle){
            return battle_wait_opponent &&
                dialog == String.Empty &&
                defense_timeout < 0 &&
                !(backstab > 0) &&
                !@params.is_msg_finish_battle;
        } else {
            return battle_wait_opponent &&
                dialog == String.Empty &&
                defense_timeout < 0 &&
                backstab == -1 &&
                !@params.is_msg_finish_battle;
        }
    }

    /// <summary>
    /// The overlay and the single UCB_WAIT_OPPONENT send happen only after the timer passes
    /// battle_wait_opponent_timeout. While waiting, every pass still clears battle_wait_battle and
    /// battle_action, so the action buttons stay hidden.
    /// </summary>
    public void WaitOpponent () {
        if (IsShowWaitOpponent()) {
            battle_wait_opponent_timer += funcs.RealDeltaTime();
            if (battle_wait_opponent_timer > battle_wait_opponent_timeout) {
                if (battle_wait_opponent_callback) {
                    flash.Send(@params.UCB_WAIT_OPPONENT);
                    battle_wait_opponent_callback = false;
                }
                // The window is centred by the texture's own size but drawn at a fixed 326x157.
                GUI.DrawTexture(new Rect(Screen.width / 2 - gui_battle.wnd_wait_opponent.width / 2, Screen.height / 2 - gui_battle.wnd_wait_opponent.height / 2, 326, 157), gui_battle.wnd_wait_opponent);
            }
            battle_wait_battle = false;
            if (battle_action) funcs.Print("WaitOpponent BATTLE_ACTION = false");
            battle_action = false;
        } else {
            battle_wait_opponent_timer = 0;
            battle_wait_opponent_callback = true;
        }
    }

    /// <summary>
    /// The else binds to the inner sputnik test, so nothing is drawn unless defense_timeout &gt; 0.
    /// In sputnik battles wnd_sputnik is used when assigned, otherwise wnd_wait_opponent. Other
    /// battles use wnd_defense, or sputnik_start when battle_type is "17".
    /// </summary>
    public void WaitDefense () {
        if (defense_timeout > 0) if (@params.is_sputnik_battle) GUI.DrawTexture(new Rect(Screen.width / 2 - gui_battle.wnd_defense.width / 2, Screen.height / 2 - gui_battle.wnd_defense.height / 2, 326, 157), (UnityEngine.Object)gui_battle.wnd_sputnik ? gui_battle.wnd_sputnik : gui_battle.wnd_wait_opponent);
        else {
            Texture texture = gui_battle.wnd_defense;
            if (battle_type == "17") {
                texture = gui_battle.sputnik_start;
            }
            GUI.DrawTexture(new Rect(Screen.width / 2 - texture.width / 2, Screen.height / 2 - texture.height / 2, 326, 157), texture);
        }
    }

    /// <summary>
    /// Entering the battle-wait screen ends any opponent wait, first forwarding a pending wait
    /// message once. It then clears battle_action on every pass while the flag stays set.
    /// </summary>
    public void WaitBattle () {
        if (battle_wait_battle) {
            if (battle_wait_opponent) funcs.PrintTemp("WaitBattle battle_wait_opponent = false");
            if (battle_wait_opponent) {
                @params.SendToFlashProcessFinish(battle_wait_opponent_msg);
                battle_wait_opponent_msg = "-1";
            }
            battle_wait_opponent = false;
            GUI.DrawTexture(new Rect(Screen.width / 2 - gui_battle.wnd_wait_battle.width / 2, Screen.height / 2 - gui_battle.wnd_wait_battle.height / 2, 326, 157), gui_battle.wnd_wait_battle);
            funcs.Print("*** gui.dialogs.battle_action = false 8");
            battle_action = false;
        }
    }

    /// <summary>
    /// The three action rects sit bottom-centre: left and right at the bottom edge, forward raised
    /// 66 px between them.
    /// </summary>
    public void ActionButtons () {
        Rect action_btn0_rect = new Rect(Screen.width / 2 - 101 - 139,   Screen.height - 35, 153, 34);
        Rect action_btn1_rect = new Rect(Screen.width / 2 -  79,         Screen.height - 66, 158, 34);
        Rect action_btn2_rect = new Rect(Screen.width / 2 - 101 + 187,   Screen.height - 35, 153, 34);

        bool actions_bg_drawn = false;
        // The action panel needs both a running user timeout and battle_action. Losing either one
        // hides it and switches to DisplayTimeouts.
        bool actions_shown = timeout > 0 && battle_action;

        if (actions_shown) {
            if(!drawn) drawn = true;
            // Sends the display notification on the first pass of a showing, and re-arms the hide
            // notification.
            if(!action_displayed){
                action_displayed = true;
                action_hided = false;
                flash.Send(@params.UCB_DISPLAY_ACTION);
            }

            GUI.skin = gui_battle.skin;
            GUI.DrawTexture(new Rect(Screen.width / 2 - 101, Screen.height - 61, 202, 61), gui_battle.actions_bg);
            actions_bg_drawn = true;

            Rect fury_rect = new Rect(Screen.width / 2 - 158/2, Screen.height - 31, 158, 31);

            // The full style applies only at exactly 100.
            if (fury == 100) fury_button = gui_battle.skin.GetStyle("fury_button_full");
            else fury_button = gui_battle.skin.GetStyle("fury_button");

            // The else belongs to the mouse test, so sputnik battles get no fury button at all. In
            // other battles the button can be clicked only when fury > 0 and the mouse is over the
            // Unity area; otherwise only its texture is drawn.
            if(!@params.is_sputnik_battle) if(funcs.MouseAboveUnity()){
                if(fury > 0){
                    if(GUI.Button(fury_rect, String.Empty, new GUIStyle(fury_button))){
                        flash.Send(@params.UR_FURY);
                        fury = 0;
                    }
                }else{
                    GUI.DrawTexture(fury_rect, new GUIStyle(fury_button).normal.background);
                }
            }else GUI.DrawTexture(fury_rect, new GUIStyle(fury_button).normal.background);

            // Moves the bar a fraction of the gap each pass. From width 0 toward a 144 px target
            // with a 0.02 s step, it gains 2.88 px.
            fury_width = Mathf.Lerp(fury_width, fury_unit * fury, funcs.RealDeltaTime());
            Rect fury_progress_rect = new Rect(Screen.width / 2 - 72, Screen.height - 29, fury_width, 23);
            if(!@params.is_sputnik_battle) GUI.DrawTexture(fury_progress_rect, gui_battle.fury_progress);
            if(!@params.is_sputnik_battle) GUI.DrawTexture(fury_rect, gui_battle.fury_border);

            // Styles are reloaded for "0" once and then kept via "-1". The highlight codes reload
            // them on every pass.
            if(action_next == "0"){
                action_forward = gui_battle.skin.GetStyle("actionbutton_forward");
                action_left = gui_battle.skin.GetStyle("actionbutton_left");
                action_right = gui_battle.skin.GetStyle("actionbutton_right");
                action_next = "-1";
            }else if(action_next == "1"){
                action_forward = gui_battle.skin.GetStyle("actionbutton_forward");
                action_left = gui_battle.skin.GetStyle("actionbutton_nextleft");
                action_right = gui_battle.skin.GetStyle("actionbutton_right");
            }else if(action_next == "2"){
                action_forward = gui_battle.skin.GetStyle("actionbutton_nextforward");
                action_left = gui_battle.skin.GetStyle("actionbutton_left");
                action_right = gui_battle.skin.GetStyle("actionbutton_right");
            }else if(action_next == "3"){
                action_forward = gui_battle.skin.GetStyle("actionbutton_forward");
                action_left = gui_battle.skin.GetStyle("actionbutton_left");
                action_right = gui_battle.skin.GetStyle("actionbutton_nextright");
            }

            // Clicks are accepted only with the mouse over the Unity area; otherwise only the
            // normal background textures are drawn. New GUIStyle copies are built on each call.
            if(funcs.MouseAboveUnity()){
                if (GUI.Button(action_btn0_rect, String.Empty, new GUIStyle(action_left))){
                    ActionButtonPressed(1);
                }
                if (GUI.Button(action_btn1_rect, String.Empty, new GUIStyle(action_forward))){
                    ActionButtonPressed(2);
                }
                if (GUI.Button(action_btn2_rect, String.Empty, new GUIStyle(action_right))){
                    ActionButtonPressed(3);
                }
            }else{
                GUI.DrawTexture(action_btn0_rect, new GUIStyle(action_left).normal.background);
                GUI.DrawTexture(action_btn1_rect, new GUIStyle(action_forward).normal.background);
                GUI.DrawTexture(action_btn2_rect, new GUIStyle(action_right).normal.background);
            }

            // TIMEOUT
            if(!gui_battle.timeout.active) funcs.Print("TIMEOUT ActionButtons activate ");
            gui_battle.timeout.SetActiveRecursively(true);

            gui_battle.timeout_label.guiTexture.texture = gui_battle.timeout_label_texture;
            gui_battle.timeout.guiText.material = gui_battle.timeout_mat;
            // A timeout of 10000 or more is shown without its label. The text keeps its last
            // value.
            if(timeout < 10000){
                gui_battle.timeout.guiText.text = TimeoutFormated(timeout);
            }else{
                funcs.Print("TIMER timeout active "+timeout);
                gui_battle.timeout_label.active = false;
            }

            // Clears the skin so later GUI calls in this pass are not drawn with the battle skin.
            GUI.skin = null;
        }else{
            if (drawn) {
                drawn = false;
                funcs.Print("DRAWN NOT timeout="+timeout+" battle_action="+battle_action);
            }
            // Only shrinks the bar at once when hidden. Growth is left to the lerp above.
            if (fury_width > fury_unit * fury) fury_width = fury_unit * fury;
            if(!action_hided){
                action_displayed = false;
                action_hided = true;
                flash.Send(@params.UCB_HIDE_ACTION);
            }
            DisplayTimeouts();
        }

        // sputnik blocking
        if(@params.is_sputnik_battle && battle_finish == -1 && !IsShowWaitOpponent() && !battle_wait_battle && defense_timeout <= 0){
            // Block buttons draw only in a live sputnik battle with no finish, wait or defense
            // screen, and only while the cached player character exists and is not dead.
            character player_character = null;
            if (assets.player) player_character = (character)assets.player_character_cache;
            if (player_character && !player_character.dead) {

                // Draws the panel background when the action panel above did not, so the block
                // buttons still have their backdrop.
                if (!actions_bg_drawn) GUI.DrawTexture(new Rect(Screen.width / 2 - 101, Screen.height - 61, 202, 61), gui_battle.actions_bg);

                GUIStyle block_left = gui_battle.skin.GetStyle("block_left");
                GUIStyle block_right = gui_battle.skin.GetStyle("block_right");
                GUIStyle block_middle = gui_battle.skin.GetStyle("block_middle");

                Rect block_btn0_rect = new Rect(Screen.width / 2 - 76, Screen.height - 34, 53, 35);
                Rect block_btn1_rect = new Rect(Screen.width / 2 - 24, Screen.height - 34, 53, 35);
                Rect block_btn2_rect = new Rect(Screen.width / 2 + 26, Screen.height - 34, 53, 35);

                bool mouse_above_unity = funcs.MouseAboveUnity();
                if(opponent_timeout > 0 || !actions_shown) mouse_above_unity = false;
                // Blocks can be chosen only while actions are shown and the opponent's countdown
                // is over. The chosen block is drawn over its button with the active background.
                // When buttons cannot be clicked, the others get their normal background so the
                // row stays visible.
                if(mouse_above_unity){
                    if(GUI.Button(block_btn0_rect, String.Empty, block_left)) block_active_index = 1;
                    if(GUI.Button(block_btn1_rect, String.Empty, block_middle)) block_active_index = 2;
                    if(GUI.Button(block_btn2_rect, String.Empty, block_right)) block_active_index = 3;
                }

                // block_left button
                if(block_active_index == 1) GUI.DrawTexture(block_btn0_rect, block_left.active.background);
                else if(!mouse_above_unity) GUI.DrawTexture(block_btn0_rect, block_left.normal.background);
                // block_middle button
                if(block_active_index == 2) GUI.DrawTexture(block_btn1_rect, block_middle.active.background);
                else if(!mouse_above_unity) GUI.DrawTexture(block_btn1_rect, block_middle.normal.background);
                // block_right button
                if(block_active_index == 3) GUI.DrawTexture(block_btn2_rect, block_right.active.background);
                else if(!mouse_above_unity) GUI.DrawTexture(block_btn2_rect, block_right.normal.background);
            }
        }
    }

    /// <summary>
    /// Picks one countdown in priority order: defense first, then backstab, then opponent. If none
    /// is running, it hides the timeout object.
    /// </summary>
    public void DisplayTimeouts () {
        if (defense_timeout > 0) {
            if (last_timeout != 0) funcs.Print("TIMEOUT display_timeout display first ");
            last_timeout = 0;
            if (!gui_battle.timeout.active) funcs.Print("TIMEOUT display_timeout activate ");
            gui_battle.timeout.SetActiveRecursively(true);
            if (!@params.is_sputnik_battle) {
                if (battle_type == "17") {
                    gui_battle.timeout_label.guiTexture.texture = gui_battle.timeout_label_turnir_texture;
                }else{
                    gui_battle.timeout_label.guiTexture.texture = gui_battle.timeout_label_defense_texture;
                }
            } else {
                // In sputnik battles the defense countdown hides the label picture. The backstab
                // and opponent branches turn it back on.
                if ((UnityEngine.Object)gui_battle.timeout_label.guiTexture) {
                    gui_battle.timeout_label.guiTexture.enabled = false;
                }
            }
            gui_battle.timeout.guiText.material = gui_battle.timeout_mat;
            gui_battle.timeout.guiText.text = TimeoutFormated (defense_timeout);
        } else if(backstab_current > 0){
            if (last_timeout != 1) funcs.Print("TIMEOUT backstab_timeout display first ");
            last_timeout = 1;
            if(!gui_battle.timeout.active) funcs.Print("TIMEOUT backstab_timeout active ");
            gui_battle.timeout.SetActiveRecursively(true);
            gui_battle.timeout_label.guiTexture.texture = gui_battle.timeout_label_backstab_texture;
            if((UnityEngine.Object)gui_battle.timeout_label.guiTexture){
                gui_battle.timeout_label.guiTexture.enabled = true;
            }
            gui_battle.timeout.guiText.material = gui_battle.timeout_opponent_mat;
            gui_battle.timeout.guiText.text = TimeoutFormated(backstab_current);
        }else if(opponent_timeout > 0){
            if (last_timeout != 2) funcs.Print("TIMEOUT opponent_timeout display first ");
            last_timeout = 2;
            if(!gui_battle.timeout.active) funcs.Print("TIMEOUT opponent_timeout activate ");
            gui_battle.timeout.SetActiveRecursively(true);
            gui_battle.timeout_label.guiTexture.texture = gui_battle.timeout_label_opponent_texture;
            if((UnityEngine.Object)gui_battle.timeout_label.guiTexture){
                gui_battle.timeout_label.guiTexture.enabled = true;
            }
            gui_battle.timeout.guiText.material = gui_battle.timeout_opponent_mat;
            gui_battle.timeout.guiText.text = TimeoutFormated(opponent_timeout);
        }else{
            // Runs on every pass with no countdown, so the timeout object is deactivated again
            // each time.
            if (last_timeout != -1) funcs.Print("TIMEOUT off first ");
            last_timeout = -1;
            gui_battle.timeout.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Sputnik battles send the action together with the current block choice. Other battles send
    /// UR_ACTION with the action number.
    /// </summary>
    public void ActionButtonPressed (int action) {
        if(@params.is_sputnik_battle) SputnikActionButtonPressed(action, block_active_index);
        else{
            flash.Send(@params.UR_ACTION + ':' + action.ToString());
            funcs.Print("ActionButtonPressed BATTLE_ACTION = false "+action);
            battle_action = false;
            funcs.Print("*** gui.dialogs.battle_action = false 9");
            // Resetting to "0" makes the next showing reload the plain, unhighlighted styles.
            // Clearing battle_action hides the buttons on the next pass.
            action_next = "0";
            action_last = action;

            // When the buttons were opened from a react, the reply to this press is marked to be
            // ignored.
            if(action_displayed_from_react){
                funcs.Print("action_ignore_next_message = true in ActionButtonPressed");
                action_ignore_next_message = true;
            }
        }
    }

    /// <summary>
    /// block_active_index is not reset here, so the same block stays selected for the next turn
    /// unless SetBattleActionOn clears it.
    /// </summary>
    public void SputnikActionButtonPressed(int action, int block){
        // Left and right are swapped before sending, and the middle is kept. Choosing left (1)
        // with forward (2) sends action 2 with block 3.
        if(block == 1) block = 3;
        else if(block == 3) block = 1;
        funcs.Print("SputnikActionButtonPressed BATTLE_ACTION = false "+action+" "+block);
        funcs.PrintForce("SputnikActionButtonPressed BATTLE_ACTION = false "+action+" "+block);
        // With no block chosen (-1), the last field is sent empty.
        flash.Send(@params.UR_SPUTNIK_ACTION + ':' + action.ToString() + ':' + (block == -1 ? String.Empty : block.ToString()));
        battle_action = false;
        funcs.Print("*** gui.dialogs.battle_action = false 10");
        action_next = "0";

        if(action_displayed_from_react){
            funcs.Print("action_ignore_next_message = true in SputnikActionButtonPressed");
            action_ignore_next_message = true;
        }
    }

    /// <summary>
    /// Clears both react flags, so the next press is handled normally.
    /// </summary>
    public void ResetActionButtons () {
        action_displayed_from_react = false;
        action_ignore_next_message = false;
        funcs.Print("action_ignore_next_message = false in ResetActionButtons");
    }

    /// <summary>
    /// Every pass while the finish screen is up forwards any pending wait message and clears the
    /// wait and action flags, so no other overlay or button competes with it.
    /// </summary>
    public void BattleFinishDialog () {
        if (battle_finish != -1) {
            GUI.skin = gui_battle.skin;
            if(battle_wait_opponent) {
                @params.SendToFlashProcessFinish(battle_wait_opponent_msg);
                battle_wait_opponent_msg = "-1";
            }
            if (battle_wait_opponent) funcs.Print("BattleFinishDialog battle_wait_opponent = false");
            battle_wait_opponent = false;
            battle_wait_battle = false;
            battle_action = false;
            funcs.Print("*** gui.dialogs.battle_action = false 11");
            // Maps battle_finish to an image. Unknown codes fall back to the victory image.
            dynamic dialog_img = null;
            if (battle_finish == 0) dialog_img = gui_battle.wnd_defeat;
            else if (battle_finish == 1) dialog_img = gui_battle.wnd_victory;
            else if (battle_finish == 2) dialog_img = gui_battle.wnd_ended;
            else if (battle_finish == 3) dialog_img = gui_battle.wnd_closed;
            else dialog_img = gui_battle.wnd_victory;
            GUI.DrawTexture (new Rect(Screen.width / 2 - dialog_img.width / 2, Screen.height / 2 - dialog_img.height / 2, 326, 157), dialog_img);
            // Defeat and victory get two buttons when the stat texture exists: statistics
            // (SHOW_STAT true) and exit (SHOW_STAT false). Any other case gets a single exit
            // button that still sets SHOW_STAT true.
            if ((UnityEngine.Object)gui_battle.btn_text_stat && (battle_finish == 0 || battle_finish == 1)) {
                // The buttons have no text. Their label textures are drawn on top afterwards. A
                // click sets battle_finish back to -1, so the screen closes on the next pass, and
                // then asks the "flash" component to quit the game.
                if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 53, 120, 18), String.Empty)){
                    battle_finish = -1;
                    @params.SS_SEND_FINISH_BATTLE = true;
                    @params.SS_FINISH_BATTLE_SHOW_STAT = true;
                    ((dynamic)GetComponent("flash")).QuitGame();
                }
                if (GUI.Button(new Rect(Screen.width / 2 + 20, Screen.height / 2 + 53, 80, 18), String.Empty)){
                    battle_finish = -1;
                    @params.SS_SEND_FINISH_BATTLE = true;
                    @params.SS_FINISH_BATTLE_SHOW_STAT = false;
                    ((dynamic)GetComponent("flash")).QuitGame();
                }
                GUI.DrawTexture (new Rect(Screen.width / 2 - 100, Screen.height / 2 + 53, 120, 18), gui_battle.btn_text_stat);
                GUI.DrawTexture (new Rect(Screen.width / 2 + 20, Screen.height / 2 + 53, 80, 18), gui_battle.btn_text_exit);
            } else {
                if (GUI.Button(new Rect(Screen.width / 2 - 40, Screen.height / 2 + 53, 80, 18), String.Empty)){
                    battle_finish = -1;
                    @params.SS_SEND_FINISH_BATTLE = true;
                    @params.SS_FINISH_BATTLE_SHOW_STAT = true;
                    ((dynamic)GetComponent("flash")).QuitGame();
                }
                GUI.DrawTexture (new Rect(Screen.width / 2 - 40, Screen.height / 2 + 53, 80, 18), gui_battle.btn_text_exit);
            }
            GUI.skin = null;
        }
    }

    /// <summary>
    /// The window is rebuilt at the screen centre on every pass, so any drag is undone. It stays
    /// open until Ok empties the message.
    /// </summary>
    public void ShowMessage () {
        if (message != String.Empty) {
            message_window = new Rect(Screen.width/2-100, Screen.height/2-50, 200, 100);
            message_window = GUI.Window(0, message_window, MessageWindow, String.Empty);
        }
    }

    public void MessageWindow (int windowID) {
        GUILayout.Label(message);
        if (GUI.Button(new Rect(50, 75, 100, 20), "Ok")) message = String.Empty;
    }

    /// <summary>
    /// Non-empty dialog text shows the dialog, unless the finish screen is up. Otherwise the dialog
    /// object is deactivated on every pass.
    /// </summary>
    public void ShowDialog () {
        if (dialog != String.Empty && battle_finish == -1) {
            gui_battle.dialog.SetActiveRecursively(true);
            gui_battle.dialog_title.guiText.text = dialog_title;
            gui_battle.dialog_label.guiText.text = dialog;
            GUI.skin = gui_battle.skin;
            // Yes sends dialog_command as it is when one is set; otherwise it sends the handler
            // code with ":1:" and the key. Clearing the three fields closes the dialog on the next
            // pass.
            if (GUI.Button(new Rect(Screen.width / 2 - 90, Screen.height / 2 + 53, 66, 18), String.Empty)) {
                if (dialog_command != String.Empty) flash.Send(dialog_command);
                else flash.Send(@params.UR_DIALOG_HANDLER + ":1:" + dialog_key);
                dialog = String.Empty;
                dialog_key = String.Empty;
                dialog_command = String.Empty;
            }
            GUI.DrawTexture(new Rect(Screen.width / 2 - 64, Screen.height / 2 + 58, 13, 9), gui_battle.btn_text_yes);
            // No always sends the handler code with ":0:", the key and the command, even when the
            // command is empty.
            if (GUI.Button(new Rect(Screen.width / 2 + 30, Screen.height / 2 + 53, 66, 18), String.Empty)) {
                flash.Send(@params.UR_DIALOG_HANDLER + ":0:" + dialog_key + ":" + dialog_command);
                dialog = String.Empty;
                dialog_key = String.Empty;
                dialog_command = String.Empty;
            }
            GUI.DrawTexture(new Rect(Screen.width / 2 + 54, Screen.height / 2 + 58, 19, 7), gui_battle.btn_text_no);
            GUI.skin = null;
        }
        else gui_battle.dialog.SetActiveRecursively(false);
    }

    /// <summary>
    /// Once infotext_timer drops below 0.3, the text fades by the real delta time on each pass.
    /// Above that, alpha stays at 1. The timer keeps falling, and the text stays up until infotext
    /// is cleared.
    /// </summary>
    public void ShowInfo () {
        if (infotext != String.Empty) {
            Material info_material = gui_battle.infotext.guiText.material;
            Color info_color = info_material.color;
            if (infotext_timer < 0.3f) info_color.a -= funcs.RealDeltaTime();
            else info_color.a = 1;
            info_material.color = info_color;
            gui_battle.infotext.active = true;
            gui_battle.infotext.guiText.text = infotext;
            infotext_timer -= funcs.RealDeltaTime();
        }
        else gui_battle.infotext.active = false;
    }

    public void ShowBackstab () {
        // Logs only when the value or the display flag changes, by comparing against the boxed
        // copies.
        if (!object.Equals(last_backstab, backstab) || !object.Equals(last_backstab_display, backstab_display)) {
            last_backstab = backstab;
            last_backstab_display = backstab_display;
            funcs.Print("ShowBackstab "+backstab_display+" "+backstab);
        }
        if (backstab > -1 && backstab_display) {
            if (!gui_battle.backstab.active) funcs.PrintTemp("ShowBackstab: true");
            gui_battle.backstab.active = true;
            gui_battle.backstab_bg.active = true;
            if (backstab_current > 0) {
                // Percent of the window that has passed. For a total of 10 with 2.5 left: 100 -
                // 2.5/0.1 = 75%.
                int percent = (int)Mathf.Ceil(100 - backstab_current / (backstab / 100));
                gui_battle.backstab_percent.active = true;
                gui_battle.backstab_percent.guiText.text = percent + "%";
                float new_alpha_bg;
                float current_alpha_bg = gui_battle.backstab_bg.guiTexture.color.a;
                // The background alpha moves 10% of the way toward 0.1 + 0.005*percent each pass.
                // At 75% the target is 0.475.
                new_alpha_bg = Mathf.Lerp(current_alpha_bg, 0.1f + (0.005f * percent), 0.1f);
                Color new_color_bg = gui_battle.backstab_bg.guiTexture.color;
                new_color_bg.a = new_alpha_bg;
                gui_battle.backstab_bg.guiTexture.color = new_color_bg;
            } else {
                // Once the countdown ends, the backstab button is offered at a fixed screen
                // position. On the first pass the style is only loaded, so the button appears from
                // the next pass. A click sends UR_BACK_STAB and closes the window.
                if (backstab_style != null) {
                    if (GUI.Button(new Rect(428, 149, 82, 83), String.Empty, backstab_style)) {
                        flash.Send(@params.UR_BACK_STAB);
                        funcs.Print("backstab = -1");
                        backstab = -1;
                        backstab_current = -1;
                    }
                } else backstab_style = gui_battle.skin.GetStyle("backstab_button");
                gui_battle.backstab_percent.active = false;
            }
        } else {
            if (backstab_display) funcs.PrintTemp("ShowBackstab: backstab_display = false");
            backstab_display = false;
            gui_battle.backstab.active = false;
            gui_battle.backstab_bg.active = false;
            gui_battle.backstab_percent.active = false;
        }
    }

    /// <summary>
    /// backstab_current must already hold the window length. It becomes the total used by the
    /// percent formula, and Update starts counting it down once backstab is above -1.
    /// </summary>
    public void EnableBackstab () {
        backstab_display = true;
        backstab = backstab_current;
        funcs.PrintTemp("EnableBackstab "+backstab);
    }

    public void DisableBackstab () {
        backstab = -1;
        backstab_current = -1;
        backstab_display = false;
        funcs.PrintTemp("DisableBackstab");
    }

    /// <summary>
    /// Shows the counter only when above zero.
    /// </summary>
    public void ShowDamage(){
        if(damage_displayed > 0){
            gui_battle.damage.SetActiveRecursively(true);
            gui_battle.damage.guiText.text = damage_displayed.ToString();
        }else{
            gui_battle.damage.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Counts the shown damage up by one per frame. From 10 to 13 takes three frames. If damage is
    /// below the shown value, the loop is skipped and the value snaps down to it.
    /// </summary>
    public IEnumerator SyncDamage(){
        while(damage_displayed < damage){
            damage_displayed += 1;
            yield return null;
        }
        damage_displayed = damage;
    }

    /// <summary>
    /// The block choice is cleared only when the user timeout is running, so a new turn starts with
    /// no block selected.
    /// </summary>
    public void SetBattleActionOn(){
        battle_action = true;
        funcs.Print("SetBattleActionOn battle_action = true");
        if(timeout > 0){
            block_active_index = -1;
        }
    }
}

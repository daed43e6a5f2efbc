/*
 * Receives text commands from the hosting page, sorts them by their leading trigger character and
 * runs each one by calling the method of the same name on flash.commands. MSG is the entry point.
 * Messages marked '~' are parked in dependedMessages until DependedMSG or DependedMSGOnly releases
 * them. Immediate and scenario messages start at once. All other messages join the static messages
 * queue, which Update drains one at a time through MSG_ITERATOR. The static message_executed flag
 * keeps that queue serial: MSG_EXECUTE sets it while a queued message runs and clears it
 * afterwards, and a 15-second watchdog resets it if it stays set.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class flash_messages : MonoBehaviour
{
    /// <summary>
    /// Queue of ordinary messages, each an object[] of { message text, Time.realtimeSinceStartup at
    /// arrival }. It is static, so every instance of this component shares one queue, and
    /// MSG_ITERATOR only ever reads the head.
    /// </summary>
    public static UnityScript.Lang.Array messages = new UnityScript.Lang.Array();

    /// <summary>
    /// Parked '~' messages, each a string[] of { msg id, full message text with triggers, command
    /// field }. DependedMSG matches on slot 0, DependedMSGOnly also on slot 2, and execution uses
    /// slot 1.
    /// </summary>
    public static UnityScript.Lang.Array dependedMessages = new UnityScript.Lang.Array();

    /// <summary>
    /// True while a queued (non-immediate) message is executing. MSG_ITERATOR starts nothing new
    /// while it is set.
    /// </summary>
    public static bool message_executed = false;

    /// <summary>
    /// Seconds that message_executed has stayed true. MSG_ITERATOR resets it to 0 whenever the flag
    /// is clear.
    /// </summary>
    private float message_timer;

    public Animation a;

    public flash_messages()
    {
        message_timer = -1;
        a = new Animation();
    }

    /// <summary>
    /// Runs as a coroutine. The first yield lets the rest of the scene finish its own Start before
    /// this one continues.
    /// </summary>
    public IEnumerator Start()
    {
        yield return null;
        // The test path runs only when no "demo" component is present and the player runs in the
        // editor or from one fixed local file URL.
        if (!RuntimeServices.ToBool(GetComponent("demo")) && (Application.isEditor || Application.absoluteURL == "file:///j:/release/player.unity3d" || Application.absoluteURL == "file:///J:/release/player.unity3d"))
        {
            float waitTime = 0f;
            // Polls once per frame for up to about one second of accumulated frame time. It stops
            // early as soon as Left Control is held.
            while (!Input.GetKey(KeyCode.LeftControl) && waitTime < 1f)
            {
                waitTime += Time.deltaTime;
                yield return null;
            }
            if (Input.GetKey(KeyCode.LeftControl))
            {
                gameObject.AddComponent("gui_local");
            }
            else
            {
                // Without Left Control, two hard-coded test messages are pushed through
                // InternalMSG. They get msg id -1 and go into the normal queue in this order.
                InternalMSG(RuntimeServices.op_Addition(@params.US_LOAD_BATTLE, ":12_1:10:1:armor(6#4098,6#4352,6#4104,6#4224,6#4112,6#4097,6#4100);head(0,0,8,152);skin()"));
                InternalMSG(@params.US_LOAD_CHAR + ":11:1:armor(4#4098,4#4352,4#4160,4#4104,4#4224,4#4112,4#4097,6#4100,green);head(3,155,2,155);skin()");
            }
        }
        // Clears the busy flag before signalling readiness. The flag is static, so a value left by
        // an earlier instance could otherwise block the queue.
        flash_messages.message_executed = false;
        yield return null;
        // Each signal to the host waits one frame first. The page hears "unity_callback_created"
        // before UR_READY is sent through flash.Send.
        Application.ExternalCall("unity_callback_created");
        yield return null;
        flash.Send(@params.UR_READY);
    }

    public void Update()
    {
        // The queue advances only here, so at most one queued message starts per frame.
        MSG_ITERATOR();
    }

    public void InternalMSG(string msg)
    {
        // Prefixes msg id -1 with no trigger character, so the message goes through MSG's normal
        // routing.
        MSG(RuntimeServices.op_Addition("-1:", msg));
    }

    public void InternalMSGWithMsgId(string msg_id, string msg)
    {
        // Builds "msg_id:msg". Triggers must already be at the front of msg_id for MSG to see
        // them, because MSG checks only the start of the string.
        MSG(RuntimeServices.op_Addition(RuntimeServices.op_Addition(msg_id, ":"), msg));
    }

    public void InternalImmMSG(string msg)
    {
        // The leading '!' makes MSG run the message at once, outside the queue, with msg id 1.
        MSG(RuntimeServices.op_Addition("!1:", msg));
    }

    public void OnEnable()
    {
        funcs.SendFlashLog("UNITY FLASH COMMANDS ENABLED");
    }

    public void OnDisable()
    {
        funcs.SendFlashLog("UNITY FLASH COMMANDS DISABLED");
    }

    /// <summary>
    /// Releases every parked message whose id equals msg_id, in list order. Each one starts with
    /// immediately = true, so none of them waits for the queue. A non-zero startdelay waits once
    /// before the scan, and a non-zero delay waits after each release.
    /// </summary>
    public IEnumerator DependedMSG(string msg_id, float startdelay, float delay)
    {
        if (startdelay != 0f)
        {
            yield return new WaitForSeconds(startdelay);
        }
        for (int i = 0; i < flash_messages.dependedMessages.length; i++)
        {
            if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(flash_messages.dependedMessages[i], string.Empty, new object[] { 0 }), msg_id))
            {
                StartCoroutine_Auto(MSG_EXECUTE((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(flash_messages.dependedMessages[i], string.Empty, new object[] { 1 }), typeof(string)), true, Time.realtimeSinceStartup));
                // After RemoveAt the next entry slides into index i, so i-- makes the loop test
                // that slot again. Without it, adjacent matches would be skipped.
                flash_messages.dependedMessages.RemoveAt(i);
                i--;
                if (delay != 0f)
                {
                    yield return new WaitForSeconds(delay);
                }
            }
        }
    }

    /// <summary>
    /// Same as DependedMSG, except an entry must also have command field msgType (slot 2). Parked
    /// messages with the same id but another command stay in the list.
    /// </summary>
    public IEnumerator DependedMSGOnly(string msg_id, string msgType, float startdelay, float delay)
    {
        if (startdelay != 0f)
        {
            yield return new WaitForSeconds(startdelay);
        }
        for (int i = 0; i < flash_messages.dependedMessages.length; i++)
        {
            if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(flash_messages.dependedMessages[i], string.Empty, new object[] { 0 }), msg_id) && RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(flash_messages.dependedMessages[i], string.Empty, new object[] { 2 }), msgType))
            {
                StartCoroutine_Auto(MSG_EXECUTE((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(flash_messages.dependedMessages[i], string.Empty, new object[] { 1 }), typeof(string)), true, Time.realtimeSinceStartup));
                flash_messages.dependedMessages.RemoveAt(i);
                i--;
                if (delay != 0f)
                {
                    yield return new WaitForSeconds(delay);
                }
            }
        }
    }

    [Boo.Lang.DuckTyped]
    public object GetDependedMSG(string msg_id, string cmd_id)
    {
        int i = 0;
        object s = null;
        object result = null;
        while (i < dependedMessages.length)
        {
            if (!RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(dependedMessages[i], string.Empty, new object[] { 0 }), msg_id))
            {
                i = checked(i + 1);
            }
            else
            {
                s = RuntimeServices.GetSlice(dependedMessages[i], string.Empty, new object[] { 1 });
                // Slot 1 holds the full text with triggers. Both prefixes are removed before the
                // command field is compared, so the comparison sees the same layout that
                // MSG_EXECUTE uses.
                s = DeleteTriggers((string)RuntimeServices.Coerce(s, typeof(string)));
                s = DeleteMsgId((string)RuntimeServices.Coerce(s, typeof(string)));
                if (funcs.Part((string)RuntimeServices.Coerce(s, typeof(string)), 0, string.Empty) != cmd_id)
                {
                    i = checked(i + 1);
                }
                else
                {
                    result = s;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Routes one incoming message. Priority is depended first, then immediate or scenario, then
    /// the queue. A message such as "!~5:cmd" counts as depended, because that check runs first.
    /// </summary>
    public void MSG(string msg)
    {
        // Removes every "msg:" occurrence anywhere in the text, not only at the start, before any
        // trigger is examined.
        msg = msg.Replace("msg:", string.Empty);
        string plain_msg = DeleteTriggers(msg);
        // The id and the command are read from the trigger-free copy, while the stored and
        // executed text keeps its triggers. MSG_EXECUTE later relies on those triggers to
        // recompute isCallback and isDepended.
        string msg_id = funcs.Part(plain_msg, 0, "-1");
        string command = funcs.Part(plain_msg, 1, "-1");
        if (IsDepended(msg))
        {
            if (@params.DETAILED_LOG)
            {
                funcs.Print(RuntimeServices.op_Addition("-> Add Depended MSG to queue: ", msg));
            }
            flash_messages.dependedMessages.Add(new string[] { msg_id, msg, command });
        }
        else if (IsImmediately(msg) || IsImmediatelyScenario(msg))
        {
            // Starts at once with immediately = true, so message_executed is not touched. The
            // message can overlap a queued message that is already running.
            StartCoroutine_Auto(MSG_EXECUTE(msg, true, Time.realtimeSinceStartup));
        }
        else
        {
            if (@params.DETAILED_LOG)
            {
                funcs.Print(RuntimeServices.op_Addition("-> Add MSG to queue: ", msg));
            }
            // Flags a finish-battle command as soon as it is queued, before it executes, so other
            // code can react while earlier messages are still pending.
            if (IsMsgFinishBattle(msg))
            {
                funcs.Print("params.is_msg_finish_battle = true");
                @params.is_msg_finish_battle = true;
            }
            // Queued magic attack scenarios clear gui.dialogs.battle_action at queue time, before
            // the scenario runs.
            if (IsMagicAttackScenario(msg))
            {
                funcs.Print("Display actions from MSG!! BATTLE_ACTION = false");
                RuntimeServices.SetProperty(gui.dialogs, "battle_action", false);
                funcs.Print("*** gui.dialogs.battle_action = false 6");
            }
            // The arrival time saved here is passed as receiveTime when the message eventually
            // runs. The timeout commands therefore get the time the message arrived, not the time
            // it was dequeued.
            flash_messages.messages.Add(new object[] { msg, Time.realtimeSinceStartup });
        }
    }

    public void MSG_ITERATOR()
    {
        // Watchdog. The timer is checked before it is advanced, so after about 15 s of continuous
        // busy state the flag is forced false and the timer restarts at 0 in the same call.
        if (message_timer > 15f)
        {
            flash_messages.message_executed = false;
            funcs.Print("Antifreeze");
        }
        if (flash_messages.message_executed)
        {
            message_timer = message_timer + Time.deltaTime;
        }
        else
        {
            message_timer = 0f;
        }
        // Dequeues only when nothing queued is running. The item stays at the head until after its
        // coroutine has started.
        if (!flash_messages.message_executed && flash_messages.messages.length != 0)
        {
            object item = flash_messages.messages[0];
            // StartCoroutine runs MSG_EXECUTE synchronously up to its first yield, and the command
            // invoked there may change the queue before control returns.
            StartCoroutine_Auto(MSG_EXECUTE((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(item, string.Empty, new object[] { 0 }), typeof(string)), false, RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(item, string.Empty, new object[] { 1 }))));
            // The head is shifted only if it still holds the message just started. If the queue
            // was changed during that synchronous start, the new head is left in place.
            if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(item, string.Empty, new object[] { 0 }), RuntimeServices.GetSlice(flash_messages.messages[0], string.Empty, new object[] { 0 })))
            {
                flash_messages.messages.shift();
            }
        }
    }

    private static object InvokeCommand(string command, object[] args)
    {
        // Calls the method named command on flash.commands through the UnityScript runtime, which
        // resolves it dynamically by name.
        return UnityRuntimeServices.Invoke(flash.commands, command, args, typeof(MonoBehaviour));
    }

    /// <summary>
    /// Executes one message. The text is split as [triggers]msgId:command:fields. After the
    /// triggers and msg id are stripped, field 0 is the command, and msg is passed on in that form.
    /// Any command that matches none of the constants is ignored, but the flag handling still runs.
    /// </summary>
    public IEnumerator MSG_EXECUTE(string msg, bool immediately, float receiveTime)
    {
        bool isCallback = IsCallback(msg);
        bool isDepended = IsDepended(msg);
        if (isDepended)
        {
            // Depended messages never hold or clear the queue flag, even when they are released
            // from the queue path.
            immediately = true;
        }
        string originalMsg = msg;
        msg = DeleteTriggers(msg);
        string msgId = funcs.Part(msg, 0, "-1");
        msg = DeleteMsgId(msg);
        if (!immediately)
        {
            // The flag is set before dispatch and cleared only after the trailing yield, so a
            // queued command blocks the queue for the whole time its yield lasts.
            flash_messages.message_executed = true;
        }
        string command = funcs.Part(msg, 0, string.Empty);
        if (command == @params.US_GAME_URL)
        {
            yield return InvokeCommand("US_GAME_URL", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_GRAPHICS_QUALITY)
        {
            yield return InvokeCommand("US_GRAPHICS_QUALITY", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_GAME_INIT_SPEED)
        {
            yield return InvokeCommand("US_GAME_INIT_SPEED", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_CAMERA_MODE)
        {
            yield return InvokeCommand("US_CAMERA_MODE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_UNITY_UNLOAD)
        {
            yield return InvokeCommand("US_UNITY_UNLOAD", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.SS_UNITY_LOG)
        {
            yield return InvokeCommand("SS_UNITY_LOG", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_QUIT_GAME)
        {
            yield return InvokeCommand("US_QUIT_GAME", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_DESTROY_ALL)
        {
            yield return InvokeCommand("US_DESTROY_ALL", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_GRAPHICS_MODE)
        {
            yield return InvokeCommand("US_GRAPHICS_MODE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LANGUAGE)
        {
            yield return InvokeCommand("US_LANGUAGE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_GAME_SPEED)
        {
            yield return InvokeCommand("US_GAME_SPEED", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_ADDITION_ANIMATION)
        {
            yield return InvokeCommand("US_ADDITION_ANIMATION", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_ARMOR)
        {
            yield return InvokeCommand("US_LOAD_ARMOR", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LIGHT_ARENA)
        {
            yield return InvokeCommand("US_LIGHT_ARENA", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_SOUND_VOLUME)
        {
            yield return InvokeCommand("US_SOUND_VOLUME", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_USERINFO)
        {
            yield return InvokeCommand("US_LOAD_USERINFO", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_ATELYE)
        {
            yield return InvokeCommand("US_LOAD_ATELYE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_BATTLE)
        {
            yield return InvokeCommand("US_LOAD_BATTLE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_BATTLE_SPUTNIK)
        {
            yield return InvokeCommand("US_LOAD_BATTLE_SPUTNIK", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_DEMO)
        {
            yield return InvokeCommand("US_LOAD_DEMO", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_LOAD_CHAR)
        {
            // US_LOAD_CHAR and US_ACTION take msgId as their first argument. The scenario, HP,
            // animation and wait-opponent commands take it as their last argument. The order must
            // match each command's signature.
            yield return InvokeCommand("US_LOAD_CHAR", new object[] { msgId, msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_CHAR_PARAMS)
        {
            yield return InvokeCommand("US_CHAR_PARAMS", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_CHAR_RESURECT)
        {
            yield return InvokeCommand("US_CHAR_RESURECT", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_CHAR_SCENARIO)
        {
            yield return InvokeCommand("US_CHAR_SCENARIO", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_PET_SCENARIO)
        {
            yield return InvokeCommand("US_PET_SCENARIO", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_CHAR_HP)
        {
            yield return InvokeCommand("US_CHAR_HP", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_UPDATE_HP)
        {
            yield return InvokeCommand("US_UPDATE_HP", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_UPDATE_OPPONENT_HP)
        {
            yield return InvokeCommand("US_UPDATE_OPPONENT_HP", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_BERSERK)
        {
            // US_BERSERK and US_BAF are called without yielding their result, so execution goes
            // straight on to the final yield.
            InvokeCommand("US_BERSERK", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_BAF)
        {
            InvokeCommand("US_BAF", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_ANIMDATA)
        {
            yield return InvokeCommand("US_ANIMDATA", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_ANIMDATA_PET)
        {
            yield return InvokeCommand("US_ANIMDATA_PET", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_CHANGE_ATELYE_PART)
        {
            yield return InvokeCommand("US_CHANGE_ATELYE_PART", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_BLOCK_ACTION)
        {
            yield return InvokeCommand("US_BLOCK_ACTION", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_DISPLAY_FPS)
        {
            yield return InvokeCommand("US_DISPLAY_FPS", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_SHOW_MESSAGE)
        {
            yield return InvokeCommand("US_SHOW_MESSAGE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_SHOW_DIALOG)
        {
            yield return InvokeCommand("US_SHOW_DIALOG", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_WAIT_OPPONENT)
        {
            yield return InvokeCommand("US_WAIT_OPPONENT", new object[] { msg, immediately, isCallback, isDepended, msgId });
        }
        else if (command == @params.US_WAIT_BATTLE)
        {
            yield return InvokeCommand("US_WAIT_BATTLE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_ACTION)
        {
            yield return InvokeCommand("US_ACTION", new object[] { msgId, msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_ACTION_NEXT)
        {
            yield return InvokeCommand("US_ACTION_NEXT", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_FINISH_BATTLE)
        {
            yield return InvokeCommand("US_FINISH_BATTLE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_BACK_STAB)
        {
            yield return InvokeCommand("US_BACK_STAB", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_DAMAGE)
        {
            yield return InvokeCommand("US_DAMAGE", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_FURY)
        {
            yield return InvokeCommand("US_FURY", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_START_DRAG)
        {
            yield return InvokeCommand("US_START_DRAG", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_SHOW_TEXT)
        {
            yield return InvokeCommand("US_SHOW_TEXT", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_TIMEOUT)
        {
            // The two timeout commands get receiveTime as an extra last argument. For queued
            // messages this is the time stored in the queue entry.
            yield return InvokeCommand("US_TIMEOUT", new object[] { msg, immediately, isCallback, isDepended, receiveTime });
        }
        else if (command == @params.US_OPPONENT_TIMEOUT)
        {
            yield return InvokeCommand("US_OPPONENT_TIMEOUT", new object[] { msg, immediately, isCallback, isDepended, receiveTime });
        }
        else if (command == @params.US_DEFENSE_TIMEOUT)
        {
            yield return InvokeCommand("US_DEFENSE_TIMEOUT", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_ADD_EFF_ICON)
        {
            yield return InvokeCommand("US_ADD_EFF_ICON", new object[] { msg, immediately, isCallback, isDepended });
        }
        else if (command == @params.US_REMOVE_EFF_ICON)
        {
            yield return InvokeCommand("US_REMOVE_EFF_ICON", new object[] { msg, immediately, isCallback, isDepended });
        }
        // Waits one more frame before releasing the queue, so the next queued message starts no
        // earlier than the following Update.
        yield return null;
        if (!immediately)
        {
            flash_messages.message_executed = false;
        }
        funcs.Print(RuntimeServices.op_Addition("\t...msg exe-d: ", originalMsg));
    }

    /// <summary>
    /// Detects the '!' trigger by the leading character. Strings shorter than 3 characters never
    /// count as immediate.
    /// </summary>
    public bool IsImmediately(string msg)
    {
        if (msg.Length < 3)
        {
            return false;
        }
        if (msg.Substring(0, 1) == "!" || msg.Substring(1, 2) == "!")
        {
            return true;
        }
        return false;
    }

    public bool IsImmediatelyScenario(string msg)
    {
        // Messages containing either marker always bypass the queue, even without a '!' trigger.
        if (msg.Contains(":botles_"))
        {
            return true;
        }
        return msg.Contains(":magic_baf_");
    }

    public bool IsMsgFinishBattle(string msg)
    {
        msg = DeleteTriggers(msg);
        return funcs.Part(msg, 1, "-1") == @params.US_FINISH_BATTLE;
    }

    public bool IsMagicAttackScenario(string msg)
    {
        // Only strings longer than 6 characters that contain ":magic_" are checked further.
        if (!(!(msg.Length > 6) || !msg.Contains(":magic_")))
        {
            string trigger = msg.Substring(0, 1);
            // Any '!', '#' or '~' trigger makes this false. Only plain, queued messages can count
            // as a magic attack scenario.
            if (!(!(trigger == "!") && !(trigger == "#") && !(trigger == "~")))
            {
                return false;
            }
            trigger = msg.Substring(1, 2);
            if (!(!(trigger == "!") && !(trigger == "#") && !(trigger == "~")))
            {
                return false;
            }
            msg = DeleteTriggers(msg);
            string command = funcs.Part(msg, 1, "-1");
            // With triggers gone, field 0 is the msg id, field 1 the command, field 4 the scenario
            // name and field 8 the damage type. Scenario names are matched on the first five
            // characters "magic". Damage types "0" and "1" (or a missing field, which defaults to
            // "0") do not count.
            if (command == @params.US_CHAR_SCENARIO)
            {
                string scenario = funcs.Part(msg, 4, string.Empty);
                string dmgtype = funcs.Part(msg, 8, "0");
                if (scenario.Length > 4 && scenario.Substring(0, 5) == "magic" && dmgtype != "0" && dmgtype != "1")
                {
                    // With no player object the actor check is skipped and the message counts.
                    // With a player, only messages whose actor field equals the player's user_id
                    // count.
                    if (assets.player != null)
                    {
                        // Slot 2, the actor, is compared with user_id; the default "1" applies only
                        // when the part is missing.
                        string actor_id = funcs.Part(msg, 2, "1");
                        object player_id = RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id");
                        if (!RuntimeServices.EqualityOperator(actor_id, player_id))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Detects the '#' trigger by the leading character. Strings shorter than 3 characters never
    /// count as callbacks.
    /// </summary>
    public bool IsCallback(string msg)
    {
        if (msg.Length < 3)
        {
            return false;
        }
        if (msg.Substring(0, 1) == "#" || msg.Substring(1, 2) == "#")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Detects the '~' trigger by the leading character. Strings shorter than 3 characters never
    /// count as depended.
    /// </summary>
    public bool IsDepended(string msg)
    {
        if (msg.Length < 3)
        {
            return false;
        }
        if (msg.Substring(0, 1) == "~" || msg.Substring(1, 2) == "~")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Strips at most one trigger of each kind, checked in the order '!', '#', '~'. For example,
    /// "!#~7:cmd" becomes "#~7:cmd", then "~7:cmd", then "7:cmd". A trigger that appears out of
    /// this order stays in place, as in "~!7:cmd", which only loses its '~'.
    /// </summary>
    public string DeleteTriggers(string msg)
    {
        if (IsImmediately(msg))
        {
            msg = msg.Substring(1, checked(msg.Length - 1));
        }
        if (IsCallback(msg))
        {
            msg = msg.Substring(1, checked(msg.Length - 1));
        }
        if (IsDepended(msg))
        {
            msg = msg.Substring(1, checked(msg.Length - 1));
        }
        return msg;
    }

    /// <summary>
    /// Returns everything after the first ':'. For example, "12:cmd:a" gives "cmd:a", and a string
    /// ending in ':' gives "". A string with no ':' is returned unchanged.
    /// </summary>
    public string DeleteMsgId(string msg)
    {
        int i = 0;
        while (i < msg.Length)
        {
            if (!(msg.Substring(i, 1) == ":"))
            {
                i = checked(i + 1);
            }
            else
            {
                return msg.Substring(checked(i + 1), checked(checked(msg.Length - i) - 1));
            }
        }
        return msg;
    }

    /// <summary>
    /// Reports whether the queue holds a US_CHAR_SCENARIO message for the current player that
    /// mentions "magic". It returns false when there is no player.
    /// </summary>
    public static bool messagesContainsPlayerMagic()
    {
        if (assets.player == null)
        {
            return false;
        }
        object player_id = RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id");
        // The search text is the command, ':' and the player's user_id. Only the first queued
        // message containing it is checked for "magic".
        int index = flash_messages.messagesContains((string)RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":"), player_id), typeof(string)));
        if (index < 0)
        {
            return false;
        }
        // A later matching message is never examined, even when the first match has no "magic" in
        // it.
        return RuntimeServices.UnboxBoolean(RuntimeServices.Invoke(RuntimeServices.GetSlice(flash_messages.messages[index], string.Empty, new object[] { 0 }), "Contains", new object[] { "magic" }));
    }

    public static bool messagesContainsMagic()
    {
        // Like messagesContainsPlayerMagic, but for any actor, and again only the first
        // US_CHAR_SCENARIO entry is examined.
        int index = flash_messages.messagesContains(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":"));
        if (index < 0)
        {
            return false;
        }
        return RuntimeServices.UnboxBoolean(RuntimeServices.Invoke(RuntimeServices.GetSlice(flash_messages.messages[index], string.Empty, new object[] { 0 }), "Contains", new object[] { "magic" }));
    }

    /// <summary>
    /// Linear scan of the queue from the head. It returns the index of the first entry whose
    /// message text contains text, or -1. Null entries are skipped.
    /// </summary>
    public static int messagesContains(string text)
    {
        int i = 0;
        while (i < flash_messages.messages.length)
        {
            object item = flash_messages.messages[i];
            if (item != null && RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetSlice(item, string.Empty, new object[] { 0 }), "Contains", new object[] { text })))
            {
                return i;
            }
            i = checked(i + 1);
        }
        return -1;
    }

    public void Main()
    {
    }
}

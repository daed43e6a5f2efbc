/*
 * Poses an object's animation at fixed keyframes chosen from health, so the pose steps through
 * damage stages instead of playing freely. ManekenInit reads the maneken_parameters component and
 * sets the starting pose. Each frame, Update turns the opponent's health stage, or the stored hp
 * level, into a value from 0 to 1 and calls SwitchToFrame, which picks a stage index and sets the
 * clip time. Once an index is set, it only moves forward, which is_frame_no_ignore enforces. When
 * the index changes, PlayEffect runs as a coroutine that holds the previous pose for one frame and
 * fires any scenario action tied to the new stage.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class maneken_impl : MonoBehaviour
{
    /* animation frame */
    public float my_hp_level = -1; //last hp level
    /// <summary>
    /// Stage index: -1 is the initial pose, -2 is the rest pose near full health, 0 to n-1 are
    /// stages, and n (the stage count) means health reached zero.
    /// </summary>
    public float frame_no = -1; //last frame
    public bool unloaded = false;

	AnimationState animation_state;
	maneken_parameters parameters;
	/// <summary>
	/// While true, Update replays old_state_time instead of choosing a new frame; PlayEffect raises
	/// and clears it.
	/// </summary>
	bool skip = false;
	float old_state_time = 0;

    public static string s_showhp_react_death = "react death";
    public static string s_showhp_char_hp = "char hp";

    public void frame_no_set(float v,object s)
    {
        // Once unloaded is set, the frame index is frozen.
        if (unloaded) return;

        if (frame_no != v)
        {
            funcs.Print("set_frame_no[" + s + "] " + frame_no + " -> " + v);
            frame_no = v;
        }
    }

    public void ManekenInit(object hp_level)
    {
        my_hp_level = System.Convert.ToSingle(hp_level);


        //if no animation  disable
        var cact = (character_actions)GetComponent(typeof(character_actions));
        if (cact)
            cact.dont_idle = true;

        // Returning here leaves parameters null, so Update exits at once for objects without an
        // Animation component.
        if (!gameObject.animation)
            return;

        parameters = (maneken_parameters)gameObject.GetComponent(typeof(maneken_parameters));


        funcs.Print("MANEKEN INIT " + my_hp_level + " " + @params.opponent_updated_hp);
        // At full health only the index is reset; otherwise the pose is applied immediately
        // instead of waiting for Update.
        if (@params.opponent_updated_hp >= 1)
        {
            //начальное состояние
            frame_no_set(-1, "init");
        }
        else
        {
            var state = animation[parameters.AnimationName];
            if (state)
                SwitchToFrame(state, @params.opponent_updated_hp, parameters.DamagesStartTime);

            return;
        }
    }

    public void OnEnable()
    {
        skip = false;
        funcs.Print("MANEKEN ENABLE " + my_hp_level);
    }

    public void SwitchToFrame(object astate, float health, float[] stages)
    {
        var anim_state = (AnimationState)astate;

        //хп выше 1
        if (health >= 1)
        {
            // Once a stage has been reached, health going back up does not rewind the pose.
            if (frame_no >= 0)
            {
                /*мертвые воскресают*/
                return;
            }
            //начальное состояние
            anim_state.time = 0;

            frame_no_set(-1, "h>=1 " + health + " " + @params.opponent_hp_stage);
            //чтоб не было проверок в других местах - возвращаем трупики 

            return;
        }

        int anslen = stages.Length;

        //не начинал время или всё закончилось
        if (health <= 0)
        {
            // Stages hold frame numbers: dividing by length times frameRate and multiplying by
            // length gives seconds, so frame 30 at 30 fps gives a time of 1.
            anim_state.time = ((stages[anslen - 1]) / (anim_state.clip.length * anim_state.clip.frameRate))
                * anim_state.clip.length;
            // Index anslen is one past the last stage and marks zero health.
            frame_no_set(anslen, "h<0");

            return;
        }

        var step_health = 1.0f / anslen;

        //чтоб переходы не дергались - буфер к концу анимации
        if (health > 1-step_health*0.98f)
        {
            if (frame_no >= 0)
            {
                /*мертвые воскресают*/
                return;
            }

            anim_state.time = 0;
            frame_no_set(-2, "-");
            return;
        }

        var end_health = 1.0f;


        //основная логика
        for (var i = 0; i < anslen; ++i)
        {
            end_health -= step_health;

            //тестируем возможность перелета - не выше предудущего (если шагает вниз)
            if (health > end_health)
            {

                // A stage before the current one is ignored, so the pose never steps back.
                if (is_frame_no_ignore(i)) return;
       
                frame_no_set(i, "health=" + health + " t=" + end_health);

                // With 4 stages and health 0.6, the loop stops at i=1 (end_health 0.5), so the
                // pose uses stages[0].
                var tstate = stages[i > 0 ? i - 1 : anslen - 1] / (anim_state.clip.length * anim_state.clip.frameRate);

                anim_state.time = tstate * anim_state.clip.length;

                return;
            }
        }
        //теперь в конец анимации
        if (is_frame_no_ignore(anslen-1)) return;
        frame_no_set(anslen-1, "last");

        {
            var tstate = stages[anslen - 1] / (anim_state.clip.length * anim_state.clip.frameRate);

            anim_state.time = tstate * anim_state.clip.length;
        }
    }
    public bool is_frame_no_ignore(float v)
    {
        // Returns true only when a stage is already set and v is lower than it.
        bool r = frame_no >= 0;
        if (r)
        {
            r = v < frame_no;
        }
        return r;
    }


    public void Update()
    {

        if (!parameters) return;
        if (!@params.MANEKEN_USE) return;

        var state = animation[parameters.AnimationName];
        if (!state)
        {
            animation.Stop();
            return;
        }

        if (skip)
        {
            animation.Stop();
            state.time = old_state_time;
            animation.Play();

            return;
        }

        //for kick roll animation
        {
            float mhp = -1;
            // A stage of -1 means the stored hp level is used; it is refreshed from
            // opponent_updated_hp once per damage reaction, and that reaction flag is cleared so
            // the update happens once.
            if (@params.opponent_hp_stage == -1)
            {
                //only when zero hp level
                if ((@params.is_opponent_in_react_dmg)
                    && (@params.opponent_updated_hp != my_hp_level)
                    && (@params.opponent_updated_hp != -1)
                    )
                {
                    my_hp_level = @params.opponent_updated_hp;
                    @params.is_opponent_in_react_dmg_set("Maneken::Update(1) "+frame_no, false);
                }

                mhp = my_hp_level;
                
                if (mhp == -1)
                {
                    animation.Stop();
                    return;
                }

            }

            //for skip condition
            var oldtime = old_state_time;
            var oldframe = frame_no;

            //start anim
            if ((parameters)
                && (parameters.DamagesStartTime != null)
                && (parameters.DamagesStartTime.Length > 0))
            {
                var m_hp = @params.opponent_hp_stage; //current health stage
                // A stage other than -1 overrides mhp with its position among the DamagesStartTime
                // entries.
                if (m_hp != -1)
                {
                        mhp = 1 - m_hp / (parameters.DamagesStartTime.Length);
                }

				SwitchToFrame(state, mhp, parameters.DamagesStartTime);
            }

            if (oldframe != frame_no)
            {
                StartCoroutine(PlayEffect(oldframe, frame_no, oldtime, state));
            }
        }

        if (parameters.IsSkinned)
        {
            // A near-zero speed keeps the skinned pose at the time SwitchToFrame set.
            state.speed = 0.000001f;
            animation.Play(parameters.AnimationName);
        }
        else
        {
            animation.Play();
            state.speed = 100;
        }
    }

    public IEnumerator PlayEffect(object oldFrame,object frame_no,object oldTime, object astate)
    {
        var oldf = frame_no;
        // Records the new pose time so it can be restored after the one-frame hold.
        var oldtime = ((AnimationState)astate).time;

        old_state_time = System.Convert.ToSingle(oldTime);
        skip = true;

        funcs.Print("MANEKEN PLAY EFFECT skip=true " + oldFrame + " -> "+ frame_no);

            //try action
            var scenarios = (character_scenarios)gameObject.GetComponent(typeof(character_scenarios));
            if (scenarios!=null)
            {
                foreach (var action in scenarios.maneken_actions)
                {
                    // Entries are object arrays: element 0 is a stage index compared with the new
                    // index, and element 1 is passed to Play.
                    if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(((object[])action)[0], frame_no))
                    {
                        var m_user_id = (string)((character)gameObject.GetComponent("character")).user_id;
                        UnityScript.Lang.UnityRuntimeServices.Invoke(((character)gameObject.GetComponent("character")).scenarios, "Play", new object[] { true, ((object[])action)[1], "0", "0", "0",
                                                                            "-1",
                                        "0", "0", false, false, false, true }, typeof(MonoBehaviour));
                    }
                }
            }

        //new statement
        frame_no = oldFrame;

        //switch to old frame
        ((AnimationState)astate).time = System.Convert.ToSingle(oldTime);

        // Waits one frame; during it, Update sees skip and keeps replaying the old time.
        yield return null;

        skip = false;
        funcs.Print("MANEKEN skip=false");

        frame_no = oldf;
        ((AnimationState)astate).time = oldtime;
        old_state_time = oldtime;
    }


    public void Main()
    {
    }
}

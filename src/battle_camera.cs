using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves, slows and shakes the scene's "camera" during a battle; battle.Start adds it as battle.cam.
/// cam(part,side,look,x,y,z,time,extra) calls SetOnPosition. part: the point the camera is placed
/// from, "body" for the fighter's own position or a body part name such as pos_head. side: whose
/// part, "0" the player and anything else the enemy. look: what the camera faces, "center" the
/// middle between both fighters' parts, "player" or "enemy" that fighter's part, otherwise that
/// body part of the same fighter. x,y,z: the camera's offset from the part along the fighter's own
/// axes (right, up, forward toward the opponent). time: seconds of game time the glide takes, 0
/// jumps. extra: "home" glides back to where the camera was when the battle began.
/// slowmo(factor) calls Slowmo: game time runs at factor times the game speed (1 is normal).
/// vibration(force,count,axis,step) calls Vibration: count jolts of force hundredths of a unit,
/// sideways (axis 1), up and down (axis 0) or both (axis 2), each lasting step seconds.
/// An arena holding a camera_rotate turns each camera point by its angle (degrees, clockwise seen
/// from above) around the vertical axis through the point looked at.
/// GameOverMode, when the player wins: the camera glides in front of the player and circles them.
/// Each new camera point is recorded in a cameramove_path_gizmos on the camera.
/// </summary>
[Serializable]
public class battle_camera : MonoBehaviour {
	private GameObject cam;
	private Vector3 home_pos;
	private Vector3 home_look;
	private Vector3 from_pos;
	private Vector3 from_look;
	private Vector3 to_pos;
	private Vector3 to_look;
	private float move_time = 0;
	private float move_len = 0;
	private bool moving = false;
	private bool gameover = false;
	private Vector3 shake;
	private Vector3 shake_applied;

	public void Awake() {
		cam = GameObject.Find("camera");
		if (cam) {
			home_pos = cam.transform.position;
			home_look = home_pos + cam.transform.forward * 10;
			to_look = home_look;
		}
	}

	public void SetOnPosition(string part, string side, string look, Vector3 offset, float time, string extra) {
		if (!cam)
			return;
		Vector3 pos = home_pos;
		Vector3 target = home_look;
		GameObject fighter = side == "0" ? assets.player : assets.enemy;
		if (extra != "home") {
			if (!fighter)
				return;
			Transform f = fighter.transform;
			pos = PartPoint(fighter, part) + f.right * offset.x + f.up * offset.y + f.forward * offset.z;
			GameObject looked = look == "player" ? assets.player : (look == "enemy" ? assets.enemy : null);
			if (look == "center" && assets.player && assets.enemy)
				target = (PartPoint(assets.player, part) + PartPoint(assets.enemy, part)) * 0.5f;
			else if (looked)
				target = PartPoint(looked, part);
			else
				target = PartPoint(fighter, look == "center" || look == "player" || look == "enemy" ? part : look);
			UnityEngine.Object[] turns = FindObjectsOfType(typeof(camera_rotate));
			if (turns.Length > 0) {
				double a = ((camera_rotate)turns[0]).angle * Math.PI / 180;
				float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
				Vector3 d = pos - target;
				pos = target + new Vector3(d.x * cos + d.z * sin, d.y, d.z * cos - d.x * sin);
			}
		}
		from_pos = cam.transform.position;
		from_look = to_look;
		to_pos = pos;
		to_look = target;
		move_time = 0;
		move_len = time;
		moving = true;
		gameover = false;
		cameramove_path_gizmos path = (cameramove_path_gizmos)cam.GetComponent(typeof(cameramove_path_gizmos));
		if (!path)
			path = (cameramove_path_gizmos)cam.AddComponent(typeof(cameramove_path_gizmos));
		path.target = target;
		path.AddPoint(pos, time);
	}

	public void Slowmo(float factor) {
		float scale = factor * @params.game_speed;
		Time.timeScale = scale < 0.01f ? 0.01f : scale;
	}

	public void Vibration(float force, int count, int axis, float step) {
		StartCoroutine(Shake(force * 0.01f, count, axis, step));
	}

	public void GameOverMode() {
		Time.timeScale = @params.game_speed;
		SetOnPosition("body", "0", "pos_head", new Vector3(0, 1.5f, 2.5f), 2, string.Empty);
		gameover = true;
	}

	/// <summary>
	/// A fighter's body part position; "body" or an unknown part gives the fighter's own position.
	/// </summary>
	private Vector3 PartPoint(GameObject fighter, string part) {
		character c = (character)fighter.GetComponent("character");
		if (part != "body" && c && c.effects)
			return c.effects.BodyPart(part).position;
		return fighter.transform.position;
	}

	private IEnumerator Shake(float force, int count, int axis, float step) {
		for (int i = 0; i < count; i++) {
			float s = i % 2 == 0 ? force : -force;
			shake = new Vector3(axis != 0 ? s : 0, axis != 1 ? s : 0, 0);
			yield return new WaitForSeconds(step);
		}
		shake = Vector3.zero;
	}

	/// <summary>
	/// The shake of the last frame is taken back before the camera moves, and the new one added
	/// after, in the camera's own axes.
	/// </summary>
	public void Update() {
		if (!cam)
			return;
		Transform t = cam.transform;
		t.Translate(shake_applied * -1);
		if (moving) {
			move_time += Time.deltaTime;
			float k = move_len > 0 ? Mathf.Lerp(0, 1, move_time / move_len) : 1;
			t.position = from_pos + (to_pos - from_pos) * k;
			t.LookAt(from_look + (to_look - from_look) * k);
			moving = k < 1;
		} else if (gameover)
			t.RotateAround(to_look, new Vector3(0, 1, 0), 20 * Time.deltaTime);
		t.Translate(shake);
		shake_applied = shake;
	}
}

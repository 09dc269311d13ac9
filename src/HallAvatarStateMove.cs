/*
 * Runs the avatar toward a goal at a fixed speed, keeps it on the ground below, and reports ended
 * once the goal is reached, so HallAvatar returns to the state beneath.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;


public class HallAvatarStateMove : HallAvatarState {
	
	private Vector3 m_goal;
	private float m_speed;
	private bool m_arrived = false;
	
	public HallAvatarStateMove( Vector3 point, float speed ) {
		m_goal = point;
		m_speed = speed;
		
	}
	
	public override string GetName() {
		return "move";
	}
	
	public override void OnEnter(Transform transform, AvatarBase avatar) {
		m_arrived = false;
		avatar.ChangeMot( AvatarDefine.MotionId.battle_run, null, null, null );
		Camera cam = BattleCamera.Instance ? BattleCamera.Instance.main_cam : Camera.main;
		if (cam != null) {
			Vector3 pos = cam.WorldToScreenPoint( transform.position );
			Vector3 vgoal = cam.WorldToScreenPoint( m_goal );
			Transform trans = avatar.transform;
			// Flips the X scale when the goal's screen side disagrees with the current facing,
			// e.g. goal to the right with a negative scale.
			if ((pos.x < vgoal.x) != (trans.localScale.x > 0.0f)) {
				trans.localScale = new Vector3( trans.localScale.x * -1, trans.localScale.y, trans.localScale.z );
			}
		}
	}
	
	public override void Update (Transform transform, AvatarBase avatar) {
		Vector3 goal = m_goal - transform.position;
		
		float dist = m_speed * Time.deltaTime;
		Vector3 w_goal = goal;
		w_goal.y = 0;
		// Arrival is tested on horizontal distance only: at speed 4 and a frame of 0.02 s the step
		// is 0.08, so a goal closer than 0.08 units is snapped to.
		if (w_goal.sqrMagnitude < dist*dist) {
			transform.position = m_goal;
			m_arrived = true;
		} else {
			w_goal = w_goal.normalized * dist;
			w_goal.y = goal.normalized.y * dist;
			transform.position += w_goal;
			
			RaycastHit hitInfo;
			// Casts down from 1 unit above, up to 10 units, and rests the avatar 0.3 units above
			// any hit, overriding the vertical step.
			if (Physics.Raycast( transform.position + Vector3.up, Vector3.up * -1.0f, out hitInfo, 10.0f )) {
				transform.position = hitInfo.point;
				transform.position += Vector3.up * 0.3f;
			}
		}
	}
	
	public override bool IsEnd () {
		return m_arrived;
	}
}

/*
 * Idle state that names itself "idle" and, on entering, switches the avatar to the battle idle
 * motion.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;



public class HallAvatarStateIdle : HallAvatarState {
	
	public HallAvatarStateIdle() {
	}
	
	public override string GetName() {
		return "idle";
	}
	
	public override void OnEnter (UnityEngine.Transform transform, AvatarBase avatar) {
		avatar.ChangeMot( AvatarDefine.MotionId.battle_idle, null, null, null );
	}
}

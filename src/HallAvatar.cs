/*
 * Places one member's avatar in a hall, shows a HUD above it, and drives it through a stack of
 * states. SetData attaches the avatar, and the attach callback calls InitState, which seeds the
 * stack with the idle state; until then MoveTo does nothing and Update skips its state logic. Each
 * frame Update runs the top state, and when that state reports it has ended and something lies
 * beneath, it exits the state, pops it and re-enters the one below. MoveTo exits the top state,
 * drops everything above the bottom state and pushes a move state toward a point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System;
using UnityEngine;


public class HallAvatar : MonoBehaviour {
	
	[SerializeField]
	private GameObject m_avatarObj;
	
	[SerializeField]
	private Transform m_hudPoint;
	
	[SerializeField]
	private float m_moveSpeed;
	
	private HUD m_hud;
	private MemberData m_memberData;
	private AvatarBase m_avatar;
	private Transform m_transform;
	private Transform m_objTrans;
	private Stack m_stateStack;
	private HallAvatarStateIdle m_stateIdle;
	private BtPlayerData m_playerData = new BtPlayerData();
	
	public bool exists { get; set; }
	
	void Awake () {
		m_transform = transform;
		m_objTrans = m_avatarObj.transform;
		// Random.value lies in [0, 1], so roughly half of the instances get a negated X scale,
		// which mirrors their facing.
		if (UnityEngine.Random.value <= 0.5f) {
			Vector3 localScale = m_objTrans.localScale;
			localScale.x *= -1;
			m_objTrans.localScale = localScale;
		}
	}
	
	void Update () {
		if (m_stateStack != null && m_stateStack.Count > 0) {
			HallAvatarState currentState = m_stateStack.Peek() as HallAvatarState;
			
			currentState.Update(m_transform, m_avatar);
			// Count > 1 keeps the bottom state in place, so the Peek after Pop always finds a
			// state.
			if (currentState.IsEnd() && m_stateStack.Count > 1) {
				currentState.OnExit(m_transform, m_avatar);
				m_stateStack.Pop();
				
				currentState = m_stateStack.Peek() as HallAvatarState;
				currentState.OnEnter(m_transform, m_avatar);
			}
		}
	}
	
	public void SetData(MemberData memberData) {
		m_memberData = memberData;
		if (m_avatar == null) {
			// Attaching happens only once; a later SetData call only renames the object and
			// re-imports the player data. InitState's null check stops a repeated callback from
			// rebuilding the stack.
			m_avatar = AvatarBase.Attach(memberData.style, m_avatarObj, false, (Sprite spr) => {
				InitState();
			});
		}
		gameObject.name = "HallAvatar_" + memberData.name;
		
		// The HUD is created once with this same BtPlayerData instance, so later imports change
		// the object the HUD was given.
		m_playerData.Import(m_memberData);
		if (m_hud == null) {
			m_hud = HUDManager.CreateHUD(m_hudPoint, m_playerData);
		}
	}
	
	public void SetPosition(Vector3 position) {
		// Adds up to 0.5 units of X jitter, e.g. x = 2 becomes a value between 2 and 2.5.
		position.x += 0.5f * UnityEngine.Random.value;
		m_transform.position = position;
	}
	
	public void LookAt(Transform target, Camera cam, float dist) {
		m_objTrans.localPosition = (target.position - m_transform.position).normalized * dist;
		
		if (m_avatar) {
			m_avatar.trans.LookAt( target, target.up );
		}
	}
	
	public void MoveTo( Vector3 point ) {
		// Ignored until InitState has built the state stack with the idle state.
		if (m_stateStack == null) {
			return;
		}
		// The bottom state is not re-entered here; it gets OnEnter again from Update once the move
		// state ends.
		HallAvatarState state = m_stateStack.Peek() as HallAvatarState;
		state.OnExit(m_transform, m_avatar);
		
		while (m_stateStack.Count > 1) {
			m_stateStack.Pop();
		}
		
		state = new HallAvatarStateMove( point, m_moveSpeed );
		m_stateStack.Push( state );
		state.OnEnter(m_transform, m_avatar);
	}
	
	// Properties
	
	public HallAvatarState state {
		get {
			// All pops stop at one element, so once InitState has run, Peek never sees an empty
			// stack.
			return m_stateStack == null ? null : m_stateStack.Peek() as HallAvatarState;
		}
	}
	
	public MemberData memberData {
		get {
			return m_memberData;
		}
	}
	
	private void InitState() {
		if (m_stateStack == null) {
			m_stateStack = new Stack();
			m_stateIdle = new HallAvatarStateIdle();
			m_stateStack.Push( m_stateIdle );
			m_stateIdle.OnEnter(m_transform, m_avatar);
		}
	}
	
	private void ClearState() {
		// Does nothing unless a state sits above the base one.
		if (m_stateStack.Count > 1) {
			HallAvatarState state = m_stateStack.Peek() as HallAvatarState;
			state.OnExit(m_transform, m_avatar);
			
			while (m_stateStack.Count > 1) {
				m_stateStack.Pop();
			}
			state = m_stateStack.Peek() as HallAvatarState;
			state.OnEnter(m_transform, m_avatar);
		}
	}
	
	private void ResetState(HallAvatarState state) {
		HallAvatarState oldState = m_stateStack.Peek() as HallAvatarState;
		oldState.OnExit(m_transform, m_avatar);
		
		while (m_stateStack.Count > 1) {
			m_stateStack.Pop();
		}
		m_stateStack.Push( state );
		state.OnEnter(m_transform, m_avatar);
	}
	
	/// <summary>
	/// The old state stays underneath and is entered again by Update when the new state ends.
	/// </summary>
	private void PushState(HallAvatarState state) {
		HallAvatarState oldState = m_stateStack.Peek() as HallAvatarState;
		oldState.OnExit(m_transform, m_avatar);
		
		m_stateStack.Push( state );
		state.OnEnter(m_transform, m_avatar);
	}
}

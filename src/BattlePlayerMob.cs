/*
 * Drives a player avatar in battle. It is spawned, drops onto its fort point, and plays attack,
 * protector-skill and turn-end reactions from CommandResult data that the battle manager passes
 * in. Per-frame behaviour runs through _updateFunc, which each phase replaces with the next phase
 * (fly out, hit, fly back) once IsMoveEnd reports the current path done. Attack and protector
 * coroutines wait while m_actionCallback is set, then store their endFunc there, and
 * PlayerAttackFinished ends the action through CallActionCallback. Start reads m_battleMgr and
 * m_data, so both must be set (as Create does) before the first frame.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;

public class BattlePlayerMob : BattlePlayerBase
{ 
	[SerializeField]
	private float attackTime;         // 攻撃持続時間

	/// <summary>
	/// SetPlayerData has to run before SetViewIndex, because SetViewIndex writes into m_data.
	/// </summary>
	public static BattlePlayerMob Create( GameObject prefab, BtPlayerData data, IBattleManager coordinator, Transform parent, int view_index)
	{
		BattlePlayerMob script	= Utility.Instantiate<BattlePlayerMob>( prefab );
		
		script.m_transform.parent = parent;
		script.m_battleMgr = coordinator;
		script.SetPlayerData( data );
		script.SetViewIndex( view_index );
		
		return script;
	}

	//  開始時のメソッド
	protected override IEnumerator Start()
	{
		// The base setup finishes completely before this mob is positioned.
		yield return StartCoroutine(base.Start());

		if (m_data.arms != null) {
			AvatarManager.Instance.LoadArmsTexture(m_data.arms, (flag) => {
				Debug.Log ("PlayerArmsTextureComplete!!");
			});
		}

		// The mob's resting point is chosen by its fort id and view index.
		_basePosition  = m_battleMgr.GetMobPoint( m_data.fortID, m_data.viewIndex );
		// A player with no life is placed straight on the point. A living one is first put 100
		// units above it, then moved on a Bezier path from m_avatar._pos to the point with time
		// 2.0.
		if (m_data.life <= 0) {
			m_transform.position = new Vector3( _basePosition.x, _basePosition.y, _basePosition.z );
		}
		else {
			m_transform.position = new Vector3( _basePosition.x, (_basePosition.y + 100.0f), _basePosition.z );
			MovePlayerMoveOrder( m_avatar._pos, _basePosition, 2.0f );
		}
	}

    /// <summary>
    /// ターン終了時の挙動
    /// </summary>
    /// <param name="param"></param>
    /// <param name="endFunc"></param>
    public override void ImportTurnEndStatus(CommandResult param, System.Action endFunc = null)
    {	// バフダメージ
		// Buff damage takes priority: recovery is only checked when no nonzero damage was read.
		// Damage is shown negated, so a value of 30 appears as -30 on the life counter.
		if (param.TryGetInt("buff_damage_hp", ref m_recv_damage) && m_recv_damage != 0)
		{
			m_battleMgr.GetUIMenu().ShowLifeCounter( (m_recv_damage * -1), pos, data.isMe );

			m_avatar.ChangeMot(AvatarDefine.MotionId.battle_knockback, this, delegate() 
			{
			});
        }
        else if (
			param.TryGetInt("buff_recovery_hp", ref m_recv_recover)
			&& m_recv_recover != 0
		)
		{
			m_battleMgr.GetUIMenu().ShowLifeCounter( m_recv_recover, pos, data.isMe );

			m_avatar.AttachEffect( BATTLE_BOMB_EFFECT.REGEN_HEAL_2, false, AvatarDefine.HookId.origin );
        }

        // endFunc runs at once, without waiting for the knockback motion or the heal effect to
        // finish.
        if (endFunc != null)
        	endFunc();
    }

	public override void ImportBossAction(CommandResult param, System.Action endFunc = null)
	{
		// Only records the damage (0 when the key is missing); no motion is played here.
		m_recv_damage = param.GetInt( "damage", 0 );

		if (endFunc != null)
			endFunc();
	}

	/// <summary>
	/// 待機
	/// </summary>
	private void _Moving()
	{
		// When the entry move ends, the mob goes idle.
		if (IsMoveEnd()) {
			_updateFunc = _Idle;
		}
	}

	/// <summary>
	/// 攻撃中
	/// </summary>
	private void _Attacking()
	{
		if (IsMoveEnd()) {
			_updateFunc = _AttackEnd;
			m_avatar.Spr.hFlip = false;
		}
	}

	private void _AttackEnd()
	{
		SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.BEZIER, this.m_transform.position, _JumpStartPosition, 1.0f, 1.0f);
		_updateFunc = _AttackEnding;
	}

	private void _AttackEnding()
	{
		if (IsMoveEnd()) {
			_updateFunc = _Idle;
			m_avatar.Spr.hFlip = true;
		}
	}

	/// <summary>
	/// プレイヤーデータの登録
	/// </summary>
	public void SetPlayerData( BtPlayerData data )
	{
		m_data = data;
		name = "PlayerMob_" + data.userID;
		base.enabled = !( m_data == null );
	}

	/// <summary>
	/// ユーザープレイヤーの登録
	/// </summary>
	public void SetUserPlayer( BattlePlayerBase userPlayer )
    {
    }
    /// <summary>
    /// Positionの更新
    /// </summary>
    /// <param name="position_data">Position data.</param>
    public void SetPosition( Vector3 position_data, bool randum_flag = false )
	{
		if (randum_flag) {
			// The random offset puts x between -5 and -2 and z between -2 and 2. For example,
			// (10,0,0) lands with x between 5 and 8, always behind the given point on x.
			m_transform.position = position_data + new Vector3( Random.Range( -5.0f, -2.0f ), 0, Random.Range( -2.0f, 2.0f ) );
		} else {
			m_transform.position = position_data;
		}
	}
	/// <summary>
	/// ViewIndexの更新
	/// </summary>
	public void SetViewIndex( int view_index )
	{
		m_data.viewIndex = view_index;
	}
	/// <summary>
	/// ViewIndexの取得
	/// </summary>
	public int GetViewIndex()
	{
		return m_data.viewIndex;
	}


	/// <summary>
	/// プレイヤーモブがワールド空間を移動する為の値をセットする
	/// </summary>
	/// <param name="start_pos"> 移動開始位置 </param>
	/// <param name="end_pos"> どの位置へ移動するか </param>
	public void MovePlayerMoveOrder( Vector3 start_pos, Vector3 end_pos, float time_info = 1.0f )
	{
		// BasePoint is stored so that the normal attack's return flight comes back to this end
		// point.
		BasePoint = end_pos;
		SetMovingPosition( BATTLE_PLAYER_MOVE_TYPE.BEZIER, start_pos, end_pos, 1.0f, time_info );
		_updateFunc = _Moving;
	}

	/// <summary>
	/// ユーザーの"技"コマンド
	/// </summary>
	public override void ImportUseArmsCommand(CommandResult param, System.Action endFunc = null)
	{
		// A null param leaves the previous m_skill_success_flag in place.
		if (param != null) {
			m_skill_success_flag = param.GetBool( "skill_success_flag", false );
		}
		// The attack values come from this user's command log entry. When there is no entry, the
		// command ends at once.
		CommandLogData data   = Work.commandLog.GetLog( m_data.userID );
		if (data == null) {
			if (endFunc != null)
				endFunc();
			return;
		}
		InitAttack( data.damage,  data.equip.equipID, data.armsType, data.attribute, data.equip.skillID, endFunc );
	}

	/// <summary>
	/// ユーザーの"防具"コマンド
	/// </summary>
	public override void ImportUseProtectorCommand(CommandResult param, System.Action endFunc = null)
	{
		if (param != null) {
			// The protector skill id defaults to 0 when the key is missing.
			InitProtectorSkill( param.GetInt( "equip_skill_id", 0 ), endFunc );
		}
		else if (endFunc != null) {
			endFunc();
		}
	}
	/// <summary>
	/// NPC技コマンド
	/// </summary>
	public void ImportUseNpcCommand(CommandResult param, System.Action endFunc = null)
	{
		if (param == null) {
			if (endFunc != null)
				endFunc();
			return;
		}
		// Unlike ImportUseArmsCommand, every attack value is read from param, with 0 for any
		// missing key.
		m_skill_success_flag = param.GetBool( "skill_success_flag", false );
		InitAttack( 
			param.GetInt( "damage", 0 ),
			param.GetInt( "equip_id", 0 ),
			param.GetInt( "arms_type", 0 ),
			param.GetInt( "attribute", 0 ),
			param.GetInt( "equip_skill_id", 0 ),
			endFunc
		);
	}

	/// <summary>
	/// 防具スキルの詳細
	/// </summary>
	private void InitProtectorSkill( int prot_skill, System.Action endFunc )
	{
		SkillInfo skill = Work.db_master.GetSkill( prot_skill );
		// The skill-name balloon is shown first. The protector coroutine starts only from the
		// balloon's callback.
		SkillBalloon.Create(trans, SkillBalloon.Type.Protector, skill.name, this, delegate{
			StartCoroutine(CoInitProtectorSkill( prot_skill, delegate() {
				if (endFunc != null) endFunc();

			}));
		});
	}
	/// <summary>
	/// 防具スキルの詳細
	/// </summary>
	private IEnumerator CoInitProtectorSkill( int prot_skill, System.Action endFunc )
	{
		// Waits while another action holds m_actionCallback, so only one action on this mob is in
		// progress at a time.
		while(m_actionCallback != null)
		{
			yield return null;
		}
		m_actionCallback 	= endFunc;

		// Protector skills play no motion; the action finishes as soon as it gets its turn.
		PlayerAttackFinished();
	}

	/// <summary>
	/// プレイヤーの攻撃
	/// </summary>
	private void InitAttack( int damage_total, int equip_id, int arms_type, int attribute, int arms_skill, System.Action endFunc = null )
	{
		// No balloon appears when there is no arms skill (id 0) or the skill failed. For example,
		// skill 12 with the success flag false attacks directly.
		if (arms_skill == 0 || !m_skill_success_flag) {
			StartCoroutine(CoInitAttack(damage_total, equip_id, arms_type, attribute, arms_skill, delegate() {
				if (endFunc != null) endFunc();
			}));
		}
		else {
			SkillInfo skill = Work.db_master.GetSkill( arms_skill );
			SkillBalloon.Create(trans, SkillBalloon.Type.Arms, skill.name, this, delegate{
				StartCoroutine(CoInitAttack(damage_total, equip_id, arms_type, attribute, arms_skill, delegate() {
					if (endFunc != null) endFunc();
				}));
			});
		}
	}


	/// <summary>
	/// プレイヤーの攻撃
	/// </summary>
	private IEnumerator CoInitAttack( int damage_total, int equip_id, int arms_type, int attribute, int arms_skill, System.Action endFunc = null )
	{

		while(m_actionCallback != null)
		{
			yield return null;
		}
		m_actionCallback 	= endFunc;

		_updateFunc = _Idle;
		_arms_type 			= arms_type;
		_attribute 			= attribute;
		_damage_total 		= damage_total;

		m_damage_list.Add( new DamageData(_damage_total, false) );

		m_skill_list.Clear();

        // Only skills whose skill_kind is 9 are kept in m_skill_list; other kinds are left out.
        if (arms_skill != 0)
        {
            SkillInfo skill = Work.db_master.GetSkill(arms_skill);
            if (skill != null && skill.skill_kind == 9) {
                m_skill_list.Add(skill);
            }
		}
		
		// The third argument is true only when the player is neither stuck nor in chance time.
		// After the arms change, chance time takes the climb-route attack, and any other case
		// takes the normal charge.
		m_avatar.ChangeArms(equip_id, _arms_type, ( IsPlayerStick() || IsPlayerChanceTime() ) == false, delegate() {

			if (IsPlayerChanceTime()) {
				_PlayerAttackChanceStart();
			}
			else {
				_PlayerAttackDirectionStart();
			}
		});
	}


	/// <summary>
	/// 攻撃のフィニッシュ
	/// </summary>
	private void PlayerAttackFinished()
	{
		// Enchant status, idle state and motion are all updated before the stored callback runs,
		// so the caller sees the finished state.
		m_data.UpdateEnchantStatus();

		_updateFunc = _Idle;
		CheckStateMotion();

		CallActionCallback();
	}
	/// <summary>
	/// プレイヤーガンの通常攻撃
	/// </summary>
	private void _PlayerAttackDirectionStart()
	{
	    // The mob waits in idle until the go motion ends. Then the "move" update callback starts a
	    // curve flight toward the boss attack point for this view index and fort.
	    _updateFunc = _Idle;
		m_data.state = BATTLE_PLAYER_STATE.ATTACK;

		m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_go, this, delegate() {
			m_avatar.AddUpdateCallBack("move", delegate() {
				_updateFunc = _PlayerAttackDirection;
				SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, this.pos, _Boss.getAttackPoint( m_data.viewIndex, m_data.fortID ).position, jumpFrameTime, 1.0f);
			});
		});
	}
	private void _PlayerAttackDirection()
	{
		// The target is read again every frame, so _JumpEndPosition follows the attack point if it
		// moves.
		_JumpEndPosition = _Boss.getAttackPoint( m_data.viewIndex, m_data.fortID ).position;

		if (IsMoveEnd()) {
			// On arrival, the empty _PlayerAttackAnimation holds the mob still. Damage effects
			// fire, and after attackTime the return motion flies it back to BasePoint.
			_updateFunc = _PlayerAttackAnimation;
			CallDamageEffect();
			BattleGeneralWait.Create( attackTime, delegate() {

				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this, delegate() {
					_updateFunc = _PlayerAttackDirectionEnd;
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, this.pos, this.BasePoint, backFrameTime, 1.0f);
				});
			});
		}
	}
	private void _PlayerAttackAnimation()
	{
	}
	private void _PlayerAttackDirectionEnd()
	{
		if (IsMoveEnd()) {
			m_data.state = BATTLE_PLAYER_STATE.NORMAL;
			PlayerAttackFinished();
		}
	}

	/// <summary>
	/// プレイヤーガンのチャンスタイム攻撃
	/// </summary>
	private void _PlayerAttackChanceStart()
	{
	    _updateFunc = _Idle;
		m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME_ATTACK;

		m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_go, this, delegate() {
			m_avatar.AddUpdateCallBack("move", delegate() {
				_updateFunc = _PlayerAttackChanceDirection;
				// The chance-time target comes from the climb route named after the target part
				// id. For example, targetPartsID 2 reads the route "point_2".
				SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, this.pos, _Boss.GetClimbRoute( string.Format( "point_{0}", m_battleMgr.targetPartsID ) ).getAttackPoint( m_data.viewIndex ).position, jumpFrameTime, 1.0f);
			});
		});
	}
	private void _PlayerAttackChanceDirection()
	{
		_JumpEndPosition = _Boss.GetClimbRoute( string.Format( "point_{0}", m_battleMgr.targetPartsID ) ).getAttackPoint( m_data.viewIndex ).position;

		if (IsMoveEnd()) {
			_updateFunc = _PlayerAttackAnimation;
	
			// Here the return waits for the damage effect callback rather than attackTime. The mob
			// lands on the climb route's point for its view index, not on BasePoint.
			CallDamageEffect( delegate() {

				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this, delegate() {
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, this.pos, _Boss.GetClimbRoute( string.Format( "point_{0}", m_battleMgr.targetPartsID ) ).points[m_data.viewIndex].position, backFrameTime, 1.0f);
					_updateFunc = _PlayerAttackChanceEnd;
				});
			});
		}
	}
	private void _PlayerAttackChanceEnd()
	{
		if (IsMoveEnd()) {
			_updateFunc = _Idle;
			// The state is left at CHANCE_TIME rather than NORMAL.
			m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME;
			PlayerAttackFinished();
		}
	}


	/// <summary>
	/// エフェクト再生のコールを呼び出す
	/// </summary>
	private void CallDamageEffect( System.Action callback = null )
	{

		// A callback that is still pending is called before it is replaced, so no earlier caller
		// is left waiting.
		if (m_effectCallback != null) {
			m_effectCallback();
			m_effectCallback = null;
		}
		m_effectCallback = callback;

		// Stopping first keeps a single CoCallDamageEffect running. Stopping by name works because
		// the coroutine is also started by name.
		StopCoroutine("CoCallDamageEffect");
		StartCoroutine("CoCallDamageEffect");
	}
}

/*
 * Plays a battle player's avatar through attacks, skills and status effects, driven by
 * CommandResult data. Create builds the instance and Start loads equipment textures and subscribes
 * to the three battle cameras' events, which OnDestroy unsubscribes and releases. Each attack or
 * skill coroutine waits until m_actionCallback is null and then stores its caller's endFunc there,
 * so only one action runs at a time; PlayerAttackFinished ends the action through
 * CallActionCallback. Movement phases run through _updateFunc, which each handler replaces with
 * the next one, and the cameras' put-end event resumes the sequence in OnPutEndAction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#region BattlePlayer
/// <summary>
/// バトルのプレイヤー表示クラス.
/// </summary>
public class BattlePlayer : BattlePlayerBase
{
	#region delegate
	
	#endregion

	#region public static function
	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="prefab">元となるプレハブ.</param>
	/// <param name="data">プレイヤーデータ.</param>
	/// <param name="coordinator">オブジェクトマネージャー.</param>
	public static BattlePlayer Create(GameObject prefab, BtPlayerData data, IBattleManager coordinator, Transform parent=null)
	{
		BattlePlayer obj = Utility.Instantiate<BattlePlayer>(prefab);
		// These fields are set straight after Instantiate, before Start runs on a later frame, so
		// Start and the hooks already see the parent, manager and data.
		obj.m_transform.parent = parent;	// 地味だが重要
		obj.m_battleMgr = coordinator;
		obj.m_data = data;
		return obj;
	}

	#endregion

	#region public function

	#endregion

	#region protected function
	/// <summary>
	/// 初期化
	/// </summary>
	protected override IEnumerator Start()
	{
		// The base class finishes its own Start before the textures load and the camera hooks
		// attach.
		yield return StartCoroutine(base.Start());

		// テクスチャロード
		if (m_data != null && m_data.arms != null && m_data.protector != null)
		{
			// Loading runs only when data, arms and protector are all non-null, the same test
			// OnDestroy uses before it releases, so each Load here is matched by a Release there;
			// the texture callback only logs.
			SingletonMonoBehaviour<AvatarManager>.Instance.LoadArmsTexture(m_data.arms, delegate(bool flag) { Debug.Log("PlayerArmsTextureComplete!!");});
			m_data.arms.ForEach(i => Work.equipSheet.Load(i.equipID));
			m_data.protector.ForEach( i => Work.equipSheet.Load(i.equipID));
		}

		// Each of the three cameras is checked on its own, and the same two handlers go on every
		// camera that exists.
		BattleCamera battleCam = BattleCamera.Instance;
		if (battleCam != null)
		{
			if (battleCam.CommandCamera != null)
			{
				battleCam.CommandCamera.callPutEndAction += OnPutEndAction;
				battleCam.CommandCamera.callCameraEndAction += OnCameraEndAction;
			}
			if (battleCam.ChanceCommandCamera != null)
			{
				battleCam.ChanceCommandCamera.callPutEndAction += OnPutEndAction;
				battleCam.ChanceCommandCamera.callCameraEndAction += OnCameraEndAction;
			}
			if (battleCam.UseSkillCamera != null)
			{
				battleCam.UseSkillCamera.callPutEndAction += OnPutEndAction;
				battleCam.UseSkillCamera.callCameraEndAction += OnCameraEndAction;
			}
		}
	}
	
		/// <summary>
		/// 破棄
		/// </summary>
		protected override void OnDestroy()
	{
		// This mirrors Start: the handlers come off every camera that still exists, and nothing is
		// unsubscribed if BattleCamera.Instance is already gone.
		base.OnDestroy();

		BattleCamera battleCam = BattleCamera.Instance;
		if (battleCam != null)
		{
			if (battleCam.CommandCamera != null)
			{
				battleCam.CommandCamera.callPutEndAction -= OnPutEndAction;
				battleCam.CommandCamera.callCameraEndAction -= OnCameraEndAction;
			}
			if (battleCam.ChanceCommandCamera != null)
			{
				battleCam.ChanceCommandCamera.callPutEndAction -= OnPutEndAction;
				battleCam.ChanceCommandCamera.callCameraEndAction -= OnCameraEndAction;
			}
			if (battleCam.UseSkillCamera != null)
			{
				battleCam.UseSkillCamera.callPutEndAction -= OnPutEndAction;
				battleCam.UseSkillCamera.callCameraEndAction -= OnCameraEndAction;
			}
		}

		if (m_data != null && m_data.arms != null && m_data.protector != null)
		{
			m_data.arms.ForEach(i => Work.equipSheet.Release(i.equipID));
			m_data.protector.ForEach( i => Work.equipSheet.Release(i.equipID));
		}
	}

	/// <summary>
	/// ステート変更フック
	/// </summary>
	protected override void OnStateChanged(BATTLE_PLAYER_STATE state)
	{
		base.OnStateChanged(state);

		// DIE locks the cards and disables the menu buttons, and REVIVE undoes both; any other
		// state only gets the base handling.
		switch (state) {
		case BATTLE_PLAYER_STATE.DIE:
			m_battleMgr.CardLock();
			m_battleMgr.GetUIMenu().disableButton = true;
			break;
		case BATTLE_PLAYER_STATE.REVIVE:
			m_battleMgr.CardUnLock(false);
			m_battleMgr.GetUIMenu().disableButton = false;
			break;
		}
	}
	
	/// <summary>
	/// ターン終了情報の読み込み
	/// </summary>
	public override void ImportTurnEndStatus(CommandResult param,Action endFunc=null)
	{
		// A nonzero buff_damage_hp is shown negated (150 shows as -150) before the knockback
		// motion, and any recovery is shown only from that motion's callback; endFunc below still
		// runs right away without waiting for the motion.
		if ( param.TryGetInt ("buff_damage_hp", out m_recv_damage ) && m_recv_damage != 0 ) {
				// フレンジーオーラ
			m_battleMgr.GetUIMenu().ShowLifeCounter(m_recv_damage * -1, pos, data.isMe);
			m_avatar.ChangeMot(AvatarDefine.MotionId.battle_knockback, this, delegate(){
				if ( ( param.TryGetInt ("buff_recovery_hp", out m_recv_recover ) ) && m_recv_recover != 0) {
					m_battleMgr.GetUIMenu().ShowLifeCounter(m_recv_recover, pos, data.isMe);
					m_avatar.AttachEffect(BATTLE_BOMB_EFFECT.REGEN_HEAL_2);		// 回復
				}
		});
		} else if ( ( param.TryGetInt ("buff_recovery_hp", out m_recv_recover ) ) && m_recv_recover != 0) {
			// This is reached only when there was no buff damage, so recovery is shown with no
			// knockback.
			m_battleMgr.GetUIMenu().ShowLifeCounter(m_recv_recover, pos, data.isMe);
			m_avatar.AttachEffect(BATTLE_BOMB_EFFECT.REGEN_HEAL_2);		// 回復
		}
		if (endFunc != null)
			endFunc();
	}
	
	/// <summary>
	/// ボスのアクション終了情報の読み込み
	/// </summary>
	/// <param name='param'>
	/// ボスのアクション.
	/// </param>
	public override void ImportBossAction(CommandResult param,Action endFunc=null)
	{
		// ひとまず結果はボスに来たとしても自分が受けたダメージに加算する。flag参照で。
		int int_buff = 0;
		bool end_deferred = false;
		// The received damage is overwritten when present, and a buff_id is added to the enchant
		// status before the per-buff list is read.
		if (param.TryGetInt("damage", out int_buff)) m_recv_damage = int_buff;
		if (param.TryGetInt("buff_id", out int_buff)) m_data.AddEnchantStatus(int_buff);

		// Only buff_id 29 with an equip_arms_serial_no does anything; other entries are read and
		// ignored.
		foreach ( CommandResult ub in param.GetChildren("user_buff_list") ) {
			int buff_id = ub.GetInt("buff_id", 0 );
			int buff_damage = ub.GetInt("buff_damage", 0);
			EquipData arms_data;
			switch (buff_id) {
				case 29:	// 武器破壊
					// The broken arms come from Work.myPlayer by serial, and end_deferred hands
					// endFunc to the chain ChangeArms, then CallDamageEffect, then
					// CheckStateMotion. The damage list is replaced by a single entry of
					// buff_damage.
					if( ub.TryGetInt("equip_arms_serial_no", out int_buff ) ) {
						arms_data = Work.myPlayer.GetArms(int_buff);
						end_deferred = true;
						_arms_type = arms_data.armsType;
						_attribute = arms_data.attribute;
						m_damage_list.Clear();
						m_damage_list.Add( new BattlePlayerBase.DamageData( buff_damage, false));
						m_avatar.ChangeArms(arms_data.equipID, _arms_type, !IsPlayerStick() && !IsPlayerChanceTime(), delegate() {
							CallDamageEffect(delegate() {
								CheckStateMotion();	// モーション開始
								// In this branch endFunc is reached from the
								// damage-effect callback instead of after the loop.
								if (endFunc != null) endFunc();
							});
						});
					}
					break;
			}
		}

		// endFunc runs here only when no weapon-break chain has taken it over.
		if (endFunc != null && !end_deferred)
			endFunc();
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	/// <param name="damageNum">ダメージ.</param>
	public void ImportTutorialDamage(int damageNum)
	{
		// Only the stored damage is set; no motion or effect starts here.
		m_recv_damage = damageNum;
	} 

	/// <summary>
	/// アーム使用情報の読み込み
	/// </summary>
	public override void ImportUseArmsCommand(CommandResult param,Action endFunc=null)
	{
		// アーム情報
		int equip_serial_id = param.GetInt("equip_serial_no", 0);
		// arms_data may be null, in which case InitAttack gets 0 for equip, type, attribute and
		// skill.
		EquipData arms_data = Work.myPlayer.GetArms(equip_serial_id);

		// ダメージ情報
		int damage_num = param.GetInt("damage", 0);

		// アームアイコンエフェクト
		EquipThumbApper.Create(arms_data, m_avatar._pos);

		// ダメージリストを作る.
		List<BattlePlayerBase.DamageData> lst_dmg_data = new List<DamageData>();
		// Each damage_list child becomes one DamageData. The list is never null on this path, so
		// CoInitAttack's single-entry fallback is not used from here.
		foreach (CommandResult param_child in param.GetChildren ("damage_list")) {
			lst_dmg_data.Add (new DamageData (param_child));
		}

		// Missing weakness, skill-success and effect flags default to false or 0.
		m_physical_weakness = param.GetBool("physical_weakness_flag", false);
		m_attribute_weakness = param.GetBool("attribute_weakness_flag", false);

		//スキルが発動する場合は1、発動しない場合は0
		m_skill_success_flag = param.GetBool ("skill_success_flag", false);

		//アタックエフェクト
		m_attack_effect_state = param.GetInt("attack_effect", 0);

		InitAttack(damage_num
		           , arms_data == null? 0 : arms_data.equipID
		           , arms_data == null? 0 : arms_data.armsType
		           , arms_data == null? 0 : arms_data.attribute
		           , arms_data == null ? 0 : arms_data.skillID
		           , lst_dmg_data,endFunc);
	}

	/// <summary>
	/// プロテクター使用情報の読み込み
	/// </summary>
	public override void ImportUseProtectorCommand(CommandResult param,Action endFunc=null)
	{
		// プロテクター情報
		int protecter_id = param.GetInt("equip_skill_id", 0);

		InitProtectorSkill(protecter_id,endFunc);
	}

	void InitProtectorSkill(int prot_skill, Action endFunc)
	{
		// endFunc is wrapped so a null callback is fine.
		StartCoroutine(CoInitProtectorSkill(prot_skill, delegate(){
			if (endFunc != null) endFunc();
		}));
	}

	IEnumerator CoInitProtectorSkill(int prot_skill, Action endFunc)
	{
		// Polls once per frame while another action still holds m_actionCallback.
		while (m_actionCallback != null)
		{
			yield return 0;
		}
		
		m_actionCallback = endFunc;
		
		// In the END state or under battleLock, the action finishes at once through
		// PlayerAttackFinished, which still runs the stored callback.
		if ((m_data.state == BATTLE_PLAYER_STATE.END) || (m_battleMgr.battleLock))
		{
						// 終了してるので処理を抜ける
			PlayerAttackFinished();
			yield break;
		}
		
		m_skill_list.Clear();

		// スキルの魔法陣を乗っけて、モーション停止しておく
		if (IsPlayerStick () || IsPlayerChanceTime()) {
			// In stick or chance time no motion starts; the skill finishes later, when
			// OnPutEndAction sees CHANCE_TIME_SKILL or SKILL.
			m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME_SKILL;
		} else {
			m_avatar.ChangeMot(AvatarDefine.MotionId.battle_skill_1);
			m_data.state = BATTLE_PLAYER_STATE.SKILL;
		}
	}

	/// <summary>
	/// 攻撃行動初期化
	/// </summary>
	/// <param name="damage_total">ダメージ.</param>
	void InitAttack(int damage_total, int equip_id, int arms_type, int attribute, int arms_skill, List<BattlePlayerBase.DamageData> damage_list,Action endFunc)
	{
		// The skill balloon is shown only when the arms have a skill and it succeeded, and the
		// attack coroutine starts from the balloon's callback; otherwise the attack starts at
		// once.
		if (arms_skill != 0 && m_skill_success_flag == true) {	// アーム持ってる
			SkillInfo skill_info = Work.db_master.GetSkill(arms_skill);
			SkillBalloon.Create(trans, SkillBalloon.Type.Arms, skill_info.name, this, delegate() {
				StartCoroutine (CoInitAttack (damage_total,equip_id, arms_type, attribute, arms_skill, damage_list, delegate{
						if (endFunc != null) endFunc();
				}));
			});
		} else {
			StartCoroutine (CoInitAttack (damage_total,equip_id, arms_type, attribute, arms_skill, damage_list, delegate{
					if (endFunc != null) endFunc();
			}));
		}
	}
	
	/// <summary>
	/// 攻撃行動初期化
	/// </summary>
	/// <param name="damage_total">ダメージ.</param>
	IEnumerator CoInitAttack(int damage_total, int equip_id, int arms_type, int attribute, int arms_skill, List<BattlePlayerBase.DamageData> damage_list,Action endFunc)
	{
		// Same one-action gate as CoInitProtectorSkill.
		while (m_actionCallback != null) {
			yield return 0;
		}

		m_actionCallback = endFunc;
		
		Work.battleData.LastAttackFlag = false;
		
		_updateFunc = _Idle;
		
		_arms_type = arms_type;
		_attribute = attribute;
		_damage_total = damage_total;

		// A null list becomes one DamageData holding the whole total; otherwise the given list is
		// used as is.
		if (damage_list == null) {
			m_damage_list.Clear();
			m_damage_list.Add (new BattlePlayerBase.DamageData (_damage_total, false));
		} else {
			m_damage_list = damage_list;
		}

		m_skill_list.Clear();
		// The skill is queued only when the arms have one and it succeeded; if the lookup returns
		// null, nothing is added.
		if (arms_skill != 0 && m_skill_success_flag == true) {	// アーム持ってる
			SkillInfo si = Work.db_master.GetSkill(arms_skill);
			if (si != null ) {
				m_skill_list.Add(si);
			}
		}

		// スタンプ状態ならステート更新
		if ((IsPlayerStick() || IsPlayerChanceTime()) && (Work.battleData.BattleState == BATTLE_STATE.PLAYER_TURN)) {
			// CHANCE_TIME_ATTACK needs both stick or chance time and the player's turn; every
			// other case becomes a plain ATTACK.
			m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME_ATTACK;
		} else {
			m_data.state = BATTLE_PLAYER_STATE.ATTACK;
		}

		// まず、モーション
		m_avatar.ChangeArms(equip_id, _arms_type, !IsPlayerStick() && !IsPlayerChanceTime(), delegate() {
			SkillInfo skill_info = Work.db_master.GetSkill(arms_skill);
			// With attack_effect 2 on the player's turn, both command cameras pause while the
			// skill cut-in shows for 1.0 second, then they resume and the attack begins; any other
			// value begins at once.
			if (m_attack_effect_state == 2 && Work.battleData.BattleState == BATTLE_STATE.PLAYER_TURN) {
				BattleCamera.Instance.CommandCamera.SetCameraPause(true);
				BattleCamera.Instance.ChanceCommandCamera.SetCameraPause(true);
				m_battleMgr.GetUIMenu().ShowCutin(m_avatar.style, skill_info.name);
				BattleGeneralWait.Create(1.0f, delegate(){
					m_battleMgr.GetUIMenu().HideCutin();
					BattleCamera.Instance.CommandCamera.SetCameraPause(false);
					BattleCamera.Instance.ChanceCommandCamera.SetCameraPause(false);
					PlayerAttackBegin();
				});
			} else {
				PlayerAttackBegin();
			}
		});
	}
	
	void PlayerAttackBegin()
	{
		_updateFunc = _Idle;
		
		// 自分が千空斬りをしたのかどうか？（自分のターンでの千空斬り使用は特別な演出が入る）
		if (m_skill_list.Find(i=>i.skill_kind == 13) != null) {
			// When the queued skills include kind 13, the player's turn plays the special effect
			// and runs damage before PlayerAttackAfter; on other turns it goes straight to
			// PlayerAttackAfter with no movement.
			if (Work.battleData.BattleState == BATTLE_STATE.PLAYER_TURN) {
				// 専用コマンド攻撃
				m_avatar.AttachEffect(BATTLE_BOMB_EFFECT.DAMAGE_IAI);
				CallDamageEffect(delegate(){
					PlayerAttackAfter();
				});
			} else {
				PlayerAttackAfter();
			}
		} else if (IsPlayerStick() || IsPlayerChanceTime()) {
			// スティック攻撃はヒットするか分からないので、各メソッドで処理を掘らないといけない
			_updateFunc = _PlayerAttackChanceStart;
		} else {
			// A normal attack jumps to the boss's attack point on the next update.
			_updateFunc = _PlayerAttackDirectionStart;
		}
	}

	/// <summary>
	/// プレイヤー攻撃完了
	/// </summary>
	void PlayerAttackFinished()
	{
		// The state motion is reset before CallActionCallback runs, so the next action waiting in
		// a coroutine starts from idle.
		SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_foot");
		
		m_data.UpdateEnchantStatus();
		
		_updateFunc = _Idle;
		
		CheckStateMotion();
		
		CallActionCallback();
	}
	
	/// <summary>
	/// 対象への攻撃開始.
	/// </summary>
	void _PlayerAttackDirectionStart()
	{
		_updateFunc = _Idle;
		
		// Movement starts only after the jump-out motion ends: the "move" callback switches to
		// _PlayerAttackDirection, starts a curve from pos to the boss attack point over
		// jumpFrameTime, and turns depth testing off.
		m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_go, this ,delegate()
		                   {
							m_avatar.AddUpdateCallBack("move", delegate() 
		                                           {
								_updateFunc = _PlayerAttackDirection;
								SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, _Boss.getAttackPoint(m_data.viewIndex, m_data.fortID).position, jumpFrameTime);
								m_avatar.depthTest = false; // デプスオフ
							});
						});
	}
	
	/// <summary>
	/// 対象への攻撃
	/// </summary>
	void _PlayerAttackDirection()
	{
		// The jump target is read again on every update, so the move ends where the attack point
		// is now.
		_JumpEndPosition = _Boss.getAttackPoint(m_data.viewIndex, m_data.fortID).position;
		
		// On arrival the boss is paused and updates park in the empty _PlayerAttackAnimation;
		// OnPutEndAction later unpauses the boss and starts the return.
		if (IsMoveEnd()) {
			_Boss.Pause(true);
			
			// 攻撃を受けるまで一時停止
			_updateFunc = _PlayerAttackAnimation;
			
			if (m_battleMgr.battleLock == false) {
				// ダメージ
				CallDamageEffect();
			} else {
				// Under battleLock no damage is dealt: the avatar plays the return motion and
				// flies back to BasePoint.
				SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_jump_02");
				// もう行くことは出来ないので帰る
				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this ,delegate() {
					_updateFunc = _PlayerAttackDirectionEnd;
					m_data.state = BATTLE_PLAYER_STATE.ATTACK_BACK;
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, BasePoint, backFrameTime);
				});
			}
		}
	}
	
	/// <summary>
	/// 攻撃のモーション
	/// </summary>
	void _PlayerAttackAnimation()
	{
	}
	
	/// <summary>
	/// 対象への攻撃終了
	/// </summary>
	void _PlayerAttackDirectionEnd()
	{
		// Once back home, the state returns to NORMAL before the skill follow-ups run.
		if (IsMoveEnd()) {
			_updateFunc = _Idle;
			m_data.state = BATTLE_PLAYER_STATE.NORMAL;
			
			PlayerAttackAfter();
		}
	}
	
	/// <summary>
	/// プレイヤー攻撃完了後に仕込んで得る（スキル演出・ダメージ表示）
	/// </summary>
	void PlayerAttackAfter()
	{
		// Kind 11 plays a knockback with the desperate effect and finishes from the motion's end
		// callback, returning at once so no later skills and not the final call run. Kind 4 shows
		// _damage_total * skill_value_1 / 100 with integer division, e.g. 3000 * 10 / 100 = 300.
		foreach (SkillInfo si in m_skill_list) {
			switch (si.skill_kind) {
				case 11 :
					// 死戦
					m_avatar.ChangeMot(AvatarDefine.MotionId.battle_knockback, this ,delegate() {
						m_avatar.AttachEffect(BATTLE_BOMB_EFFECT.PLAYER_DESPERATE, false, AvatarDefine.HookId.origin);
					}, delegate() {
						PlayerAttackFinished();
					});
					return;
				case 4 :
					// 生命力の幅で与えたダメージを返す
					m_battleMgr.GetUIMenu().ShowLifeCounter(_damage_total * si.skill_value_1 / 100, pos, data.isMe);
					break;
			}
		}
		PlayerAttackFinished();
	}
	
	/// <summary>
	/// 対象への攻撃
	/// </summary>
	void _PlayerStickAttackDirection()
	{
		_updateFunc = _Idle;
		
		// バレットが消えたことによるバグ対策。本来は討伐判定は先にされるので、この処理はいらない。保険。
		if (Work.battleData.BattleState == BATTLE_STATE.PLAYER_TURN) {
			// The state becomes STICK_ATTACK unless boss 0's posture is CLIMB_LOOSED or
			// CLIMB_DOWN; after the damage effect, those two postures lead to CHANCE_TIME and any
			// other posture to STICK.
			if ((Work.GetBossData(0).postureStatus != (int)BATTLE_ENEMY_POSTURE_TYPE.CLIMB_LOOSED)
			    && (Work.GetBossData(0).postureStatus != (int)BATTLE_ENEMY_POSTURE_TYPE.CLIMB_DOWN)) {
				m_data.state = BATTLE_PLAYER_STATE.STICK_ATTACK;
			}
			
			CallDamageEffect(delegate{
				if ((Work.GetBossData(0).postureStatus == (int)BATTLE_ENEMY_POSTURE_TYPE.CLIMB_LOOSED)
				    || (Work.GetBossData(0).postureStatus == (int)BATTLE_ENEMY_POSTURE_TYPE.CLIMB_DOWN)) {
					// 追い詰めたら、近づきチャンスへ
					m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME;
				} else {
					m_data.state = BATTLE_PLAYER_STATE.STICK;
				}
				
				PlayerAttackAfter();
			});
		} else {
			// Outside the player's turn no damage effect plays.
			PlayerAttackAfter();
		}
	}
	
	/// <summary>
	/// 対象への攻撃
	/// </summary>
	void _PlayerAttackChanceStart()
	{
		_updateFunc = _Idle;
		
		// Same as _PlayerAttackDirectionStart, but the target is the climb route named from
		// targetPartsID (3 gives "point_3"), and depth testing is left unchanged.
		m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_go, this ,delegate()
		                   {
							m_avatar.AddUpdateCallBack("move", delegate() 
		                                           {
								_updateFunc = _PlayerAttackChanceDirection;
								SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, _Boss.GetClimbRoute(string.Format( "point_{0}", m_battleMgr.targetPartsID )).getAttackPoint(m_data.viewIndex).position, jumpFrameTime);
							});
						});
	}
	
	/// <summary>
	/// 対象への攻撃
	/// </summary>
	void _PlayerAttackChanceDirection()
	{
		_JumpEndPosition = _Boss.GetClimbRoute(string.Format( "point_{0}", m_battleMgr.targetPartsID )).getAttackPoint(m_data.viewIndex).position;
		
		if (IsMoveEnd()) {
			_Boss.Pause(true);
			
			// 攻撃を受けるまで一時停止
			_updateFunc = _PlayerAttackAnimation;
			
			
			// On the player's turn the damage effect plays with an empty callback and the return
			// comes from OnPutEndAction; otherwise the avatar goes straight back to the route
			// point for its viewIndex.
			if (Work.battleData.BattleState == BATTLE_STATE.PLAYER_TURN) {
				CallDamageEffect(delegate(){});
			} else {
				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this ,delegate() {
					_updateFunc = _PlayerAttackChanceEnd;
					m_data.state = BATTLE_PLAYER_STATE.ATTACK_BACK;
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, _Boss.GetClimbRoute(string.Format( "point_{0}", m_battleMgr.targetPartsID )).points[m_data.viewIndex].position, backFrameTime);
				});
			}
		}
	}
	
	/// <summary>
	/// 近づきチャンスの対象への攻撃終了.
	/// </summary>
	void _PlayerAttackChanceEnd()
	{
		if (IsMoveEnd()) {
			_updateFunc = _Idle;
			
			// If the target parts ID no longer matches boss 0's partsID, the player must move to
			// the new part; otherwise chance time goes on.
			if (m_battleMgr.targetPartsID != Work.GetBossData( 0 ).partsID) {	// まず、パーツが変わってるかどうか。
				m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME_MOVE;
			} else {
				m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME;
			}
			// 終了
			PlayerAttackAfter();
		}
	}

	#endregion

	#region virtual function

	#endregion

	#region private function
	/// <summary>
	/// ダメージをコントロールしているコールバックを再生
	/// </summary>
	void CallDamageEffect(Action callback = null)
	{
		// A pending callback from an earlier effect runs before it is replaced, so its
		// continuation is not dropped.
		if(m_effectCallback != null)
		{
			m_effectCallback();
			m_effectCallback = null;
		}

		m_effectCallback = callback;

		// The coroutine is started by name, so stopping it by name cancels any run still in
		// progress before restarting.
		StopCoroutine("CoCallDamageEffect");
		StartCoroutine("CoCallDamageEffect");
	}
	
	/// <summary>
	/// 値設置終了時フック
	/// </summary>
	void OnPutEndAction()
	{
		// The put-end event from any of the three cameras lands here, and the branch depends only
		// on the current state: either skill state finishes the skill, and every other state,
		// NORMAL included, takes the attack-return path.
		if (m_data.state == BATTLE_PLAYER_STATE.CHANCE_TIME_SKILL)
		{
			m_data.state = BATTLE_PLAYER_STATE.CHANCE_TIME;
			PlayerAttackFinished();
		}
		else if (m_data.state == BATTLE_PLAYER_STATE.SKILL)
		{
			m_avatar.ChangeMot(AvatarDefine.MotionId.battle_skill_2, this, null, delegate() {
				m_data.state = BATTLE_PLAYER_STATE.NORMAL;
				PlayerAttackFinished();			
			});
		}
		else
		{
			_Boss.Pause(false);
			// Knockback plays at 2000 total damage or more, e.g. 2500 triggers it and 1999 does
			// not.
			if ( _damage_total >= 2000 ) {
				CallKnockBackMotion();			
			}
			
			// バックアタック成功中かどうか
			if (IsPlayerStick() || IsPlayerChanceTime())
			{
				// Chance or stick attacks return to the climb route point and finish in
				// _PlayerAttackChanceEnd.
				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this ,delegate() {
					_updateFunc = _PlayerAttackChanceEnd;
					m_data.state = BATTLE_PLAYER_STATE.ATTACK_BACK;
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, _Boss.GetClimbRoute(string.Format( "point_{0}", m_battleMgr.targetPartsID )).points[m_data.viewIndex].position, backFrameTime);
				});
			}
			else
			{
				// Direct attacks return to BasePoint and finish in _PlayerAttackDirectionEnd.
				m_avatar.ChangeMot(AvatarDefine.MotionId.battle_attack_return, this ,delegate() {
					_updateFunc = _PlayerAttackDirectionEnd;
					m_data.state = BATTLE_PLAYER_STATE.ATTACK_BACK;
					SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, BasePoint, backFrameTime);
				});
			}
		}
	}
	
	/// <summary>
	/// カメラ移動終了時フック
	/// </summary>
	void OnCameraEndAction()
	{
	}

	#endregion

	#region MonoBehaviour function

	#endregion

	#region Event Handler

	#endregion

	#region Callback functions

	#endregion

}
#endregion

/*
 * Drives one boss model in battle. It wraps the legacy Animation component and plays clips looked
 * up by AnimationList index in the bossAnimations table, firing each row's sound and effect
 * sequence with the clip. Update first runs a per-frame hook (_updatefunc) that steps scripted
 * moves such as falling in and the fragment attack. Then, when no clip is playing and actions
 * aren't held, it plays queued follow-up clips, then runs a one-shot callback, then falls back to
 * an idle clip picked by the battle manager. Play resets the queue, the callback and the neutral
 * flag, so callers set these after calling it. String events raised by demo data come back through
 * OnDemoEvent and OnBattleDemoEvent, which shake the camera, toggle blur, show damage, switch
 * turns and post navigator messages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleBoss : MonoBehaviour, IBoss
{
	#region パブリック定数定義

	/// <summary>リムライト強さ最大</summary>
	private const float RIMLIGHT_POWER_MAX = 3.0f;
	/// <summary>リムライト強さ最小</summary>
	private const float RIMLIGHT_POWER_MIN = 0.1f;
	#endregion

	#region 公開メソッド

	/// <summary>
	/// Caches the transform and animation, wakes every part, picks the default focus and target
	/// parts by name, and hooks every demo's event callback into this object so that events raised
	/// during playback reach the two event handlers.
	/// </summary>
	void Awake()
	{
		_Transform = transform;
		_Animation = animation;

		for (int i = 0; i < _Parts.Length; i++) _Parts[i].Awake();
		// GetPart returns null, with a warning, when no part has this name, so a model without
		// these parts starts with no focus or target.
		_focusPart = GetPart("Body");
		_targetPart = GetPart("Ashi");
		if (_demoAppear != null) _demoAppear.eventCallback += new DemoEventHandler.Callback(this.OnDemoEvent);
		if (_demoDie != null) _demoDie.eventCallback += new DemoEventHandler.Callback(this.OnDemoEvent);
		if (_demoMallet != null) _demoMallet.eventCallback += new BattleDemoEventHandler.Callback(this.OnBattleDemoEvent);

		// The breath effect starts hidden. Update only moves it onto _breathPoint while it is
		// active.
		if (_breathEffect != null) _breathEffect.SetActive(false);

		if (_actionDatas != null)
		{
			foreach (BattleDemo actionData in _actionDatas)
			{
				if (actionData != null)
				{
					actionData.eventCallback += new BattleDemoEventHandler.Callback(this.OnBattleDemoEvent);
					// Each action's camera demo also reports to OnDemoEvent, so its "straight" or
					// "damage" events act just like those from the appear and die demos.
					if (actionData.cameraDemoData != null)
					{
						actionData.cameraDemoData.eventCallback += new DemoEventHandler.Callback(this.OnDemoEvent);
					}
				}
			}
		}
	}

	/// <summary>
	/// 描画
	/// </summary>
	void OnDrawGizmos()
	{
		// Editor aid: the true argument includes inactive children, so every child transform gets
		// a green sphere of radius 0.2.
		if(gameObject)
		{
			Gizmos.color = Color.green;
			var comps = gameObject.GetComponentsInChildren<Transform>(true);
			foreach(var comp in comps)
			{
				Gizmos.DrawSphere(comp.position, 0.2f);
			}
		}	
	}

	/// <summary>
	/// Links the boss data to this transform and starts idle. AlwaysAnimate keeps clips advancing
	/// while the boss is off screen, so clip-end checks in Update still fire.
	/// </summary>
	void Start()
	{
		if (_Data != null)
		{
			this._Data.Instance = this.transform;
		}
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		// Stops any clip that started on its own, so idle begins through Play with a known
		// playingMotionName.
		animation.Stop();
		this.gameObject.name = "BossData";
		this.Play("idle");
		this.m_neutralMotion = true;
		return;
	}

	void OnDestroy()
	{
		// Parts get their own teardown first. The texture reference is then dropped.
		foreach (BossPart bp in _Parts) bp.OnDestroy();
		if (m_texture)
		{
			m_texture = null;
		}
	}
	void OnEnable()
	{
		foreach (BossPart bp in _Parts) bp.OnEnable();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// The scripted hook runs before the clip-end logic, so a hook that starts a clip on this
		// frame is already playing when isPlaying is checked below.
		if (this._updatefunc != null)
		{
			this._updatefunc();
		}
		// While the breath effect is shown, it copies both position and rotation from _breathPoint
		// every frame, so _breathPoint must be assigned whenever the effect is active.
		if ((_breathEffect != null) && _breathEffect.activeSelf)
		{
			_breathEffect.transform.position = _breathPoint.position;
			_breathEffect.transform.rotation = _breathPoint.rotation;
		}

		// Without boss data, only the hook and breath tracking run. Queued clips, callbacks and
		// idle fallback wait until SetBtBossData is called.
		if (this._Data == null)
		{
			return;
		}
		// When the current clip has ended, the priority is queued clip, then pending callback,
		// then idle. m_actionStop set by Play(…, true) or Pause blocks all three. Example:
		// NockBackAction plays nockback_1 and queues nockback_2. When nockback_1 ends, nockback_2
		// runs, and after that idle.
		if (!this.isPlaying && (this.m_actionStop == false))
		{
			if (this.m_actionQueue.Count > 0)
			{
				string animName;
				animName = (string)this.m_actionQueue.Dequeue();
				// CrossFade is used here instead of Play so that the remaining queue and the
				// pending callback survive.
				this.animation.CrossFade(animName);
				this.playingMotionName = animName;
			}
			else if (this.m_actionCallback != null)
			{
				Action<BattleBoss> action;
				action = this.m_actionCallback;
				// The field is cleared before the call, so a callback that starts a new action and
				// stores a new callback keeps it.
				this.m_actionCallback = null;
				action(this);
			}
			else if (this.m_neutralMotion == true)
			{
				// The idle type comes from the battle manager. Type 0 and any unknown value play
				// idle with its sound. Types 1 and 2 play other idle clips with no sound. Because
				// Play keeps m_neutralMotion true, idle restarts each time it ends.
				switch (this._Coordinator.bossIdleType)
				{
					case 0:
						this.Play(bossAnimations[(int)AnimationList.idle].animationName);
						CallAnimationSE(AnimationList.idle);
						break;
					case 1:
						this.Play(this.bossAnimations[(int)AnimationList.cooperate_idle].animationName);
						break;
					case 2:
						this.Play(this.bossAnimations[(int)AnimationList.myself_idle].animationName);
						break;
					default:
						this.Play(bossAnimations[(int)AnimationList.idle].animationName);
						CallAnimationSE(AnimationList.idle);
						break;
				}
			}
		}
	}

	/// <summary>
	/// ロストボス HP状態の更新
	/// </summary>
	public void UpdateHealthStatus()
	{
		if(_Data != null)
		{
			// Acts only when the pending buff id differs from the current one. The UI list is
			// cleared and refilled with just the new buff. After the copy the ids match, so this
			// runs once per change.
			if (_Data.buff_id != _Data.update_buff_id)
			{
				_Data.buff_id = _Data.update_buff_id;
				_Coordinator.GetUIMenu().ClearBossBuff();
				_Coordinator.GetUIMenu().AddBossBuff(_Data.buff_id);
				this._Coordinator.GetUIMenu().ShowNavi(UIMenu.NaviType.kyojin_stuck);
			}
		}
	}
	/// <summary>
	/// Plays the literal clip "idle", not the table's idle entry. Through Play it also drops any
	/// queued clip and any pending callback.
	/// </summary>
	public void CancelAction()
	{
		this.Play("idle");
	}
	/// <summary>
	/// Stops every clip first so nockback_1 starts fresh. Sound and effect fire before the clip.
	/// </summary>
	public void NockBackAction(BattleEffectSequencePlayer battleEffectPlayer = null)
	{
		animation.Stop();
		this.CallAnimationSE(AnimationList.nockback_1);
		this.CallAnimationEffect(AnimationList.nockback_1,  battleEffectPlayer);
		
		this.Play(this.bossAnimations[(int)AnimationList.nockback_1].animationName);
		// nockback_2 is optional: a null row or an empty name skips it. It is enqueued after Play
		// because Play clears the queue.
		if (this.bossAnimations[(int)AnimationList.nockback_2] != null)
		{
			if(this.bossAnimations[(int)AnimationList.nockback_2].animationName != string.Empty)
			{
				m_actionQueue.Enqueue(this.bossAnimations[(int)AnimationList.nockback_2].animationName);
			}
		}
		this.m_neutralMotion = true;
	}
	/// <summary>
	/// ActionType indexes _actionDatas. The camera viewpoint, sound and effect are set from the
	/// action's data, then its boss clip and demos start. Events raised by the demos come back
	/// through OnBattleDemoEvent.
	/// </summary>
	public void PlayAction(int ActionType, BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		BattleCamera.Instance.BossCamera.SetViewPoint(this._actionDatas[ActionType].action._viewPoint);
		this.CallAnimationSE(this._actionDatas[ActionType].action._animationName);
		this.CallAnimationEffect(this._actionDatas[ActionType].action._animationName, battleEffectPlayer);
		// An NPC action plays no boss clip, so the boss keeps whatever it was doing.
		if(_actionDatas[ActionType].action._animationName != AnimationList.NPC)
		{
			this.Play(this.bossAnimations[(int)this._actionDatas[ActionType].action._animationName].animationName);
		}
		if (this._actionDatas[ActionType] != null)
		{
			// The callback parameter is not stored in m_actionCallback, so a "callback" event from
			// this demo does not run it. Only the timer below does.
			this._actionDatas[ActionType].Play(battleEffectPlayer);
		}
		if (this._actionDatas[ActionType].cameraDemoData != null)
		{
			this._actionDatas[ActionType].cameraDemoData.Play(battleEffectPlayer);
		}
		// The callback fires after the length of the action's boss clip, independent of whether
		// the clip is interrupted, or at once for an NPC action, which has no boss clip.
		BattleGeneralWait.Create(
			 (_actionDatas[ActionType].action._animationName != AnimationList.NPC
				? base.animation[this.bossAnimations[(int)_actionDatas[ActionType].action._animationName].animationName].length
				: 0.0f)
			, () =>
		{
			if (callback != null)
			{
				callback(this);
			}
			return;
		});

		return;
	}
	/// <summary>
	/// Stops the ring and hides state effects before the die clip. Neutral motion is turned off
	/// after Play, so when the clip ends Update runs the callback once and then never returns to
	/// idle.
	/// </summary>
	public void Die(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		if (this._battleBossRing != null)
		{
			this._battleBossRing.StopRing();
		}
		this.CleaarStateEffect();
		
		this.Play(this.bossAnimations[(int)AnimationList.die].animationName);
		this.m_neutralMotion = false;
		// If Play was skipped because the battle already ended, no clip plays. Update then finds
		// nothing playing and runs this callback on the next frame.
		this.m_actionCallback = callback;
		return;
	}
	/// <summary>
	/// The callback runs from Update once the idle clip ends, and only while actions aren't held.
	/// </summary>
	public void Idle(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		this.Play(this.bossAnimations[(int)AnimationList.idle].animationName);
		this.m_actionCallback = callback;
		return;
	}
	/// <summary>
	/// Same pattern as Idle: the callback fires when the appear clip finishes.
	/// </summary>
	public void BossAppear(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		this.Play(this.bossAnimations[(int)AnimationList.appear].animationName);
		this.m_actionCallback = callback;
		return;
	}
	/// <summary>
	/// Unlike Idle, the callback is driven by a timer equal to the down_start clip length. Play has
	/// already cleared any Update callback, so only this timer reports completion. The clip name
	/// must exist in the Animation component, or the length lookup fails.
	/// </summary>
	public void BossDown(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		if (this._battleBossRing != null)
		{
			this._battleBossRing.StopRing();
		}
		this.CallAnimationSE(AnimationList.down_start);
		this.CallAnimationEffect(AnimationList.down_start,  battleEffectPlayer);
		
		this.Play(this.bossAnimations[(int)AnimationList.down_start].animationName);
		BattleGeneralWait.Create(
			 base.animation[this.bossAnimations[(int)AnimationList.down_start].animationName].length // length
			, () =>
		{
			if (callback != null)
			{
				callback(this);
			}
			return;
		});
		return;
	}
	/// <summary>
	/// Restarts the ring that BossDown stopped, then uses the same timer pattern with the
	/// down_recover clip.
	/// </summary>
	public void BossDownRecover(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		if (this._battleBossRing != null)
		{
			this._battleBossRing.PlayRing();
		}
		this.CallAnimationSE(AnimationList.down_recover);
		this.CallAnimationEffect(AnimationList.down_recover,  battleEffectPlayer);
		this.Play(this.bossAnimations[(int)AnimationList.down_recover].animationName);
		BattleGeneralWait.Create(
			 base.animation[this.bossAnimations[(int)AnimationList.down_recover].animationName].length // length
			, () =>
		{
			if (callback != null)
			{
				callback(this);
			}
			return;
		});
		return;
	}
	/// <summary>
	/// Same shape as BossDownRecover, using the violent row's clip, sound and effect.
	/// </summary>
	public void BossDownViolent(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		if (this._battleBossRing != null)
		{
			this._battleBossRing.PlayRing();
		}
		this.CallAnimationSE(AnimationList.violent);
		this.CallAnimationEffect(AnimationList.violent,  battleEffectPlayer);
		this.Play(this.bossAnimations[(int)AnimationList.violent].animationName);
		BattleGeneralWait.Create(
			 base.animation[this.bossAnimations[(int)AnimationList.violent].animationName].length // length
			, () =>
		{
			if (callback != null)
			{
				callback(this);
			}
			return;
		});
		return;
	}
	public void Change(BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		this.Play(this.bossAnimations[(int)AnimationList.idle].animationName);
		// _Fall moves the boss from 100 units above its current position down to it over 2
		// seconds. The position is only set on the first hook frame, not here.
		this._updatefunc = this._Fall;
		_moveStartPosition = new Vector3(this._Transform.position.x, this._Transform.position.y + 100.0f, this._Transform.position.z);
		_moveEndPosition = this._Transform.position;
		_moveTime = 2.0f;
		_moveFrameCount = 0.0f;
		this.m_actionCallback = callback;
	}
	/// <summary>
	/// Starts a chained attack run by hooks: posture, move to aimSpot over 0.3 s, attack, move back
	/// over 0.3 s, go-back clip, then callback and idle. The true stop flag holds Update's queue,
	/// callback and idle logic off, so the callback is only called from _AttackGoBack.
	/// </summary>
	public void FragmentAttack(Vector3 aimSpot, System.Action<BattleBoss> callback = null)
	{
		this.Play("attack_posture", true);
		this._updatefunc = this._AttackPosture;
		_moveStartPosition = this._Transform.position;
		_moveEndPosition = aimSpot;
		_moveTime = 0.3f;
		_moveFrameCount = 0.0f;
		this.m_actionCallback = callback;
	}
	/// <summary>
	/// ボスのアクションストップ判定
	/// </summary>
	/// <param name="stop">true:ストップ</param>
	public void Pause(bool stop)
	{
		// Only acts during PLAYER_TURN. Pausing saves the clip name and time and stops it.
		// Resuming replays the saved clip from that time. If playingMotionName is not a clip in
		// the component, nothing changes, including m_actionStop.
		Debug.Log("Pause:" + playingMotionName);
		//今はプレイヤーターンのみ
		if (Work.battleData.BattleState != BATTLE_STATE.PLAYER_TURN)
		{
			return;
		}
		if (animation[playingMotionName] != null)
		{
			if (stop)//一時停止
			{
				pauseMotionName = playingMotionName;
				pauseMotionTime = animation[playingMotionName].time;
				animation.Stop(playingMotionName);
			}
			else//再生
			{
				if (animation[pauseMotionName] != null)
				{
					this.playingMotionName = pauseMotionName;
					animation.Play(this.playingMotionName);
					animation[this.playingMotionName].time = pauseMotionTime;
				}
			}

			// Holding m_actionStop true keeps Update from treating the stopped clip as finished
			// and starting the queue, callback or idle.
			this.m_actionStop = stop;
		}
	}

	/// <summary>
	/// Runs any pending callback at once, clearing it first so Update cannot run it a second time.
	/// </summary>
	public void BossStop()
	{
		if (this.m_actionCallback != null)
		{
			Action<BattleBoss> action;
			action = this.m_actionCallback;
			this.m_actionCallback = null;
			action(this);
		}
	}

	/// <summary>
	/// 指定したモーションを再生する
	/// </summary>
	public void GeneralMotionPlay(AnimationList animation_label, BattleEffectSequencePlayer battleEffectPlayer = null,
		Action<BattleBoss> callback = null)
	{
		// Fires the row's effect but not its sound. The callback runs from Update once the clip
		// ends.
		this.CallAnimationEffect(animation_label, battleEffectPlayer);
		this.Play(this.bossAnimations[(int)animation_label].animationName);
		this.m_actionCallback = callback;
	}

	public void SetNeutralMotion(bool flagData)
	{
		// With false, Update does nothing after the last queued clip and callback. The next Play
		// sets it back to true.
		this.m_neutralMotion = flagData;
	}

	#endregion

	#region プライベート メソッド

	private void _Fall()
	{
		// Here _moveFrameCount is a 0–1 fraction (deltaTime divided by _moveTime). The attack
		// hooks instead count seconds. Example: at 60 fps each frame adds about 0.0083, so the 2 s
		// fall takes about 120 frames.
		this._moveFrameCount += Time.deltaTime / _moveTime;
		// Clamping to 1 puts the boss exactly on the end position on the last frame, and the hook
		// removes itself before the callback runs.
		if (this._moveFrameCount >= 1.0f)
		{
			this._moveFrameCount = 1.0f;
			this._updatefunc = null;
			if (this.m_actionCallback != null)
			{
				this.m_actionCallback(this);
				this.m_actionCallback = null;
			}
		}
		// Per-axis linear interpolation. Example: at fraction 0.5 of Change's fall, y is 50 above
		// the end.
		this.trans.position = new Vector3(_moveStartPosition.x + (_moveEndPosition.x - _moveStartPosition.x) * this._moveFrameCount,
			 _moveStartPosition.y + (_moveEndPosition.y - _moveStartPosition.y) * this._moveFrameCount,
			_moveStartPosition.z + (_moveEndPosition.z - _moveStartPosition.z) * this._moveFrameCount);
	}
	void _AttackPosture()
	{
		// Waits for the posture clip to end. For ClampForever clips, isPlaying compares time with
		// length, so a clip held on its last frame counts as ended.
		if (!this.isPlaying)
		{
			this._Animation.CrossFade("attack_move");
			this._updatefunc = this._AttackMove;
		}
	}
	void _AttackMove()
	{
		// Seconds are clamped to _moveTime, so the lerp fraction never passes 1. Example: after
		// 0.15 s of the 0.3 s move, the boss is halfway to aimSpot.
		this._moveFrameCount += Time.deltaTime;
		if (this._moveFrameCount >= _moveTime)
		{
			this._moveFrameCount = _moveTime;
		}
		this.trans.position = Vector3.Lerp(_moveStartPosition, _moveEndPosition, this._moveFrameCount / _moveTime);
		// The switch to the attack clip depends on attack_move ending, not on the move finishing.
		// If the clip is shorter than 0.3 s, the boss stops short of aimSpot.
		if (!this.isPlaying)
		{
			this._Animation.CrossFade("attack_attack");
			this._updatefunc = this._AttackAttackMotion;
		}
	}
	void _AttackAttackMotion()
	{
		if (!this.isPlaying)
		{
			// The timer resets so the back move starts from fraction 0 with the same 0.3 s length.
			this._moveTime = 0.3f;
			_moveFrameCount = 0f;
			this._Animation.CrossFade("attack_backmove");
			this._updatefunc = this._AttackBackMove;
		}
	}
	void _AttackBackMove()
	{
		this._moveFrameCount += Time.deltaTime;
		if (this._moveFrameCount >= _moveTime)
		{
			this._moveFrameCount = _moveTime;
		}
		// The lerp runs in reverse, from aimSpot back to the position saved when FragmentAttack
		// began.
		this.trans.position = Vector3.Lerp(_moveEndPosition, _moveStartPosition, this._moveFrameCount / _moveTime);
		if (!this.isPlaying)
		{
			this._Animation.CrossFade("attack_goback");
			this._updatefunc = this._AttackGoBack;
		}
	}
	void _AttackGoBack()
	{
		if (!this.isPlaying)
		{
			// The hook is cleared first so it won't run again. The callback runs, then idle
			// starts.
			this._updatefunc = null;
			if (this.m_actionCallback != null)
			{
				this.m_actionCallback(this);
				this.m_actionCallback = null;
			}
			this.Play(bossAnimations[(int)AnimationList.idle].animationName);
		}
	}
	/// <summary>
	/// アニメーション対象SEの再生
	/// </summary>
	/// <param name="animLabel">アニメーションラベル</param>
	private void CallAnimationSE(AnimationList animLabel)
	{
		// An empty label means the row has no sound. The row itself is read without a null check,
		// so every index used here needs a row.
		if (this.bossAnimations[(int)animLabel].soundlabelName != string.Empty)
		{
			SoundManager.Instance.Se.PlayWithName(this.bossAnimations[(int)animLabel].soundlabelName, true, true);
		}
	}

	/// <summary>
	/// アニメーション対象エフェクトの生成
	/// </summary>
	/// <param name="animLabel"></param>
	/// <param name="battleEffectPlayer"></param>
	private void CallAnimationEffect(AnimationList animLabel, BattleEffectSequencePlayer battleEffectPlayer = null)
	{
		// All three are needed: a row, a player to reuse, and sequence data. The given player is
		// loaded with this row's sequence and started.
		if ((this.bossAnimations[(int)animLabel] != null) &&
			(battleEffectPlayer != null) &&
			(this.bossAnimations[(int)animLabel].effectSequenceData != null))
		{
			battleEffectPlayer.SetData (this.bossAnimations[(int)animLabel].effectSequenceData);
			battleEffectPlayer.Play ();
		}
	}

	/// <summary>
	/// ev names the event and fu_message carries text for "call_sound" and the navi cases. Events
	/// arriving before SetBtBossData are ignored by the check below.
	/// </summary>
	private void OnBattleDemoEvent(string ev,string fu_message,Transform ef_trans)
	{
		// キャラデータがなければ無視
		if (this._Data == null)
		{
			return;
		}

		// イベントタイプ
		switch (ev)
		{
			// カメラ振動
			case "shake_s":	BattleCamera.Instance.ShakeCamera(-1);	break;
			case "shake_m":	BattleCamera.Instance.ShakeCamera(-3);	break;
			case "shake_l":	BattleCamera.Instance.ShakeCamera(-5);	break;
			// ブラー ON/OFF
			case "blur_on":
			{
				// Toggles the BlurEffect on the main camera if it has one. "blur_on" leaves blur
				// enabled until a "blur_off" event arrives.
				BlurEffect blur = BattleCamera.Instance.main_cam.GetComponent<BlurEffect>();
				if( blur != null ) blur.enabled = true;
				break;
			}
			case "blur_off":
			{
				BlurEffect blur = BattleCamera.Instance.main_cam.GetComponent<BlurEffect>();
				if( blur != null ) blur.enabled = false;
				break;
			}
			// 着弾ダメージ時間
			case "damage":
				// Damage balloons go to the player and each mob with the boss kind and
				// announcement, then the UI and abnormal states are refreshed.
				if (this._Coordinator.GetBattlePlayer() != null)
				{
					this._Coordinator.GetBattlePlayer().CallDamageBalloon(this._Data.kind, this._Data.actionAnnounce);
				}
				if(this._Coordinator.GetBattlePlayerMobs() != null)
				{
					this._Coordinator.GetBattlePlayerMobs().ForEach(i => i.CallDamageBalloon(this._Data.kind, this._Data.actionAnnounce));
				}
				this._Coordinator.UpdateUIMenu(false, true, false, false);
				this._Coordinator.UpdatePlayerAbnormality();
				break;
			// サウンド呼び出し
			case "call_sound":
				// fu_message is used directly as the sound label.
				if (fu_message != string.Empty)
				{
					SoundManager.Instance.Se.PlayWithName(fu_message, true, true);
				}
				break;
			// ハンマー命中
			case "MalletHit":
				// Only the nockback_1 clip plays, through Play. There is no sound, effect or
				// nockback_2 follow-up, unlike NockBackAction.
				Play(this.bossAnimations[(int)AnimationList.nockback_1].animationName);
				break;
			// コールバック
			case "callback":
				// Lets demo data end an action at a chosen frame. The field is cleared first so
				// the callback runs once.
				if (this.m_actionCallback != null)
				{
					Action<BattleBoss> action;
					action = this.m_actionCallback;
					this.m_actionCallback = null;
					action(this);
				}
				break;
			case "reaction":
				if (this._Coordinator.GetBattlePlayer() != null)
				{
					this._Coordinator.GetBattlePlayer().CallDamageReaction(this._Data.kind, this._Data.actionAnnounce);
				}
				if(this._Coordinator.GetBattlePlayerMobs() != null)
				{
					this._Coordinator.GetBattlePlayerMobs().ForEach(i => i.CallDamageReaction(this._Data.kind, this._Data.actionAnnounce));
				}
				break;
			case "boss_turn":
					//プレイヤー入力をストップ
					Work.battleData.BattleState = BATTLE_STATE.BOSS_TURN;

					// BOSS_TURN makes Pause ignore requests until the state changes back.
					Work.battleData.phase = BATTLE_PHASE.ENEMY;
					if (this._Coordinator.GetUIMenu() != null)
					{
						this._Coordinator.GetUIMenu().FixBossLife();
						this._Coordinator.GetUIMenu().SetVisible(UIMenu.Visiblity.LifeAndChat);
						this._Coordinator.GetUIMenu().ShowNavi(UIMenu.NaviType.atk);
					}
				break;
			case "player_turn":
				this._Coordinator.ChangeBossStateFall();
				break;
			case "navio_1":
				// fu_message must be the name of a Lang.Battle member, or Enum.Parse throws. An
				// empty translation posts nothing. The navio cases use navi_m with faces 01–04.
				// The naviko cases below use navi_w.
				string naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_m, Navico.Face.face_01);
				}
				break;
			case "navio_2":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_m, Navico.Face.face_02);
				}
				break;
			case "navio_3":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_m, Navico.Face.face_03);
				}
				break;
			case "navio_4":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_m, Navico.Face.face_04);
				}
				break;
			case "naviko_1":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_w, Navico.Face.face_01);
				}
				break;
			case "naviko_2":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_w, Navico.Face.face_02);
				}
				break;
			case "naviko_3":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_w, Navico.Face.face_03);
				}
				break;
			case "naviko_4":
				naviMsg = string.Format(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), fu_message)));
				if (!string.IsNullOrEmpty(naviMsg))
				{
					this._Coordinator.SetMessage(naviMsg, BattleAnnounceTrigger.bossAttack, Navico.Type.navi_w, Navico.Face.face_04);
				}
				break;
			case "buff_damage":
			// Buff damage appears at the drain point unless the battle is being retired.
			if (!Work.battleData.battleRetireFlag)
			{
				UIDamageDisplay.CreateHitDamage(this._Data.buffDamage, this.DrainPoint.position, false, false, false, true, true);
			}
			break;
			case "damage_hit_effect":
				// Like "damage", it goes to the player and each mob, without the UI refresh.
				if (this._Coordinator.GetBattlePlayer() != null)
				{
					this._Coordinator.GetBattlePlayer().CallDamageHitEffect();
				}
				if(this._Coordinator.GetBattlePlayerMobs() != null)
				{
					this._Coordinator.GetBattlePlayerMobs().ForEach(i => i.CallDamageHitEffect());
				}
				break;
		}

		return;
	}

	/// <summary>
	/// データ化したデモの再生
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void OnDemoEvent(string ev)
	{
		// Unlike OnBattleDemoEvent, there is no data check, so "appear" and "win_jingle" need
		// _Data to be set.
		switch (ev)
		{
			case  "appear":
				// Kinds 2 and 4 pick their own entry effects. Every other kind uses the default.
				if (this._Data.kind == 2)
				{
					LWFEffect.Create("Effect/EffBossEnterLast", null);
				}
				else if (this._Data.kind == 4)
				{
					LWFEffect.Create("Effect/EffBossEnterRare", null);
				}
				else
				{
					LWFEffect.Create("Effect/EffBossEnter", null);
				}
				break;
			case  "straight":
				BattleCamera.Instance.ShakeCamera(-5); 
				// Shakes the camera and spawns the attack effect at the vanguard point of fort 0,
				// the wall aimBase returns.
				BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_ATTACK, this.aimBase.vanguardPoint.position, Vector3.one, Quaternion.identity);
				this._Coordinator.UpdateUIMenu(false, true, false, false);
				break;
			case  "damage":
				this._Coordinator.UpdateUIMenu(false, true, false, false);
				break;
			case  "toubatu_se":
				break;
			case  "death_dust":
				// Spawned at the world origin, not at the boss.
				BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_DEATH_DUST, new Vector3(0, 0, 0), Vector3.one, Quaternion.identity);
				break;
			case "win_jingle":
				// Kind 2 gets its own win jingle. All other kinds share one.
				if (this._Data.kind == 2)
				{
					SoundManager.Instance.Bgm.PlayWithName("jin_finalwar_win", true, false);
				}
				else
				{
					SoundManager.Instance.Bgm.PlayWithName("jin_battle_nml_win", true, false);
				}
				break;
		}

		return;
	}


	/// <summary>
	/// Same MalletHit reaction as the battle demo handler, without the data check.
	/// </summary>
	public void OnWeaponEvent(string ev)
	{
		switch(ev)
		{
			case "MalletHit": Play(this.bossAnimations[(int)AnimationList.nockback_1].animationName); break;
		}

		return;
	}

	//HPに応じた状態変化
	public void SetState()
	{
		if (_Data == null) return;

		// Every state effect is hidden first, so at most the one for the new state is shown.
		CleaarStateEffect();

		Debug.Log( "ChangeBossState:"+ _Data.state );

		// _Data.state indexes _stateEffects. It is shown, with its sound, only when the index is
		// in range, the entry exists and the graphics level is above MIDDLE. Example: state 3 with
		// two entries shows nothing.
		if( _stateEffects.Length > _Data.state
		 && _stateEffects[_Data.state] != null
		 && Work.option.graphicLevel > DRAW_LEVEL.GetDrawLevelParam(DrawLevel.MIDDLE) )
		{
			SoundManager.Instance.Se.PlayWithName("se_eff_kyo_angry", true, true);
			_stateEffects[_Data.state].SetActive( true );
		}
	}	
	/// <summary>
	/// Hides every non-null state effect.
	/// </summary>
	private void CleaarStateEffect()
	{
		// 前回使っているエフェクトは消す
		if(_stateEffects.Length > 0)
		{
			foreach(var effect in _stateEffects)
			{
				if(effect != null)
				{
					effect.SetActive(false);
				}
			}
		}
	}
	#endregion

	#region 公開プロパティ

	/// <summary>
	/// リムライト強さ
	/// </summary>
	private float _RimlightingPower = 1.0f;
	/// <summary>
	/// 羽化するためのリムライト強化が可能かどうか
	/// </summary>
	/// <returns><c>true</c> もう少し強化の必要がある <c>false</c> 最大までリムライト強化終了</returns>
	public bool IsEnableRebirth()
	{
		// Returns true once the rim power is at or above 3.0. It starts at 1.0.
		return RIMLIGHT_POWER_MAX <= _RimlightingPower;
	}

	/// <summary>
	/// ロストボス変態処理 アバターの容姿変化パターン
	/// </summary>
	public void Rebirth()
	{
		// Drops the power to the 0.1 minimum.
		_RimlightingPower = RIMLIGHT_POWER_MIN;
	}
	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	/// <param name='animationClipName'>再生するアクションクリップの名前</param>
	/// <param name='stop'>アニメーションをストップさせるかどうか</param>
	public void  Play (string animationClipName, bool  stop = false)
	{
		// After END or BOSS_DEFEAT, calls are ignored entirely, and the queue, callback and flags
		// keep their old values.
		if (Work.battleData.BattleState == BATTLE_STATE.END || Work.battleData.BattleState == BATTLE_STATE.BOSS_DEFEAT)
		{
			return;
		}
		// Every successful call clears the queue and the callback and sets neutral motion. Callers
		// enqueue clips or store callbacks only after calling Play. stop feeds m_actionStop.
		_Animation.CrossFade(animationClipName);
		m_actionStop = stop;
		this.playingMotionName = animationClipName;
		this.m_actionQueue.Clear();
		this.m_actionCallback = null;
		this.m_neutralMotion = true;
	}

	/// <summary>
	/// いずれか最低１つのアニメーションクリップが再生中かどうか
	/// </summary>
	public bool isPlaying
	{
		get
		{
			// A ClampForever clip keeps Animation.isPlaying true after its last frame, so its end
			// is judged by time reaching length. For other clips, any playing clip counts.
			if(animation[playingMotionName] != null && animation[playingMotionName].wrapMode == WrapMode.ClampForever)
			{
				return animation[playingMotionName].length > animation[playingMotionName].time;
			}
			return this._Animation.isPlaying;
		}
	}
	private Texture	m_texture = null;
	/// <summary>
	/// Checks texturePath for emptiness but loads kyoshinTextureFileName. The default loader asks
	/// ResourceManager and, when the load callback yields a texture, applies it to every part.
	/// </summary>
	public void SetPattern(Func<string,Texture> loader = null)
	{
		if( _Data.texturePath == string.Empty ) { Debug.LogWarning("texture name error"); return; }
		if (loader == null)
		{
			loader = (filename) =>
				{
					SingletonMonoBehaviour<ResourceManager>.Instance.Load(filename, (obj) =>
						{
	                        m_texture = obj as Texture;
	                        if( m_texture )
							{
								foreach (BossPart part in _Parts)
								{
									part.SetTexture(m_texture);
								}
							}
						}, typeof(Texture), true);
					return m_texture;
				};
		}
		if( m_texture )
		{
			m_texture = null;
		}
		// The loader's return value is ignored. With the default loader, parts get the texture
		// from the load callback.
		loader(_Data.kyoshinTextureFileName);
	}
	/// <summary>
	/// パターン変更
	/// </summary>
	/// <param name="textureName">パターン切り替え</param>
	/// <param name="loader">ロードメソッド</param>
	public void SetPattern(string textureName, Func<string, Texture> loader = null)
	{
		// Same flow as the other overload, with the file name given directly and no empty-name
		// check.
		if (loader == null)
		{
			loader = (filename) =>
			{
				SingletonMonoBehaviour<ResourceManager>.Instance.Load(filename, (obj) =>
				{
					m_texture = obj as Texture;
					if (m_texture)
					{
						foreach (BossPart part in _Parts)
						{
							part.SetTexture(m_texture);
						}
					}
				}, typeof(Texture), true);
				return m_texture;
			};
		}
		if (m_texture)
		{
			m_texture = null;
		}
		loader(textureName);
	}
	/// <summary>
	/// 指定したパーツを返す
	/// </summary>
	/// <param name="partName">パーツ名</param>
	/// <returns>指定したパーツ</returns>
	public BossPart GetPart(string partName)
	{
		// Linear scan. The first part with the exact name wins.
		foreach (BossPart part in _Parts)
		{
			if (part.name == partName)
			{
				return part;
			}
		}
		Debug.LogWarning("BossPart not found. " + partName);
		return null;
	}
	/// <summary>
	/// フィニッシュやトドメをさす際のターゲットパーツを設定する
	/// </summary>
	/// <param name="partName">パーツ名</param>
	public void SetTargetPart(string partName)
	{
		// An unknown name logs a warning and keeps the previous target.
		BossPart p = GetPart(partName);
		if (p != null) this._targetPart = p;
	}
	
	/// <summary>
	/// フォーカスを合わせるパーツを設定する
	/// </summary>
	/// <param name="partName">パーツ名</param>
	public void SetFocusPart(string partName)
	{
		BossPart p = GetPart(partName);
		if (p != null) this._focusPart = p;
	}

	/// <summary>
	/// ターゲットのパーツを返す
	/// </summary>
	public BossPart targetPart
	{
		get
		{
			return _targetPart;
		}
	}
	/// <summary>
	/// パーツ名のリストを返す
	/// </summary>
	/// <returns></returns>
	public string[] GetPartsNameList()
	{
		// A null parts array yields an empty array.
		List<string> names = new List<string>();
		if (this._Parts != null)
		{
			foreach (BossPart p in this._Parts)
			{
				names.Add(p.name);
			}
		}
		return names.ToArray();
	}
	/// <summary>
	/// ボスステータスデータをセットする
	/// </summary>
	/// <param name="_data"></param>
	public void SetBtBossData(BtBossData _data)
	{
		this._Data = _data;
	}
	/// <summary>
	/// HUD エネミーパネルをセットする
	/// </summary>
	public void SetEnemyHUD(HUDEnemy _hudData)
	{
		this._HudEnemy = _hudData;
	}
	/// <summary>
	/// HUD ボスのHPを更新
	/// </summary>
	public void UpdateHUD()
	{
		// Skipped until both the HUD and the data are set.
		if(_HudEnemy != null && _Data != null)
		{
			this._HudEnemy.UpdateLife(this._Data.hp, this._Data.hpMax);
		}
	}
	#endregion			// 公開プロパティ

	#region プロパティ

	/// <summary>
	/// 座標
	/// </summary>
	public Transform trans
	{
		get
		{
			return this._Transform;
		}
	}
	/// <summary>
	/// ドレインする場所
	/// </summary>
	public Transform DrainPoint
	{
		get
		{
			return this.info.DreinPoint;
		}
	}
	/// <summary>
	/// 攻撃場所
	/// </summary>
	public Transform getAttackPoint(int view_index, int fortID)
	{
		// view_index past the end clamps to the last point. Example: five points and index 7 give
		// point 4. fortID is not clamped.
		if(view_index >= this._attackPoint[fortID].pointData.Length)
		{
			return this._attackPoint[fortID].pointData[this._attackPoint[fortID].pointData.Length - 1];
		}

		return this._attackPoint[fortID].pointData[view_index];
	}
	/// <summary>
	/// アバター座標
	/// </summary>
	public Transform GetStickPosition(int num_values)
	{
		// Indexes AvatarPoint directly, so num_values must be below StickPositionCount.
		return this._Info.AvatarPoint[num_values];
	}
	/// <summary>
	/// アバター座標数
	/// </summary>
	public int StickPositionCount
	{
		get { return this._Info.AvatarPoint.Length; }
	}
	/// <summary>
	/// 巡回経路情報を取得する
	/// </summary>
	/// <param name="routeName">経路名</param>
	/// <returns>巡回経路情報</returns>
	public ClimbRoute GetClimbRoute(string routeName)
	{
		return info.GetClimbRoute(routeName);
	}
	
	/// <summary>
	/// 局所移動経路を取得する
	/// </summary>
	/// <param name="routeId">経路ID</param>
	/// <returns>局所移動経路</returns>
	public ClimbRoute GetClimbRoute(int routeId)
	{
		return info.GetClimbRoute(routeId);
	}
	
	/// <summary>
	/// フォーカスしているパーツを返す
	/// </summary>
	public BossPart focusPart
	{
		get
		{
			return this._focusPart;
		}
	}
	/// <summary>
	/// 標的とすべき壁を返す
	/// </summary>
	public BattleWall aimBase
	{
		get
		{
			// Always fort 0, whatever the boss is attacking.
			return this._Coordinator.GetFort(0);
		}
	}
	/// <summary>
	/// 徘徊経路一覧を返す
	/// </summary>
	/// <value>The patrolling routes.</value>
	public ClimbRoute[] climbRoutes
	{
		get { return this._Info.climbRoutes; }
	}

	#endregion

	#region コンポーネント参照メソッド

	/// <summary>
	/// 戦闘ステータス管理コンポーネント の参照を設定する
	/// </summary>
	public void SetCoordinator(IBattleManager coordinator)
	{
		this._Coordinator = coordinator;
	}
	/// <summary>
	/// ボスを移動させる
	/// </summary>
	public void MoveTo(Vector3 position)
	{
		// Moves the boss directly. A running _Fall or attack hook overwrites this position on its
		// next frame.
		this._Transform.position = position;
	}

	#endregion

	#region フィールド

	[SerializeField]
	private BattleBossInfo _Info;

	public BattleBossInfo info{ get { return this._Info; } set{ this._Info = value; } }

	/// <summary>
	/// ボスのパーツ情報
	/// </summary>
	public BossPart[]	_Parts;
	/// <summary>
	/// フォーカスするボスのパーツ
	/// </summary>
	private BossPart	_focusPart;
	/// <summary>
	/// ターゲットにするボスのパーツ
	/// </summary>
	private BossPart	_targetPart;

	/// <summary>
	/// At most one pending callback. Play clears it. Update, BossStop, the "callback" event and the
	/// hooks each clear it when they run it.
	/// </summary>
	private Action<BattleBoss> m_actionCallback;

	private IBattleManager _Coordinator;
	/// <summary>
	/// While true, Update neither advances the queue nor runs callbacks nor returns to idle.
	/// </summary>
	private bool m_actionStop;
	/// <summary>
	/// When false, Update does not start idle after the queue and callback are done.
	/// </summary>
	private bool m_neutralMotion;
	/// <summary>
	/// Holds clip names as objects. Update casts each back to string when it dequeues it.
	/// </summary>
	private Queue m_actionQueue = new Queue();
	
	protected delegate void UpdateFunc();
	/// <summary>
	/// Per-frame hook. Scripted sequences replace it with their next step and set it to null when
	/// done.
	/// </summary>
	protected UpdateFunc _updatefunc;
	private Transform _Transform;
	private Animation _Animation;

	/// <summary>契約デモ</summary>
	[SerializeField] private DemoData _demoDie;

	/// <summary>出現デモ</summary>
	[SerializeField] private DemoData _demoAppear;

	[SerializeField] private BattleDemo _demoMallet;

	[SerializeField] private BattleBossAttack[] _attackPoint;

	[SerializeField] private GameObject _breathEffect;

	[SerializeField] private Transform _breathPoint;

	[SerializeField] private BattleBossRing _battleBossRing;
	public BattleBossRing battleBossRing { get { return this._battleBossRing; } set { this._battleBossRing = value; } }
	/// <summary>
	/// HPによって変化するエフェクトの実態
	/// </summary>
	[SerializeField]
	private GameObject[] _stateEffects = null;
	public GameObject[] stateEffects { get { return this._stateEffects; } set { this._stateEffects = value; } }

	/// <summary>
	/// Set by Play and by queued clips. isPlaying and Pause use it.
	/// </summary>
	private string playingMotionName;
	/// <summary>
	/// 一時停止前の使用モーション
	/// </summary>
	private string pauseMotionName;
	/// <summary>
	/// 一時停止前の使用モーションの再生状態
	/// </summary>
	private float pauseMotionTime;

	/// <summary>
	/// One row per AnimationList value: the clip name, a sound label (empty means none) and an
	/// optional effect sequence.
	/// </summary>
	[Serializable]
	public class BossAnimations
	{
		public string animationName;
		public string soundlabelName;
		public BattleEffectSequenceData effectSequenceData;
	}
	/// <summary>
	/// Sized to AnimationList.MAX and indexed by casting AnimationList to int.
	/// </summary>
	[SerializeField] private BossAnimations[] _bossAnimations = new BossAnimations[(int)AnimationList.MAX];
	
	//Fall用
	protected Vector3 _moveStartPosition;
	/// <summary>
	/// _Fall and the attack hooks share these fields, so only one scripted movement can run at a
	/// time.
	/// </summary>
	protected Vector3 _moveEndPosition;
	protected float _moveFrameCount;
	protected float _moveTime;
	
	/// <summary>
	/// アクションデータを格納するパブリック変数
	/// </summary>
	[SerializeField]
	private BattleDemo[] _actionDatas = new BattleDemo[0];

    /// <summary>
    /// データクラス
    /// </summary>
    private BtBossData _Data;
	/// <summary>
	/// Set by SetEnemyHUD. UpdateHUD writes HP into it.
	/// </summary>
	private HUDEnemy _HudEnemy;

	#endregion

	#region プロパティ

	/// <summary>
	/// デモ 契約契約
	/// </summary>
	public DemoData demoDie { get { return this._demoDie; } }

	/// <summary>
	/// デモ 出現出現
	/// </summary>
	public DemoData demoAppear { get { return this._demoAppear; } }

	public BattleDemo demoMallet { get { return this._demoMallet; } }

	/// <summary>
	/// BreathEffect
	/// </summary>
	public GameObject BreathEffect { get { return this._breathEffect; } }

	/// <summary>
	/// 敵のステータスIDデータ
	/// </summary>
	public int bossStatusID
	{
		get
		{
			// Returns 0 until boss data is set.
			if (this._Data != null)
			{
				return this._Data.statusID;
			}
			return 0;
		}
	}

	/// <summary>
	/// ステータス情報の参照
	/// </summary>
	public BtBossData bossBtData
	{
		get
		{
			return this._Data;
		}
	}

	public HUDEnemy hudEnemy
	{
		get
		{
			return this._HudEnemy;
		}
	}

	/// <summary>
	/// ボスの各アクションに対して行うモーションデータ
	/// </summary>
	public BossAnimations[] bossAnimations
	{
		get
		{
			return _bossAnimations;
		}
		set
		{
			_bossAnimations = value;
		}
	}

	/// <summary>
	/// アクションデータ参照
	/// </summary>
	public BattleDemo[] actionDatas
	{
		get
		{
			return this._actionDatas;
		}
	}

	#endregion

	#region サーチ用

	/// <summary>
	/// テクスチャ名の参照
	/// </summary>
	public void SetTextureData(string[] textureNames)
	{
	}

	/// <summary>
	/// アニメーション名の参照
	/// </summary>
	public void SetAnimationData(string[] animNames)
	{
		// Creates the table if it is missing. animNames needs at least AnimationList.MAX entries.
		if (this.bossAnimations == null)
		{
			_bossAnimations = new BossAnimations[(int)AnimationList.MAX];
		}

		for( int i = 0; i < (int)AnimationList.MAX; i ++ )
		{
			Debug.Log(i);
			if (this.bossAnimations[i] == null)
			{
				this.bossAnimations[i] = new BossAnimations();
			}
			this.bossAnimations[i].animationName = animNames[i];
		}
	}

	/// <summary>
	/// サウンド名の参照
	/// </summary>
	public void SetSoundData(string[] soundNames)
	{
		// Unlike SetAnimationData, this does not create the table, so bossAnimations must be
		// non-null. soundNames needs at least MAX entries.
		for( int i = 0; i < (int)AnimationList.MAX; i ++ )
		{
			if (this.bossAnimations[i] == null)
			{
				this.bossAnimations[i] = new BossAnimations();
			}
			this.bossAnimations[i].soundlabelName = soundNames[i];
		}
	}

	/// <summary>
	/// エフェクトシーケンスの参照
	/// </summary>
	public void SetAnimEffectSequence(BattleEffectSequenceData[] effectDatas)
	{
		// Same rule: the table must exist and effectDatas needs at least MAX entries.
		for( int i = 0; i < (int)AnimationList.MAX; i ++ )
		{
			if (this.bossAnimations[i] == null)
			{
				this.bossAnimations[i] = new BossAnimations();
			}
			this.bossAnimations[i].effectSequenceData = effectDatas[i];
		}
	}

	/// <summary>
	/// 呼び出したエフェクトのアタッチポイント
	/// </summary>
	public void SetAttackPoint(int point_num, GameObject prefab) 
	{
		// Bossは１体のみなのでとりあえず１つ作る
		this._attackPoint = new BattleBossAttack[point_num];
		// Only entry 0 is filled, so getAttackPoint works only with fortID 0. point_num must be at
		// least 1.
		this._attackPoint[0] = new BattleBossAttack();
		this._attackPoint[0].pointData = new Transform[5];

		// AttachPoint登録
		for(int i = 0; i < 5; i ++)
		{
			// 矛先位置呼び出し
			foreach( Transform child in prefab.GetComponentsInChildren<Transform>() )
			{
				// Slot i takes a child whose name starts with "AP_" plus i+1 as two digits, so
				// "AP_01" to "AP_05". A later match overwrites an earlier one, and a slot with no
				// match stays null.
				if( child.name.StartsWith(string.Format("AP_{0:D2}",i + 1)) )
				{
					this._attackPoint[0].pointData[i] = child;
				}
			}
		}
	}
	#endregion
}

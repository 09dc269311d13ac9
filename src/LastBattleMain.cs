/*
 * Runs one final boss battle scene from setup to result. The Start coroutine waits for the shared
 * BattleState, attaches this object's enable, disable and check callbacks to each of its
 * last-battle states, loads the boss and stage bundles, builds boss, player, NPCs and cameras, and
 * plays the boss entrance. After that, control moves through those callbacks: leaving the start
 * state enables player-wait, and the per-frame player check moves to win or boss-wait. The flags
 * read from Work.battleData drive the transitions, and requests go out through
 * BattleComController.Send. In the transitions shown, BattleState.Instance.Clear is called before
 * the next state is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastBattleMain : BattleBase
{
	protected override void InitConfig()
	{
		base.InitConfig();
	}

	protected override void EndConfig()
	{
		base.EndConfig();
	}

	/// <summary>
	/// EndConfig runs before base.OnDestroy, which pairs it with the InitConfig call made in Start.
	/// </summary>
	protected override void OnDestroy()
	{
		this.EndConfig();
		base.OnDestroy();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Defers all setup by one frame. Every later step blocks on a condition polled once per frame,
	/// so the battle starts only when each dependency exists.
	/// </summary>
	protected IEnumerator Start()
	{
		yield return null;
		this.InitConfig();
		// The loading icon stays up until load sync finishes, where the matching Remove is called.
		LoadingIcon.Add(this);
		// Every callback registration below dereferences BattleState.Instance, so it must exist
		// before continuing.
		while ((UnityEngine.Object)BattleState.Instance == (UnityEngine.Object)null)
		{
			yield return null;
		}
		// Registering this object as battleManager lets the time-up branches in the check
		// callbacks reach BattleComController through BattleState.
		BattleState.Instance.battleManager = (BattleBase)this;
		BattleState.Instance.Clear();
		// Each state gets an enable/disable pair. For example, disabling the start state runs
		// OnDisableStateStart, which enables player-wait.
		BattleState.Instance.lastBattleStateStart.SetCallback((Action)OnEnableStateStart, (Action)OnDisableStateStart);
		BattleState.Instance.lastBattleStatePlayerWait.SetCallback((Action)OnEnableStatePlayerWait, (Action)OnDisableStatePlayerWait);
		BattleState.Instance.lastBattleStatePlayer.SetCallback((Action)OnEnableStatePlayer, (Action)OnDisableStatePlayer);
		BattleState.Instance.lastBattleStateBossWait.SetCallback((Action)OnEnableStateBossWait, (Action)OnDisableStateBossWait);
		BattleState.Instance.lastBattleStateBoss.SetCallback((Action)OnEnableStateBoss, (Action)OnDisableStateBoss);
		BattleState.Instance.lastBattleStateWin.SetCallback((Action)OnEnableStateWin, (Action)OnDisableStateWin);
		BattleState.Instance.lastBattleStateLose.SetCallback((Action)OnEnableStateLose, (Action)OnDisableStateLose);
		BattleState.Instance.lastBattleStateSyncTurn.SetCallback((Action)OnEnableStateSyncTurn, (Action)OnDisableStateSyncTurn);
		// Attack results are routed by source: the player's own, other players' mobs, and NPCs.
		BattleState.Instance.lastBattleStatePlayer.SetAttackCallback((Action<CommandResult>)OnPlayerAttackRecieve, (Action<CommandResult>)OnMobAttackRecieve, (Action<CommandResult>)OnNPCAttackRecieve);
		BattleState.Instance.lastBattleStatePlayer.SetProtectorCallback((Action<CommandResult>)OnPlayerProtectorRecieve, (Action<CommandResult>)OnMobProtectorRecieve);
		BattleState.Instance.lastBattleStatePlayer.SetCheckUpdateCallback((Action)OnCheckUpdate);
		BattleState.Instance.lastBattleStateBossWait.SetBossActionCallback((Action<CommandResult>)OnBossAttackRecieve);
		BattleState.Instance.lastBattleStateBossWait.SetTurnEndStatusCallback((Action<CommandResult>)OnTurnEndStatusRecieve);
		BattleState.Instance.lastBattleStateWin.SetBattleResultCallback((Action)OnBattleResultRecieve);
		BattleState.Instance.lastBattleStateLose.SetBattleResultCallback((Action)OnBattleResultRecieve);
		BattleState.Instance.lastBattleStateStart.SetCheckUpdateCallback((Action)OnCheckStartUpdate);
		BattleState.Instance.lastBattleStateSyncTurn.SetCheckUpdateCallback((Action)OnCheckSyncTurn);
		BattleState.Instance.battleStateReConnect.SetReConnectCallback((Action)OnReConnectBattle);
		BattleState.Instance.battleStateReConnectPlayer.SetCheckUpdateCallback((Action)OnCheckUpdateReconnectPlayer);
		BattleState.Instance.lastBattleStateStart.enabled = true;
		// Polls until the first boss entry has a non-empty dataPath, because InitBoss loads the
		// boss prefab from that path.
		while (string.IsNullOrEmpty(Work.GetBossData(0).dataPath))
		{
			yield return null;
		}
		Work.battleData.BattleState = BATTLE_STATE.START;
		ResourceManager resMgr = SingletonMonoBehaviour<ResourceManager>.Instance;
		// Registers the three bundles named by boss and stage data. When LoadAssetBundle returns
		// false, the busy wait is skipped.
		resMgr.RegisterLoadList(Work.bundleInfo[Work.GetBossData(0).kyoshinTexBundleName], null);
		resMgr.RegisterLoadList(Work.bundleInfo[Work.battleData.stageBundleName], null);
		resMgr.RegisterLoadList(Work.bundleInfo[Work.GetBossData(0).kyoshinBundleName], null);
		if (resMgr.LoadAssetBundle())
		{
			while (resMgr.isBusy)
			{
				yield return null;
			}
		}
		// The additive stage load is not awaited directly. The loop below keeps searching for the
		// BattleMap it brings in.
		Application.LoadLevelAdditiveAsync(Work.battleData.stageSceneName);
		while ((UnityEngine.Object)this.sBattleMap == (UnityEngine.Object)null)
		{
			this.sBattleMap = (BattleMap)UnityEngine.Object.FindObjectOfType(typeof(BattleMap));
			yield return null;
		}
		this.sBattleMap.SetFogParam();
		// Fort index 0 supplies the player's start point and the camera parameters below, so the
		// map needs at least one fort.
		this._battleForts = this.sBattleMap.Forts;
		this.m_sceneRoot = SceneManager.sceneObject.transform;
		this.InitBoss();
		this.InitPlayer(this._boss, this._battleForts[0].startPoint.position);
		this.InitNPC();
		// FindIndex returns -1 when no player is left in START. Waiting while 0 <= index therefore
		// blocks as long as at least one player is still starting.
		while (0 <= Work.playerList.FindIndex((BtPlayerData i) => i.state == BATTLE_PLAYER_STATE.START))
		{
			yield return null;
		}
		while ((UnityEngine.Object)BattleCamera.Instance == (UnityEngine.Object)null)
		{
			yield return null;
		}
		// A skybox is optional and is applied only when the map provides one.
		if ((bool)(UnityEngine.Object)this.sBattleMap.skybox)
		{
			BattleCamera.Instance.ChangeSkyBox(this.sBattleMap.skybox);
		}
		BattleCamera.Instance.DefaultCamera.SetBasePoint(this._player.trans);
		BattleCamera.Instance.CommandCamera.SetBasePoint(this._player.trans);
		BattleCamera.Instance.StickyCamera.SetPlayer(this._player);
		BattleCamera.Instance.BossCamera.SetBoss(this._boss);
		BattleCamera.Instance.DefaultCamera.SetParam(this._battleForts[0].cameraParam);
		BattleCamera.Instance.MovingCamera.SetPlayer(this._player);
		BattleCamera.Instance.MovingCamera.SetBasePoint(this._player.trans);
		BattleCamera.Instance.ChanceCamera.SetPlayer(this._player);
		BattleCamera.Instance.ChanceCommandCamera.SetPlayer(this._player);
		BattleCamera.Instance.PlayerTurnCamera.SetBasePoint(this._player.trans);
		BattleCamera.Instance.PlayerTurnCamera.SetParam(this._battleForts[0].cameraParam);
		RenderSettings.ambientLight = Color.white;
		this._CountTimer = 0f;
		// Polls until the player reports IsSprite before the battle effects, BGM and positioning
		// below.
		while (!this._player.IsSprite())
		{
			yield return null;
		}
		UnityEngine.Object.Destroy(BattleEffect.Create(BATTLE_BOMB_EFFECT.ARMS_CHANGE, Vector3.zero, 0f, Quaternion.identity, 1, true, (Action<GameObject>)null));
		this._startWaitFlag = true;
		this.CallBattleBGM();
		this.CheckEnvironmentEffect();
		// Both pos and BasePoint are set to the first avatar slot, so the player rests at the same
		// place it starts.
		this._player.pos = this._avaterPositions[0];
		this._player.BasePoint = this._avaterPositions[0];
		this._player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
		this._UIMenu.SetVisible(UIMenu.Visiblity.Full);
		this.BattleComController.SetEventCallBack();
		this._UIMenu.SetVisible(UIMenu.Visiblity.Full);
		// Waits for LoadSyncFlag before removing the loading icon and fading in.
		while (!Work.battleData.LoadSyncFlag)
		{
			yield return null;
		}
		UITips.Close(false);
		LoadingIcon.Remove(this);
		ScreenTransition.BlackIn(1f);
		this.CardLock();
		this.CallStartEffect();
		this.UpdateUIMenu(true, true, true, true);
		// Re-enables the start state for the entrance demo. The BossAppear callback disables it,
		// which in turn enables player-wait through OnDisableStateStart.
		BattleState.Instance.lastBattleStateStart.enabled = true;
		// Entry 20 of bossAnimations is used as given. Its sound plays only when the boss exists
		// and the label is non-empty.
		if ((UnityEngine.Object)this._boss != (UnityEngine.Object)null && this._boss.bossAnimations[20].soundlabelName != string.Empty)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName(this._boss.bossAnimations[20].soundlabelName, true, true, null);
		}
		this._UIMenu.SetVisible(UIMenu.Visiblity.ChatOnly);
		this._boss.demoAppear.Play(this._bossEffectPlayer);
		this._boss.BossAppear(this._bossEffectPlayer, delegate(BattleBoss boss_data)
		{
			if ((UnityEngine.Object)this._UIDemoSkipper != (UnityEngine.Object)null)
			{
				this._UIDemoSkipper.Close();
			}
			BattleState.Instance.lastBattleStateStart.enabled = false;
		});
		// Skipping closes the skipper, sends MOVIE_SKIP with an empty payload and runs
		// EntryDemoSkip.
		this._UIDemoSkipper = UIDemoSkipper.Create(delegate
		{
			if ((UnityEngine.Object)this._UIDemoSkipper != (UnityEngine.Object)null)
			{
				this._UIDemoSkipper.Close();
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			this.BattleComController.Send(BATTLE_COM_COMMAND.MOVIE_SKIP, dictionary);
			this.EntryDemoSkip();
		}, null);
		this._boss.SetState();
		// isStart gates both player check callbacks, so no turn logic runs before the entrance has
		// been set up.
		this.isStart = true;
	}

	private void OnEnableStateStart()
	{
	}

	private void OnDisableStateStart()
	{
		this.CallCommandList();
		BattleState.Instance.lastBattleStatePlayerWait.enabled = true;
	}

	private void OnEnableStatePlayerWait()
	{
		// The player and every mob get up, using the boss's kind.
		this._player.CallGetUp(this._boss.bossBtData.kind);
		foreach (BattlePlayerMob mob in this._playerMobs)
		{
			mob.CallGetUp(this._boss.bossBtData.kind);
		}
	}

	private void OnDisableStatePlayerWait()
	{
	}

	/// <summary>
	/// After turn 1, any earlier result panel is destroyed and a turn-end panel is shown. Enabling
	/// the player and refreshing the menu then wait for that panel's callback. On turn 1 or below,
	/// they happen at once.
	/// </summary>
	private void OnEnableStatePlayer()
	{
		this.SetNpcInterval();
		if (Work.myPlayer.turn > 1)
		{
			if ((UnityEngine.Object)this.m_BattleResult != (UnityEngine.Object)null)
			{
				UnityEngine.Object.DestroyObject(this.m_BattleResult.gameObject);
			}
			this.m_BattleResult = BattleResult.CreateTurnEnd(delegate
			{
				this.enablePlayer();
				this.UpdateUIMenu(true, true, true, false);
			});
		}
		else
		{
			this.enablePlayer();
			this.UpdateUIMenu(true, true, true, false);
		}
	}

	/// <summary>
	/// Locks the battle and resets the turn flags, so the next player turn starts with win, lose
	/// and time-up cleared.
	/// </summary>
	private void OnDisableStatePlayer()
	{
		this._battleLock = true;
		this._battleTurnFlags.Init();
	}

	private void OnEnableStateBossWait()
	{
		this.ChangeAvaterDepth(true);
		Work.battleData.BattleState = BATTLE_STATE.BOSS_TURN_WAIT;
	}

	private void OnDisableStateBossWait()
	{
	}

	private void OnEnableStateBoss()
	{
		this._boss.SetState();
		this.UpdatePlayersState();
		this.CallBossAction();
	}

	private void OnDisableStateBoss()
	{
	}

	/// <summary>
	/// Win sequence: closes the escape popup, clears abnormal states, plays the conquest effect and
	/// the boss death demo, and clears both hands. The result request is sent only after the death
	/// demo ends and the success effect finishes.
	/// </summary>
	private void OnEnableStateWin()
	{
		Work.battleData.phase = BATTLE_PHASE.UNKNOWN;
		UIEscapePopup.Close();
		this.ChangeAvaterDepth(true);
		this._player.ClearAbnomality();
		foreach (BattlePlayerMob mob in this._playerMobs)
		{
			mob.ClearAbnomality();
		}
		this._UIMenu.SetVisible(UIMenu.Visiblity.ChatOnly);
		// Entry 19 of bossAnimations is used as given, and its sound is skipped when the label is
		// empty.
		if (this._boss.bossAnimations[19].soundlabelName != string.Empty)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName(this._boss.bossAnimations[19].soundlabelName, true, true, null);
		}
		// Kept in a local so the skip handler can destroy the conquest effect at once.
		LWFEffect bossConquest = LWFEffect.Create("Effect/EffBossConquestLast", this, delegate
		{
			ScreenTransition.BlackIn(0f);
		});
		Work.result.battleEndFlag = true;
		this._boss.demoDie.Play(this._bossEffectPlayer);
		this._boss.Die(this._bossEffectPlayer, delegate(BattleBoss boss_data)
		{
			if ((UnityEngine.Object)this._UIDemoSkipper != (UnityEngine.Object)null)
			{
				this._UIDemoSkipper.Close();
			}
			LWFEffect.Create("Effect/EffBattleSuccess", this, delegate
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// vd_state is sent back as battle_status with the result request.
				dictionary.Add("battle_status", Work.battleData.vd_state);
				this.BattleComController.Send(BATTLE_COM_COMMAND.GET_RESULT, dictionary);
			});
		});
		this._UIDemoSkipper = UIDemoSkipper.Create(delegate
		{
			if ((UnityEngine.Object)this._UIDemoSkipper != (UnityEngine.Object)null)
			{
				this._UIDemoSkipper.Close();
			}
			// Skipping destroys the conquest effect immediately instead of waiting for its end
			// callback, then runs DieDemoSkip.
			bossConquest.Destroy(0f);
			this.DieDemoSkip();
		}, null);
		Work.battleData.BattleState = BATTLE_STATE.BOSS_DEFEAT;
		Work.handAttack.Clear(true);
		Work.handEnchant.Clear(true);
		this._player._PlayerWin();
		foreach (BattlePlayerMob mob in this._playerMobs)
		{
			mob._PlayerWin();
		}
	}

	private void OnDisableStateWin()
	{
	}

	private void OnEnableStateLose()
	{
		Work.battleData.phase = BATTLE_PHASE.UNKNOWN;
		UIEscapePopup.Close();
		this.ChangeAvaterDepth(true);
		// The failure effect's completion sends GET_RESULT with vd_state. A separate end event
		// destroys the effect after mStateCutinLifeTime.
		this.m_lwf_eff = LWFEffect.Create("Effect/EffBattleFailure", this, delegate
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("battle_status", Work.battleData.vd_state);
			this.BattleComController.Send(BATTLE_COM_COMMAND.GET_RESULT, dictionary);
		});
		this.m_lwf_eff.AddEndEvent(this, delegate
		{
			this.m_lwf_eff.Destroy(this.mStateCutinLifeTime);
		});
		UnityEngine.Object.Destroy(this._UIDeck);
	}

	private void OnDisableStateLose()
	{
	}

	/// <summary>
	/// The loading icon shows for as long as the turn sync state is active.
	/// </summary>
	private void OnEnableStateSyncTurn()
	{
		LoadingIcon.Add(this);
	}

	private void OnDisableStateSyncTurn()
	{
		LoadingIcon.Remove(this);
		// Resetting TurnSyncFlag on exit makes the next sync wait for a fresh flag rather than
		// pass at once.
		Work.battleData.TurnSyncFlag = false;
	}

	/// <summary>
	/// Per-frame check for the player turn, active only after isStart is set and while connected.
	/// vd_state 2 sets the win flag, vd_state 3 sets the lose flag, and a non-positive
	/// AttackIntervalTime sets time-up. Each of these locks the cards.
	/// </summary>
	private void OnCheckUpdate()
	{
		if (this.isStart)
		{
			if (this.BattleComController.IsConnect())
			{
				if (Work.battleData.vd_state == 2)
				{
					this._battleTurnFlags.battleWin = true;
					this.CardLock();
				}
				if (Work.battleData.vd_state == 3)
				{
					this._battleTurnFlags.battleLose = true;
					this.CardLock();
				}
				if (Work.battleData.AttackIntervalTime <= 0f)
				{
					this._battleTurnFlags.playerTurnTimeUp = true;
					this.CardLock();
				}
				// The NPC and auto-attack timers count down only while none of win, boss-down,
				// time-up or the battle lock is set.
				if (!this._battleTurnFlags.battleWin && !this._battleTurnFlags.bossDown && !this._battleTurnFlags.playerTurnTimeUp && !this._battleLock)
				{
					this._npcCommandInterval -= Time.deltaTime;
					if (this._playerAutoFlag)
					{
						this._playerAutoTimer -= Time.deltaTime;
					}
				}
				// When the interval reaches 0, one USE_NPC is sent and SetNpcInterval refills it.
				// For example, an interval of 2 seconds gives one request about every 120 frames
				// at 60 fps.
				if (this._npcCommandInterval <= 0f)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					this.BattleComController.Send(BATTLE_COM_COMMAND.USE_NPC, dictionary);
					this.SetNpcInterval();
				}
				// Auto attack fires only while the player is alive.
				if (this._playerAutoFlag && this._playerAutoTimer <= 0f && Work.myPlayer.life > 0)
				{
					this.callPlayerAutoAttack();
				}
				// The state changes only once CheckPlayersAction passes and no player attack is
				// running. Win is checked before time-up, and the lose flag causes no change here.
				if (this.CheckPlayersAction() && !this._playerAttackingFlag)
				{
					if (this._battleTurnFlags.battleWin)
					{
						BattleState.Instance.Clear();
						BattleState.Instance.lastBattleStateWin.enabled = true;
					}
					else if (this._battleTurnFlags.playerTurnTimeUp)
					{
						Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
						// Time-up sends SET_TURN_END with an empty payload, then moves to
						// boss-wait.
						BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, dictionary2);
						BattleState.Instance.Clear();
						BattleState.Instance.lastBattleStateBossWait.enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reconnect version of OnCheckUpdate. Its USE_NPC carries parts_id from
	/// _target_boss_attack_parts, and the state change waits on Work.battleData.LastAttackFlag
	/// instead of _playerAttackingFlag.
	/// </summary>
	private void OnCheckUpdateReconnectPlayer()
	{
		if (this.isStart)
		{
			if (this.BattleComController.IsConnect())
			{
				if (Work.battleData.vd_state == 2)
				{
					this._battleTurnFlags.battleWin = true;
					this.CardLock();
				}
				if (Work.battleData.vd_state == 3)
				{
					this._battleTurnFlags.battleLose = true;
					this.CardLock();
				}
				if (Work.battleData.AttackIntervalTime <= 0f)
				{
					this._battleTurnFlags.playerTurnTimeUp = true;
					this.CardLock();
				}
				if (!this._battleTurnFlags.battleWin && !this._battleTurnFlags.bossDown && !this._battleTurnFlags.playerTurnTimeUp && !this._battleLock)
				{
					this._npcCommandInterval -= Time.deltaTime;
					if (this._playerAutoFlag)
					{
						this._playerAutoTimer -= Time.deltaTime;
					}
				}
				if (this._npcCommandInterval <= 0f)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["parts_id"] = this._target_boss_attack_parts;
					this.BattleComController.Send(BATTLE_COM_COMMAND.USE_NPC, dictionary);
					this.SetNpcInterval();
				}
				if (this.CheckPlayersAction() && !Work.battleData.LastAttackFlag)
				{
					if (this._battleTurnFlags.battleWin)
					{
						BattleState.Instance.Clear();
						BattleState.Instance.lastBattleStateWin.enabled = true;
					}
					else if (this._battleTurnFlags.playerTurnTimeUp)
					{
						Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
						BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, dictionary2);
						BattleState.Instance.Clear();
						BattleState.Instance.lastBattleStateBossWait.enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Flattens boss_action_list into Work.battleData.BossActionData. Each boss_action child gets
	/// its parent's boss_status_id, so two lists with 3 and 1 actions add 4 entries. Lists without
	/// boss_action add nothing. A full Work.Import runs only when a non-empty boss section is
	/// present, while battle status is imported every time.
	/// </summary>
	private void OnBossAttackRecieve(CommandResult result)
	{
		this.AvaterFall();
		CommandResult[] children = result.GetChildren("boss_action_list");
		foreach (CommandResult commandResult in children)
		{
			int bossStatusId = commandResult.GetInt("boss_status_id", 0);
			CommandResult[] children2 = commandResult.GetChildren("boss_action");
			if (children2 != null)
			{
				CommandResult[] array = children2;
				foreach (CommandResult resultData in array)
				{
					BossActionData bossActionData = new BossActionData();
					bossActionData.bossStatusID = bossStatusId;
					bossActionData.resultData = resultData;
					Work.battleData.BossActionData.Add(bossActionData);
				}
			}
		}
		CommandResult[] children3 = result.GetChildren("boss");
		if (children3 != null && children3.Length > 0)
		{
			Work.Import(result, null);
		}
		Work.battleData.ImportStatus(result.GetChild("battle"));
	}

	/// <summary>
	/// Applies turn-end buffs to the player's life, clamped at 0. With life 100, damage 30 and
	/// recovery 10, life becomes 80; with damage 120 and no recovery, it becomes 0. A missing key
	/// leaves its value at 0.
	/// </summary>
	private void OnTurnEndStatusRecieve(CommandResult result)
	{
		CommandResult child = result.GetChild("turn_end_status");
		if (child != null)
		{
			this._player.ImportTurnEndStatus(child, (Action)null);
			int damageHp = 0;
			int recoveryHp = 0;
			child.TryGetInt("buff_damage_hp", ref damageHp);
			child.TryGetInt("buff_recovery_hp", ref recoveryHp);
			Work.myPlayer.SetLife(Math.Max(0, Work.myPlayer.life - damageHp + recoveryHp));
			this._UIMenu.UpdateUserLife();
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// GET_BOSS_ATTACK is requested whether or not turn_end_status was present.
		this.BattleComController.Send(BATTLE_COM_COMMAND.GET_BOSS_ATTACK, dictionary);
	}

	/// <summary>
	/// Shared by the win and lose states. The null check ensures at most one result panel. Closing
	/// it fades out, queues a refresh of mypage.all and loads MainMenu.
	/// </summary>
	protected override void OnBattleResultRecieve()
	{
		if ((UnityEngine.Object)this.m_BattleResult == (UnityEngine.Object)null)
		{
			this._UIMenu.SetVisible(UIMenu.Visiblity.Invisible);
			this.m_BattleResult = BattleResult.Create(delegate
			{
				ScreenTransition.BlackOut(0f);
				GameManager.refreshList.Add("mypage.all");
				SceneManager.Load("MainMenu");
				UITips.Open(UITips.Category.Battle);
			});
		}
	}

	/// <summary>
	/// Once TurnSyncFlag is set, the states are cleared. Until then, SYNC_TURN_START is resent each
	/// time the accumulator reaches _startWaitIntervalMax. For a max of 1 second, that is about
	/// every 60 frames at 60 fps. The accumulator resets to 0, dropping any excess.
	/// </summary>
	private void OnCheckSyncTurn()
	{
		if (Work.battleData.TurnSyncFlag)
		{
			BattleState.Instance.Clear();
		}
		else
		{
			this._startWaitInterval += Time.deltaTime;
			if (this._startWaitInterval >= this._startWaitIntervalMax)
			{
				this._startWaitInterval = 0f;
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("turn_start", true);
				this.BattleComController.Send(BATTLE_COM_COMMAND.SYNC_TURN_START, dictionary);
			}
		}
	}

	public override void ChangeBossStateFall()
	{
		BattleState.Instance.lastBattleStateBoss.enabled = false;
	}

	private void OnReConnectBattle()
	{
		this.ReConnect();
	}

	/// <summary>
	/// Rebuilds a playable state after reconnecting. It skips the entrance demo if it is still
	/// running, resets locks and flags, stops boss demo actions (ignoring null entries), idles the
	/// boss and re-places the player. A dead player gets a message instead of the reconnect-player
	/// state. The check callbacks wait on isStart, which is set only after the 3-second wait.
	/// </summary>
	private void ReConnect()
	{
		if (BattleState.Instance.lastBattleStateStart.enabled)
		{
			if ((UnityEngine.Object)this._UIDemoSkipper != (UnityEngine.Object)null)
			{
				this._UIDemoSkipper.Close();
			}
			this.EntryDemoSkip();
		}
		this._CountTimer = 0f;
		this.CheckEnvironmentEffect();
		this.UpdateUIMenu(true, true, true, true);
		this._UIMenu.disableButton = false;
		this._battleLock = false;
		BattleState.Instance.Clear();
		BattleState.Instance.lockFlag = false;
		this._ReviveCommandFlag = false;
		this.CallBattleBGM();
		foreach (BattleDemo actionData in this._boss.actionDatas)
		{
			if ((UnityEngine.Object)actionData != (UnityEngine.Object)null)
			{
				actionData.Stop();
			}
		}
		this._boss.Idle(null, null);
		this.AvaterFall();
		this._player.pos = this._avaterPositions[0];
		this._player.BasePoint = this._avaterPositions[0];
		this._player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
		this._idleType = 0;
		if (Work.myPlayer.life <= 0)
		{
			if ((UnityEngine.Object)this.m_intrusionMessage != (UnityEngine.Object)null)
			{
				UnityEngine.Object.Destroy(this.m_intrusionMessage.gameObject);
			}
			// On confirm, a boss with 0 or less HP sends the player to MainMenu. Otherwise the
			// escape command flow runs.
			this.m_lock = MessagePopup.Check(Lang.Get(Lang.Battle.BattleAlreadyFinish), delegate
			{
				if (Work.GetBossData(0).hp <= 0)
				{
					ScreenTransition.BlackOut(0f);
					SceneManager.Load("MainMenu");
					UITips.Open(UITips.Category.Battle);
				}
				else
				{
					this.EscapeCommandSelect();
				}
			}, null, false, true);
		}
		else
		{
			BattleState.Instance.battleStateReConnectPlayer.enabled = true;
		}
		this._boss.SetState();
		BattleGeneralWait.Create(3f, delegate
		{
			this.enableReconnectPlayer();
			ScreenTransition.BlackIn(1f);
			this.isStart = true;
		});
	}

	/// <summary>
	/// Loads the boss prefab through ResourceManager. The callback instantiates it, parents it
	/// under this object, builds its effect player and passes in the boss data captured here. _boss
	/// and _bossEffectPlayer are assigned only inside that callback.
	/// </summary>
	private void InitBoss()
	{
		BtBossData tmp_btboss_data = Work.GetBossData(0);
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(tmp_btboss_data.dataPath, delegate(UnityEngine.Object obj)
		{
			this._bossObject = (UnityEngine.Object.Instantiate(obj) as GameObject);
			this._bossEffectPlayer = BattleEffectSequencePlayer.Create(this._bossObject, null, null);
			this._bossObject.transform.parent = base.gameObject.transform;
			this._boss = this._bossObject.GetComponent<BattleBoss>();
			this._boss.SetCoordinator(this);
			this._boss.SetBtBossData(tmp_btboss_data);
			this._boss.SetPattern((Func<string, Texture>)null);
		}, typeof(GameObject), true);
	}

	/// <summary>
	/// Unlocks the battle, but unlocks the cards only for a living player, then changes the boss
	/// state.
	/// </summary>
	protected override void ChangePlayerTurnEnd()
	{
		this._battleLock = false;
		if (Work.myPlayer.life > 0)
		{
			this.CardUnLock(false);
		}
		this.bossStateChange();
	}

	/// <summary>
	/// The final battle always plays the bgm_battle_final track by name.
	/// </summary>
	protected override void CallBattleBGM()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_final", true, false, null);
	}
}

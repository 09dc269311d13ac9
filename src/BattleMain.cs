/*
 * Runs one boss battle scene, from loading to result. Start waits for the shared BattleState
 * singleton and gives each battle state an enable/disable handler pair plus the server-reply
 * callbacks. It then loads bundles and the stage scene, builds the boss, player, allies and
 * cameras, and plays or skips the entry demo. States change by calling
 * BattleState.Instance.Clear() and then enabling one state, so a state's disable handler often
 * starts the next step. Per-frame check callbacks turn server-synced values in Work into
 * _battleTurnFlags and drive the NPC and auto-attack timers. isStart keeps those checks idle until
 * setup or reconnect finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BattleMain : BattleBase
{
    public BattleMain()
    {
    }
    #region method

    /// <summary>
    /// Subscribes OnPartsBreakDemoEvent only when a parts-break demo exists. That subscription is
    /// what later delivers the demo's "end" event to partsBreakEnd or VitalBreakEnd; when the demo
    /// is null, callers run those endings directly instead.
    /// </summary>
    protected override void InitConfig()
    {
        base.InitConfig();
        if (_partsBreakDemo != null)
        {
            _partsBreakDemo.eventCallback += OnPartsBreakDemoEvent;
        }
    }

    protected override void EndConfig()
    {
        base.EndConfig();
    }

    /// <summary>
    /// EndConfig runs before the base teardown, so the config cleanup happens while the base object
    /// is still intact.
    /// </summary>
    protected override void OnDestroy()
    {
        EndConfig();
        base.OnDestroy();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so every yield below waits one frame. The
    /// first yield puts InitConfig one frame after Awake, and setup then advances step by step as
    /// its prerequisites appear.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;
        InitConfig();
        // The loading icon stays registered until LoadSyncFlag is set and the screen fades in
        // further down.
        LoadingIcon.Add(this);
        while (BattleState.Instance == null)
        {
            yield return null;
        }
        BattleState.Instance.battleManager = this;
        // Clear runs before any callback is registered, so handlers set on an earlier visit to the
        // singleton never fire against this battle manager.
        BattleState.Instance.Clear();
        BattleState.Instance.battleStateStart.SetCallback(OnEnableStateStart, OnDisableStateStart);
        BattleState.Instance.battleStatePlayerWait.SetCallback(OnEnableStatePlayerWait, OnDisableStatePlayerWait);
        BattleState.Instance.battleStatePlayer.SetCallback(OnEnableStatePlayer, OnDisableStatePlayer);
        BattleState.Instance.battleStateBossWait.SetCallback(OnEnableStateBossWait, OnDisableStateBossWait);
        BattleState.Instance.battleStateBoss.SetCallback(OnEnableStateBoss, OnDisableStateBoss);
        BattleState.Instance.battleStateWin.SetCallback(OnEnableStateWin, OnDisableStateWin);
        BattleState.Instance.battleStateLose.SetCallback(OnEnableStateLose, OnDisableStateLose);
        BattleState.Instance.battleStateInterval.SetCallback(OnEnableInterval, OnDisableInterval);
        BattleState.Instance.battleStatePlayerChanceWait.SetCallback(OnEnableStatePlayerChanceWait, OnDisableStatePlayerChanceWait);
        BattleState.Instance.battleStatePlayerChance.SetCallback(OnEnableStatePlayerChance, OnDisableStatePlayerChance);
        BattleState.Instance.battleStatePlayerChanceEnd.SetCallback(OnEnableStatePlayerChanceEnd, OnDisableStatePlayerChanceEnd);
        BattleState.Instance.battleStatePlayerChanceWeapon.SetCallback(OnEnableStatePlayerChanceWeapon, OnDisableStatePlayerChanceWeapon);
        BattleState.Instance.battleStateReConnect.SetCallback(OnEnableStateReConnect, OnDisableStateReConnect);
        BattleState.Instance.battleStateReConnectPlayer.SetCallback(OnEnableStateReConnectPlayer, OnDisableStateReConnectPlayer);
        BattleState.Instance.battleStateSyncTurn.SetCallback(OnEnableStateSyncTurn, OnDisableStateSyncTurn);
        // The revive and retire handlers go on the six states in which another player can be
        // revived or can leave mid-battle. Start, Win, Lose and Interval do not get them.
        BattleState.Instance.battleStatePlayer.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        BattleState.Instance.battleStatePlayerWait.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        BattleState.Instance.battleStateBossWait.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        BattleState.Instance.battleStatePlayerChanceWait.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        BattleState.Instance.battleStatePlayerChance.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        BattleState.Instance.battleStatePlayerChanceWeapon.SetReviveCallback(OnPlayerRevive, OnRetireRecieve);
        // The normal player state and the chance state share the attack and protector handlers.
        // Their per-frame checks differ: OnCheckUpdate for a normal turn, OnCheckChanceUpdate
        // while the boss is down.
        BattleState.Instance.battleStatePlayer.SetAttackCallback(OnPlayerAttackRecieve, OnMobAttackRecieve, OnNPCAttackRecieve);
        BattleState.Instance.battleStatePlayer.SetProtectorCallback(OnPlayerProtectorRecieve, OnMobProtectorRecieve);
        BattleState.Instance.battleStatePlayer.SetCheckUpdateCallback(OnCheckUpdate);
        BattleState.Instance.battleStatePlayerChance.SetAttackCallback(OnPlayerAttackRecieve, OnMobAttackRecieve, OnNPCAttackRecieve);
        BattleState.Instance.battleStatePlayerChance.SetProtectorCallback(OnPlayerProtectorRecieve, OnMobProtectorRecieve);
        BattleState.Instance.battleStatePlayerChance.SetCheckUpdateCallback(OnCheckChanceUpdate);
        BattleState.Instance.battleStatePlayerChance.SetTutorialTensionCallback(OnTutorialTension);
        BattleState.Instance.battleStateBossWait.SetBossActionCallback(OnBossAttackRecieve);
        BattleState.Instance.battleStateLose.SetBattleResultCallback(OnBattleResultRecieve);
        BattleState.Instance.battleStateWin.SetBattleResultCallback(OnBattleResultRecieve);
        BattleState.Instance.battleStateInterval.SetChangeBossCallback(OnChangeBossRecieve);
        BattleState.Instance.battleStateBossWait.SetWeaponResultCallback(OnWeaponResultRecieve);
        BattleState.Instance.battleStateBossWait.SetTurnEndStatusCallback(OnTurnEndStatusRecieve);
        BattleState.Instance.battleStatePlayerChanceWeapon.SetWeaponResultCallback(OnAttackWeaponResultRecieve);
        BattleState.Instance.battleStateReConnect.SetReConnectCallback(OnReConnectBattle);
        BattleState.Instance.battleStateReConnectPlayer.SetCheckUpdateCallback(OnCheckUpdateReconnectPlayer);
        BattleState.Instance.battleStateStart.SetCheckUpdateCallback(OnCheckStartUpdate);
        BattleState.Instance.battleStateSyncTurn.SetCheckUpdateCallback(OnCheckSyncTurn);
        // battleStateStart is the first state enabled. Its disable handler, OnDisableStateStart,
        // moves the battle to PlayerWait, so the line that later disables it is what starts the
        // first player turn.
        BattleState.Instance.battleStateStart.enabled = true;

        // Boss 0's dataPath and bundle names are needed by the bundle loads below and by InitBoss,
        // so setup cannot go on until the server data fills them in.
        while (string.IsNullOrEmpty(Work.GetBossData(0).dataPath))
        {
            yield return null;
        }

        Work.battleData.BattleState = BATTLE_STATE.START;

        var resMgr = SingletonMonoBehaviour<ResourceManager>.Instance;

        // Three bundles are queued: boss texture, stage, and boss body. The busy-wait runs only
        // when LoadAssetBundle returns true; on false the code goes straight on to load the scene.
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

        // The async scene load is not awaited directly. The loop below polls each frame for the
        // BattleMap that the loaded stage provides.
        Application.LoadLevelAdditiveAsync(Work.battleData.stageSceneName);

        while (sBattleMap == null)
        {
            sBattleMap = FindObjectOfType(typeof(BattleMap)) as BattleMap;
            yield return null;
        }
        sBattleMap.SetFogParam();
        // _battleForts[0] is the fort used for the player start point, camera parameters and
        // miniboss placement.
        _battleForts = sBattleMap.Forts;
        m_sceneRoot = SceneManager.sceneObject.transform;

        // In the final round, InitBoss sets _boss inside an asynchronous resource-load callback,
        // so the loop waits for it. In other rounds _boss is set at once.
        InitBoss();
        while (_boss == null)
        {
            yield return null;
        }

        InitPlayer(_boss, _battleForts[0].startPoint.position);
        InitNPC();

        // FindIndex returns -1 when no player is still in the START state, so this waits until
        // every entry in Work.playerList has moved past START.
        while (0 <= Work.playerList.FindIndex((BtPlayerData i) => { return (i.state == BATTLE_PLAYER_STATE.START); }))
        {
            yield return null;
        }

        while (BattleCamera.Instance == null)
        {
            yield return null;
        }

        var battle_map = sBattleMap;
        if (battle_map.skybox)
        {
            BattleCamera.Instance.ChangeSkyBox(battle_map.skybox);
        }
        // Every camera is pointed at the local player or the boss. The default and player-turn
        // cameras take their parameters from the first fort.
        BattleCamera.Instance.DefaultCamera.SetBasePoint(_player.trans);
        BattleCamera.Instance.CommandCamera.SetBasePoint(_player.trans);
        BattleCamera.Instance.StickyCamera.SetPlayer(_player);
        BattleCamera.Instance.BossCamera.SetBoss(_boss);
        BattleCamera.Instance.DefaultCamera.SetParam(_battleForts[0].cameraParam);
        BattleCamera.Instance.MovingCamera.SetPlayer(_player);
        BattleCamera.Instance.MovingCamera.SetBasePoint(_player.trans);
        BattleCamera.Instance.ChanceCamera.SetPlayer(_player);
        BattleCamera.Instance.ChanceCommandCamera.SetPlayer(_player);

        BattleCamera.Instance.PlayerTurnCamera.SetBasePoint(_player.trans);
        BattleCamera.Instance.PlayerTurnCamera.SetParam(_battleForts[0].cameraParam);

        RenderSettings.ambientLight = Color.white;
        _CountTimer = 0.0f;

        // The player's sprite must be ready before the scene is shown. The loop over allies yields
        // one frame for each ally whose sprite is not ready yet.
        while (_player.IsSprite() == false)
        {
            yield return null;
        }

        foreach (var mob_data in _playerMobs)
        {
            if (mob_data.IsSprite() == false)
            {
                yield return null;
            }
        }

        Destroy(BattleEffect.Create(BATTLE_BOMB_EFFECT.ARMS_CHANGE, new Vector3(0.0f, 0.0f, 0.0f), 0.0f, Quaternion.identity, 1, true, null));
        // _startWaitFlag is set only after all avatars and effects are prepared.
        _startWaitFlag = true;
        CheckEnvironmentEffect();

        // The local player starts at avatar slot 0 in the NORMAL state. Unless
        // Work.myPlayer.phaseStatus is 2, the player is shrunk to zero scale and stays invisible.
        _player.pos = _avaterPositions[0];
        _player.BasePoint = _avaterPositions[0];
        _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
        if (Work.myPlayer.phaseStatus != 2)
        {
            _player.trans.localScale = new Vector3(0, 0, 0);
        }
        _UIMenu.SetVisible(UIMenu.Visiblity.Full);
        CardLock();
        BattleComController.SetEventCallBack();
        // LoadSyncFlag comes from server sync. Only after it is set are the tips and loading icon
        // removed and the screen faded in.
        while (Work.battleData.LoadSyncFlag == false)
        {
            yield return null;
        }

        UITips.Close(false);
        LoadingIcon.Remove(this);
        ScreenTransition.BlackIn(1.0f);

        //開始時のイベントがあれば演出
        CallStartEffect();

        UpdateUIMenu(true, true, true, true);

        // If boss 0 is already below max HP or the player's turn is above 1, the entry demo is
        // skipped. Disabling the start state right away runs OnDisableStateStart, which starts
        // PlayerWait.
        if (Work.GetBossData(0).hp < Work.GetBossData(0).hpMax || Work.myPlayer.turn > 1)
        {
            BattleState.Instance.battleStateStart.enabled = false;
            CallBattleBGM();
            CallGetUpBGM();
        }
        else
        {
            //スキップ可能
            SoundManager.Instance.Bgm.PlayWithName("bgm_battle_entry_00");
            // The boss's appearance sound plays only when animation slot 20 exists and has a
            // non-empty sound label.
            if (_boss != null && _boss.bossAnimations[20] != null && _boss.bossAnimations[20].soundlabelName != string.Empty)
            {
                SoundManager.Instance.Se.PlayWithName(_boss.bossAnimations[20].soundlabelName);
            }

            _UIMenu.SetVisible(UIMenu.Visiblity.ChatOnly);
            _boss.demoAppear.Play(_bossEffectPlayer);
            // When the appearance demo finishes, the callback closes any skip button and disables
            // the start state, which hands control to PlayerWait.
            _boss.BossAppear(_bossEffectPlayer, (BattleBoss boss_data) =>
            {
                if (_UIDemoSkipper != null)
                {
                    _UIDemoSkipper.Close();
                }
                BattleState.Instance.battleStateStart.enabled = false;
                CallBattleBGM();
            });
            // The skip button tells the server with MOVIE_SKIP (empty payload) and then runs
            // EntryDemoSkip locally. Both the skip path and the natural end close the skipper if
            // it still exists.
            _UIDemoSkipper = UIDemoSkipper.Create(() =>
            {
                if (_UIDemoSkipper != null)
                {
                    _UIDemoSkipper.Close();
                }
                _UIMenu.HideNavi();
                var data = new Dictionary<string, object>();
                BattleComController.Send(BATTLE_COM_COMMAND.MOVIE_SKIP, data);

                EntryDemoSkip();
            }, null);
        }

        // Damage that already exists is restored on screen. With postureStatus 2, every climb
        // route shows its break effect and every break reward is counted once. Otherwise only
        // parts below partsID count: for partsID 3, routes point_1 and point_2 light up and the
        // rewards for parts 1 and 2 are added.
        if (Work.GetBossData(0).postureStatus == 2)
        {
            foreach (var climeroute in _boss.climbRoutes)
            {
                climeroute.break_effect.SetActive(true);
            }

            foreach (var reward in Work.battleData.bossBreakReward)
            {
                Work.battleData.SetRewardNum(reward.Rarity, Work.battleData.GetRewardNum(reward.Rarity) + 1);
            }
        }
        else
        {
            for (int parts_idx = 1; parts_idx < Work.GetBossData(0).partsID; parts_idx++)
            {
                var route = _boss.GetClimbRoute(string.Format("point_{0}", parts_idx));
                if (route != null && route.break_effect != null)
                {
                    route.break_effect.SetActive(true);
                }

                var tmp_reward = Work.battleData.bossBreakReward.Find((BtBreakReward j) => { return (j.partsID == parts_idx); });
                if (tmp_reward != null)
                {
                    Work.battleData.SetRewardNum(tmp_reward.Rarity, Work.battleData.GetRewardNum(tmp_reward.Rarity) + 1);
                }
            }
        }

        //初期ボスステート設定
        _boss.SetState();

        // isStart is set last. Until then, every per-frame check callback returns at once.
        isStart = true;
    }


    /// <summary>
    /// プレイヤーターン開始前
    /// </summary>
    private void OnEnableStateStart()
    {
    }

    /// <summary>
    /// Disabling the start state is the trigger for the first turn: the command list is built, then
    /// PlayerWait is enabled.
    /// </summary>
    private void OnDisableStateStart()
    {
        CallCommandList();
        BattleState.Instance.battleStatePlayerWait.enabled = true;
    }

    /// <summary>
    /// The player and every ally play a get-up motion chosen by the boss kind. In tutorial mode the
    /// attack interval is pushed to 35 seconds so that the turn does not time out.
    /// </summary>
    private void OnEnableStatePlayerWait()
    {
        _player.CallGetUp(_boss.bossBtData.kind);
        foreach (var mob_data in _playerMobs)
        {
            mob_data.CallGetUp(_boss.bossBtData.kind);
        }

        //チュートリアル実行時はプレイヤーターンである限り攻撃可能インターバルを極端に伸ばす
        if (Work.battleData.battleTutorialFlag)
        {
            Work.battleData.AttackIntervalTime = 35.0f;
        }
    }

    private void OnDisableStatePlayerWait()
    {
    }

    /// <summary>
    /// Entering the player turn first closes any skill or command camera left from the previous
    /// turn.
    /// </summary>
    private void OnEnableStatePlayer()
    {
        BattleCamera.Instance.UseSkillCamera.ExitCamera();
        BattleCamera.Instance.ChanceCommandCamera.ExitCamera();
        BattleCamera.Instance.CommandCamera.ExitCamera();
        // If both the local player's life and boss 0's HP are at or below zero, the battle is
        // already over. All states are cleared and a popup returns to MainMenu, and the turn never
        // starts.
        if (Work.myPlayer.life <= 0 && Work.GetBossData(0).hp <= 0)
        {
            BattleState.Instance.Clear();
            if (m_intrusionMessage != null)
            {
                Destroy(m_intrusionMessage.gameObject);
            }
            MessagePopup.Check(Lang.Get(Lang.Battle.BattleAlreadyFinish), () =>
            {
                ScreenTransition.BlackOut(0.0f);
                SceneManager.Load("MainMenu");
                UITips.Open(0);
            }, null, false, true);
            return;
        }

        // The NPC timer is reset at the start of every player turn.
        SetNpcInterval();
        // From turn 2 on, and unless this is a reconnect, a turn-end result screen is shown first.
        // Input is re-enabled and the UI refreshed only in its close callback. Any older result
        // object is destroyed first so that two never overlap.
        if (Work.myPlayer.turn > 1 && !Work.battleData.battleReconnectFlag)
        {
            if (m_BattleResult != null)
            {
                DestroyObject(m_BattleResult.gameObject);
            }

            m_BattleResult = BattleResult.CreateTurnEnd(() =>
            {
                enablePlayer();
                UpdateUIMenu(true, true, true, true);
            });
        }
        else
        {
            enablePlayer();
            UpdateUIMenu(true, true, true, true);
        }
    }

    /// <summary>
    /// Leaving the player turn locks input and resets the turn flags, so win, down and time-up
    /// flags from this turn cannot trigger a transition in the next one.
    /// </summary>
    private void OnDisableStatePlayer()
    {
        _battleLock = true;
        _battleTurnFlags.Init();
    }

    /// <summary>
    /// Waiting for the boss unlocks the timer, publishes BOSS_TURN_WAIT, and changes the avatar
    /// depth (true).
    /// </summary>
    private void OnEnableStateBossWait()
    {
        _timerLock = false;
        Work.battleData.BattleState = BATTLE_STATE.BOSS_TURN_WAIT;

        ChangeAvaterDepth(true);
    }

    private void OnDisableStateBossWait()
    {
    }

    /// <summary>
    /// The boss's turn refreshes the boss state and all player states before the boss action
    /// starts.
    /// </summary>
    private void OnEnableStateBoss()
    {
        _boss.SetState();
        UpdatePlayersState();
        CallBossAction();
    }

    private void OnDisableStateBoss()
    {
    }

    private void OnEnableStateWin()
    {
        // Setting the phase to UNKNOWN and closing the escape popup come first, so no further
        // player-phase input is accepted during the win sequence.
        Work.battleData.phase = BATTLE_PHASE.UNKNOWN;
        UIEscapePopup.Close();
        // If an intrusion message is showing, the win is treated as a battle that had already
        // ended. The message is destroyed, a popup sends the player to MainMenu, and the victory
        // sequence is skipped.
        if (m_intrusionMessage != null)
        {
            BattleState.Instance.Clear();
            Destroy(m_intrusionMessage.gameObject);
            MessagePopup.Check(Lang.Get(Lang.Battle.BattleAlreadyFinish), () =>
            {
                ScreenTransition.BlackOut(0.0f);
                SceneManager.Load("MainMenu");
                UITips.Open(0);
            }, null, false, true);
            return;
        }

        // m_lock is destroyed here only when it holds a revive popup. Other lock popups are left
        // alone.
        if (m_lock != null && m_lock.GetComponent<UIRevivePopup>() != null)
        {
            Destroy(m_lock.gameObject);
        }

        ChangeAvaterDepth(true);
        // Status effects are cleared on the player and every ally, and all BGM and the spark loop
        // are stopped before the victory effects start.
        _player.ClearAbnomality();
        foreach (var mob_data in _playerMobs)
        {
            mob_data.ClearAbnomality();
        }
        SoundManager.Instance.Bgm.StopAll();
        SoundManager.Instance.Se.StopWithName("se_eff_spark", -1);
        _UIMenu.SetVisible(UIMenu.Visiblity.ChatOnly);
        // The boss's defeat sound comes from animation slot 19 and plays only if that slot exists
        // and its label is non-empty.
        if (_boss.bossAnimations[19] != null)
        {
            var label_name = _boss.bossAnimations[19].soundlabelName;
            if (label_name != string.Empty)
            {
                SoundManager.Instance.Se.PlayWithName(_boss.bossAnimations[19].soundlabelName);
            }
        }
        var BossConquest = "Effect/EffBossConquest";
        // Boss kind 4 uses the rare conquest effect. Every other kind uses the standard one.
        if (_boss.bossBtData.kind == 4)
        {
            BossConquest = "Effect/EffBossConquestRare";
        }

        var lwf = LWFEffect.Create(BossConquest, this, () =>
        {
            ScreenTransition.BlackIn(0.0f);
        });
        Work.result.battleEndFlag = true;
        _boss.demoDie.Play(_bossEffectPlayer);
        // When the death demo ends on its own, the skip button is closed and GET_RESULT is sent
        // with the current vd_state. The skip path instead destroys the conquest effect at once
        // and calls DieDemoSkip.
        _boss.Die(_bossEffectPlayer, (BattleBoss boss_data) =>
        {
            if (_UIDemoSkipper != null)
            {
                _UIDemoSkipper.Close();
            }
            var data = new Dictionary<string, object>();
            data.Add("battle_status", Work.battleData.vd_state);
            BattleComController.Send(BATTLE_COM_COMMAND.GET_RESULT, data);
        });
        _UIDemoSkipper = UIDemoSkipper.Create(() =>
        {
            if (_UIDemoSkipper != null)
            {
                _UIDemoSkipper.Close();
            }
            lwf.Destroy(0.0f);
            DieDemoSkip();
        }, null);

        Work.battleData.BattleState = BATTLE_STATE.BOSS_DEFEAT;

        // Both hands are cleared and every avatar plays its win motion while the result is
        // requested.
        Work.handAttack.Clear(true);
        Work.handEnchant.Clear(true);

        _player._PlayerWin();

        foreach (var mob_data in _playerMobs)
        {
            mob_data._PlayerWin();
        }
    }

    private void OnDisableStateWin()
    {
    }

    /// <summary>
    /// On defeat, the failure effect's callback requests the result with the current vd_state. A
    /// separate end event destroys the effect after mStateCutinLifeTime, and the deck UI is removed
    /// at once.
    /// </summary>
    private void OnEnableStateLose()
    {
        Work.battleData.phase = BATTLE_PHASE.UNKNOWN;
        m_lwf_eff = LWFEffect.Create("Effect/EffBattleFailure", this, () =>
        {
            var data = new Dictionary<string, object>();
            data.Add("battle_status", Work.battleData.vd_state);
            BattleComController.Send(BATTLE_COM_COMMAND.GET_RESULT, data);
        });
        m_lwf_eff.AddEndEvent(this, () =>
        {
            m_lwf_eff.Destroy(mStateCutinLifeTime);
        });

        Destroy(_UIDeck);
    }

    private void OnDisableStateLose()
    {
    }

    private void OnEnableInterval()
    {
        action_check();

        // Between rounds, each miniboss is hidden with an explosion at its position and the boss
        // data is cleared. When the win effect finishes, GET_BOSS_INFO asks the server for the
        // next boss. The change-boss callback on battleStateInterval then leads to ChangeBoss.
        Work.battleData.phase = BATTLE_PHASE.INTERVAL;
        foreach (var miniboss in _minibossObjects)
        {
            miniboss.SetActive(false);
            BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_DEAD, miniboss.transform.position, 0.02f, Quaternion.identity, 1, true, null);
        }
        Work.ClearBoss();

        LWFEffect.Create("Effect/EffPrebattleWin", this, () =>
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            BattleComController.Send(BATTLE_COM_COMMAND.GET_BOSS_INFO, data);
        });

        // The player switches to MOVE with the win motion so that ChangeBoss can run it to the
        // next position.
        _player.ChangeMotion(AvatarDefine.MotionId.battle_win);
        _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.MOVE);
        foreach (var mob_data in _playerMobs)
        {
            mob_data.ChangeMotion(AvatarDefine.MotionId.battle_win);
        }
    }

    private IEnumerator action_check()
    {
        while ((_player.actionCallback is Action) == false)
        {
            yield return null;
        }
    }

    private void OnDisableInterval()
    {
    }

    /// <summary>
    /// The chance wait state starts the boss-down phase. The same tutorial interval extension as
    /// PlayerWait applies, and PLAYER_TURN_WAIT is published.
    /// </summary>
    private void OnEnableStatePlayerChanceWait()
    {
        //チュートリアル実行時はプレイヤーターンである限り攻撃可能インターバルを極端に伸ばす
        if (Work.battleData.battleTutorialFlag)
        {
            Work.battleData.AttackIntervalTime = 35.0f;
        }

        Work.battleData.BattleState = BATTLE_STATE.PLAYER_TURN_WAIT;
        CallBattleBGM();
        ChangeBossIdleType();
        _UIMenu.ShowNavi(UIMenu.NaviType.fall_c);
        // When the down animation ends, a pending tutorial callback runs once and is cleared.
        // Otherwise the destruct navi is shown and the players jump onto the boss through
        // CoPlayerDownJump.
        _boss.BossDown(_bossEffectPlayer, (BattleBoss boss_data) =>
        {
            if (m_tutorialDownCallback is Action)
            {
                m_tutorialDownCallback();
                m_tutorialDownCallback = null;
            }
            else
            {
                _UIMenu.ShowNavi(UIMenu.NaviType.destruct_a);
                StartCoroutine(CoPlayerDownJump());
            }
        });
    }

    private void OnDisableStatePlayerChanceWait()
    {
    }

    /// <summary>
    /// The chance turn unlocks cards, input and timer, and publishes PLAYER_TURN. The deck is
    /// synced to the current command-log tension, so the card locks match the tension.
    /// </summary>
    private void OnEnableStatePlayerChance()
    {
        CardUnLock(false);
        _battleLock = false;
        _timerLock = false;

        Work.battleData.BattleState = BATTLE_STATE.PLAYER_TURN;
        _UIDeck.SetDeckCardTension(Work.commandLog.tension);
        _UIDeck.UpdateDeckCardLock();

        BattleCamera.Instance.UseSkillCamera.ExitCamera();
        BattleCamera.Instance.ChanceCommandCamera.ExitCamera();
        BattleCamera.Instance.CommandCamera.ExitCamera();
    }

    /// <summary>
    /// Leaving the chance turn locks input at once. The flags are reset later, when the chance-end
    /// state is left.
    /// </summary>
    private void OnDisableStatePlayerChance()
    {
        _battleLock = true;
    }

    private void OnEnableStatePlayerChanceEnd()
    {
        // A postureStatus of 2 means the vital point broke. The break effect of the targeted part
        // is shown and the boss paused. The parts-break demo then plays, and its "end" event
        // reaches VitalBreakEnd; without a demo, VitalBreakEnd runs directly.
        if (Work.GetBossData(0).postureStatus == 2)
        {
            var route = _boss.GetClimbRoute(string.Format("point_{0}", _target_boss_parts));
            route.break_effect.SetActive(true);

            _boss.Pause(true);

            if (_partsBreakDemo == null)
            {
                VitalBreakEnd();
            }
            else
            {
                _bossEffectPlayer.SetData(route.sequenceData);
                _partsBreakDemo.Play();
                SoundManager.Instance.Se.PlayWithName("se_eff_spark");
                SoundManager.Instance.Se.PlayWithName("se_eff_explosion");
            }
        }
        else
        {
            // Otherwise the avatars fall off and the boss recovers. Only after the recovery
            // animation is SET_TURN_END sent and control passed from chance-end to BossWait. This
            // path switches the two states directly instead of calling Clear.
            ChangeAvaterDepth(true);
            StartCoroutine(CoPlayerDownFall(() =>
            {
                ChangeBossIdleType();
                _boss.BossDownRecover(_bossEffectPlayer, (BattleBoss boss_data) =>
                {
                    var data = new Dictionary<string, object>();
                    BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);

                    BattleState.Instance.battleStatePlayerChanceEnd.enabled = false;
                    BattleState.Instance.battleStateBossWait.enabled = true;
                });
            }));
        }
    }

    /// <summary>
    /// Leaving chance-end plays the get-up BGM and resets the turn flags for the boss turn.
    /// </summary>
    private void OnDisableStatePlayerChanceEnd()
    {
        CallGetUpBGM();
        _battleTurnFlags.Init();
    }

    private void OnEnableStatePlayerChanceWeapon()
    {
    }

    private void OnDisableStatePlayerChanceWeapon()
    {
    }

    private void OnEnableStateReConnect()
    {
    }

    private void OnDisableStateReConnect()
    {
    }

    /// <summary>
    /// Any existing lock popup is replaced by a button-less wait message, so only one blocking
    /// popup is shown while reconnecting.
    /// </summary>
    private void OnEnableStateReConnectPlayer()
    {
        if (m_lock != null)
        {
            Destroy(m_lock.gameObject);
        }
        m_lock = MessagePopup.NoButton(Lang.Get(Lang.Battle.BattleReconnectWait), null, Lang.Get(Lang.Battle.BattleReconnectPreparation), false, false);
    }

    /// <summary>
    /// The wait popup is removed when the state ends, and input is locked with fresh turn flags, as
    /// at the end of a normal player turn.
    /// </summary>
    private void OnDisableStateReConnectPlayer()
    {
        if (m_lock != null)
        {
            Destroy(m_lock.gameObject);
        }

        _battleLock = true;
        _battleTurnFlags.Init();
    }

    /// <summary>
    /// The loading icon covers the turn sync. The disable handler removes it and resets
    /// TurnSyncFlag, so the next sync waits for a new confirmation from the server.
    /// </summary>
    private void OnEnableStateSyncTurn()
    {
        LoadingIcon.Add(this);
    }

    private void OnDisableStateSyncTurn()
    {
        LoadingIcon.Remove(this);
        Work.battleData.TurnSyncFlag = false;
    }
    #endregion


    #region callback & recieve

    /// <summary>
    /// 更新用
    /// </summary>
    private void OnCheckUpdate()
    {
        #region 必要な更新はisStartの更新完了後に行う
        // Runs every frame during a normal player turn. It first returns early until setup
        // finished, while a skit is running, or while the connection is down.
        if (!isStart)
        {
            return;

        }
        #endregion

        #region m_skitもしくは通信完了状態でなければ、「Checkupdate」処理を行わない
        if (m_skit != null && m_skit.control.enabled)
        {
            return;
        }
        #endregion

        if (!BattleComController.IsConnect())
        {
            return;
        }

        #region 例外処理
        // バトルステート
        // 2：ボス死亡（勝利）
        // 3：プレイヤー全員死亡（敗北）
        if (Work.battleData.vd_state == 2)
        {
            _battleTurnFlags.battleWin = true;
            CardLock();
        }

        if (Work.battleData.vd_state == 3)
        {
            _battleTurnFlags.battleLose = true;
            CardLock();
        }

        // ダウンチェック
        // 1：局部破壊
        // 2：弱点破壊
        if (Work.GetBossData(0).postureStatus == 1)
        {
            if (CheckEnemyDown())
            {
                _battleTurnFlags.bossDown = true;
                CardLock();
            }
        }

        // The turn times out once the shared AttackIntervalTime reaches zero. Cards lock at once,
        // but the state only changes when everyone has finished acting.
        if (Work.battleData.AttackIntervalTime <= 0.0f)
        {
            _battleTurnFlags.playerTurnTimeUp = true;
            CardLock();
        }
        #endregion

        // The NPC and auto-attack timers count down only while no end flag is set and input is
        // unlocked. With a 2.0 s NPC interval at 60 fps, USE_NPC goes out after about 120 unpaused
        // frames.
        if (!_battleTurnFlags.battleWin && !_battleTurnFlags.bossDown && !_battleTurnFlags.playerTurnTimeUp
            && !_battleLock)
        {
            _npcCommandInterval -= Time.deltaTime;
            if (_playerAutoFlag)
            {
                _playerAutoTimer -= Time.deltaTime;
            }
        }

        // Each time the NPC timer runs out, one USE_NPC request is sent and SetNpcInterval
        // restarts the timer, so it is not sent again every frame.
        if (_npcCommandInterval <= 0.0f)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            BattleComController.Send(BATTLE_COM_COMMAND.USE_NPC, data);
            SetNpcInterval();
        }

        // Auto attack fires only when auto mode is on, its timer has run out, and the local player
        // is neither dead nor out of life.
        if (_playerAutoFlag && _playerAutoTimer <= 0.0f &&
            (_player.GetBattlePlayerState() != BATTLE_PLAYER_STATE.DIE && Work.myPlayer.life > 0))
        {
            callPlayerAutoAttack();
        }

        #region 全員の処理が終わった
        // The state changes only after every avatar's action has completed and no last attack is
        // pending. The branches are tried in order: win first, then boss down, then time-up.
        if (CheckPlayersAction() && !Work.battleData.LastAttackFlag)
        {
            if (_battleTurnFlags.battleWin)
            {
                BattleState.Instance.Clear();
                BattleState.Instance.battleStateWin.enabled = true;
            }
            else if (_battleTurnFlags.bossDown)
            {
                _timerLock = true;
                // The current part ID is saved when the boss goes down. OnCheckChanceUpdate
                // compares it with the server value to see that a part broke.
                _target_boss_parts = Work.GetBossData(0).partsID;
                _target_boss_attack_parts = Work.GetBossData(0).partsID;

                BattleState.Instance.Clear();
                BattleState.Instance.battleStatePlayerChanceWait.enabled = true;
            }
            else if (_battleTurnFlags.playerTurnTimeUp)
            {
                var data = new Dictionary<string, object>();
                // On time-up, SET_TURN_END is sent before the switch to BossWait, so the server
                // starts the boss turn.
                BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);
                BattleState.Instance.Clear();
                BattleState.Instance.battleStateBossWait.enabled = true;
            }
        }
#endregion
    }

    /// <summary>
    /// Returns false when the debug fall flag is set or the local player is dead, retired, or
    /// confirming retirement. In every other case it returns true, so whether the boss is down
    /// depends only on postureStatus.
    /// </summary>
    private bool CheckEnemyDown()
    {
        if (_debugFallFlag)
        {
            return false;
        }

        if (_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.DIE ||
            _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE ||
            _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE_CONFIRM)
        {
            return false;
        }


        return true;
    }

    /// <summary>
    /// チャンス用成否
    /// </summary>
    private void OnCheckChanceUpdate()
    {
        #region 必要な更新はisStartの更新完了後に行う
        if (!isStart)
        {
            return;
        }
        #endregion

        #region m_skitもしくは通信完了状態でなければ、「Checkupdate」処理を行わない
        if (m_skit != null && m_skit.control.enabled)
        {
            return;
        }
        #endregion

        if (!BattleComController.IsConnect())
        {
            return;
        }

        // A pending tutorial callback for the end of the chance jump runs once and is then
        // cleared.
        if (m_tutorialWaitChanceJumpEnd is Action)
        {
            m_tutorialWaitChanceJumpEnd();
            m_tutorialWaitChanceJumpEnd = null;
        }

        #region 例外処理
        // バトルステート
        // 2：ボス死亡（勝利）
        if (Work.battleData.vd_state == 2)
        {
            _battleTurnFlags.battleWin = true;
            CardLock();
        }

        if (Work.battleData.AttackIntervalTime <= 0.0f)
        {
            _battleTurnFlags.playerTurnTimeUp = true;
            CardLock();
        }

        // A part broke when the server's partsID differs from the one saved at the boss-down
        // moment. For example, if 2 was saved and the server now reports 3, partsBreak is set.
        if (_target_boss_parts != Work.GetBossData(0).partsID)
        {
            _battleTurnFlags.partsBreak = true;
            CardLock();
        }

        // A vital-point break counts only while the local player is still in CHANCE_TIME. This
        // keeps it from firing again after the players have started moving.
        if (Work.GetBossData(0).postureStatus == 2
        && _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.CHANCE_TIME)
        {
            _battleTurnFlags.vitalPointBreak = true;
            CardLock();
        }
        #endregion

        if (!_battleTurnFlags.battleWin
            && !_battleTurnFlags.playerTurnTimeUp
            && !_battleTurnFlags.partsBreak && !_battleTurnFlags.vitalPointBreak
            && !_battleLock)
        {
            _npcCommandInterval -= Time.deltaTime;
            if (_playerAutoFlag)
            {
                _playerAutoTimer -= Time.deltaTime;
            }
        }

        // During the chance phase, NPC requests include the part the players are attacking, so the
        // NPC action hits that part.
        if (_npcCommandInterval <= 0.0f)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["parts_id"] = _target_boss_attack_parts;
            BattleComController.Send(BATTLE_COM_COMMAND.USE_NPC, data);
            SetNpcInterval();
        }

        if (_playerAutoFlag && _playerAutoTimer <= 0.0f &&
            (_player.GetBattlePlayerState() != BATTLE_PLAYER_STATE.DIE && Work.myPlayer.life > 0))
        {
            callPlayerAutoAttack();
        }

        // Every frame, the player and all allies are moved to positions outside the part currently
        // being attacked.
        _player.UpdatePositionOutside(_target_boss_attack_parts);
        foreach (var mob_data in _playerMobs)
        {
            mob_data.UpdatePositionOutside(_target_boss_attack_parts);
        }

        #region 全員の処理が終わった
        if (CheckPlayersAction() && !Work.battleData.LastAttackFlag)
        {
            if (_battleTurnFlags.battleWin)
            {
                AvaterFall();
                BattleState.Instance.Clear();
                BattleState.Instance.battleStateWin.enabled = true;
            }
            else if (Work.GetBossData(0).postureStatus == 0)
            {
                ChangeAvaterDepth(true);
                AvaterFall();

                _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
                foreach (var mob_data in _playerMobs)
                {
                    mob_data.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
                }

                ChangeBossIdleType();
                CallCommandList();

                BattleState.Instance.Clear();
                BattleState.Instance.battleStatePlayerWait.enabled = true;
            }
            else if (_battleTurnFlags.partsBreak)
            {
                // The old route is looked up before _target_boss_parts takes the new ID. With 2
                // saved and 3 reported, the effect plays on point_2, and later frames compare
                // against 3, so the break does not fire again. Clearing partsBreak lets the check
                // run on.
                _timerLock = true;
                _battleTurnFlags.partsBreak = false;
                var route = _boss.GetClimbRoute(string.Format("point_{0}", _target_boss_parts));
                _target_boss_parts = Work.GetBossData(0).partsID;

                _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME_MOVE);
                foreach (var mob_data in _playerMobs)
                {
                    mob_data.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME_MOVE);
                }

                //部品破壊演出がなければ普通に動かす
                if (_partsBreakDemo == null)
                {
                    route.break_effect.SetActive(true);
                    SoundManager.Instance.Se.PlayWithName("se_eff_spark");
                    SoundManager.Instance.Se.PlayWithName("se_eff_explosion");
                    partsBreakEnd();
                }
                else
                {
                    route.break_effect.SetActive(true);
                    SoundManager.Instance.Se.PlayWithName("se_eff_spark");
                    SoundManager.Instance.Se.PlayWithName("se_eff_explosion");
                    _bossEffectPlayer.SetData(route.sequenceData);
                    _partsBreakDemo.Play();
                }
            }
            else if (_battleTurnFlags.vitalPointBreak)
            {
                //ダウン時の部品破壊演出。
                BattleState.Instance.Clear();
                BattleState.Instance.battleStatePlayerChanceEnd.enabled = true;
            }
            else if (_battleTurnFlags.playerTurnTimeUp)
            {
                // On time-up during the chance phase, the boss's idle type is reset to 0 before
                // the chance-end state runs the fall and recovery.
                Work.GetBossData(0).idleType = 0;
                BattleState.Instance.Clear();
                BattleState.Instance.battleStatePlayerChanceEnd.enabled = true;
            }
        }
#endregion
    }

    /// <summary>
    /// 復活チェック
    /// </summary>
    private void OnCheckUpdateReconnectPlayer()
    {
        #region 必要な更新はisStartの更新完了後に行う
        if (!isStart)
        {
            return;
        }
        #endregion

        #region m_skitもしくは通信完了状態でなければ、「Checkupdate」処理を行わない
        if (m_skit != null && m_skit.control.enabled)
        {
            return;
        }
        #endregion

        if (!BattleComController.IsConnect())
        {
            return;
        }

        #region 例外処理
        // バトルステート
        // 2：ボス死亡（勝利）
        if (Work.battleData.vd_state == 2)
        {
            _battleTurnFlags.battleWin = true;
            CardLock();
        }

        if (Work.battleData.AttackIntervalTime <= 0.0f)
        {
            _battleTurnFlags.playerTurnTimeUp = true;
            CardLock();
        }
        #endregion

        if (!_battleTurnFlags.battleWin
            && !_battleTurnFlags.playerTurnTimeUp
            && !_battleTurnFlags.partsBreak && !_battleTurnFlags.vitalPointBreak
            && !_battleLock)
        {
            _npcCommandInterval -= Time.deltaTime;
            if (_playerAutoFlag)
            {
                _playerAutoTimer -= Time.deltaTime;
            }
        }

        if (_npcCommandInterval <= 0.0f)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["parts_id"] = _target_boss_attack_parts;
            BattleComController.Send(BATTLE_COM_COMMAND.USE_NPC, data);
            SetNpcInterval();
        }

        #region 全員の処理が終わった
        if (CheckPlayersAction() && !Work.battleData.LastAttackFlag)
        {
            if (_battleTurnFlags.battleWin)
            {
                AvaterFall();
                BattleState.Instance.Clear();
                BattleState.Instance.battleStateWin.enabled = true;
            }
            else if (_battleTurnFlags.playerTurnTimeUp)
            {
                // Time-up here ends the turn the same way as a normal turn: SET_TURN_END, then
                // BossWait.
                var data = new Dictionary<string, object>();
                BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);
                BattleState.Instance.Clear();
                BattleState.Instance.battleStateBossWait.enabled = true;
            }
        }
#endregion
    }

    /// <summary>
    /// Turns the boss-turn reply into queued work. The avatars fall first, then each boss_action
    /// under every boss_action_list entry becomes a BossActionData tagged with that entry's
    /// boss_status_id. All of them are appended to Work.battleData.BossActionData in order; the
    /// list is not cleared here.
    /// </summary>
    private void OnBossAttackRecieve(CommandResult result)
    {
        AvaterFall();
        var result_array = result.GetChildren("boss_action_list");
        foreach (var data in result_array)
        {
            int boss_status_id = data.GetInt("boss_status_id", 0);
            var action_data_array = data.GetChildren("boss_action");
            if (action_data_array != null)
            {
                foreach (var action_data in action_data_array)
                {
                    BossActionData tmp_action_data = new BossActionData();
                    tmp_action_data.bossStatusID = boss_status_id;
                    tmp_action_data.resultData = action_data;

                    Work.battleData.BossActionData.Add(tmp_action_data);
                }
            }
        }

        var user_action_list = result.GetChildren("turn_end_status_list");
        if (user_action_list != null)
        {
            //自分以外の状態変化があるので、各々にターンエンドを実行させなければならない。
            foreach (var user_action in user_action_list)
            {
                // Each turn-end entry belongs to the local player, to another user (user_id
                // non-zero), or to an NPC (user_id 0, matched by npc_id). Entries with no matching
                // ally are skipped.
                int user_id = user_action.GetInt("user_id", 0);
                int npc_id = user_action.GetInt("npc_id", 0);
                var tar = user_action.GetChild("turn_end_status");
                if (tar != null)
                {
                    if (Work.myPlayer.userID == user_id)
                    {
                        _player.ImportTurnEndStatus(tar);
                        int tmp_buff_damage_hp = 0;
                        int tmp_buff_recovery_hp = 0;
                        tar.TryGetInt("buff_damage_hp", out tmp_buff_damage_hp);
                        tar.TryGetInt("buff_recovery_hp", out tmp_buff_recovery_hp);
                        if (tmp_buff_recovery_hp > 0 || tmp_buff_damage_hp > 0)
                        {
                            // Buff damage and healing are applied to life and then clamped to the
                            // range 0 to lifeMax. Life 50 of 100 with damage 30 and healing 10
                            // gives 30. Damage 80 gives max(0, -20) = 0. Healing 60 gives min(100,
                            // 110) = 100.
                            Work.myPlayer.SetLife(Math.Min(Work.myPlayer.lifeMax, Math.Max(0, Work.myPlayer.life - tmp_buff_damage_hp + tmp_buff_recovery_hp)));
                        }
                    }
                    else
                    {
                        BattlePlayerMob m = null;
                        if (user_id != 0)
                        {
                            m = _playerMobs.Find((BattlePlayerMob i) => { return (i.data.userID == user_id); });
                        }
                        else
                        {
                            m = _playerMobs.Find((BattlePlayerMob i) => { return (i.data.npcID == npc_id); });
                        }
                        if (m != null)
                        {
                            m.ImportTurnEndStatus(tar);
                        }
                    }
                }
            }
            // The UI is refreshed once, after all turn-end entries, and only when the list
            // existed.
            this.UpdateUIMenu(false, true, false, false);
        }

        // Boss data is imported only when the reply holds at least one boss entry, so a reply
        // without bosses keeps the current boss state.
        var boss_data = result.GetChildren("boss");
        if (boss_data != null && boss_data.Length > 0)
        {
            Work.Import(result, null);
        }

        //ターン終了時強制敗北用
        Work.battleData.ImportStatus(result.GetChild("battle"));

    }

    protected override void OnBattleResultRecieve()
    {
        base.OnBattleResultRecieve();
    }

    private void OnChangeBossRecieve()
    {
        ChangeBoss();
    }

    /// <summary>
    /// Applies the result of a weapon fired at turn end. It does nothing for a null result or one
    /// without weapon_id. HELL_FIRE saves the knockdown flag on boss 0, LOCK_ON_MISSILE imports
    /// into Work.weapon, and WARSHIP has nothing to apply.
    /// </summary>
    private void OnWeaponResultRecieve(CommandResult result)
    {
        int weapon_id = 0;
        if (result != null && result.TryGetInt("weapon_id", out weapon_id))
        {
            switch (weapon_id)
            {
                case (int)BATTLE_WEAPON_ID.HELL_FIRE:

                    var weapon_result = result.GetChild("weapon_exec_result");
                    Work.GetBossData(0).HellFireFlagImport(weapon_result.GetBool("knockdown", false));

                    break;
                case (int)BATTLE_WEAPON_ID.LOCK_ON_MISSILE:
                    var data = result.GetChild("weapon_exec_result");
                    Work.weapon.ImportResult(data);
                    break;
                case (int)BATTLE_WEAPON_ID.WARSHIP:
                    break;
            }
        }
    }

    /// <summary>
    /// If an attack weapon can fire, it is discharged. Otherwise the chance-weapon state is
    /// disabled and the chance phase continues.
    /// </summary>
    private void OnAttackWeaponResultRecieve()
    {
        if (CheckAttackWeapon())
        {
            AttackWeaponDisCharge();
        }
        else
        {
            BattleState.Instance.battleStatePlayerChanceWeapon.enabled = false;
        }
    }

    /// <summary>
    /// The used weapon is applied first. Then a defence weapon is fired if one is ready; otherwise
    /// the boss attack is requested directly with GET_BOSS_ATTACK.
    /// </summary>
    private void OnTurnEndStatusRecieve(CommandResult result)
    {
        OnWeaponResultRecieve(result.GetChild("used_weapon"));

        if (CheckDeffenceWeapon())
        {
            DeffenceWeaponDisCharge();
        }
        else
        {
            var data = new Dictionary<string, object>();
            this.BattleComController.Send(BATTLE_COM_COMMAND.GET_BOSS_ATTACK, data);
        }
    }

    /// <summary>
    /// プレイヤー復活の受信
    /// </summary>
    /// <param name="result"></param>
    private void OnPlayerRevive(CommandResult result)
    {
        // Error 1 means the revive failed for lack of the needed stone. All states are cleared and
        // a popup sends the player to the escape command selection when closed.
        if (result == null)
            return;
        if (result.GetInt("error", 0) == 1)
        {
            BattleState.Instance.Clear();
            m_lock = MessagePopup.Check(Lang.Get(Lang.Battle.ReviveNoStone), () =>
            {
                EscapeCommandSelect();
            }, null, false, true);

            return;
        }

        //復活は全員に適用
        var resume_command_log = result.GetChild("command_log");
        if (resume_command_log != null)
        {
            Work.commandLog.Import(resume_command_log);
        }
        int revive_user_id = result.GetInt("user_id", 0);

        BtPlayerData tmp_revive_player = Work.GetBtPlayer(revive_user_id);
        if (tmp_revive_player != null && revive_user_id != Work.myPlayer.userID)
        {
            _battleAnnounce.SetAnnounceMessage(string.Format(Lang.Get(Lang.Battle.BattleRevive), tmp_revive_player.name), BattleAnnounceTrigger.playerJoin, Navico.Type.navi_m, Navico.Face.face_01);
        }
        var room_user_list = result.GetChildren("room_user_list");
        if (room_user_list != null)
        {
            // After the room list is imported, every ally plays the heal effect, shows a life
            // counter at its lifeMax, and refreshes its state.
            Work.ReviveImport(room_user_list);
            //リスト上の味方全てに復活演出を行う、
            foreach (var mob in _playerMobs)
            {
                mob.CallAttachEffect(BATTLE_BOMB_EFFECT.PLAYER_HEAL);
                _UIMenu.ShowLifeCounter(mob.data.lifeMax, mob.pos, false);
                mob.UpdateState();
            }
            UpdateUIMenu(false, true, false, true);
        }

        //復活したプレイヤー
        if (revive_user_id == Work.myPlayer.userID)
        {
            // For the local player, the enchant status is refreshed in three steps: clear pending
            // updates, apply them, then clear the enchant state. Hand buffs are dropped, the
            // auto-attack timer restarted, the revive command flag reset, and the cards unlocked.
            _player.data.ClearUpdateEnchantStatus();
            _player.data.UpdateEnchantStatus();
            _player.data.ClearEnchantStatus();
            _player.UpdateState();
            Work.handAttack.ClearBuff();
            Work.handEnchant.ClearBuff();
            _UIDeck.SetState();
            _playerAutoTimer = _playerAutoInterval;
            _ReviveCommandFlag = false;
            CardUnLock(false);
        }
        else
        {
            //復活したメンバー
            var tmp = GetBattlePlayerMobs().Find((BattlePlayerMob i) => { return (i.data.userID == revive_user_id); });
            if (tmp != null)
            {
                tmp.UpdateState();
                tmp.data.ClearUpdateEnchantStatus();
                tmp.data.UpdateEnchantStatus();
                tmp.data.ClearEnchantStatus();
            }
        }
    }

    /// <summary>
    /// プレイヤー撤退処理
    /// </summary>
    /// <param name="result"></param>
    private void OnRetireRecieve(CommandResult result)
    {
        // Removes the leaving user's ally everywhere: Work, _playerMobs, _avatarList and the
        // scene. Its view index is kept before the object is destroyed.
        if (result == null)
            return;
        int retire_user_id = result.GetInt("leave_user_id", 0);
        int viewIndex = 0;
        BattlePlayerMob target = _playerMobs.Find((BattlePlayerMob i) => { return (i.data.userID == retire_user_id); });
        if (target != null)
        {
            _battleAnnounce.SetAnnounceMessage(string.Format(Lang.Get(Lang.Battle.playerSecession), target.data.name), BattleAnnounceTrigger.playerSecession, Navico.Type.navi_m, Navico.Face.face_03);
            Work.RemovePlayer(target.data);

            viewIndex = target.GetViewIndex();
            _playerMobs.Remove(target);
            _avatarList.Remove(target.trans);
            GameObject.Destroy(target.gameObject);
            //退避先
            var result_array = result.GetChildren("npc_list");
            // Only the first npc_list entry is used because of the break. It becomes a new NPC
            // ally in the same view slot, aimed at the boss. If the leaving user has no ally here,
            // npc_list is ignored.
            if (result_array != null)
            {
                foreach (var evacuateNPC in result_array)
                {
                    var evacuatePlayerData = evacuateNPC.GetChild("user");
                    BtPlayerData tmpData = new BtPlayerData();
                    tmpData.NpcImport(evacuatePlayerData);
                    tmpData.viewIndex = viewIndex;
                    _UIMenu.OnBtPlayerConnected(tmpData);
                    Work.AddPlayer(tmpData);
                    var player = BattlePlayerMob.Create(_playerMobPrefab, tmpData,
                                                        this,
                                                        _playerMobRoot, viewIndex
                                                        );
                    player.SetTarget(_boss);
                    player.SetUserPlayer(_player);
                    _playerMobs.Add(player);
                    _avatarList.Add(player.spriteTrans);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 再戦闘
    /// </summary>
    private void OnReConnectBattle()
    {
        ReConnect();
    }

    /// <summary>
    /// Rebuilds the local battle view after a reconnect. A running death or appearance demo is
    /// stopped and the boss action cancelled, so the scene starts from a neutral state.
    /// </summary>
    private void ReConnect()
    {
        //復活の準備。
        if (_boss.demoDie.isPlaying || _boss.demoAppear.isPlaying)
        {
            if (_UIDemoSkipper != null)
            {
                _UIDemoSkipper.Close();
            }

            _bossEffectPlayer.Stop();

            if (_boss.demoDie.isPlaying)
            {
                _boss.demoDie.Stop();
                _boss.CancelAction();
            }
            else if (_boss.demoAppear.isPlaying)
            {
                _boss.demoAppear.Stop();
                _boss.CancelAction();
            }
        }

        // Timers, UI, input lock, state lock and revive flag are all reset, and the battle BGM
        // restarts, as if the turn began fresh.
        _CountTimer = 0.0f;
        CheckEnvironmentEffect();
        UpdateUIMenu(true, true, true, true);
        _UIMenu.disableButton = false;
        _battleLock = false;

        BattleState.Instance.Clear();
        BattleState.Instance.lockFlag = false;
        _ReviveCommandFlag = false;

        CallBattleBGM();
        CallGetUpBGM();

        // Every queued boss action is stopped. The boss then idles and the player returns to slot
        // 0 in the NORMAL state.
        foreach (var act_data in _boss.actionDatas)
        {
            if (act_data != null)
            {
                act_data.Stop();
            }
        }

        _boss.Idle();
        AvaterFall();
        _player.pos = _avaterPositions[0];
        _player.BasePoint = _avaterPositions[0];
        _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
        _idleType = 0;

        // A reconnected player with no life gets a popup. If boss 0 is also dead it leads back to
        // MainMenu; otherwise it opens the escape command selection. A living player goes to the
        // reconnect-player state.
        if (Work.myPlayer.life <= 0)
        {
            if (m_intrusionMessage != null)
            {
                Destroy(m_intrusionMessage.gameObject);
            }

            m_lock = MessagePopup.Check(Lang.Get(Lang.Battle.BattleAlreadyFinish), () =>
            {
                if (Work.GetBossData(0).hp <= 0)
                {
                    ScreenTransition.BlackOut(0.0f);
                    SceneManager.Load("MainMenu");
                    UITips.Open(0);
                }
                else
                {
                    EscapeCommandSelect();
                }
            }, null, false, true);
        }
        else
        {
            BattleState.Instance.battleStateReConnectPlayer.enabled = true;
        }

        // Broken parts are shown again with the same rule as in Start. Rewards are not counted
        // again here.
        if (Work.GetBossData(0).postureStatus == 2)
        {
            foreach (var climeroute in _boss.climbRoutes)
            {
                climeroute.break_effect.SetActive(true);
            }
        }
        else
        {
            for (int parts_idx = 1; parts_idx < Work.GetBossData(0).partsID; parts_idx++)
            {
                var route = _boss.GetClimbRoute(string.Format("point_{0}", parts_idx));
                if (route != null && route.break_effect != null)
                {
                    route.break_effect.SetActive(true);
                }
            }
        }

        //ステート初期化
        _boss.SetState();

        // After a 3-second wait, the player is re-enabled, the screen fades in, and isStart turns
        // the per-frame checks back on.
        BattleGeneralWait.Create(3.0f, () =>
        {
            enableReconnectPlayer();
            ScreenTransition.BlackIn(1.0f);
            isStart = true;
        });
    }

    private void OnCheckSyncTurn()
    {
        // Once the server confirms turn sync, clearing the states ends this state, and its disable
        // handler resets TurnSyncFlag.
        if (Work.battleData.TurnSyncFlag)
        {
            BattleState.Instance.Clear();
        }
        else
        {
            // Until the sync is confirmed, SYNC_TURN_START is sent again every
            // _startWaitIntervalMax seconds. With a value of 1.0, at 60 fps that is about once
            // every 60 frames.
            _startWaitInterval += Time.deltaTime;
            if (_startWaitInterval >= _startWaitIntervalMax)
            {
                _startWaitInterval = 0.0f;
                var data = new Dictionary<string, object>();
                data.Add("turn_start", true);
                BattleComController.Send(BATTLE_COM_COMMAND.SYNC_TURN_START, data);
            }
        }
    }

    /// <summary>
    /// The tutorial tension change is shown from the old value to the new one before the command
    /// log is overwritten. The order matters because the log holds the old value.
    /// </summary>
    private void OnTutorialTension(CommandResult result)
    {
        if (result == null)
        {
            return;
        }
        int tension = result.GetInt("tension", 0);
        ChangeTension(tension, Work.commandLog.tension);
        Work.commandLog.SetTutorialTension(result.GetInt("tension", 0));
        UpdateUIMenu(false, false, false, true);
    }
    #endregion


    #region override



    protected override void Update()
    {
        base.Update();

    }


    /// <summary>
    /// ダミー
    /// </summary>
    private void OnWeaponDemoEvent(string ev)
    {
    }

    #endregion

    #region ChangeBoss
    /// <summary>
    /// Interval is switched to PlayerWait first, so the new round's turn state is active while the
    /// avatars are still moving.
    /// </summary>
    private void ChangeBoss()
    {
        BattleState.Instance.battleStateInterval.enabled = false;
        BattleState.Instance.battleStatePlayerWait.enabled = true;

        // In the final round, the main boss hidden by InitBoss is activated and made the target of
        // the camera, the player and every ally. Only the local player's run calls
        // ChangeBossMoveEnd.
        if (Work.battleData.roundNumber == Work.battleData.roundNumberMax)
        {
            _bossObject.SetActive(true);
            _boss = _bossObject.GetComponent<BattleBoss>();
            BattleCamera.Instance.BossCamera.SetBoss(_boss);
            _boss.SetPattern(null);
            _player.SetTarget(_boss);
            foreach (var mob_data in _playerMobs)
            {
                mob_data.SetTarget(_boss);
            }
            _player.PointMoveRun(_player.pos, _avaterPositions[0], ChangeBossMoveEnd);
            foreach (var mob_data in _playerMobs)
            {
                mob_data.PointMoveRun(mob_data.pos, _avaterPositions[mob_data.GetViewIndex()], null); ;
            }
            _boss.SetBtBossData(Work.GetBossData(0));
        }
        else
        {
            // In other rounds, new minibosses are built and every avatar jumps to its slot. The
            // player's jump point is halfway along x; an ally's is 70% start and 30% target. For
            // start x 0 and target x 10, that gives 5 and 3.
            MakeMiniBoss();
            Vector3 target = _avaterPositions[0];
            _player.PointMoveRunAndJump(_player.pos, _avaterPositions[0], new Vector3((_player.pos.x + target.x) / 2.0f, _player.pos.y, _player.pos.z), ChangeBossMoveEnd);
            foreach (var mob_data in _playerMobs)
            {
                target = _avaterPositions[mob_data.GetViewIndex()];
                mob_data.PointMoveRunAndJump(mob_data.pos, _avaterPositions[mob_data.GetViewIndex()], new Vector3(mob_data.pos.x * 0.7f + target.x * 0.3f, mob_data.pos.y, mob_data.pos.z), null); ;
            }
            foreach (var miniboss in _minibosslist)
            {
                miniboss.Change(_bossEffectPlayer);
            }
        }
    }

    /// <summary>
    /// Runs when the local player arrives. All base points are fixed to the round's slots. The
    /// final round then plays the boss appearance, and other rounds play the start effect.
    /// </summary>
    private void ChangeBossMoveEnd()
    {
        _player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
        _player.BasePoint = _avaterPositions[0];
        foreach (var mob_data in _playerMobs)
        {
            mob_data.BasePoint = _avaterPositions[mob_data.GetViewIndex()];
        }
        if (Work.battleData.roundNumber == Work.battleData.roundNumberMax)
        {
            BossAppear();
        }
        else
        {
            CallStartEffect();
        }
    }

    #endregion

    #region boss



    /// <summary>
    /// Final round: the main boss is loaded through the ResourceManager, and _boss is set inside
    /// the load callback, which Start waits for. Other rounds load the main boss at once, keep it
    /// inactive until the final round, and build the minibosses now.
    /// </summary>
    private void InitBoss()
    {
        if (Work.battleData.roundNumberMax == Work.battleData.roundNumber)
        {
            BtBossData tmp_btboss_data = Work.GetBossData(0);

            SingletonMonoBehaviour<ResourceManager>.Instance.Load(tmp_btboss_data.dataPath, (UnityEngine.Object obj) =>
            {
                _bossObject = Instantiate(obj) as GameObject;
                _bossEffectPlayer = BattleEffectSequencePlayer.Create(_bossObject);
                _bossObject.transform.parent = this.gameObject.transform;
                _boss = _bossObject.GetComponent<BattleBoss>();
                _boss.SetCoordinator(this);
                _boss.SetBtBossData(tmp_btboss_data);
                _boss.SetPattern(null);
            }, typeof(GameObject), true);
        }
        else
        {
            _bossObject = Resources.Load(Work.MakeKyoshinDataPath(Work.battleInfo.categoryID, Work.battleInfo.managementID), typeof(GameObject)) as GameObject;
            _bossObject = Instantiate(_bossObject) as GameObject;
            _bossEffectPlayer = BattleEffectSequencePlayer.Create(_bossObject);
            _bossObject.transform.parent = this.gameObject.transform;
            _boss = _bossObject.GetComponent<BattleBoss>();
            _boss.SetCoordinator(this);
            _boss.SetPattern(null);
            _bossObject.SetActive(false);

            MakeMiniBoss();
        }
    }

    /// <summary>
    /// Creates one miniboss for each boss data index, placed at the first fort's boss point with
    /// the same index. Each gets an enemy HUD with its current HP and a touch handler.
    /// _bossEffectPlayer ends up bound to the last boss created. A null entry is logged and
    /// skipped.
    /// </summary>
    private void MakeMiniBoss()
    {
        for (int idx = 0; idx < Work.GetBossCount(); idx++)
        {
            var tmp_btboss_data = Work.GetBossData(idx);
            if (tmp_btboss_data != null)
            {
                var tmp_bossObject = Resources.Load(tmp_btboss_data.dataPath, typeof(GameObject)) as GameObject;
                tmp_bossObject = Instantiate(tmp_bossObject) as GameObject;
                _bossEffectPlayer = BattleEffectSequencePlayer.Create(tmp_bossObject);
                tmp_bossObject.transform.parent = this.gameObject.transform;
                tmp_bossObject.transform.position = _battleForts[0].GetBossPoint(idx);
                _minibossObjects.Add(tmp_bossObject);
                var boss = tmp_bossObject.GetComponent<BattleBoss>();
                boss.SetCoordinator(this);
                boss.SetBtBossData(Work.GetBossData(idx));
                boss.SetPattern(null);
                boss.SetBtBossData(tmp_btboss_data);
                boss.SetEnemyHUD(HUDManager.CreateEnemyHUD(tmp_bossObject.transform));
                boss.hudEnemy.InitLife(boss.bossBtData.hp, boss.bossBtData.hpMax);
                boss.hudEnemy.selected += OnTouchEnemy;
                _minibosslist.Add(boss);
            }
            else
            {
                Debug.LogError("No Boss Init");
            }
        }
    }

    /// <summary>
    /// Tapping a miniboss HUD clears every target mark, then marks the matching one and saves its
    /// status ID as the attack target. A HUD that matches none leaves nothing marked and the saved
    /// ID unchanged.
    /// </summary>
    private void OnTouchEnemy(HUDEnemy hud_enemy)
    {
        foreach (var miniboss in _minibosslist)
        {
            miniboss.hudEnemy.targeted = false;
            if (miniboss.hudEnemy == hud_enemy)
            {
                _target_boss_statusID = miniboss.bossStatusID;
                miniboss.hudEnemy.targeted = true;
            }
        }
    }

    #endregion

    #region Demo

    /// <summary>
    /// Events from the parts-break demo timeline. "BreakEffect" plays the boss's effect sequence
    /// and pauses it, and "end" sends the flow to the vital-break or the part-break ending,
    /// depending on the vitalPointBreak flag.
    /// </summary>
    private void OnPartsBreakDemoEvent(string ev, string fu_message, Transform ef_trans)
    {
        switch (ev)
        {
            case "BreakEffect":
                _bossEffectPlayer.Play();
                _boss.Pause(true);
                break;
            case "BreakNaviCutin":
                _UIMenu.ShowNavi(UIMenu.NaviType.success);
                break;
            case "BreakReward":
                //ギミックの報酬演出
                CallRewardBallEffect();
                break;
            case "end":
                if (_battleTurnFlags.vitalPointBreak)
                {
                    VitalBreakEnd();
                }
                else
                {
                    partsBreakEnd();
                }
                break;
        }
    }

    /// <summary>
    /// A pending tutorial callback takes the place of the part change once and is then cleared.
    /// Otherwise ChangeParts moves the players to the next part.
    /// </summary>
    private void partsBreakEnd()
    {
        if (m_tutorialPartsBreakCallback is Action)
        {
            m_tutorialPartsBreakCallback();
            m_tutorialPartsBreakCallback = null;
        }
        else
        {
            ChangeParts();
        }
    }

    /// <summary>
    /// The boss is unpaused and the avatars fall off. After the violent down animation,
    /// SET_TURN_END is sent and control passes from chance-end directly to BossWait.
    /// </summary>
    private void VitalBreakEnd()
    {
        ChangeAvaterDepth(true);
        _boss.Pause(false);
        StartCoroutine(CoPlayerDownFall(() =>
        {
            ChangeBossIdleType();
            _boss.BossDownViolent(_bossEffectPlayer, (BattleBoss boss_data) =>
            {
                var data = new Dictionary<string, object>();
                BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);

                BattleState.Instance.battleStatePlayerChanceEnd.enabled = false;
                BattleState.Instance.battleStateBossWait.enabled = true;
            });
        }));
    }
    #endregion
}

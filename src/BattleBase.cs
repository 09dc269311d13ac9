/*
 * Drives a multiplayer boss battle scene: it builds the local player's avatar and the avatars of
 * other users and NPCs, turns server command results into animations, UI updates and state
 * changes, and runs the boss action queue, siege weapons, the revive or retire flow, the reconnect
 * timeout and the tutorial skit hooks. InitConfig wires UI callbacks and event subscriptions,
 * InitPlayer and InitNPC build the avatars, and EndConfig removes the subscriptions again. Update
 * and LateUpdate run the timers, resend unanswered commands and watch the connection. Card
 * commands lock the deck when sent; the matching On*Recieve handler plays the action and ends in
 * playerActionEnd or mobPlayerActionEnd, which leads back to CardUnLock. Most shared state lives
 * in the global Work data and in the BattleState singleton, whose enabled components select the
 * current phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleBase : MonoBehaviour, IBattleManager
{
	/// <summary>
	/// Avatars for every participant other than the local player, both other users and NPCs.
	/// Handlers look entries up by userID, npcID or slotID, and a slot's mob is destroyed and
	/// removed before a replacement is added.
	/// </summary>
	protected List<BattlePlayerMob> _playerMobs = new List<BattlePlayerMob>();
	/// <summary>
	/// Sprite transforms of the local player and of each mob, kept in step with _playerMobs as
	/// avatars are added and removed.
	/// </summary>
	protected List<Transform> _avatarList = new List<Transform>();
	protected const int bossPartsNum = 3;
	
	/// <summary>
	/// Set in Awake, so the static sceneRoot accessor reaches whichever battle scene was created
	/// last.
	/// </summary>
	public static BattleBase _instance;
	
	[SerializeField]
	protected GameObject _plyaerPrefab;
	protected BattlePlayer _player;
	
	protected int _PlayerColor;
	
	protected string _PlayerName {
		get {
			return Work.userData.name;
		}
	}
	
	protected int _view_index;
	
	/// <summary>
	/// Last phaseStatus handled by CheckPlayerPhase, so each intrusion or finish popup opens only
	/// when the status actually changes.
	/// </summary>
	protected int _playerPhase;
	/// <summary>
	/// Pending burn-style damage taken from a command result (buff id 1 only).
	/// CallCommandBuffDamage shows it once and then resets it with Init.
	/// </summary>
	protected CommandBuffDamageData _playerCommandBuffData;
	
	/// <summary>
	/// Copied from Work.myPlayer.turn at each player turn and shown as the round number.
	/// </summary>
	protected int _battlePlayerTurn;
	
	
	
	protected bool _playerAutoFlag;
	public bool playerAutoFlag {
		get{
			return _playerAutoFlag;
		}
	}
	
	/// <summary>
	/// Reset to _playerAutoInterval whenever auto mode turns on and after each automatic attack.
	/// </summary>
	protected float _playerAutoTimer;
	[SerializeField]
	protected float _playerAutoInterval;
	protected bool _playerAttackingFlag;
	
	
	[SerializeField]
	protected GameObject _playerMobPrefab;
	[SerializeField]
	protected Transform _playerMobRoot;
	
	protected BattleMap sBattleMap;
	protected BattleWall[] _battleForts;
	
	[SerializeField]
	protected Vector3[] _avaterPositions;
	
	private UIDeck _UIDeckCache;
	/// <summary>
	/// Each UI getter searches the scene once and then reuses the cached component.
	/// </summary>
	protected UIDeck _UIDeck { get { return FindObjectWithCache (ref _UIDeckCache); } }
	private UICommandLog _UICommandLogCache;
	protected UICommandLog _UICommandLog { get { return FindObjectWithCache (ref _UICommandLogCache); } }
	private UIMenu _UIMenuCache;
	protected UIMenu _UIMenu { get { return FindObjectWithCache (ref _UIMenuCache); } }
	private UIWeaponControler _UIWeaponCache;
	protected UIWeaponControler _UIWeapon{ get { 
			return FindObjectWithCache (ref _UIWeaponCache);
	} }
	
	/// <summary>
	/// Unity's overloaded == treats a destroyed component as null, so a cached UI object that was
	/// destroyed is searched for again instead of being returned.
	/// </summary>
	private T FindObjectWithCache <T>( ref T instance ) where T : Component
	{
		if( instance == null ) {
			instance = FindObjectOfType <T> ();
		}

		return instance;	
	}
	
	protected BattleAnnounceManager _battleAnnounce = new BattleAnnounceManager ();
	/// <summary>
	/// Starts true and is cleared in ChangePlayerTurnEnd. While it is set, the revive countdown and
	/// announce messages are paused, and a reconnect timeout sets it again.
	/// </summary>
	protected bool _battleLock = true;
	public bool battleLock {
		get {
			return _battleLock;
		}
	}
	
	[SerializeField]
	protected float mStateCutinLifeTime;
	
	protected UIDemoSkipper _UIDemoSkipper;
	
	protected int m_breakRewardReality;
	
	[SerializeField]
	protected float _periodicalTime;
	[SerializeField]
	protected int _CommandCheckTime;
	[SerializeField]
	protected float _boundaryparam;
	/// <summary>
	/// Next tension threshold, always a multiple of 100 above the current tension. Crossing it in
	/// ChangeTension draws a card and moves the threshold up by 100.
	/// </summary>
	protected int _tensionUpInterval;
	/// <summary>
	/// Seconds since the last periodic pass in Update; reset to zero each time _periodicalTime is
	/// reached.
	/// </summary>
	protected float _CountTimer;
	
	
	/// <summary>
	/// Update does nothing until this is set, and join announcements and reconnect checks also wait
	/// for it.
	/// </summary>
	public bool isStart;
	
	
	
	
	
	protected float _npcCommandInterval;
	[SerializeField]
	protected float[] _npcIntervals;
	
	
	/// <summary>
	/// Compared with _actionWaitTimeMax in CheckPlayersAction and reset to zero whenever that
	/// method returns true.
	/// </summary>
	protected float _actionWaitTime;
	[SerializeField]
	protected float _actionWaitTimeMax; 
	protected float _naviTelopWaitTime;
	/// <summary>
	/// A navi telop stays visible for at most this many seconds before Update hides it.
	/// </summary>
	protected float _naviTelopWaitTimeMax = 2f;
	
	
	/// <summary>
	/// The single blocking popup in use (revive, timeout or no-stone). Code that opens a new one
	/// destroys the old one first.
	/// </summary>
	protected MonoBehaviour m_lock;
	protected MonoBehaviour m_intrusionMessage;
	protected MonoBehaviour m_syncWaitMessage;
	
	/// <summary>
	/// Seconds left on the revive popup. When it runs out the popup closes and
	/// _ReciveCounterTimeBackGround starts counting down to an automatic retire.
	/// </summary>
	protected float _ReviveCounterTime;
	protected float _ReciveCounterTimeBackGround;
	
	protected bool _ReviveCommandFlag;
	
	public bool _debugFallFlag;
	public bool _debugNpcAttackFlag;
	
	[SerializeField]
	protected int _armsNoticeNum;
	[SerializeField]
	protected float _turnNoticeTime;
	protected battleTurnFlags _battleTurnFlags;
	
	[SerializeField]
	protected BattleDemo _partsBreakDemo;
	
	/// <summary>
	/// While set, Update stops counting down Work.battleData.AttackIntervalTime.
	/// </summary>
	protected bool _timerLock;
	
	
	/// <summary>
	/// Accumulates frame time in OnCheckStartUpdate; each time it reaches the 4-second maximum a
	/// loading sync is sent.
	/// </summary>
	protected float _startWaitInterval;
	protected float _startWaitIntervalMax = 4f;
	protected bool _startWaitFlag;
	
	
	protected BattleResult m_BattleResult;
	
	protected LWFEffect m_lwf_eff;
	
	
	
	protected BattleBoss _boss;
	protected GameObject _bossObject;
	
	protected List<GameObject> _minibossObjects = new List<GameObject>();
	protected List<BattleBoss> _minibosslist = new List<BattleBoss>();
	
	
	
	
	/// <summary>
	/// Boss status id sent with every attack card so the server knows which boss (main or miniboss)
	/// is targeted.
	/// </summary>
	protected int _target_boss_statusID;
	protected int _target_boss_parts;
	/// <summary>
	/// Part chosen for chance-time attacks; ChangeParts copies it from _target_boss_parts, and it
	/// is sent as parts_id only during the chance state.
	/// </summary>
	protected int _target_boss_attack_parts;
	
	
	protected BattleEffectSequencePlayer _bossEffectPlayer;
	protected int _idleType;
	public int bossIdleType {
		get{
			return _idleType;
		}
		set {
			_idleType = value;
		}
	}
	
	protected SkitPlayer m_skit;
	protected UIGuide m_UIGuide;
	protected int m_waitTension;
	
	/// <summary>
	/// Tutorial skit continuations. Each is stored by a skit event handler and is invoked once and
	/// then cleared when the matching battle event happens.
	/// </summary>
	protected Action m_tutorialAttackCallback;
	protected Action m_tutorialReloadCallback;
	protected Action m_tutorialTurnEndCallback;
	protected Action m_tutorialPartsBreakCallback;
	protected Action m_tutorialDownCallback;
	protected Action m_tutorialDefeatCallback;
	protected Action m_tutorialTensionCallback;
	protected Action m_tutorialProtectorCallback;
	protected Action m_tutorialTurnStart;
	protected Action m_tutorialWaitChanceJumpEnd;
	protected Action m_tutorialWaitResultFriend;
	protected Action m_tutorialWaitResultEnd;
	protected Action m_tutorialWaitResultReward;
	protected Action m_tutorialGeneralWait;
	
	protected GameObject _weaponObject;
	protected BattleWeapon _battleWeapon;
	
	[SerializeField]
	protected BattleComController mBattleComController;
	
	/// <summary>
	/// Seconds spent without a socket connection. After a resume it is set to the whole time the
	/// app was paused.
	/// </summary>
	protected float _disconnectingtime;
	
	/// <summary>
	/// Game time at which the app was paused; LateUpdate subtracts it from the current time on
	/// resume.
	/// </summary>
	protected DateTime _appCloseTime;
	protected bool m_resumeFlag = false;
	
	protected Transform m_sceneRoot;
	
	/// <summary>
	/// Returns null when no battle scene exists, so callers must check before parenting objects to
	/// it.
	/// </summary>
	public static Transform sceneRoot {
		get {
			return _instance != null ? _instance.m_sceneRoot : null;
		}
	}
	
	/// <summary>
	/// Registers the singleton and blacks the screen out at once, so nothing is visible until a
	/// later transition fades in.
	/// </summary>
	protected virtual void Awake() {
		_instance = this;
		
		ScreenTransition.BlackOut (0.0f);
		
		isStart = false;
	}
	
	/// <summary>
	/// Removes the result screen together with the battle so it does not outlive the scene.
	/// </summary>
	protected virtual void OnDestroy() {
		if (m_BattleResult != null)
			Destroy(m_BattleResult);
	}
		
	
	/// <summary>
	/// Prepares a fresh battle: picks a quality preset for listed GPUs, hooks the deck, menu and
	/// weapon UI to this class, subscribes to shared data events and resets all per-battle flags.
	/// EndConfig removes these subscriptions.
	/// </summary>
	protected virtual void InitConfig () {
		
		// Devices whose GPU name contains an entry of Work.db.GraphicLevelTerminal get the quality
		// preset named "adreno".
		if(CheckQualitySettingTerminal(SystemInfo.graphicsDeviceName)) {
			SetQualitySetting("adreno");
		}
		
		Work.handAttack.SetServerMode ();
		Work.handEnchant.SetServerMode ();
		// Card taps are routed to AttackCardSelect and EnchantCardSelect, which send the server
		// command and lock the deck.
		_UIDeck.SetAttackCallback (AttackCardSelect);
		_UIDeck.SetEnchantCallback (EnchantCardSelect);
		Work.commandLog.Clear ();
		Work.weapon.Clear ();
		
		_UIMenu.SetVisible (UIMenu.Visiblity.ChatOnly);
		_UIMenu.SetEscapeCallback(this, EscapeCommandSelect);
		
		_UIWeapon.SetWeaponCallback(UseWeapon);
		// Weapons start locked; ChangeWeaponLock unlocks them at the start of a player turn on the
		// final round.
		_UIWeapon.Lock (this);
		
		// These handlers are removed again in EndConfig; subscribing twice without EndConfig would
		// run each handler twice per event.
		Work.battleData.getReward += OnGetReward;
		
		Work.battleData.autoPlayChanged += ChangeAutoMode;
		
		Work.commandLog.tensionChanged += ChangeTension;
		
		Work.weapon.updated += OnWeaponUpdated;
		
		
		
		
		// Per-battle state is reset here because it would otherwise carry over from an earlier
		// battle.
		_playerPhase = 0;
		_playerCommandBuffData.Init ();
		
		_battlePlayerTurn = 0;
		
		_idleType = 0;
		
		_battleTurnFlags.Init();
		
		m_breakRewardReality = 0;
		
		_timerLock = false;
		
		_startWaitFlag = false;
		
		_ReviveCommandFlag = false;
		
		Work.battleData.battleRetireFlag = false;
		
		Work.battleData.phase = BATTLE_PHASE.UNKNOWN;
		
		Work.result.battleEndFlag = false;
		
		// The socket callbacks lock the deck while disconnected and unlock it on reconnect.
		if (WebSocketManager.Instance != null) {
			WebSocketManager.Instance.connectedCallback += OnSocketConnected;
			WebSocketManager.Instance.disconnectedCallback += OnSocketDisConnected;
		}
		
		// Tutorial battles disable the menu buttons and start the skit that drives the scripted
		// steps.
		if (Work.battleData.battleTutorialFlag)
		{
			_UIMenu.disableButton = true;
			InitSkit();
		}
		
	}
	
	/// <summary>
	/// Undoes InitConfig and InitPlayer: restores the "Fastest" quality preset, removes every event
	/// subscription, resets the player state, finalizes the shared battle data and stops sound
	/// effects.
	/// </summary>
	protected virtual void EndConfig () {
		
		SetQualitySetting("Fastest");
		
		Work.commandLog.tensionChanged -= ChangeTension;
		
		Work.battleData.getReward -= OnGetReward;
		
		Work.battleData.autoPlayChanged -= ChangeAutoMode;
		
		// These two handlers are added in InitPlayer rather than InitConfig, but are removed here
		// with the rest.
		Work.myPlayer.abnormalityCallbacks -= ChangePlayerAbnormality;
		
		Work.playerConnected -= OnConnectPlayer;
		
		Work.weapon.updated -= OnWeaponUpdated;
		
		Work.myPlayer.state = BATTLE_PLAYER_STATE.START;
		
		Work.FinalizeBattle ();
		
		RenderSettings.fog = false;
		
		if (SingletonMonoBehaviour<SoundManager>.Exists()) {
			SingletonMonoBehaviour<SoundManager>.Instance.Se.StopAll();
		}
		
		if (WebSocketManager.Instance != null) {
			WebSocketManager.Instance.connectedCallback -= OnSocketConnected;
			WebSocketManager.Instance.disconnectedCallback -= OnSocketDisConnected;
		}
		
		Work.battleData.battleTutorialFlag = false;
	}
	
	/// <summary>
	/// Per-frame battle clock. It counts down the attack interval, periodically resends commands
	/// that have no result, runs the revive countdown, feeds announcements, hides the navi telop,
	/// clears chance time in the enemy phase and fires the tutorial hook once the reward screen
	/// appears.
	/// </summary>
	protected virtual void Update() {
		if(!isStart)
			return;
		
		_CountTimer += Time.deltaTime;
		
		// The attack interval pauses while a tutorial skit has control, so scripted dialogue does
		// not use up turn time.
		if( m_skit == null || m_skit != null && !m_skit.control.enabled ) {
			if(!_timerLock)
				Work.battleData.AttackIntervalTime = Math.Max (0.0f, Work.battleData.AttackIntervalTime - Time.deltaTime);
		}
		
		// Periodic pass, run once every _periodicalTime seconds.
		if(_CountTimer >= _periodicalTime) {
			
			_CountTimer = 0.0f;
			
			foreach (BattleComData data in mBattleComController.commandList) {
				// Ticks divided by 10,000,000 gives whole seconds. A command is retried when it is
				// at least _CommandCheckTime seconds old and has no result; for example, sent at
				// 100 s with a check time of 5, it is resent from 105 s on.
				if((data.m_time.Ticks/10000000) + _CommandCheckTime <= Work.currentTime.Ticks/10000000 && !data.m_resultFlag) {
					if(WebSocketManager.Instance.connected) {
						Debug.Log("RetryCommand:"+data.m_commandType);
						mBattleComController.Send(data.m_commandType, data.m_payloadData);
					}
					else {
						// While offline the timestamp is moved to now, so the full wait restarts
						// after reconnecting instead of resending at once.
						data.m_time = Work.currentTime;
					}
				}
			}
			// Keeps the revive popup's countdown in step with _ReviveCounterTime at the periodic
			// interval.
			if (m_lock != null) {
				if (_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE && m_lock.GetComponent <UIRevivePopup> () != null) {
					m_lock.GetComponent <UIRevivePopup> ().SetCountdown((int)_ReviveCounterTime);
				}
			}
		}
		
		// Revive countdown: after SetRetireInfo sets 10 s and 2 s, the popup closes at 10 s and
		// the automatic retire is sent about 2 s later, at roughly 12 s.
		if (_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE || _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE_CONFIRM) {
			if(!_battleLock)
			{
				_ReviveCounterTime -= Time.deltaTime;
				
				if(_ReviveCounterTime <= 0) {
					if (m_lock != null) {
						Destroy (m_lock.gameObject);
						m_lock = null;
					}
					
					_ReciveCounterTimeBackGround -= Time.deltaTime;
					
					// _ReviveCommandFlag makes the automatic retire fire only once, and it also
					// blocks it after the player chose to continue.
					if(_ReciveCounterTimeBackGround <= 0 && !_ReviveCommandFlag) {
						EscapeCommandSelect();
						_ReviveCounterTime = 0;
						_ReviveCommandFlag = true;
					}
				}
			}
		}
		
		// Announcements queue up while navi, a menu message or the battle lock is active and are
		// shown once all are clear.
		if (!Navico.GetNavicoActive() && !_UIMenu.GetMessageActive() && !_battleLock) {
			_battleAnnounce.UpdateAnnounceMessage ();
		}
		
		// _naviTelopWaitTime only grows while the navi is shown and resets as soon as it is
		// hidden.
		if(_UIMenu.CheckShowNavi()) {
			
			_naviTelopWaitTime += Time.deltaTime;
			if(_naviTelopWaitTime >= _naviTelopWaitTimeMax) {
				_UIMenu.HideNavi();
				_naviTelopWaitTime = 0.0f;
			}
		}
		else {
			_naviTelopWaitTime = 0.0f;
		}
		
		// Chance time cannot last into the enemy phase, so the player and every mob still in
		// CHANCE_TIME are returned to NORMAL.
		if (Work.battleData.phase == BATTLE_PHASE.ENEMY) {
			if (_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.CHANCE_TIME) {
				_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
			}
			foreach (BattlePlayerMob data in _playerMobs) {
				if (data.GetBattlePlayerState() == BATTLE_PLAYER_STATE.CHANCE_TIME) {
					data.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
				}
			}
		}
		
		// The tutorial reward hook fires once, on the first frame the "ResultReward" object is
		// active after the result screen exists.
		if (m_BattleResult != null) {
			GameObject resultReward = GameObject.Find ("ResultReward");
			if (resultReward != null && resultReward.activeInHierarchy) {
				if (m_tutorialWaitResultReward != null) {
					m_tutorialWaitResultReward ();
					m_tutorialWaitResultReward = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Tracks disconnection time. On the frame after a resume it stores the whole paused span in
	/// seconds and skips everything else; otherwise it adds frame time while offline, or runs
	/// ReconnectCheck while connected.
	/// </summary>
	void LateUpdate() {
		if (m_resumeFlag) {
			m_resumeFlag = false;
			// Tick difference divided by 10,000,000 gives whole seconds; a 7-second pause gives 7,
			// which passes the 5-second timeout in ReconnectCheck.
			_disconnectingtime = (Work.currentTime.Ticks - _appCloseTime.Ticks)/10000000;
			return;
		}
		
		if(WebSocketManager.Instance.connected) {
			ReconnectCheck();
		}
		else {
			_disconnectingtime = _disconnectingtime + Time.deltaTime;
		}
	}
	
	
	/// <summary>
	/// Call once per frame while waiting for the battle to start: every 4 seconds it reports this
	/// client's loading flag to the server.
	/// </summary>
	protected void OnCheckStartUpdate () {
		_startWaitInterval += Time.deltaTime;
		
		if(_startWaitInterval >= _startWaitIntervalMax) {
			_startWaitInterval = 0.0f;
			Dictionary<string, object> main_param = new Dictionary<string, object> ();
			main_param.Add ("loading", _startWaitFlag);
			BattleComController.Send(BATTLE_COM_COMMAND.SYNC_LOADING, main_param);
		}
	}
	
	/// <summary>
	/// Runs only while no result screen exists, so repeated result messages do not open a second
	/// one.
	/// </summary>
	protected virtual void OnBattleResultRecieve () {
		if (m_BattleResult == null) {
			
			// A nonzero lastAttackPlayerID marks a user finish (the local player or a matching
			// mob); zero means an NPC landed it, found by npc id.
			if (Work.result.lastAttackPlayerID != 0) {
				if (Work.result.lastAttackPlayerID == Work.myPlayer.userID) {
					_UIMenu.ShowFinishBlow (Work.myPlayer);
				}
				else {
					BattlePlayerMob mob = _playerMobs.Find (i=>i.data.userID == Work.result.lastAttackPlayerID);
					if (mob != null) _UIMenu.ShowFinishBlow (mob.data);
				}
			}
			else {
				BattlePlayerMob mob = _playerMobs.Find (i=>i.data.npcID == Work.result.lastAttackNpcID);
				if (mob != null) _UIMenu.ShowFinishBlow (mob.data);
			}
			
			// The menu is hidden, and after a 3-second wait the finish banner is removed and the
			// result screen is created.
			_UIMenu.SetVisible (UIMenu.Visiblity.Invisible);
			
			BattleGeneralWait.Create (3f, ()=>{
				_UIMenu.HideFinishBlow ();
				m_BattleResult = BattleResult.Create (()=>{
					// When the result screen closes, tutorial battles first run step 1302 (unless
					// already on it) before returning to the main menu; other battles go straight
					// back.
					if (Work.battleData.battleTutorialFlag && Work.tutorial.Step != (int)TutorialStepType.Step1302) {
						Work.tutorial.StartStep ((int)TutorialStepType.Step1302, gameObject,()=>{
							ScreenTransition.BlackOut (0.0f);
							
							GameManager.refreshList.Add ("mypage.all");
							
							SceneManager.Load ("MainMenu");
							
							UITips.Open (0);
						}, OnErrorTutorialBattleStepEnd);
					}
					else{
						ScreenTransition.BlackOut (0.0f);
						
						GameManager.refreshList.Add ("mypage.all");
					
						SceneManager.Load ("MainMenu");
						
						UITips.Open (0);
					}
				});
			});
		}
	}
	
	/// <summary>
	/// Pause stores the time; resume only sets a flag, and LateUpdate turns it into
	/// _disconnectingtime on the next frame.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
		if(Application.platform != RuntimePlatform.WindowsEditor) { // WindowsEditorはpause、resumeがエディタのフォーカスに応じて動いてしまうので無視する(テスト用)
			if(!pauseStatus) {
				m_resumeFlag = true;
			} else {
				_appCloseTime = Work.currentTime;
			}
		}
	}
	
	/// <summary>
	/// Runs while connected. If the accumulated offline time reached 5 seconds, it stops the
	/// battle, clears the battle states and shows a timeout popup whose confirm asks the server for
	/// the start status and enters the reconnect state. Tutorials, retirement, a battle not yet
	/// started or already shown as finished are exempt.
	/// </summary>
	private void ReconnectCheck() {
		
		if(BattleState.Instance.battleStateRetire.enabled)
		{
			return;
		}
		
		if(!WebSocketManager.Instance.connected) {
			return;
		}
		
		if (Work.battleData.battleTutorialFlag) {
			return;
		}
		
		if (!isStart) {
			return;
		}
		
		if (m_BattleResult != null) {
			return;
		}
		
		if(_disconnectingtime >= 5f && !Work.result.battleEndFlag) {
			
			if (UITips.isOpen) {
				UITips.Close (false);
			}
			
			// Everything interactive is shut down before the popup, so no card or menu input can
			// reach the cleared state.
			_battleLock = true;
			LoadingIcon.Remove (this);
			
			
			BattleState.Instance.lockFlag = true;
			
			UIEscapePopup.Close ();
			
			_UIMenu.disableButton = true;

			
			if(m_lock != null) {
				Destroy (m_lock.gameObject);
				m_lock = null;
			}
			
			
			BattleState.Instance.Clear ();
			
			
			
			
			// On confirm, isStart is cleared so Update pauses until the reconnect state restarts
			// the battle.
			m_lock = MessagePopup.Check (Lang.Get (Lang.Battle.BattleTimeOut), ()=>{
				ScreenTransition.BlackOut (0f);
				isStart = false;
				
				Dictionary<string, object> main_param = new Dictionary<string, object> ();
				BattleComController.Send(BATTLE_COM_COMMAND.GET_START_STATUS, main_param);
				
				
				
				
				
				
				
				BattleState.Instance.Clear ();
				BattleState.Instance.battleStateReConnect.enabled = true;
			});
		}
		// Reached on every connected call, so offline time only accumulates across a continuous
		// disconnect.
		_disconnectingtime = 0.0f;
	}

	/// <summary>
	/// Starts a normal player turn: sets the phase, refreshes other players' HUD life, shows
	/// knocked-back NPCs, handles phase changes, restores the UI and deck, recomputes the tension
	/// threshold and, after 2 seconds, runs ChangePlayerTurnEnd. Does nothing while BattleState is
	/// locked.
	/// </summary>
	protected void enablePlayer () {
		if(BattleState.Instance.lockFlag)
			return;
		
		
		Work.battleData.BattleState = BATTLE_STATE.PLAYER_TURN;
		Work.battleData.phase = BATTLE_PHASE.PLAYER;
		
		_battlePlayerTurn = Work.myPlayer.turn;
		
		foreach (BtPlayerData data in Work.playerList) {
			if (data.userID != Work.userData.userID && HUDManager.GetHUD (data.userID) != null) {
				HUDManager.GetHUD (data.userID).UpdateLife (data.life, data.lifeMax);
			}
		}
		
		// NPC mobs (userID 0) with no life left have their enchant status refreshed and cleared
		// and play the knockback motion.
		foreach (BattlePlayerMob mob in _playerMobs) {
			if (mob.data.userID == 0 && mob.data.life <= 0) {
				mob.data.ClearUpdateEnchantStatus();
				mob.data.UpdateEnchantStatus();
				mob.data.ClearEnchantStatus();
				mob.ChangeMotion(AvatarDefine.MotionId.battle_knockback);
			}
		}
		
		
		CheckPlayerPhase ();
		
		
		// Phase status 2 means the local player has fully joined, so the NPC mob created in
		// InitPlayer for the player's own slot is removed and the player avatar is restored to
		// normal scale.
		if (Work.myPlayer.phaseStatus == 2) {
			BattlePlayerMob mob = _playerMobs.Find (i=>i.data.slotID == Work.myPlayer.slotID);
			if (mob != null) {
				_playerMobs.Remove (mob);
				_avatarList.Remove (mob.trans);
				Destroy (mob.gameObject);
				_UIMenu.OnBtPlayerConnected (Work.myPlayer);
			}
			_player.trans.localScale = new Vector3 (1,1,1);
		}
		_UIMenu.ShowRound (_battlePlayerTurn);
		
		
		// The battle lock is released and the deck unlocked only after this 2-second wait, inside
		// ChangePlayerTurnEnd.
		BattleGeneralWait.Create (2f, ()=>{ChangePlayerTurnEnd ();});
		
		_player.pos = _avaterPositions[0];
		
		
		_UIMenu.SetVisible (UIMenu.Visiblity.Full);
		
		ChangeWeaponLock();
		
		Work.playerList.ForEach (p=>p.UpdateEnchantStatus ());
		
		
		_UIDeck.SetState ();
		
		_UIDeck.clearViewArms();
		
		UpdatePlayersState ();
		
		
		// Threshold is the next hundred above the current tension: 0 gives 100, 250 gives
		// (250/100)*100+100 = 300, and exactly 300 gives 400.
		if(Work.commandLog.tension == 0) {
			_tensionUpInterval = 100;
		}
		else {
			_tensionUpInterval = ((Work.commandLog.tension / 100) * 100) + 100;
		}
		
		ChangeAvaterDepth(false);
		
		_UIDeck.AddDeckCardTension (Work.commandLog.tension);
		_UIDeck.UpdateDeckCardLock ();
		
		_playerAttackingFlag = false;

		
		SetStateMotion ();
	}
	
	/// <summary>
	/// Lets the player and every mob pick the motion that matches their current state.
	/// </summary>
	private void SetStateMotion () {
		
		_player.CheckStateMotion ();
		foreach(BattlePlayerMob mob in _playerMobs) {
			mob.CheckStateMotion ();
		}
	}
	
	/// <summary>
	/// Reduced version of enablePlayer for resuming after a reconnect: it clears the reconnect flag
	/// and restores UI, deck and tension threshold, without the turn-start wait, phase checks or
	/// NPC knockback handling.
	/// </summary>
	protected void enableReconnectPlayer () {
		Work.battleData.BattleState = BATTLE_STATE.PLAYER_TURN;
		Work.battleData.phase = BATTLE_PHASE.PLAYER;
		
		_battlePlayerTurn = Work.myPlayer.turn;
		
		Work.battleData.battleReconnectFlag = false;

		foreach (BtPlayerData data in Work.playerList) {
			if (data.userID != Work.userData.userID && HUDManager.GetHUD (data.userID) != null) {
				HUDManager.GetHUD (data.userID).UpdateLife (data.life, data.lifeMax);
			}
		}
		
		_player.pos = _avaterPositions[0];
		
		_UIMenu.SetVisible (UIMenu.Visiblity.Full);
		
		ChangeWeaponLock();
		
		Work.playerList.ForEach (p=>p.UpdateEnchantStatus ());
		
		
		_UIDeck.SetState ();
		
		UpdatePlayersState ();
		
		
		if(Work.commandLog.tension == 0) {
			_tensionUpInterval = 100;
		}
		else {
			_tensionUpInterval = ((Work.commandLog.tension / 100) * 100) + 100;
		}
		
		ChangeAvaterDepth(false);
	}
	
	/// <summary>
	/// Weapons are usable only on the final round and only when the player is not in the STICK
	/// state.
	/// </summary>
	private void ChangeWeaponLock() {
		if (_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.STICK || Work.battleData.roundNumber != Work.battleData.roundNumberMax) {
			_UIWeapon.Lock (this);
		}
		else {
			_UIWeapon.Unlock (this);
		}
	}
	
	
	/// <summary>
	/// Plays the local player's attack result. It sets the camera hold time from the skill, targets
	/// the main boss or the miniboss named by boss_status_id, and starts the arms animation, which
	/// ends in playerActionEnd.
	/// </summary>
	protected void OnPlayerAttackRecieve (CommandResult result) {
		SkillInfo skillInfo = Work.db_master.GetSkill (result.GetInt ("equip_skill_id", 0));
		
		if (skillInfo != null) {
			BattleCamera.Instance.CommandCamera.SetPutTime(skillInfo.camera_time);
			BattleCamera.Instance.ChanceCommandCamera.SetPutTime(skillInfo.camera_time);
		}
		
		int BossStatusID = result.GetInt("boss_status_id", 0);
		
		// A status id matching neither the main boss nor any miniboss leaves the previous target
		// unchanged.
		if (BossStatusID == _boss.bossStatusID) {
			_player.SetTarget (_boss);
		} else {
			var minibossData = _minibosslist.Find (k => k.bossStatusID == BossStatusID);
			if (minibossData != null) {
				_player.SetTarget (minibossData);
				minibossData.UpdateHUD ();
			}
		}
		
		_player.ImportUseArmsCommand (result, ()=>{playerActionEnd ();});
		
		
		int buff_id = 0;
		result.TryGetInt ("buff_id", ref buff_id);

		// Gauge values arrive as percentages and are scaled to ratios; 40 and 65 become 0.4 and
		// 0.65.
		if (buff_id != 0) {
			Work.GetBossData(0).buff_user_id = Work.myPlayer.userID;
			_UIMenu.UpdateBossBuffRatio (buff_id, result.GetFloat ("before_buff_gauge", 0.0f)/100f, result.GetFloat ("buff_gauge", 0.0f)/100f);
		}
		
		SetCommandBuffDamage (result);
	}
	
	
	/// <summary>
	/// Plays the local player's protector card result. An unknown skill just unlocks the deck;
	/// otherwise a thumbnail and skill balloon appear first, and the effect and the state of each
	/// affected ally are applied when the balloon finishes.
	/// </summary>
	protected void OnPlayerProtectorRecieve (CommandResult result) {
		SkillInfo skill_data = Work.db_master.GetSkill (result.GetInt ("equip_skill_id", 0));
		
		if(skill_data == null) {
			CardUnLock (false);
		}
		else {
			SetCommandBuffDamage (result);
			BattleCamera.Instance.ChanceCommandCamera.SetPutTime(skill_data.camera_time);
			BattleCamera.Instance.UseSkillCamera.SetPutTime(skill_data.camera_time);
			
			int serial_no = result.GetInt ("equip_serial_no", 0);
			EquipData eD = Work.myPlayer.GetProtector (serial_no);
			EquipThumbApper.Create (eD, _player.pos, null, null);
			SkillBalloon.Create (_player.trans, SkillBalloon.Type.Protector, skill_data.name, this, ()=>{
				_player.ImportUseProtectorCommand (result, ()=>{playerActionEnd ();});
				
				// Skill kind 31 also plays the effect on the caster and refreshes the tension
				// display.
				if (skill_data.skill_kind == 31) {
					_player.CallProtectorEffect (skill_data.skill_id);
					
					UpdateUIMenu (false, false, false, true);
				}
				
				// Each entry updates one affected ally: a nonzero user_id updates that user's data
				// (the local player or a mob), otherwise the entry is matched to an NPC mob by
				// npc_id.
				CommandResult[] user_list = result.GetChildren ("user_list");
				
				if(user_list != null) {
					foreach (CommandResult child_data in user_list) {
						int user_id = child_data.GetInt ("user_id", 0);
						if (user_id != 0) {
							BtPlayerData playerData = Work.GetBtPlayer(user_id, 0);
							if (playerData != null) playerData.Import (child_data);

							if (user_id == Work.myPlayer.userID) {
								_player.CallProtectorEffect (skill_data.skill_id);
							}
							else {
								BattlePlayerMob target_mob = _playerMobs.Find (i=>i.data.userID == user_id);
								if (target_mob != null) {
									target_mob.CallProtectorEffect (skill_data.skill_id);
								}
							}
						}
						else {
							int npc_id = child_data.GetInt ("npc_id", 0);
							BattlePlayerMob target_mob = _playerMobs.Find (i=>i.data.npcID == npc_id);
							if (target_mob != null) {
								target_mob.CallProtectorEffect (skill_data.skill_id);
								target_mob.data.Import (child_data);
							}
						}
					}
					
					ChangePlayerAbnormality();
					
					Work.playerList.ForEach (p=>p.UpdateEnchantStatus ());
				}
				else {
					// Without a user list no ally data changed, so the deck is only unlocked.
					CardUnLock (false);
				}
			});
		}
	}
	
	/// <summary>
	/// Same as OnPlayerProtectorRecieve for another user's protector: the caster mob is found by
	/// user_id and the nested command_result drives the animation, which ends in
	/// mobPlayerActionEnd. Nothing happens when the nested result or skill is missing.
	/// </summary>
	protected void OnMobProtectorRecieve (CommandResult result) {
		CommandResult commandResult = result.GetChild ("command_result");
		
		
		int user_id = 0;
		
		if (commandResult != null) {
			SkillInfo skill_data = Work.db_master.GetSkill (commandResult.GetInt ("equip_skill_id", 0));
			
			if (skill_data != null) {
				user_id = result.GetInt ("user_id", 0);
				
				BattlePlayerMob mob = _playerMobs.Find (i=>i.data.userID == user_id);
				if (mob != null) {
					mob.ImportUseProtectorCommand (result.GetChild ("command_result"), ()=>{mobPlayerActionEnd ();});
					
					if (skill_data.skill_kind == 31) {
						mob.CallProtectorEffect (skill_data.skill_id);
						
						UpdateUIMenu (false, false, false, true);
					}
				}
				
				// user_id and mob are reused for each affected entry, after the caster has been
				// handled.
				CommandResult[] user_list = commandResult.GetChildren ("user_list");
				
				if(user_list != null) {
					foreach (CommandResult child_data in user_list) {
						user_id = child_data.GetInt ("user_id", 0);
						if (user_id != 0) {
							BtPlayerData playerData = Work.GetBtPlayer(user_id, 0);
							if (playerData != null) playerData.Import (child_data);

							if (user_id == Work.myPlayer.userID) {
								_player.CallProtectorEffect (skill_data.skill_id);
							}
							else {
								mob = _playerMobs.Find (i=>i.data.userID == user_id);
								if (mob != null) {
									mob.CallProtectorEffect (skill_data.skill_id);
								}
							}
						}
						else {
							int npc_id = child_data.GetInt ("npc_id", 0);
							mob = _playerMobs.Find (i=>i.data.npcID == npc_id);
							if (mob != null) {
								mob.CallProtectorEffect (skill_data.skill_id);
								mob.data.Import (child_data);
							}
						}
					}
					
					SkillInfo busterData = Work.db_master.GetSkill (commandResult.GetInt ("equip_skill_id", 0));
					
					if (busterData != null) {
						ChangePlayerAbnormality();
						
						Work.playerList.ForEach (p=>p.UpdateEnchantStatus ());
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Plays another user's attack: the mob is found by user_id, its target set from
	/// boss_status_id, and the nested command_result animated. The buff gauge update runs even if
	/// no mob matches.
	/// </summary>
	protected void OnMobAttackRecieve (CommandResult result) {
		int user_id = result.GetInt ("user_id", 0);
		BattlePlayerMob target_mob = _playerMobs.Find (i=>i.data.userID == user_id);
		if (target_mob != null) {
			
			int BossStatusID = result.GetInt("boss_status_id", 0);
		
			if (BossStatusID == _boss.bossStatusID) {
				target_mob.SetTarget (_boss);
			} else {
				var minibossData = _minibosslist.Find (k => k.bossStatusID == BossStatusID);
				if (minibossData != null) {
					target_mob.SetTarget (minibossData);
					minibossData.UpdateHUD ();
				}
			}
			
			target_mob.ImportUseArmsCommand (result.GetChild ("command_result"), ()=>{mobPlayerActionEnd ();});
		}
		
		int buff_id = 0;
		
		result.TryGetInt ("buff_id", ref buff_id);
		
		if (buff_id != 0) {
			Work.GetBossData(0).buff_user_id = user_id;
			_UIMenu.UpdateBossBuffRatio (buff_id, result.GetFloat ("before_buff_gauge", 0.0f)/100f, result.GetFloat ("buff_gauge", 0.0f)/100f);
		}
	}
	
	
	/// <summary>
	/// Plays an NPC attack for the mob in the given slot against the main boss; dead or missing
	/// NPCs are only logged.
	/// </summary>
	protected void OnNPCAttackRecieve (CommandResult result) {
		int slot_id = result.GetInt ("slot_id", 0);
		BattlePlayerMob target_mob = _playerMobs.Find (i=>i.data.slotID == slot_id);
		if (target_mob != null && target_mob.data.life > 0) {
			target_mob.SetTarget (_boss);
			target_mob.ImportUseNpcCommand (result, ()=>{mobPlayerActionEnd ();});
		}
		else {
			Debug.LogWarning ("npcAttack no npcData");
		}
	}
	
	/// <summary>
	/// Records only buff id 1 from command_buff; if several entries match, the last one wins.
	/// </summary>
	protected void SetCommandBuffDamage (CommandResult result) {
		CommandResult[] child_buffs = result.GetChildren ("command_buff");
		if (child_buffs != null && child_buffs.Length > 0) {
			foreach (CommandResult child_buff in child_buffs) {
				if (child_buff.GetInt ("buff_id", 0) == 1) {
					_playerCommandBuffData.buffDamage = child_buff.GetInt ("buff_damage_hp", 0);
					_playerCommandBuffData.buffID = child_buff.GetInt ("buff_id", 0);
					_playerCommandBuffData.buffName = "炎上";
				}
			}
		}
	}
	
	
	/// <summary>
	/// Applies pending burn damage once: refreshes the user's life and shows the damage as a
	/// negative number at the player position, then clears the record.
	/// </summary>
	protected void CallCommandBuffDamage () {
		if (_playerCommandBuffData.buffID != 0) {
			UpdateUIMenu (false, true, false, false);
			_UIMenu.ShowLifeCounter (_playerCommandBuffData.buffDamage * -1, _player.pos, false);
			_playerCommandBuffData.Init ();
		}
	}
	
	
	/// <summary>
	/// Creates the local player's avatar at position 0, subscribes to abnormality changes and joins
	/// its fort. While not fully joined (phase status other than 2) it also spawns the NPC listed
	/// for the player's own slot. It then builds mobs for everyone already present and subscribes
	/// to later joins.
	/// </summary>
	protected void InitPlayer (BattleBoss target, Vector3 startPosition){
		
		_player = BattlePlayer.Create (_plyaerPrefab, Work.myPlayer, this, m_sceneRoot);
		
		_player.SetTarget (target);
		_player.pos = _avaterPositions[0];
		_player.BasePoint = _avaterPositions [0];
		
		_avatarList.Add (_player.spriteTrans);
		
		
		Work.myPlayer.abnormalityCallbacks += ChangePlayerAbnormality;
		
		Work.GetFortState(Work.myPlayer.fortID).Join ();
		
		
		if (Work.myPlayer.phaseStatus != 2) {
			if (Work.battleData.npcListData != null) {
				foreach (CommandResult child in Work.battleData.npcListData) {
					CommandResult tmpData = child.GetChild ("user");
					if (tmpData != null && tmpData.GetInt ("slot_id", 0) == Work.myPlayer.slotID) {
						BtPlayerData mob_data = new BtPlayerData();
						mob_data.NpcImport (tmpData);
						
						// The NPC for the player's own slot always uses view index 0, the same
						// spot the player occupies.
						int view_index = 0;
						BattlePlayerMob mob = BattlePlayerMob.Create (_playerMobPrefab, mob_data, this, _playerMobRoot, view_index);
						mob.SetTarget (_boss);
						mob.SetUserPlayer (_player);
						_playerMobs.Add (mob);
						_avatarList.Add (mob.spriteTrans);
						
						_UIMenu.OnBtPlayerConnected (mob_data);
						break;
					}
				}
			}
		}
		
		// Existing players are built through the same path as later joiners, so both are handled
		// alike.
		foreach (BtPlayerData data in Work.playerList) {
			OnConnectPlayer (data);
		}

		Work.playerConnected += OnConnectPlayer;
	}
	
	
	/// <summary>
	/// Builds a mob for a user who joined, ignoring the local player and NPCs. If the slot already
	/// has a mob, that mob's data is removed from Work and its view index is reused so the newcomer
	/// takes the same spot; otherwise the fort's current join count becomes the index.
	/// </summary>
	protected void OnConnectPlayer (BtPlayerData playerData) {
		if (playerData.isMe) return;
		if (playerData.npcID != 0) return;
		
		int view_index = Work.GetFortState (playerData.fortID).joinNum;
		var mob = _playerMobs.Find (i => i.data.slotID == playerData.slotID);
		
		if (mob != null) {
			Work.RemovePlayer(mob.data);
			view_index = mob.GetViewIndex ();
			_playerMobs.Remove (mob);
			_avatarList.Remove (mob.trans);
			Destroy (mob.gameObject);
		}
		
		playerData.viewIndex = view_index;
		
		_UIMenu.OnBtPlayerConnected (playerData);
		
		BattlePlayerMob targetMob = BattlePlayerMob.Create (_playerMobPrefab, playerData, this, _playerMobRoot, view_index);

		Work.GetFortState(playerData.fortID).Join ();
		
		targetMob.SetTarget (_boss);
		targetMob.SetUserPlayer (_player);
		_playerMobs.Add (targetMob);
		_avatarList.Add (targetMob.spriteTrans);
		
		// The join announcement is shown only after the battle has started, not for players found
		// during setup.
		if (isStart) {
			_battleAnnounce.SetAnnounceMessage (string.Format (Lang.Get (Lang.Battle.PlayerJoin), targetMob.data.name), BattleAnnounceTrigger.playerJoin, Navico.Type.navi_m, Navico.Face.face_01);
		}
	}
	
	
	/// <summary>
	/// Adds mobs for NPCs listed in the battle data, skipping slots that already have a mob and the
	/// local player's slot.
	/// </summary>
	protected void InitNPC () {
		if (Work.battleData.npcListData == null)
			return;
		
		foreach (CommandResult child in Work.battleData.npcListData) {
			CommandResult tmpData = child.GetChild ("user");
			if (tmpData != null) {
				var mob = _playerMobs.Find (i => i.data.slotID == tmpData.GetInt ("slot_id", 0));
				if (mob == null && Work.myPlayer.slotID != tmpData.GetInt ("slot_id", 0)) {
					BtPlayerData playerData = new BtPlayerData ();
					playerData.NpcImport (tmpData);
					
					Work.AddPlayer (playerData);
					
					int view_index = Work.GetFortState (playerData.fortID).joinNum;
					
					BattlePlayerMob targetMob = BattlePlayerMob.Create (_playerMobPrefab, playerData, this, _playerMobRoot, view_index);
				
					Work.GetFortState(playerData.fortID).Join ();
					
					targetMob.SetTarget (_boss);
					targetMob.SetUserPlayer (_player);
					_playerMobs.Add (targetMob);
					_avatarList.Add (targetMob.spriteTrans);
					
					_UIMenu.OnBtPlayerConnected (playerData);
				}
				
				// Stops adding NPCs once Work.playerList holds five or more participants.
				if (Work.playerList.Count >= 5) {
					break;
				}
			}
		}
	}
	
	protected void AvaterFall () {
		_player.Fall ();
		
		foreach (BattlePlayerMob player in _playerMobs) {
			player.Fall ();
		}
	}
	
	/// <summary>
	/// Finishes the local player's action. If the player died, a player holding at least 100 ruby
	/// against a boss whose kind is not 2 gets the revive popup; a player with 0 or less sees a
	/// no-stone message and then retires; any other case retires immediately. A living player gets
	/// the deck back if attack time remains, then boss deaths and health are refreshed.
	/// </summary>
	protected void playerActionEnd () {
		CallCommandBuffDamage ();
		
		if(Work.myPlayer.life <= 0) {
			if (Work.userData.ruby >= 100) {
				if (_player.GetBattlePlayerState () != BATTLE_PLAYER_STATE.RETIRE
				    || _player.GetBattlePlayerState () != BATTLE_PLAYER_STATE.RETIRE_CONFIRM) {
					if (Work.GetBossData (0).kind != 2) {
						SetRetireInfo ();
						return;
					} 
					
				}
			}
			
			
			if (Work.userData.ruby <= 0) {
				
				if (m_lock != null) {
					Destroy (m_lock.gameObject);
					m_lock = null;
				}
				
				BattleState.Instance.Clear ();
				
				m_lock = MessagePopup.Check (Lang.Get (Lang.Battle.ReviveNoStone), ()=>{EscapeCommandSelect ();});
			}
			else {
				EscapeCommandSelect ();
			}
			
			return;
		}
		
		// With no attack time left the deck stays locked, and the turn end is left to the rest of
		// the turn flow.
		if (Work.battleData.AttackIntervalTime > 0.0f) {
			CardUnLock (false);
		}
		
		
		CheckDeathFlag ();
		
		
		_boss.UpdateHealthStatus ();
	}
	
	/// <summary>
	/// End of another participant's action: only boss deaths and the boss health display are
	/// refreshed, since the local deck is not affected.
	/// </summary>
	protected void mobPlayerActionEnd () {
		CheckDeathFlag ();
		
		_boss.UpdateHealthStatus ();
	}
	
	protected void UpdatePlayersState () {
		_player.UpdateState ();
		
		foreach(BattlePlayerMob player in _playerMobs) {
			player.UpdateState ();
		}
	}
	
	
	/// <summary>
	/// Turning auto mode on locks the cards and restarts the auto timer; turning it off unlocks
	/// them only when the player has no action still playing.
	/// </summary>
	public void ChangeAutoMode (bool modeFlag) {
		_playerAutoFlag = modeFlag;
		if(modeFlag) {
			CardLock ();
			_playerAutoTimer = _playerAutoInterval;
		}
		else if(_player.actionCallback == null) {
			CardUnLock (false);
		}
	}
	
	
	/// <summary>
	/// Lets the deck choose and play a card, then restarts the interval for the next automatic
	/// attack.
	/// </summary>
	protected void callPlayerAutoAttack () {
		_UIDeck.AutoPlayerAttack ();
		_playerAutoTimer = _playerAutoInterval;
	}
	
	protected void ChangeAvaterDepth (bool depthFlag) {
		_player.depthTest = depthFlag;
		
		foreach (BattlePlayerMob player in _playerMobs) {
			player.depthTest = depthFlag;
		}
	}
	
	/// <summary>
	/// Coroutine for the tutorial chance jump. Each mob jumps 50 units up with 0.1 s between mobs,
	/// then the player; when the player lands, chance time starts, both chance cameras move to the
	/// current part's climb point and the knockdown status is requested.
	/// </summary>
	protected IEnumerator CoPlayerDownJump () {
		foreach(BattlePlayerMob mob_data in _playerMobs) {
			mob_data.ChanceTimeJump(mob_data.pos, new Vector3(mob_data.pos.x, mob_data.pos.y+50.0f, mob_data.pos.z), false, ()=>{}, 1.5f);
			
			mob_data.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME);
			
			yield return new WaitForSeconds (0.1f);
		}
		_player.ChanceTimeJump(_player.pos, new Vector3(_player.pos.x, _player.pos.y+50.0f, _player.pos.z), false,
			()=>{
				_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME);
				
				BattleCamera.Instance.ChanceCamera.SetCameraPosition(_boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).camera_point);
				BattleCamera.Instance.ChanceCommandCamera.SetCameraPosition(_boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).camera_point);
				
				Dictionary<string, object> main_param = new Dictionary<string, object>();
				BattleComController.Send(BATTLE_COM_COMMAND.GET_KNOCKDOWN_STATUS, main_param);
				},
			1.5f);
	}
	
	
	/// <summary>
	/// Drops every mob and then the player back to NORMAL, 0.1 s apart, and calls the optional
	/// callback after the player.
	/// </summary>
	protected IEnumerator CoPlayerDownFall (Action callbackFunc = null) {
		foreach(BattlePlayerMob mob_data in _playerMobs) {
			mob_data.Fall ();
			mob_data.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
			yield return new WaitForSeconds (0.1f);
		}
		_player.Fall ();
		_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
		
		if(callbackFunc != null) {
			callbackFunc ();
		}
	}
	
	/// <summary>
	/// Resumes the boss after a part break or time-up. If the battle is not won: on time-up
	/// everyone returns to NORMAL; otherwise everyone jumps onto the current part's climb route for
	/// chance time. The timer lock is released in both cases.
	/// </summary>
	protected void ChangeParts() {
		
		_target_boss_attack_parts = _target_boss_parts;
		
		_boss.Pause(false);
		
		if(!_battleTurnFlags.battleWin) {
			if (_battleTurnFlags.playerTurnTimeUp) {
				
				_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
				
				foreach (BattlePlayerMob mob in _playerMobs) {
					mob.SetBattlePlayerState(BATTLE_PLAYER_STATE.NORMAL);
				}
				
				_timerLock = false;
			}
			else {
				// Part 3 uses the destruct_c navi; every other part uses destruct_b.
				if (_target_boss_parts == 3) {
					_UIMenu.ShowNavi (UIMenu.NaviType.destruct_c);
				}
				else {
					_UIMenu.ShowNavi (UIMenu.NaviType.destruct_b);
				}

				// Mobs land on the route point at their view index, so the route needs more points
				// than the highest view index; the player takes point 0.
				foreach (BattlePlayerMob mob in _playerMobs) {
					mob.ChanceTimeJump(mob.pos, _boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).points[mob.GetViewIndex ()].position, true, ()=>{}, 1.0f);
					
					mob.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME);
				}
				
				// The player's landing callback is what unlocks the deck and timer, so chance
				// attacks cannot start before the jump ends.
				_player.ChanceTimeJump(_player.pos, _boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).points[0].position, true,
					()=>{
						BattleCamera.Instance.ChanceCamera.SetCameraPosition(_boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).camera_point);
						BattleCamera.Instance.ChanceCommandCamera.SetCameraPosition(_boss.GetClimbRoute(string.Format("point_{0}", Work.GetBossData(0).partsID)).camera_point);
						
						_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.CHANCE_TIME);
						
						CardUnLock (false);
						
						_timerLock = false;
					}, 
					1.0f);
			}
		}
	}
	
	/// <summary>
	/// Plays the entry music and the sound of boss animation 20 if it has a label. When the appear
	/// sequence ends, the start navi and the battle music selected by CallBattleBGM follow.
	/// </summary>
	protected void BossAppear () {
		
		SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_entry_00", true);
		if(_boss != null && _boss.bossAnimations [20] != null && _boss.bossAnimations [20].soundlabelName != string.Empty)
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName(_boss.bossAnimations [20].soundlabelName, true);
		
		
		
		_UIMenu.SetVisible (UIMenu.Visiblity.ChatOnly);
		
		_boss.demoAppear.Play (_bossEffectPlayer);
		
		_boss.BossAppear (_bossEffectPlayer, (boss_data)=>{
				CallStartEffect ();
				
				CallBattleBGM();
		});
	}
	
	/// <summary>
	/// Plays the idle motion in place of an attack and continues the queue through EndBossAttack.
	/// </summary>
	protected void BossIdle (BattleBoss _attackBoss) {
		_attackBoss.Idle (_bossEffectPlayer, (boss_data)=>{
			EndBossAttack ();
		});
	}
	
	
	
	/// <summary>
	/// Plays one boss action. An attack type beyond actionDatas or with a null entry falls back to
	/// idle; otherwise the effect player is tinted with the buff's color, the boss camera is aimed,
	/// and the action plays. Every path ends in EndBossAttack.
	/// </summary>
	protected void BossCallAction (string ActionMessage, BattleBoss boss_data, BtBossData bt_boss) {
		
		if (bt_boss.BossAttackType >= boss_data.actionDatas.Length) {
			BossIdle (boss_data);
		}
		else if(boss_data.actionDatas[bt_boss.BossAttackType] != null) {
			
			
			BattleAbnoramlityKind maskData = Work.battle_skill_eff.GetBattleAbnormalityData (bt_boss.BossAttackBuffID);
			if(maskData != null) {
				_bossEffectPlayer.SetColor(maskData.effect_color);
			}
			
			
			
			BattleCamera.Instance.BossCamera.SetViewPoint (boss_data.actionDatas[bt_boss.BossAttackType].action._viewPoint);
			
			boss_data.PlayAction (bt_boss.BossAttackType, _bossEffectPlayer, (_boss_data)=>{
				EndBossAttack ();
			});
			
			
		}
		else {
			BossIdle (boss_data);
		}
		
	}

	
	
	/// <summary>
	/// Takes the head of the boss action queue. It resolves the acting boss (main or miniboss),
	/// imports its action and the damage to each player, plays it, then removes it. Entries whose
	/// boss cannot be resolved are dropped and the queue continues.
	/// </summary>
	protected void CallBossAction () {
		
		
		if (Work.battleData.BossActionData.Count <= 0) {
			EndBossAttack ();
		}
		else{
			int boss_status_id = Work.battleData.BossActionData[0].bossStatusID;
			
			var tmp_btboss = Work.GetBossDataInStatusID(boss_status_id);
			
			BattleBoss boss_data = null;
			
			if (tmp_btboss != null && _boss.bossStatusID == tmp_btboss.statusID) {
				boss_data = _boss;
			}
			else if (tmp_btboss != null) {
				boss_data = _minibosslist.Find(k => k.bossStatusID == tmp_btboss.statusID);
			}
			
			if (tmp_btboss != null && boss_data != null) {
				
				
				// Damage is imported before the animation starts, so the avatars and shared data
				// already hold the new values while it plays.
				tmp_btboss.ActionImport (Work.battleData.BossActionData[0].resultData);
				
				CommandResult[] damage_user_list = Work.battleData.BossActionData[0].resultData.GetChildren ("damage_user_list");
				ImportDamageData (damage_user_list);
				Work.DamageImport (damage_user_list);
				
				BossCallAction (Work.battleData.BossActionData[0].resultData.GetString ("announce_message", null), boss_data, tmp_btboss);
				
				Work.battleData.BossActionData.RemoveAt (0);
			}
			else {
				Work.battleData.BossActionData.RemoveAt (0);
				EndBossAttack ();
			}
		}
	}
	
	
	
	/// <summary>
	/// Drives the queue: each finished action calls back here, and the next one runs until the
	/// queue is empty. Then the idle type is refreshed and the boss states are turned off.
	/// </summary>
	protected void EndBossAttack () {
		if (Work.battleData.BossActionData.Count > 0) {
			CallBossAction ();
		}
		else {
			ChangeBossIdleType();
			ChangeBossStateFall();
		}
	}
	
	/// <summary>
	/// Stores the rarity of a break reward for CallRewardBallEffect, which falls back to it when no
	/// reward matches the broken part.
	/// </summary>
	protected void OnGetReward (int realityID)
	{
		m_breakRewardReality = realityID;
	}
	
	
	/// <summary>
	/// Spawns the reward ball for the part just attacked. When that part has both a climb route and
	/// a listed reward, the ball appears at the break effect and the count for its rarity grows by
	/// one; otherwise it appears at the player with the stored rarity. The stored rarity is cleared
	/// in both cases.
	/// </summary>
	protected void CallRewardBallEffect () {
		ClimbRoute climbRoute = _boss.GetClimbRoute(string.Format("point_{0}", _target_boss_attack_parts));
		
		BtBreakReward reward = Work.battleData.bossBreakReward.Find (i=>i.partsID == _target_boss_attack_parts);
		
		if(climbRoute != null && reward != null) {
			_UIMenu.RewardBallCreate (climbRoute.break_effect.transform, reward.Rarity);
			Work.battleData.SetRewardNum (reward.Rarity, Work.battleData.GetRewardNum (reward.Rarity) + 1);
		}
		else {
			_UIMenu.RewardBallCreate (this._player.transform, m_breakRewardReality);
		}
		
		m_breakRewardReality = 0;
	}
	
	
	/// <summary>
	/// Moves the battle to the interval state by clearing every state and enabling the interval
	/// one.
	/// </summary>
	protected virtual void changeBossData () {
		BattleState.Instance.Clear ();
		BattleState.Instance.battleStateInterval.enabled = true;
	}
	
	
	/// <summary>
	/// Updates the boss state, and when vd_state is 1 and the boss state is 2, 3 or 4 it shows the
	/// anger navi.
	/// </summary>
	protected void bossStateChange () {
		_boss.SetState ();
		
		if (Work.battleData.vd_state != 1)
			return;
		
		if (_boss.bossBtData.state == 2 || _boss.bossBtData.state == 3 || _boss.bossBtData.state == 4) {
			_UIMenu.ShowNavi (UIMenu.NaviType.anger);
		}
	}
	
	/// <summary>
	/// Marks each boss whose hp has reached zero exactly once through deathFlag. Minibosses also
	/// lose their HUD and play the death animation, after which they are hidden and an explosion
	/// effect is spawned; the main boss is only flagged.
	/// </summary>
	private void CheckDeathFlag () {
		for(int i = 0; i < Work.GetBossCount(); i++) {
			BtBossData bt_boss = Work.GetBossData(i);
			if (!bt_boss.deathFlag && bt_boss.hp <= 0) {
				bt_boss.deathFlag = true;
				
				var minibossData = _minibosslist.Find (k => k.bossStatusID == bt_boss.statusID);
				if (minibossData != null) {
					if (minibossData.hudEnemy != null) {
						minibossData.hudEnemy.targeted = false;
						GameObject.DestroyObject (minibossData.hudEnemy.gameObject);
					}
					minibossData.Die (_bossEffectPlayer, (bossData)=>{
						bossData.gameObject.SetActive (false);
						BattleEffect.Create (BATTLE_BOMB_EFFECT.BOSS_DEAD, bossData.transform.position, 0.02f, Quaternion.identity, 1, true);
					});
				}
			}
		}
	}
	
	/// <summary>
	/// The boss idle type is taken from main boss data index 0.
	/// </summary>
	protected void ChangeBossIdleType () {
		_idleType = Work.GetBossData (0).idleType;
	}
	
	
	
	
	/// <summary>
	/// Loads the prefab for the current weapon id, formatted to four digits (weapon 2 gives
	/// "Weapon/0002/prefabs/weapon_0002_pre"). In the load callback it places the weapon at fort
	/// 0's point, routes weapon events to the main boss and gives it to every avatar.
	/// </summary>
	protected void InitWeapon () {
		SingletonMonoBehaviour<ResourceManager>.Instance.Load (string.Format("Weapon/{0:D4}/prefabs/weapon_{0:D4}_pre", Work.weapon.weaponId), (obj) =>{
		
			_weaponObject = Instantiate (obj) as GameObject;
			_weaponObject.transform.parent = gameObject.transform;
			
			_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
			
			_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (Work.weapon.weaponId));
			
			_battleWeapon.eventCallback += _boss.OnWeaponEvent;
			
			_player.SetWeapon (_battleWeapon);
			foreach (BattlePlayerMob mob in _playerMobs) {
				mob.SetWeapon (_battleWeapon);
			}
			
		}, typeof(GameObject), true);
	}
	
	/// <summary>
	/// Ids 1 to 3 are attack weapons; CheckDeffenceWeapon covers 4 to 6, and any other id matches
	/// neither.
	/// </summary>
	protected bool CheckAttackWeapon () {
		if(Work.weapon.weaponId == 1 
		   || Work.weapon.weaponId == 2
		   || Work.weapon.weaponId == 3
		   ) 
		{
			return true;
		}
		
		return false;
	}
	
	protected bool CheckDeffenceWeapon () {
		if(Work.weapon.weaponId == 4
		   || Work.weapon.weaponId == 5
		   || Work.weapon.weaponId == 6
		   ) 
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Fires an attack weapon: shows its description, runs the catapult demo on all avatars for
	/// weapon 2, plays the discharge, then restores the UI, leaves the chance-weapon state,
	/// announces the effect, clears the shared weapon data and destroys the object.
	/// </summary>
	protected void AttackWeaponDisCharge () {
		if (_weaponObject == null) {
			InitWeapon ();
		}
		
		WeaponDescription.Create (Work.weapon.weaponId);
		
		switch (Work.weapon.weaponId) {

		case 2 :
			_player.CatapultDemo ();
			foreach (BattlePlayerMob mob in _playerMobs) {
				mob.CatapultDemo ();
			}
			break;
		}
		
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			BattleState.Instance.battleStatePlayerChanceWeapon.enabled = false;
			
			if (Work.weapon.weaponId == 2) {
				_player.EndWeaponDemo ();
			}
			
			// The announcement reads Work.weapon.weaponId, so it must run before
			// Work.weapon.Clear.
			weaponEffectAnnounce ();

			Work.weapon.Clear ();
			
			Destroy (_weaponObject);
		});
	}
	
	/// <summary>
	/// Fires a defence weapon like AttackWeaponDisCharge, but when the discharge finishes it asks
	/// the server for the boss attack.
	/// </summary>
	protected void DeffenceWeaponDisCharge () {
		if (_weaponObject == null) {
			InitWeapon ();
		}
		
		WeaponDescription.Create (Work.weapon.weaponId);
		
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			
			Dictionary<string, object> main_param = new Dictionary<string, object>();
			BattleComController.Send(BATTLE_COM_COMMAND.GET_BOSS_ATTACK, main_param);
			
			weaponEffectAnnounce ();

			Work.weapon.Clear ();
			
			Destroy (_weaponObject);
		});
	}
	
	/// <summary>
	/// Announces who set which weapon, falling back to a generic name when the user is not in the
	/// player list; empty weapon updates are ignored.
	/// </summary>
	protected void OnWeaponUpdated (WeaponData weaponData) {
		if (!weaponData.isEmpty) {
			BtPlayerData playerData = Work.GetBtPlayer (weaponData.userID, 0);
			
			string playerName;
			
			if (playerData != null) {
				playerName = playerData.name;
			}
			else {
				playerName = Lang.Get (Lang.Battle.OtherName);
			}
			
			_battleAnnounce.SetAnnounceMessage (string.Format (Lang.Get (Lang.Battle.SetWeapon), playerName, weaponData.name), BattleAnnounceTrigger.useWeapon, Navico.Type.navi_w, Navico.Face.face_04);
		}
	}
	
	/// <summary>
	/// The label is "EffectWeapon" plus the two-digit id, so weapon 5 gives "EffectWeapon05"; it is
	/// announced only if the announce manager knows the label.
	/// </summary>
	private void weaponEffectAnnounce () {
		if (_battleAnnounce.CheckAnnounceLabel (string.Format ("EffectWeapon{0:D2}", Work.weapon.weaponId))) {
			_battleAnnounce.SetAnnounceDara (string.Format ("EffectWeapon{0:D2}", Work.weapon.weaponId), BattleAnnounceTrigger.effectWeapon, Navico.Type.navi_w, Navico.Face.face_01);
		}
	}
	
	/// <summary>
	/// Before any knockdown the track follows the main boss attribute (1 to 3, anything else the
	/// default); after one knockdown a fixed track plays; other counts leave the music unchanged.
	/// </summary>
	protected virtual void CallBattleBGM () {
		if(Work.GetBossData (0).downNum == 0) {
				switch(Work.GetBossData (0).Attribute) {
					case 1 :
						SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_02_b", true);
						break;
					case 2:
						SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_03_b", true);
						break;
					case 3:
						SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_04_b", true);
						break;
					default:
						SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_01_a", true);
						break;
				}
		}
		else if(Work.GetBossData (0).downNum == 1) {
			SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_01_b", true);
		}
	}
	
	/// <summary>
	/// Music after the boss gets up: nothing up to one knockdown, specific tracks for 2 and 3, and
	/// one shared track from 4 on.
	/// </summary>
	protected void CallGetUpBGM() {
		
		if(Work.GetBossData (0).downNum <= 1)
			return;
		
		if(Work.GetBossData (0).downNum == 2) {
			SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_02_a", true);
		}
		else if(Work.GetBossData (0).downNum == 3) {
			SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_04_a", true);
		}
		else {
			SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_battle_01_b", true);
		}
	}
	
	/// <summary>
	/// Turns off environment effects at or below the HIGH draw-level threshold.
	/// </summary>
	protected void CheckEnvironmentEffect () {
		if (Work.option.graphicLevel <= DRAW_LEVEL.GetDrawLevelParam (DrawLevel.HIGH)) {
			foreach (GameObject go in sBattleMap.EnvironmentEffects) {
				go.SetActive (false);
			}
		}
	}
	
	
	
	/// <summary>
	/// Sends an attack card with the current boss target, plus the targeted part during chance
	/// time, and locks the deck until the result arrives.
	/// </summary>
	protected void AttackCardSelect (int armsSerialNo) {
		
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param["serial_no"] = armsSerialNo;
		server_param["boss_status_id"] = _target_boss_statusID;
		
		
		if (BattleState.Instance.battleStatePlayerChance != null && BattleState.Instance.battleStatePlayerChance.enabled) {
			server_param["parts_id"] = _target_boss_attack_parts;
		}
		
		BattleComController.Send(BATTLE_COM_COMMAND.USE_ARMS, server_param);
		
		CardLock ();
	}
	
	/// <summary>
	/// Sends a protector card and locks the deck; OnPlayerProtectorRecieve unlocks it.
	/// </summary>
	protected void EnchantCardSelect (int armsSerialNo) {
		
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param["serial_no"] = armsSerialNo;
		BattleComController.Send(BATTLE_COM_COMMAND.USE_PROTECTOR, server_param);
		
		CardLock ();
	}
	
	
	/// <summary>
	/// The request carries the serial number of the weapon in the user's data.
	/// </summary>
	protected void UseWeapon (int weaponSerialNo) {
		
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param.Add("weapon_serial_no", Work.userData.weapon.serialNo);
		BattleComController.Send(BATTLE_COM_COMMAND.USE_WEAPON, server_param);
	}
	
	protected void OnScreenRotate () {
	}
	
	
	/// <summary>
	/// Retires from the battle: sets the retire flag, switches to the retire state and tells the
	/// server. Reached from the menu, the revive popup, the no-stone message and the revive
	/// timeout.
	/// </summary>
	protected void EscapeCommandSelect () {
		
		Work.battleData.battleRetireFlag = true;
		
		BattleState.Instance.Clear ();
		BattleState.Instance.battleStateRetire.enabled = true;
		
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		BattleComController.Send(BATTLE_COM_COMMAND.RETIRE, server_param);
	}
	
	/// <summary>
	/// Skipping the entry demo stops the demo, effects and any boss action and fades the screen in.
	/// </summary>
	public void EntryDemoSkip () {
		
		_boss.demoAppear.Stop ();
		_bossEffectPlayer.Stop ();
		
		_boss.BossStop ();
		_boss.CancelAction ();
		
		ScreenTransition.BlackIn (1.0f);
	}
	
	/// <summary>
	/// The win jingle starts only if it is not already playing, so skipping never restarts it.
	/// </summary>
	protected void DieDemoSkip () {
		
		if(SingletonMonoBehaviour<SoundManager>.Instance.Bgm.IsPlayingWithName("jin_battle_nml_win") == false) {
			SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("jin_battle_nml_win", true);
		}
		
		_boss.demoDie.Stop ();
		_bossEffectPlayer.Stop ();
		
		_boss.BossStop ();
		
		ScreenTransition.BlackIn (1.0f);
	}
	
	protected void CallStartEffect () {
		
		_UIMenu.SetVisible (UIMenu.Visiblity.ChatOnly);
		_UIMenu.ShowNavi (UIMenu.NaviType.appear);
	}
	
	/// <summary>
	/// Requests the command list, telling the server which room users and held card serials this
	/// client already knows.
	/// </summary>
	protected void CallCommandList () {
		
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param.Add("know_room_user_list", Work.playerUserIDList.ToArray());
		server_param.Add("stock_serial_no_list", Work.holdCardSerialNoList.ToArray());
		BattleComController.Send (BATTLE_COM_COMMAND.GET_COMMAND_LIST, server_param);
	}
	
	/// <summary>
	/// Applies boss damage to each entry: the local player by user id, otherwise a mob by npc id
	/// when user_id is 0 or by user id. Entries without a matching avatar are skipped.
	/// </summary>
	protected void ImportDamageData (CommandResult[] damage_user_list) {
		foreach(CommandResult child in damage_user_list) {
			int user_id = child.GetInt ("user_id", 0);
			int npc_id = child.GetInt ("npc_id", 0);
			if (_player.data.userID == user_id) {
				_player.ImportBossAction (child, null);
				CallPlayerEffectForBossAction (child, _player);
			}
			else {
				BattlePlayerMob target_mob;
				if (child.GetInt ("user_id", 0) == 0) {
					target_mob = _playerMobs.Find (i=>i.data.npcID == npc_id);
				}
				else {
					target_mob = _playerMobs.Find (i=>i.data.userID == user_id);
				}
				if (target_mob != null) {
					target_mob.ImportBossAction (child, null);
					CallPlayerEffectForBossAction (child, target_mob);
				}
			}
		}
	}
	
	/// <summary>
	/// Buff id 26 shows a protector balloon over the avatar and then attaches the protection
	/// effect.
	/// </summary>
	private void CallPlayerEffectForBossAction (CommandResult result, BattlePlayerBase playerData) {
		CommandResult[] child_buffs = result.GetChildren("user_buff_list");
		if (child_buffs != null) {
			foreach (CommandResult child in child_buffs) {
				if (child.GetInt ("buff_id", 0) == 26) {
					
					SkillBalloon.Create (playerData.trans, SkillBalloon.Type.Protector, Lang.Get(Lang.Battle.BattleBuff026), this, ()=>{playerData.CallAttachEffect(BATTLE_BOMB_EFFECT.PLAYER_PROTECTION);});
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the targeted mark on every player HUD.
	/// </summary>
	protected void ResetHateTarget () {
		foreach (BtPlayerData playerData in Work.playerList) {
			HUDPlayer hudData = HUDManager.GetHUD (playerData.userID) as HUDPlayer;
			if (hudData != null && hudData.targeted) {
				hudData.targeted = false;
			}
		}
	}
	
	protected void ChangePlayerAbnormality () {
		
	}
	
	/// <summary>
	/// Hands flag colors to the forts in rotation from the base unit: 1 gives red, green, blue; 2
	/// gives green, blue, red; 3 gives blue, red, green. Any other id creates no flags, and forts
	/// past the third get none.
	/// </summary>
	protected void CreateFlags (int base_unitID)
	{
		List<BATTLE_FLAG_COLOR> tmpList = new List<BATTLE_FLAG_COLOR>();
		
		switch (base_unitID) {
			case 1:
				tmpList.Add (BATTLE_FLAG_COLOR.RED);
				tmpList.Add (BATTLE_FLAG_COLOR.GREEN);
				tmpList.Add (BATTLE_FLAG_COLOR.BLUE);
				break;
			case 2:
				tmpList.Add (BATTLE_FLAG_COLOR.GREEN);
				tmpList.Add (BATTLE_FLAG_COLOR.BLUE);
				tmpList.Add (BATTLE_FLAG_COLOR.RED);
				break;
			case 3:
				tmpList.Add (BATTLE_FLAG_COLOR.BLUE);
				tmpList.Add (BATTLE_FLAG_COLOR.RED);
				tmpList.Add (BATTLE_FLAG_COLOR.GREEN);
				break;
			default:
				break;
		}
		
		foreach (BattleWall obj in _battleForts) {
			if (tmpList.Count <= 0) {
				break;
			}
			
			obj.MakeFlag (tmpList [0]);
			tmpList.RemoveAt (0);
		}
	}
	
	/// <summary>
	/// Runs 2 seconds into a player turn. It releases the battle lock; a dead player goes to the
	/// revive popup (100 or more ruby), the no-stone message (0 or less) or an immediate retire; a
	/// living player fires the tutorial turn-start hook once and gets the deck back. The boss state
	/// is refreshed either way.
	/// </summary>
	protected virtual void ChangePlayerTurnEnd () {
		
		_battleLock = false;
		
		if(Work.myPlayer.life <= 0) {
			if (Work.userData.ruby >= 100 && (_player.GetBattlePlayerState () != BATTLE_PLAYER_STATE.RETIRE || _player.GetBattlePlayerState () != BATTLE_PLAYER_STATE.RETIRE_CONFIRM)) {
				SetRetireInfo ();
			}
			else if (Work.userData.ruby <= 0) {
				if (m_lock != null) {
					Destroy (m_lock.gameObject);
					m_lock = null;
				}
				
				BattleState.Instance.Clear ();
				
				m_lock = MessagePopup.Check (Lang.Get (Lang.Battle.ReviveNoStone), ()=>{EscapeCommandSelect ();});
			}
			else {
				EscapeCommandSelect ();
			}
		}
		else {
			if (m_tutorialTurnStart != null) {
				m_tutorialTurnStart();
				m_tutorialTurnStart = null;
			}
			
			CardUnLock (false);
		}
		
		bossStateChange ();
	}
	
	/// <summary>
	/// Opens the revive popup unless another blocking popup exists. Continuing sends
	/// CONTINUE_BATTLE, marks the player DIE, takes 100 of item 1 locally and blocks the automatic
	/// retire; declining retires.
	/// </summary>
	private void ReviveMessage () {

		if (m_lock == null) {
			m_lock = UIRevivePopup.Create (
				()=>{
					Dictionary<string, object> main_param = new Dictionary<string, object>();
					BattleComController.Send(BATTLE_COM_COMMAND.CONTINUE_BATTLE, main_param);
					_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.DIE);
					
					Work.userData.SetItemNum(1, Work.userData.GetItemNum(1) - 100);
					
					_ReviveCommandFlag = true;
				}, 
				()=>{EscapeCommandSelect ();}
			);
			m_lock.GetComponent <UIRevivePopup> ().SetCountdown((int)_ReviveCounterTime);
			// Parenting under sceneRoot keeps the popup inside the battle scene hierarchy.
			m_lock.transform.parent = sceneRoot;
		}
	}
	
	/// <summary>
	/// Starts the revive flow with a 10-second popup countdown and a 2-second grace period before
	/// the automatic retire in Update.
	/// </summary>
	private void SetRetireInfo () {
		_player.SetBattlePlayerState(BATTLE_PLAYER_STATE.RETIRE);
		_ReviveCounterTime = 10.0f;
		_ReciveCounterTimeBackGround = 2.0f;
		
		ReviveMessage ();
	}
	
	/// <summary>
	/// Handles tension moving from b_tension to a_tension. Crossing the threshold raises it by 100,
	/// flags a boss knockback, and either draws a card locally when the pool can fill the hand to
	/// four, or asks the server for more cards along with the held serials. The deck's tension
	/// always grows by the difference.
	/// </summary>
	protected virtual void ChangeTension (int a_tension, int b_tension) {
		
		if(b_tension < _tensionUpInterval && a_tension >= _tensionUpInterval) {
			_tensionUpInterval = _tensionUpInterval + 100;
			
			Work.GetBossData(0).knockbackFlag = true;
			
			// With 3 cards in hand at least 1 must remain in the pool; with 1 card, at least 3.
			if (Work.handAttack.poolCount >= 4 - Work.handAttack.Count) {
				Work.handAttack.Draw ();
				_UIDeck.SetDeckCardTension (Work.commandLog.tension);
				_UIDeck.UpdateDeckCardLock ();

				BattleGeneralWait.Create (2.0f, ()=>{
					if (m_tutorialReloadCallback != null) {
						m_tutorialReloadCallback();
						m_tutorialReloadCallback = null;
					}
				});
			}
			else {
				Dictionary<string, object> param = new Dictionary<string, object>();
				List<int> serialNoList = new List<int>();
				if (Work.handAttack != null && Work.handAttack.holdCard != null && Work.handAttack.holdCard.serialNo != 0) {
					serialNoList.Add(Work.handAttack.holdCard.serialNo);
				}
				
				if (Work.handEnchant != null && Work.handEnchant.holdCard != null && Work.handEnchant.holdCard.serialNo != 0) {
					serialNoList.Add(Work.handEnchant.holdCard.serialNo);
				}
				param.Add("stock_serial_no_list", serialNoList);
				
				BattleComController.Send (BATTLE_COM_COMMAND.GET_ADD_COMMAND, param);

			}
		}
		
		
		_UIDeck.AddDeckCardTension (a_tension - b_tension);
		_UIDeck.UpdateDeckCardLock ();
	}
	
	/// <summary>
	/// Picks the NPC attack interval from the number of living NPCs, capped at 4: for example six
	/// living NPCs use _npcIntervals[4]. The debug flag sets 999 seconds instead.
	/// </summary>
	protected void SetNpcInterval () {
		if (_debugNpcAttackFlag) {
			_npcCommandInterval = 999.0f;
			return;
		}
		
		int playersCount = 0;
		foreach (BtPlayerData data in Work.playerList) {
			if(data.npcID != 0 && data.life > 0)
				playersCount = playersCount + 1;
		}
		
		playersCount = Math.Min (playersCount, 4);
		
		_npcCommandInterval = _npcIntervals[playersCount];
	}
	
	/// <summary>
	/// Reacts to changes in the local player's phase status, skipped for boss kind 2: 1 opens the
	/// intrusion message, 2 closes it, and 99 closes it and offers a return to the main menu
	/// because the battle is already over.
	/// </summary>
	protected void CheckPlayerPhase () {
		
		if (Work.GetBossData(0).kind == 2) {
			return;
		}
		
		if (_playerPhase != Work.myPlayer.phaseStatus) {
			
			_playerPhase = Work.myPlayer.phaseStatus;
			
			switch(_playerPhase) {
			case 1:
				m_intrusionMessage = MessagePopup.NoButton (Lang.Get (Lang.Battle.BattleIntrusion));
				break;
			case 2:
				if (m_intrusionMessage != null) {
					Destroy (m_intrusionMessage.gameObject);
				}
				break;
			case 99:
				if (m_intrusionMessage != null) {
					Destroy (m_intrusionMessage.gameObject);
				}
				
				MessagePopup.Check (Lang.Get (Lang.Battle.BattleAlreadyFinish), ()=>{
					ScreenTransition.BlackOut(0f);
					
					SceneManager.Load ("MainMenu");
					
					UITips.Open (0);
				});
				break;
			}
		}
	}
	
	
	/// <summary>
	/// The deck follows the socket: locked while disconnected, unlocked on reconnect.
	/// </summary>
	private void OnSocketConnected () {
		_UIDeck.Unlock (this);
	}
	
	private void OnSocketDisConnected () {
		_UIDeck.Lock (this);
	}
	
	
	
	
	
	
	public Transform GetVanguardPoint (int fortId) {
		return _battleForts [fortId].vanguardPoint;
	}
	
	/// <summary>
	/// Returns a randomized spot near a fort's vanguard point, with negative ids treated as 0. For
	/// fort 0 the x offset falls in 2 to 10 and z jitters by up to 2; for fort 2 the z offset falls
	/// in 2 to 10; ids above 2 get the exact point.
	/// </summary>
	public Vector3 GetVanguardPointAround (int fortId) {
		if(fortId < 0) {
			fortId = 0;
		}
		
		Vector3 tmpVec = _battleForts [fortId].vanguardPoint.position;
		
		switch(fortId) {
			case 0:
				tmpVec = tmpVec - new Vector3(UnityEngine.Random.Range (-10f, -2f), 0.0f, UnityEngine.Random.Range (-2f, 2f));
				break;
			case 1:
				tmpVec = tmpVec - new Vector3(UnityEngine.Random.Range (-2f, 2f), 0.0f, UnityEngine.Random.Range (10f, 2f));
				break;
			case 2:
				tmpVec = tmpVec - new Vector3(UnityEngine.Random.Range (-2f, 2f), 0.0f, UnityEngine.Random.Range ( -10f, -2f));
				break;
		}
		
		return tmpVec;
	}
	
	/// <summary>
	/// The avatar position is chosen by pointId alone.
	/// </summary>
	public Vector3 GetMobPoint (int fortId, int pointId) {
		return _avaterPositions [pointId];
	}
	
	
	
	public BattleWall GetFort (int fortId) {
		return _battleForts [fortId];
	}
	
	public UIMenu GetUIMenu () {
		return _UIMenu;
	}
	
	public UIDeck GetUIDeck () {
		return _UIDeck;
	}
	
	public UICommandLog GetUICommandLog () {
		return _UICommandLog;
	}
	
	public BattleComController GetBattleComController () {
		return mBattleComController;
	}
	
	/// <summary>
	/// Each flag refreshes one display: boss life, user life, command log or tension.
	/// </summary>
	public void UpdateUIMenu (bool bossLifeFlag = true, bool userLife = true, bool commandFlag = true, bool tensionFlag = true) {
		if (bossLifeFlag) _UIMenu.UpdateBossLife ();
		if (userLife) _UIMenu.UpdateUserLife ();
		if (commandFlag) _UICommandLog.UpdateLog ();
		if (tensionFlag) _UICommandLog.UpdateTension ();
	}
	
	public void CardLock () {
		if(_UIDeck != null) {
			_UIDeck.Lock (this);
		}
	}
	
	/// <summary>
	/// Unlocks the deck unless the player is dead, retiring or moving in chance time, the boss is
	/// switching or in vd_state 2, the chance-wait state is active, the player has not fully
	/// joined, or auto mode is on; in those cases it locks instead. Without a player or BattleState
	/// it unlocks unconditionally.
	/// </summary>
	public void CardUnLock (bool recastFlag) {
		if (_player != null && BattleState.Instance != null) {
			if(_player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.DIE 
			   || _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE
			   || _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.RETIRE_CONFIRM
			   || _player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.CHANCE_TIME_MOVE
			   || Work.battleData.vd_state == 2
			   || Work.battleData.ChangeBossFlag
			   || (BattleState.Instance.battleStatePlayerChanceWait != null && BattleState.Instance.battleStatePlayerChanceWait.enabled)
			   || Work.myPlayer.phaseStatus != 2
			   || _playerAutoFlag
			   )
			 {
				CardLock ();
				return;
			}
		}
		
		_UIDeck.Unlock (this);
		
		// Recast is optional and runs only after a successful unlock.
		if(recastFlag) _UIDeck.Recast ();
	}
	
	
	public void CallUIDamage () {
		_UIMenu.GetDamaged ();
	}
	
	public BattlePlayer GetBattlePlayer () {
		return _player;
	}
	
	public List<BattlePlayerMob> GetBattlePlayerMobs () {
		return _playerMobs;
	}
	
	
	public void SetMessage (string message, BattleAnnounceTrigger announceTrriger, Navico.Type emotinalType, Navico.Face faceType) {
		_battleAnnounce.SetAnnounceMessage (message, announceTrriger, emotinalType, faceType);
	}
	
	public int targetPartsID {
		get {
			return _target_boss_attack_parts;
		}
	}
	
	public BattleAnnounceManager announceManager {
		get {
			return _battleAnnounce;
		}
	}
	
	public void CallSoundSE (SoundDefine.Label sound_label) {
		SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName (sound_label.ToString ());
	}
	
	public void UpdatePlayerAbnormality () {
		ChangePlayerAbnormality();
	}
	
	/// <summary>
	/// Returns false while the wait is within its maximum and any avatar still has an action
	/// callback pending. Returns true once no action is pending or the wait has passed its maximum,
	/// and resets the wait.
	/// </summary>
	public bool CheckPlayersAction () {
		if (_actionWaitTime <= _actionWaitTimeMax) {
			if (_player.actionCallback != null) {
				return false;
			}
			
			foreach (BattlePlayerMob mob in _playerMobs) {
				if (mob.actionCallback != null) {
					return false;
				}
			}
		}
		
		_actionWaitTime = 0.0f;
		
		return true;
	}
	
	
	
	
	/// <summary>
	/// Ends the boss phase by disabling whichever boss state components exist (normal, last and
	/// tutorial).
	/// </summary>
	public virtual void ChangeBossStateFall () {
		if (BattleState.Instance.battleStateBoss != null) {
			BattleState.Instance.battleStateBoss.enabled = false;
		}
		
		if (BattleState.Instance.lastBattleStateBoss != null) {
			BattleState.Instance.lastBattleStateBoss.enabled = false;
		}
		
		if (BattleState.Instance.tutorialBattleStateBoss != null) {
			BattleState.Instance.tutorialBattleStateBoss.enabled = false;
		}
	}
	
	
	
	/// <summary>
	/// Chooses the skit for the current tutorial step; battle1 labels get the first handler set,
	/// all others the second. An unknown step logs a warning and returns to the main menu.
	/// </summary>
	protected void InitSkit() {
		string label = null;
		switch(Work.tutorial.Step) {
			case (int)TutorialStepType.Step1100:
				label = "battle1_01";
				break;
			case (int)TutorialStepType.Step1101:
				label = "battle1_05";
				break;
			case (int)TutorialStepType.Step1102:
				label = "battle1_06";
				break;
			case (int)TutorialStepType.Step1103:
				label = "battle1_result_reward";
				break;
			case (int)TutorialStepType.Step1300:
				label = "battle2_01";
				break;
			case (int)TutorialStepType.Step1301:
				label = "battle2_06";
				break;
		}
		
		if (!string.IsNullOrEmpty(label)) {
			m_skit = SkitPlayer.Create (label, ()=>{}, null);
			if (label.Contains ("battle1")) {
				SetEventHandlerForBattle1 ();
			}
			else {
				SetEventHandlerForBattle2 ();
			}
		}
		else {
			Debug.LogWarning("Tutorial error! Work.tutorial.Step=" + Work.tutorial.Step);
			SceneManager.Load ("MainMenu");
			UITips.Open (0);
		}
	}
	
	/// <summary>
	/// Skit event names are bound to the Wait and Guide handlers below. The skit calls each with a
	/// continuation and, for some events, a parameter string.
	/// </summary>
	protected void SetEventHandlerForBattle1 () {
		m_skit.AddEventHandler ("attack", WaitAtk);
		m_skit.AddEventHandler ("wait_reload_equip", WaitReloadEquip);
		m_skit.AddEventHandler ("wait_turn_end", WaitTuneEnd);
		m_skit.AddEventHandler ("wait_down", WaitDown);
		m_skit.AddEventHandler ("wait_parts_brake", WaitPartsBreak);
		m_skit.AddEventHandler ("wait_defeat", WaitDefeat);
		m_skit.AddEventHandler ("protector", WaitProtector);
		m_skit.AddEventHandler ("wait_turn_start", WaitTurnStart);
		m_skit.AddEventHandler ("wait_chance_jump_end", WaitChanceJumpEnd);
		m_skit.AddEventHandler ("general_wait", GeneralWait);
		m_skit.AddEventHandler ("guide_history", GuideHistory);
		m_skit.AddEventHandler ("guide_tension", GuideTension);
		m_skit.AddEventHandler ("guide_timer", GuideTimer);
		m_skit.AddEventHandler ("guide_down", GuideDown);
		m_skit.AddEventHandler ("set_turn_time", SetTurnTime);
		m_skit.AddEventHandler ("set_tension", SetTension);
		m_skit.AddEventHandler ("wait_result_friend", WaitResultFriend);
		m_skit.AddEventHandler ("wait_result_end", WaitResultEnd);
		m_skit.AddEventHandler ("wait_result_reward", WaitResultReward);
		m_skit.AddEventHandler ("next_step", WaitNextStep);
		m_skit.AddEventHandler ("deck_lock", DeckLock);
		m_skit.AddEventHandler ("result_friend_off", ResultFriendOff);
		m_skit.AddEventHandler ("result_friend_on", ResultFriendOn);
		m_skit.AddEventHandler ("result_reward_off", ResultRewardOff);
		m_skit.AddEventHandler ("result_reward_on", ResultRewardOn);
	}
	
	/// <summary>
	/// Second tutorial battle: a smaller set that adds the vital point break and omits the
	/// result-friend and deck-lock events.
	/// </summary>
	protected void SetEventHandlerForBattle2 () {
		m_skit.AddEventHandler ("attack", WaitAtk);
		m_skit.AddEventHandler ("wait_reload_equip", WaitReloadEquip);
		m_skit.AddEventHandler ("wait_turn_end", WaitTuneEnd);
		m_skit.AddEventHandler ("wait_down", WaitDown);
		m_skit.AddEventHandler ("wait_parts_brake", WaitPartsBreak);
		m_skit.AddEventHandler ("wait_defeat", WaitDefeat);
		m_skit.AddEventHandler ("protector", WaitProtector);
		m_skit.AddEventHandler ("wait_turn_start", WaitTurnStart);
		m_skit.AddEventHandler ("wait_chance_jump_end", WaitChanceJumpEnd);
		m_skit.AddEventHandler ("general_wait", GeneralWait);
		m_skit.AddEventHandler ("guide_history", GuideHistory);
		m_skit.AddEventHandler ("guide_tension", GuideTension);
		m_skit.AddEventHandler ("guide_timer", GuideTimer);
		m_skit.AddEventHandler ("guide_down", GuideDown);
		m_skit.AddEventHandler ("set_turn_time", SetTurnTime);
		m_skit.AddEventHandler ("wait_vitalpoint_break", WaitVitalPointBreak);
		m_skit.AddEventHandler ("wait_result_end", WaitResultEnd);
		m_skit.AddEventHandler ("wait_result_reward", WaitResultReward);
		m_skit.AddEventHandler ("next_step", WaitNextStep);
	}
	
	/// <summary>
	/// Advances the tutorial to the step after the current one in the fixed
	/// 1100→1101→1102→1103→1104 and 1300→1301→1302 chains. An unknown step is restarted unchanged.
	/// </summary>
	protected void OnNextScene() {
		int nextStep = Work.tutorial.Step;
		switch(Work.tutorial.Step) {
		case (int)TutorialStepType.Step1100:
			nextStep = (int)TutorialStepType.Step1101;
			break;
		case (int)TutorialStepType.Step1101:
			nextStep = (int)TutorialStepType.Step1102;
			break;
		case (int)TutorialStepType.Step1102:
			nextStep = (int)TutorialStepType.Step1103;
			break;
		case (int)TutorialStepType.Step1103:
			nextStep = (int)TutorialStepType.Step1104;
			break;
		case (int)TutorialStepType.Step1300:
			nextStep = (int)TutorialStepType.Step1301;
			break;
		case (int)TutorialStepType.Step1301:
			nextStep = (int)TutorialStepType.Step1302;
			break;
		}
		
		Work.tutorial.StartStep (nextStep, gameObject,OnBattleTutorialStepEnd, OnErrorTutorialBattleStep);
	}
	
	/// <summary>
	/// Only finishing step 1104 leaves the battle for the main menu.
	/// </summary>
	private void OnBattleTutorialStepEnd() {
		if (Work.tutorial.Step == (int)TutorialStepType.Step1104) {
			ScreenTransition.BlackOut (0.0f);
			
			SceneManager.Load ("MainMenu");
			
			UITips.Open (0);
		}
	}
	
	/// <summary>
	/// A failed step start is retried through OnNextScene, which restarts from the current step.
	/// </summary>
	private void OnErrorTutorialBattleStep() {
		OnNextScene();
	}
	
	/// <summary>
	/// Retries step 1302 until it succeeds, then returns to the main menu.
	/// </summary>
	private void OnErrorTutorialBattleStepEnd() {
		Work.tutorial.StartStep ((int)TutorialStepType.Step1302, gameObject,()=>{
			ScreenTransition.BlackOut (0.0f);
			
			GameManager.refreshList.Add ("mypage.all");
		
			SceneManager.Load ("MainMenu");
			
			UITips.Open (0);
		}, OnErrorTutorialBattleStepEnd);
	}
	
	/// <summary>
	/// Locks every attack card (-1 means all) and unlocks only the one at the parsed index with a
	/// tap guide; the stored callback runs when the attack happens. int.Parse throws on a
	/// non-numeric parameter.
	/// </summary>
	private void WaitAtk(Action cb, string param) {
		m_tutorialAttackCallback = cb;
		
		_UIDeck.attackCardLockUnit(-1);
		
		_UIDeck.attackCardUnLockUnit(int.Parse (param));
		m_UIGuide = _UIDeck.makeAttackUIGuide("tap",int.Parse(param));
	}
	
	/// <summary>
	/// Asks the server to set tension to the given value; the continuation is invoked from
	/// ChangeTension after a local draw.
	/// </summary>
	private void WaitReloadEquip (Action cb, string param) {
		m_tutorialReloadCallback = cb;
		
		Dictionary<string, object> main_param = new Dictionary<string, object>();
		main_param.Add("tension", int.Parse(param));
		BattleComController.Send (BATTLE_COM_COMMAND.TUTORIAL_TENSION, main_param);
	}
	
	/// <summary>
	/// Parameter 1 also unlocks every attack and protector card.
	/// </summary>
	private void WaitTuneEnd(Action cb, string param) {
		m_tutorialTurnEndCallback = cb;
		int index = int.Parse(param);
		if(index == 1) {
			_UIDeck.enchantCardUnLockUnit(-1);
			_UIDeck.attackCardUnLockUnit(-1);
		}
	}
	
	/// <summary>
	/// Asks the server to set the knockdown gauge to the given value and waits for the down event.
	/// </summary>
	private void WaitDown (Action cb, string param) {
		m_tutorialDownCallback = cb;
		
		Dictionary<string, object> main_param = new Dictionary<string, object>();
		main_param.Add("knock_down_gauge", int.Parse (param));
		BattleComController.Send (BATTLE_COM_COMMAND.TUTORIAL_KNOCKDOWN, main_param);
	}
	
	private void WaitPartsBreak (Action cb) {
		m_tutorialPartsBreakCallback = cb;
		
		TutorialDeckUnLock();
	}
	
	/// <summary>
	/// Continues the skit at once and starts the chance jump through ChangeParts.
	/// </summary>
	private void WaitVitalPointBreak (Action cb) {
		cb ();
		ChangeParts();
	}
	
	private void WaitDefeat (Action cb) {
		m_tutorialDefeatCallback = cb;
		
		TutorialDeckUnLock();
	}
	
	/// <summary>
	/// Tension is only raised, never lowered; the continuation runs in both cases.
	/// </summary>
	private void SetTension (Action cb, string param) {
		if(Work.commandLog.tension < int.Parse(param)) {
			Work.commandLog.SetTutorialTension(int.Parse(param));
			_UICommandLog.UpdateTension();
			
			_UIDeck.SetDeckCardTension (Work.commandLog.tension);
			_UIDeck.UpdateDeckCardLock ();
		}
		cb ();
	}
	
	/// <summary>
	/// Unlocks only the protector card at the parsed index and shows a tap guide on it.
	/// </summary>
	private void WaitProtector (Action cb, string param) {
		m_tutorialProtectorCallback = cb;
		_UIDeck.UpdateDeckCardLock ();
		_UIDeck.enchantCardUnLockUnit(int.Parse (param));
		m_UIGuide = _UIDeck.makeEnchantUIGuide("tap", int.Parse(param));
	}
	
	private void WaitTurnStart (Action cb) {
		m_tutorialTurnStart = cb;
	}
	
	/// <summary>
	/// Stores the continuation and starts the chance jump coroutine.
	/// </summary>
	private void WaitChanceJumpEnd (Action cb) {
		m_tutorialWaitChanceJumpEnd = cb;
		StartCoroutine (CoPlayerDownJump());
	}
	
	private void GeneralWait (Action cb) {
		m_tutorialGeneralWait = cb;
	}
	
	/// <summary>
	/// Parameter 1 creates the history guide; any other value destroys the current guide. The Guide
	/// handlers below follow the same pattern.
	/// </summary>
	private void GuideHistory (Action cb, string param) {
		int guide = int.Parse (param);
		if(guide == 1) {
			m_UIGuide = _UICommandLog.MakeGuideHistory ();
		}
		else if (m_UIGuide != null) {
			Destroy (m_UIGuide.gameObject);
		}
		cb();
	}
	
	private void GuideTension (Action cb, string param) {
		int guide = int.Parse (param);
		if(guide == 1) {
			m_UIGuide = _UICommandLog.MakeGuideTension ();
		}
		else if (m_UIGuide != null) {
			Destroy (m_UIGuide.gameObject);
		}
		cb();
	}
	
	private void GuideTimer(Action cb, string param) {
		int guide = int.Parse (param);
		if(guide == 1) {
			m_UIGuide = _UIMenu.MakeTimerGuide ();
		}
		else if (m_UIGuide != null) {
			Destroy (m_UIGuide.gameObject);
		}
		cb();
	}
	
	private void GuideDown(Action cb, string param) {
		int guide = int.Parse (param);
		if(guide == 1) {
			m_UIGuide = _UIMenu.MakeBossDownGuageGuide ();
		}
		else if (m_UIGuide != null) {
			Destroy (m_UIGuide.gameObject);
		}
		cb();
	}
	
	/// <summary>
	/// Sets the remaining attack time in seconds from the parameter.
	/// </summary>
	private void SetTurnTime(Action cb, string param) {
		Work.battleData.AttackIntervalTime = int.Parse (param);
		cb ();
	}
	
	/// <summary>
	/// These only store continuations that result screen code invokes later.
	/// </summary>
	private void WaitResultFriend (Action cb) {
		m_tutorialWaitResultFriend = cb;
	}
	
	private void WaitResultEnd (Action cb) {
		m_tutorialWaitResultEnd = cb;
	}
	
	private void WaitResultReward (Action cb) {
		m_tutorialWaitResultReward = cb;
	}
	
	/// <summary>
	/// Continues the skit and then advances to the next tutorial step.
	/// </summary>
	private void WaitNextStep (Action cb) {
		cb ();
		OnNextScene();
	}
	
	private void DeckLock (Action cb) {
		cb ();
		TutorialDeckLock ();
	}
	
	/// <summary>
	/// Locks or unlocks the friend list on the result screen if it is present and active; the
	/// reward handlers do the same for the reward panel.
	/// </summary>
	private void ResultFriendOff (Action cb) {
		cb ();
		if (m_BattleResult != null) {
			GameObject resultFriendList = GameObject.Find ("ResultFriendList");
			if (resultFriendList != null && resultFriendList.activeInHierarchy) {
				UIResultFriend listComp = resultFriendList.GetComponent <UIResultFriend> ();
				if (listComp != null) {
					listComp.tutorialLock ();
				}
			}
		}
	}
	
	private void ResultFriendOn (Action cb) {
		cb ();
		if (m_BattleResult != null) {
			GameObject resultFriendList = GameObject.Find ("ResultFriendList");
			if (resultFriendList != null && resultFriendList.activeInHierarchy) {
				UIResultFriend listComp = resultFriendList.GetComponent <UIResultFriend> ();
				if (listComp != null) {
					listComp.tutorialUnLock ();
				}
			}
		}
	}
	
	private void ResultRewardOff (Action cb) {
		cb ();
		GameObject resultReward = GameObject.Find ("ResultReward");
		if (resultReward != null && resultReward.activeInHierarchy) {
			UIResultReward listComp = resultReward.GetComponent <UIResultReward> ();
			if (listComp != null) {
				listComp.tutorialLock ();
			}
		}
	}
	
	private void ResultRewardOn (Action cb) {
		cb ();
		GameObject resultReward = GameObject.Find ("ResultReward");
		if (resultReward != null && resultReward.activeInHierarchy) {
			UIResultReward listComp = resultReward.GetComponent <UIResultReward> ();
			if (listComp != null) {
				listComp.tutorialUnLock ();
			}
		}
	}
	
	/// <summary>
	/// Passing -1 locks every attack and protector card at once.
	/// </summary>
	protected void TutorialDeckLock() {
		_UIDeck.attackCardLockUnit(-1);
		_UIDeck.enchantCardLockUnit(-1);
	}
	
	protected void TutorialDeckUnLock() {
		_UIDeck.attackCardUnLockUnit(-1);
		_UIDeck.enchantCardUnLockUnit(-1);
	}
	
	/// <summary>
	/// Applies the quality preset with a matching name; if none matches, nothing changes.
	/// </summary>
	protected void SetQualitySetting(string setName) {
		
		string[] qualityNames = QualitySettings.names;
		
		for(int i=0; i<qualityNames.Length; i++) {
			if(qualityNames[i] == setName) {
				QualitySettings.SetQualityLevel (i, true);
			}
		}
	}
	
	/// <summary>
	/// True when the GPU name contains any listed terminal name as a substring.
	/// </summary>
	protected bool CheckQualitySettingTerminal(string deviceName) {
		foreach(string hardwareName in Work.db.GraphicLevelTerminal) {
			if(deviceName.Contains(hardwareName)) {
				return true;
			}
		}
		return false;
	}
	
	#region デバッグ
	
	/// <summary>
	/// Sets the weapon success flag on every avatar.
	/// </summary>
	public void DebugWeaponDisCharge (bool SuccessFlag, int weaponID) {
		_player.SetWeaponExecFlag (SuccessFlag);

		foreach (BattlePlayerMob mob in _playerMobs) {
			mob.SetWeaponExecFlag (SuccessFlag);
		}
	}
	
	
	/// <summary>
	/// Debug weapon test: builds weapon 6 directly at fort 0's point and plays its discharge
	/// without changing shared weapon data. The other DebugWeapon methods do the same for their
	/// ids.
	/// </summary>
	public void DebugWeapon0006 () {
		
		_weaponObject = Utility.Instantiate (PrefabCache.Load ("Weapon/0006/prefabs/weapon_0006_pre"));
		_weaponObject.transform.parent = gameObject.transform;
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (6));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;
		
		WeaponDescription.Create (6);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}

	public void DebugWeapon0005 () {
		
		_weaponObject = Utility.Instantiate (PrefabCache.Load ("Weapon/0005/prefabs/weapon_0005_pre"));
		_weaponObject.transform.parent = gameObject.transform;
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (5));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;
		
		WeaponDescription.Create (5);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}
	
	public void DebugWeapon0004 () {
		
		_weaponObject = Utility.Instantiate (PrefabCache.Load ("Weapon/0004/prefabs/weapon_0004_pre"));
		_weaponObject.transform.parent = gameObject.transform;
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (4));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;

		WeaponDescription.Create (4);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}
	
	
	public void DebugWeapon0003 () {
		
		_weaponObject = Utility.Instantiate (PrefabCache.Load ("Weapon/0003/prefabs/weapon_0003_pre"));
		_weaponObject.transform.parent = gameObject.transform;
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (3));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;

		WeaponDescription.Create (3);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}
	
	/// <summary>
	/// Weapon 2 also gives the weapon and success flag to every avatar and runs the catapult demo
	/// before discharging.
	/// </summary>
	public void DebugWeapon0002 (bool SuccessFlag) {
		
		_weaponObject = (GameObject)Utility.CreateGameObject ("weapon_0002_pre", Resources.Load ("Weapon/0002/prefabs/weapon_0002_pre"), gameObject.transform);
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (2));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;
		
		
		_player.SetWeaponExecFlag (SuccessFlag);
		_player.SetWeapon (_battleWeapon);
		
		_player.CatapultDemo ();
		
		foreach (BattlePlayerMob mob in _playerMobs) {
			mob.SetWeaponExecFlag (SuccessFlag);
			mob.SetWeapon (_battleWeapon);
			mob.CatapultDemo ();
		}
		
		WeaponDescription.Create (2);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play ();
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}

	public void DebugWeapon0001 () {
		
		_weaponObject = Utility.Instantiate (PrefabCache.Load ("Weapon/0001/prefabs/weapon_0001_pre"));
		_weaponObject.transform.parent = gameObject.transform;
		
		_battleWeapon = _weaponObject.GetComponent <BattleWeapon> ();
		
		_battleWeapon.SetWeaponPosition (_battleForts[0].GetWeaponPoint (1));
		
		_battleWeapon.eventCallback += _boss.OnWeaponEvent;
		
		WeaponDescription.Create (1);
		_UIMenu.SetVisible (UIMenu.Visiblity.LifeAndChat);
		
		_battleWeapon.demoDischarge.Play (null);
		
		_battleWeapon.DoWeaponDischarge (()=>{
			_UIMenu.SetVisible (UIMenu.Visiblity.Full);
			Destroy (_weaponObject);
		});
	}
	
	
	/// <summary>
	/// Asks the server for a forced win, sending battle_status 2 and the requested rank.
	/// </summary>
	public void ForcedVictory (int result_rank) {
		Dictionary<string, object> main_param = new Dictionary<string, object>();
		main_param.Add ("battle_status", 2);
		main_param.Add ("result_rank", result_rank);
		BattleComController.Send (BATTLE_COM_COMMAND.DEBUG_FORCE_WIN, main_param);
	}
	
	public void ForcedDefeat (int Status) {
		Dictionary<string, object> main_param = new Dictionary<string, object>();
		main_param.Add ("battle_status", Status);
		BattleComController.Send (BATTLE_COM_COMMAND.DEBUG_FORCE_LOSE, main_param);
	}
	
	
	public void SetAvaterSize (float size_data) {
		_player.SetAvaterSize(size_data);
		foreach (BattlePlayerMob mob in _playerMobs) {
			mob.SetAvaterSize(size_data);
		}
	}
	
	/// <summary>
	/// Locks the deck, tells the server the turn ended and switches from the player or chance state
	/// to boss wait, or from the last-battle player state to its boss wait.
	/// </summary>
	public void ForceTurnEnd () {
		CardLock ();
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		BattleState.Instance.battleManager.GetBattleComController().Send (BATTLE_COM_COMMAND.SET_TURN_END, server_param);
		
		if (BattleState.Instance.battleStatePlayer != null) {
			if (BattleState.Instance.battleStatePlayer.enabled) {
				BattleState.Instance.battleStatePlayer.enabled = false;
			}
			else if (BattleState.Instance.battleStatePlayerChance.enabled) {
				BattleState.Instance.battleStatePlayerChance.enabled = false;
			}
			BattleState.Instance.battleStateBossWait.enabled = true;
		}
		else if (BattleState.Instance.lastBattleStatePlayer != null) {
			BattleState.Instance.lastBattleStatePlayer.enabled = false;
			BattleState.Instance.lastBattleStateBossWait.enabled = true;
		}
	}
	
	
	#endregion
	
	/// <summary>
	/// Used by the send calls in this class; mBattleComController is assigned in the inspector.
	/// </summary>
	public BattleComController BattleComController {
		get {return mBattleComController; }
	}
	
	#region delegates

	/// <summary>
	/// Restores the full UI and destroys the weapon object after a discharge.
	/// </summary>
	private void OnWeaponDischargeEnd() { _UIMenu.SetVisible (UIMenu.Visiblity.Full); Destroy (_weaponObject); }

	#endregion
}

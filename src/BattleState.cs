/*
 * Holds one reference to each battle phase component, wired in the scene, and exposes them through
 * getters so that phases and other code can enable the next phase by name. Awake gathers every
 * assigned phase into one list, and Clear disables that list in one pass. A single instance is
 * found lazily through the static Instance property and shared by all phases. The phases read its
 * lockFlag and battleManager: lockFlag, when set, makes each phase refuse to enable and skip its
 * disable callback, and battleManager supplies the command controller the phases send requests
 * through.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleState : MonoBehaviour {
	/// <summary>
	/// Cache for Instance; it stays null until the first lookup finds a BattleState in the scene,
	/// and OnDestroy clears it again.
	/// </summary>
	private static BattleState s_instance = null;

	/// <summary>
	/// Phase components wired in the inspector. Any left unassigned stay null: AddState leaves them
	/// out of the list and the matching getter returns null, so code that enables a phase through a
	/// getter needs that field set.
	/// </summary>
	[SerializeField]
	private BattleStateStart _battleStateStart = null;
	[SerializeField]
	private BattleStatePlayerWait _battleStatePlayerWait = null;
	[SerializeField]
	private BattleStatePlayer _battleStatePlayer = null;
	[SerializeField]
	private BattleStateBossWait _battleStateBossWait = null;
	[SerializeField]
	private BattleStateBoss _battleStateBoss = null;
	[SerializeField]
	private BattleStateInterval _battleStateInterval = null;

	[SerializeField]
	private BattleStateWin _battleStateWin = null;
	[SerializeField]
	private BattleStateLose _battleStateLose = null;

	[SerializeField]
	private BattleStatePlayerChanceWait _battleStatePlayerChanceWait = null;
	[SerializeField]
	private BattleStatePlayerChance _battleStatePlayerChance = null;
	[SerializeField]
	private BattleStatePlayerChanceEnd _battleStatePlayerChanceEnd = null;
	[SerializeField]
	private BattleStatePlayerChanceWeapon _battleStatePlayerChanceWeapon = null;

	[SerializeField]
	private BattleStateReConnect _battleStateReConnect;

	[SerializeField]
	private BattleStateReConnectPlayer _battleStateReConnectPlayer;


    [SerializeField]
    private BattleStateSyncTurn _battleStateSyncTurn;

	[SerializeField]
	private BattleStateRetire _battleStateRetire;

	/// <summary>
	/// Phases for the last-battle flow, collected and exposed the same way as the regular phases
	/// above.
	/// </summary>
	[SerializeField]
	private LastBattleStateStart _lastBattleStateStart;

	[SerializeField]
	private LastBattleStatePlayerWait _lastBattleStatePlayerWait;
    [SerializeField]
    private LastBattleStatePlayer _lastBattleStatePlayer;

    [SerializeField]
    private LastBattleStateBossWait _lastBattleStateBossWait;
    [SerializeField]
    private LastBattleStateBoss _lastBattleStateBoss;

    [SerializeField]
    private LastBattleStateWin _lastBattleStateWin;
    [SerializeField]
    private LastBattleStateLose _lastBattleStateLose;

    [SerializeField]
    private LastBattleStateSyncTurn _lastBattleStateSyncTurn;

	/// <summary>
	/// Phases for the tutorial flow, handled the same way; this field is exposed by the getter
	/// tutorialBattleStateStart.
	/// </summary>
	[SerializeField]
	private TutorialBattleStateStart _turorialBattleStateStart;

	[SerializeField]
	private TutorialBattleStatePlayerWait _tutorialBattleStatePlayerWait;
    [SerializeField]
    private TutorialBattleStatePlayer _tutorialBattleStatePlayer;

    [SerializeField]
    private TutorialBattleStateBossWait _tutorialBattleStateBossWait;
    [SerializeField]
    private TutorialBattleStateBoss _tutorialBattleStateBoss;

    [SerializeField]
    private TutorialBattleStateChanceWait _tutorialBattleChanceWait;
    [SerializeField]
    private TutorialBattleStateChance _tutorialBattleChance;
    [SerializeField]
    private TutorialBattleStateChanceEnd _tutorialBattleChanceEnd;

    [SerializeField]
    private TutorialBattleStateWin _tutorialBattleWin;

	/// <summary>
	/// Every non-null phase from Awake, in the order it was added; Clear is the only reader shown,
	/// and nothing removes entries.
	/// </summary>
	private List<BattleStateMachine> BattleStateList = new List<BattleStateMachine>();

    /// <summary>
    /// Set from outside through battleManager and null until then. Phases call
    /// GetBattleComController and CardUnLock on it, so it must be assigned before a phase that
    /// sends commands runs.
    /// </summary>
    private IBattleManager _Coordinator;

	/// <summary>
	/// When true, BattleStateMachine.OnEnable turns a phase straight back off and OnDisable skips
	/// its callback, so phases can be switched without running their callbacks.
	/// </summary>
	private bool m_lockFlag;


	/// <summary>
	/// Lazy singleton: the first read searches the scene with FindObjectOfType and caches the hit,
	/// and later reads return the cache. If no BattleState exists, the search runs again on every
	/// read and null is returned.
	/// </summary>
	public static BattleState Instance
    {
        get
        {
            if(s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(BattleState)) as BattleState;
            }
            return s_instance;
        }
    }

	/// <summary>
	/// Registers the phase fields in a fixed order: regular battle, win and lose, chance,
	/// reconnect, sync and retire, then the last-battle and tutorial phases.
	/// </summary>
	void Awake()
    {

		AddState(_battleStateStart);
        AddState(_battleStatePlayerWait);
        AddState(_battleStatePlayer);
        AddState(_battleStateBossWait);
        AddState(_battleStateBoss);
        AddState(_battleStateInterval);

        AddState(_battleStateWin);
        AddState(_battleStateLose);

        AddState(_battleStatePlayerChanceWait);
        AddState(_battleStatePlayerChance);
        AddState(_battleStatePlayerChanceEnd);
        AddState(_battleStatePlayerChanceWeapon);

        AddState(_battleStateReConnect);

        AddState(_battleStateReConnectPlayer);

        AddState(_battleStateSyncTurn);

        AddState(_battleStateRetire);

        AddState(_lastBattleStateStart);

        AddState(_lastBattleStatePlayerWait);
        AddState(_lastBattleStatePlayer);

        AddState(_lastBattleStateBossWait);
        AddState(_lastBattleStateBoss);

        AddState(_lastBattleStateWin);
        AddState(_lastBattleStateLose);

        AddState(_lastBattleStateSyncTurn);

        AddState(_turorialBattleStateStart);

        AddState(_tutorialBattleStatePlayerWait);
        AddState(_tutorialBattleStatePlayer);

        AddState(_tutorialBattleStateBossWait);
        AddState(_tutorialBattleStateBoss);

        AddState(_tutorialBattleChanceWait);
        AddState(_tutorialBattleChance);
        AddState(_tutorialBattleChanceEnd);

        AddState(_tutorialBattleWin);

		// Starts unlocked so that phases enabled afterwards run their OnEnable callbacks.
		m_lockFlag = false;
	}
	
	/// <summary>
	/// Clears the cache only when it points at this object, so destroying a stray duplicate leaves
	/// the live instance cached; once cleared, the next Instance read searches the scene again.
	/// </summary>
	void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    void AddState( BattleStateMachine battleState )
    {
		if (battleState != null) BattleStateList.Add(battleState);
    }

    /// <summary>
    /// Disables every registered phase. Unity calls OnDisable only on components that were enabled,
    /// so only the active phase runs its disable logic, and that logic fires its callback unless
    /// lockFlag or the retire flag is set. Setting lockFlag before calling Clear turns all phases
    /// off without their callbacks.
    /// </summary>
    public void Clear()
    {
		foreach (BattleStateMachine stete in BattleStateList)
		{
			stete.enabled = false;
		}
    }

	/// <summary>
	/// Read-only accessors; each returns its serialized field as is, possibly null. Phases use them
	/// to hand over control; for example, BattleStateBossWait disables itself and sets
	/// battleStateBoss.enabled to true.
	/// </summary>
	public BattleStateStart battleStateStart
	{
		get { return _battleStateStart; }
	}

	public BattleStatePlayerWait battleStatePlayerWait
	{
		get { return _battleStatePlayerWait; }
	}

	public BattleStatePlayer battleStatePlayer
	{
		get { return _battleStatePlayer; }
	}

	public BattleStateBossWait battleStateBossWait
	{
		get { return _battleStateBossWait; }
	}

	public BattleStateBoss battleStateBoss
	{
		get { return _battleStateBoss; }
	}

	public BattleStateInterval battleStateInterval
	{
		get { return _battleStateInterval; }
	}

	public BattleStateWin battleStateWin
	{
		get { return _battleStateWin; }
	}

	public BattleStateLose battleStateLose
	{
		get { return _battleStateLose; }
	}

	public BattleStatePlayerChanceWait battleStatePlayerChanceWait
	{
		get { return _battleStatePlayerChanceWait; }
	}
	
	public BattleStatePlayerChance battleStatePlayerChance
	{
		get { return _battleStatePlayerChance; }
	}

	public BattleStatePlayerChanceEnd battleStatePlayerChanceEnd
	{
		get { return _battleStatePlayerChanceEnd; }
	}

	public BattleStatePlayerChanceWeapon battleStatePlayerChanceWeapon
	{
		get { return _battleStatePlayerChanceWeapon; }
	}

	public BattleStateReConnect battleStateReConnect
	{
		get { return _battleStateReConnect; }
	}

	public BattleStateReConnectPlayer battleStateReConnectPlayer
	{
		get { return _battleStateReConnectPlayer; }
	}

    public BattleStateSyncTurn battleStateSyncTurn
    {
        get { return _battleStateSyncTurn; }
    }


	public BattleStateRetire battleStateRetire
	{
		get { return _battleStateRetire; }
	}

	public LastBattleStateStart lastBattleStateStart
	{
		get { return _lastBattleStateStart; }
	}

	public LastBattleStatePlayerWait lastBattleStatePlayerWait 
	{
		get { return _lastBattleStatePlayerWait; }
	}

	public LastBattleStatePlayer lastBattleStatePlayer 
	{
		get { return _lastBattleStatePlayer; }
	}

    public LastBattleStateBossWait lastBattleStateBossWait
	{
		get { return _lastBattleStateBossWait; }
	}

	public LastBattleStateBoss lastBattleStateBoss
	{
		get { return _lastBattleStateBoss; }
	}

    public LastBattleStateWin lastBattleStateWin
    {
        get { return _lastBattleStateWin; }
    }

    public LastBattleStateLose lastBattleStateLose
    {
        get { return _lastBattleStateLose; }
    }

    public LastBattleStateSyncTurn lastBattleStateSyncTurn
    {
        get { return _lastBattleStateSyncTurn; }
    }

	public TutorialBattleStateStart tutorialBattleStateStart
	{
		get { return _turorialBattleStateStart; }
	}

	public TutorialBattleStatePlayerWait tutorialBattleStatePlayerWait
	{
		get { return _tutorialBattleStatePlayerWait; }
	}

    public TutorialBattleStatePlayer tutorialBattleStatePlayer
    {
        get { return _tutorialBattleStatePlayer; }
    }

    public TutorialBattleStateBossWait tutorialBattleStateBossWait
    {
        get { return _tutorialBattleStateBossWait; }
    }

    public TutorialBattleStateBoss tutorialBattleStateBoss
    {
        get { return _tutorialBattleStateBoss; }
    }

	public TutorialBattleStateChanceWait tutorialBattleStateChanceWait
	{
		get { return _tutorialBattleChanceWait; }
	}

	public TutorialBattleStateChance tutorialBattleStateChance
	{
		get { return _tutorialBattleChance; }
	}

	public TutorialBattleStateChanceEnd tutorialBattleStateChanceEnd
	{
		get { return _tutorialBattleChanceEnd; }
	}

    public TutorialBattleStateWin tutorialBattleStateWin
    {
        get { return _tutorialBattleWin; }
    }

    public IBattleManager battleManager
    {
        get { return _Coordinator; }
        set { _Coordinator = value; }
    }

	public bool lockFlag
	{
		get { return m_lockFlag; }
		set { m_lockFlag = value; }
	}

}

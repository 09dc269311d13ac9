/*
 * Drives one battle participant's avatar in a Unity battle scene: its setup, idle motion choice,
 * scripted moves and damage presentation. Each frame, Update calls the current state method held
 * in _updateFunc and then UpdatePosition. UpdatePosition moves the transform along the path that
 * SetMovingPosition last stored. The movement entry points (catapult, chance-time jump, fall,
 * point moves) set a motion, start a move, and swap _updateFunc to a step that waits for IsMoveEnd
 * and then chains on or returns to _Idle. Callers pass completion actions in m_actionCallback,
 * which CallActionCallback clears, or which Update forces after a timeout. State is shared with
 * the BtPlayerData in m_data, whose state field both this class and outside code change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base component for a battle player. Awake must run before Start, because Start and most methods
/// use m_transform and the lists that Awake creates.
/// </summary>
public class BattlePlayerBase : MonoBehaviour
{

	// 地上へ降下移動にかかる時間
	[SerializeField]
    protected float jumpFrameTime = 0.5f;
	
	// 飛行移動にかかる時間
	[SerializeField]
    protected float backFrameTime = 0.5f;
    
    //フリー移動時に表示するスプライトGameObject
    [SerializeField]
    private GameObject _spriteObject;

    //フリー移動用のアバター
    protected AvatarBase m_avatar;

    //フリー移動時に表示する影
    [SerializeField]
    protected Transform _ShadowTrans;

    //体力・行動ゲージ配置ポイント
    [SerializeField]
    protected Transform _HUDPoint;

    //表示するuser
    protected BtPlayerData m_data;

    //戦闘コーディネーター
    protected IBattleManager m_battleMgr;

    //ボス
    protected IBoss _Boss;

    //爬行経路
    protected ClimbRoute _ClimbRoute;

    //架設所足場番号
    protected int _ClimbPoint;

    //ウェポン
    protected BattleWeapon _Weapon;

    //爬行発射チェックフラグ
    protected bool _WeaponExecFlag;

    /// <summary>
    /// Signature of the per-frame state step. Exactly one step is active at a time, through
    /// _updateFunc.
    /// </summary>
    protected delegate void UpdateFunc();

    /// <summary>
    /// The active per-frame step. Update skips movement and the shadow while it is null, which is
    /// the case until Start finishes its setup.
    /// </summary>
    protected UpdateFunc _updateFunc;
    public BattlePlayerBase()
    {
    }

    // UI
    public HUDPlayer playerHUD => m_playerHUD;

    protected Transform m_transform; // 座標取得・変更するときはこれを直接使わないこと

    // 立ち位置
    protected Vector3 _basePosition;

    // プレイヤーのHUD.
    protected HUDPlayer m_playerHUD;

    // ボスへの移動もろもろに関わる
    protected BATTLE_PLAYER_MOVE_TYPE _moveType;

    /// <summary>
    /// Endpoints of the current move. UpdatePosition interpolates between them. When both are
    /// equal, the move acts only as a timer, as CatapultDemo uses it.
    /// </summary>
    protected Vector3 _JumpStartPosition;
    /// <summary>
    /// Holds the final target of PointMoveRunAndJump while the run to the halfway point is still
    /// going.
    /// </summary>
    protected Vector3 _JumpHalfwayPosition;
    
    protected Vector3 _JumpEndPosition;

    /// <summary>
    /// Progress of the current move, from 0 up to _JumpFrameTotal. It is clamped to the total so
    /// that IsMoveEnd's exact equality test becomes true.
    /// </summary>
    protected float _JumpFrameCount;
    
    /// <summary>
    /// Length of the current move in progress units. At start both this and _JumpFrameCount are 0,
    /// so IsMoveEnd reports true before any move is set.
    /// </summary>
    protected float _JumpFrameTotal;

    /// <summary>
    /// Seconds per progress unit. Each frame adds deltaTime / _JumpTime, so a move lasts totalTime
    /// * ratio seconds. For example, 1 * 1.5 gives 1.5 s.
    /// </summary>
    protected float _JumpTime;
    /// <summary>
    /// Curve used by BEZIER moves. It is rebuilt only when SetMovingPosition receives BEZIER, so it
    /// must not be read for another move type.
    /// </summary>
    protected Bezier myBezier;

    /// <summary>
    /// Picks the resting motion from the battle phase and the player state, checked in order. In
    /// the PLAYER phase: stuck or chance time gives the back-catch pose, otherwise zero life or DIE
    /// gives the lose idle, otherwise an abnormal buff gives the abnormal pose. In the ENEMY phase
    /// only the abnormal check applies. Any other phase gives the plain idle.
    /// </summary>
    protected AvatarDefine.MotionId m_idle_motion_id {
        get {
            if (Work.battleData.phase == BATTLE_PHASE.PLAYER) {
                if (this.IsPlayerStick () || this.IsPlayerChanceTime())
                {
                    return AvatarDefine.MotionId.battle_back_catch;
                }else if (this.m_data.life <= 0 || this.m_data.state == BATTLE_PLAYER_STATE.DIE) {
                    return AvatarDefine.MotionId.battle_lose_idle;
                } else if (IsAbnormality()) {
                    return AvatarDefine.MotionId.battle_abnormal;
                } else {
                    return AvatarDefine.MotionId.battle_idle;
                }
            } else if (Work.battleData.phase == BATTLE_PHASE.ENEMY) {
                if (IsAbnormality()) {
                    return AvatarDefine.MotionId.battle_abnormal;
                } else {
                    return AvatarDefine.MotionId.battle_idle;
                }
            } else {
                return AvatarDefine.MotionId.battle_idle;
            }
        }
    }

    //通常攻撃使用の武器ID
    protected int _arms_type;
    
    //属性
    protected int _attribute;

    //合計ダメージ
    protected int _damage_total;
    /// <summary>
    /// Skills attached to the current hit. CoCallDamageEffect reads them for extra effects and
    /// guard break, and CallKnockBackMotion reads them as well.
    /// </summary>
    protected List<SkillInfo> m_skill_list;
    /// <summary>
    /// Pending hit values. CoCallDamageEffect removes them from the front, one per spawned hit
    /// effect, when that effect's callback fires.
    /// </summary>
    protected List<DamageData> m_damage_list;
    /// <summary>
    /// One hit's damage amount and critical flag.
    /// </summary>
    public class DamageData {
        public int point;
        public bool critical;

        public DamageData(int point = 0, bool critical = false) {
            this.point    = point;
            this.critical = critical;
        }
        public DamageData(CommandResult param) {
            Import (param);
        }
        /// <summary>
        /// Reads the "point" and "critical" keys from a command result. Missing keys default to 0
        /// and false.
        /// </summary>
        public void Import (CommandResult param){
            this.point    = param.GetInt ("point", 0);
            this.critical = param.GetBool ("critical", false);
        }
    }

    /// <summary>
    /// The two weakness flags decide the camera shake and are passed to the damage and tension
    /// popups.
    /// </summary>
    protected bool m_physical_weakness;
    protected bool m_attribute_weakness;
    protected bool m_skill_success_flag;
    /// <summary>
    /// Set to 1, it shows the DAMAGE_WEAK_HIT effect for the local player in CoCallDamageEffect.
    /// </summary>
    protected int m_attack_effect_state;
    /// <summary>
    /// Damage received this turn. CallDamageReaction, CallDamageHitEffect and CallGetUp return
    /// early when it is zero or less, and some of them reset it.
    /// </summary>
    protected int m_recv_damage;
    protected int m_recv_recover;
    protected RenderTexture m_thumbnail;
    /// <summary>
    /// Seconds that m_actionCallback has been pending. Update advances it only while a callback is
    /// stored.
    /// </summary>
    protected float _actionWaitTime;
    /// <summary>
    /// Timeout in seconds. After it, Update runs the pending action callback itself.
    /// </summary>
    protected float _actionWaitTimeMax = 10f;

    /// <summary>
    /// Camera shake strengths. The high one is used when both weaknesses hit, the low one when
    /// exactly one hits.
    /// </summary>
    [SerializeField]
    protected int highAttackShake;
    [SerializeField]
    protected int lowAttackShake;

    /// <summary>
    /// Completion action from the movement calls. It is run once, through CallActionCallback,
    /// OnDestroy or the Update timeout, and then set to null.
    /// </summary>
    protected System.Action m_actionCallback;
    public System.Action actionCallback {
        get {
            return m_actionCallback;
        }
    }
    /// <summary>
    /// Run and cleared at the end of CoCallDamageEffect, or in OnDestroy if the object is destroyed
    /// first.
    /// </summary>
    protected System.Action m_effectCallback;

    /** Unity define */
    protected virtual void Awake ()
    {
        // Caches the transform for the pos property and the movement code.
        m_transform = transform;
        m_skill_list = new List<SkillInfo> ();
        m_damage_list = new List<DamageData> ();
    }
    /// <summary>
    /// Runs as a coroutine. If no AvatarManager exists yet, it yields exactly one frame; it does
    /// not wait until one appears.
    /// </summary>
    protected virtual IEnumerator Start ()
    {
        // Without injected data, the local player's data is used.
        if (m_data == null) {
            m_data = Work.myPlayer;
        }
        m_data.instance = m_transform;
        m_data.state = BATTLE_PLAYER_STATE.START;
        // Creates the HUD while the state is still START. NORMAL is set only once the avatar
        // sprite is ready.
        m_playerHUD = HUDManager.CreateHUD (_HUDPoint, m_data);

        if (!SingletonMonoBehaviour<AvatarManager>.Exists ()) {
            yield return null;
        }
        // For the local player, the user profile is copied into the battle data and the style's
        // resources are prefetched before the avatar is attached.
        if (m_data.isMe) {
            Work.userData.CopyTo (m_data);
            SingletonMonoBehaviour<AvatarManager>.Instance.ResourcePrefetch (m_data.style);
        }
        m_data.style.BackSide = true;
        // The setup inside this callback runs when the avatar is ready, which may be after Start
        // has set _updateFunc. Event subscriptions made here are removed again in OnDestroy.
        m_avatar = AvatarBase.Attach (m_data.style, _spriteObject, false, (spr) => {
            m_avatar.depthTest = true;
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_idle);
            
            m_data.state = BATTLE_PLAYER_STATE.NORMAL;
            m_data.abnormalityCallbacks += CallAbnoramlityEffect;
            m_data.stateChanged += OnStateChanged;
            m_data.UpdateEnchantStatus ();
            // Captures a face thumbnail asynchronously. OnDestroy releases it.
            AvatarPhotoStudio.ShotFace (m_data.style, this, delegate(RenderTexture thumbnail) {
                m_thumbnail = thumbnail;
            });
        });

        _WeaponExecFlag = false;
        _JumpFrameCount = 0;
        _updateFunc = _Idle;
    }
    /// <summary>
    /// Runs any pending completion actions first, so that callers waiting on this player are not
    /// left waiting when it is destroyed.
    /// </summary>
    protected virtual void OnDestroy ()
    {
        CallActionCallback ();
        if (m_effectCallback != null) {
            m_effectCallback ();
            m_effectCallback = null;
        }
        
        m_data.abnormalityCallbacks -= CallAbnoramlityEffect;
        m_data.stateChanged -= OnStateChanged;
        AvatarPhotoStudio.ReleaseFace (ref m_thumbnail);
    }
    /// <summary>
    /// Does nothing at all while the state is NONE, including the callback timeout.
    /// </summary>
    protected virtual void Update ()
    {
        if (m_data.state == BATTLE_PLAYER_STATE.NONE) {
            return;
        }
        if (_updateFunc != null) {
            _updateFunc ();
            // Position is updated after the state step, so a move that a step starts takes effect
            // in the same frame.
            UpdatePosition ();

            // 移動中シャドウを無効化する.
            this._ShadowTrans.gameObject.SetActive (pos.y == _basePosition.y);
            // The shadow shrinks as the body rises: scale = 3 - 3y/2000. For example, y = 0 gives
            // 3, y = 1000 gives 1.5 and y = 2000 gives 0. The shadow is shown only while pos.y
            // equals the base y.
            float sendAlphaPoint = 3f - (3f * m_avatar.bodyPosition.y / 2000);
            _ShadowTrans.localScale = new Vector3 (sendAlphaPoint, sendAlphaPoint, sendAlphaPoint);
        }

        // コールバックが一定時間戻ってこなければ強制的に呼ぶ.
        if (m_actionCallback != null) {
            _actionWaitTime += Time.deltaTime;
            if (_actionWaitTime > _actionWaitTimeMax) {
                // Clears the avatar's change flag before running the overdue callback. The warning
                // logs the user and NPC ids, to identify whose callback was late.
                m_avatar.ClearChangeFlag ();
                m_actionCallback ();
                m_actionCallback = null;
                _actionWaitTime = 0f;
                Debug.LogWarning ("callback does not come back!!:" + m_data.userID + ":" + m_data.npcID);
            }
        }
    }

    /// <summary>
    /// Reacts to state changes that BtPlayerData reports. DIE attaches the death effect. REVIVE
    /// plays the revival effect, then sets NORMAL and removes the death effect when the get-up
    /// motion ends.
    /// </summary>
    protected virtual void OnStateChanged (BATTLE_PLAYER_STATE state)
    {
        switch (state) {
        case BATTLE_PLAYER_STATE.DIE:
            m_avatar.AttachEffect (BATTLE_BOMB_EFFECT.PLAYER_DEATH, true, AvatarDefine.HookId.origin);
            break;
        case BATTLE_PLAYER_STATE.REVIVE:
            m_avatar.AttachEffect (BATTLE_BOMB_EFFECT.PLAYER_REVIVAL, false, AvatarDefine.HookId.origin);
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_lose_out2, this, null, delegate {
                CheckStateMotion ();
                m_data.state = BATTLE_PLAYER_STATE.NORMAL;
                m_avatar.RemoveEffect (BATTLE_BOMB_EFFECT.PLAYER_DEATH);
            });
            break;
        default:
            break;
        }
    }

    // ギズモ
    void OnDrawGizmos ()
    {
        // Editor-only preview. It samples the current move with the same three shape types and
        // draws it as a green polyline. It skips drawing when there is no move type or the
        // endpoints coincide.
        if (_moveType == BATTLE_PLAYER_MOVE_TYPE.NONE) {
            return;
        }
        if (_JumpStartPosition == _JumpEndPosition) {
            return;
        }
        float tmp_frameTotal = _JumpFrameTotal;
        float tmp_secondTotal = tmp_frameTotal / Config.targetFrameRate;
        var tmp_pos = _JumpStartPosition;
        var tmp_prev = tmp_pos;
        Gizmos.color = Color.green;
        for (float tmp_second = tmp_secondTotal; tmp_second < tmp_frameTotal; tmp_second += tmp_secondTotal) {
            if (tmp_second > tmp_frameTotal) {
                tmp_second = tmp_frameTotal;
            }
            tmp_pos = Vector3.Lerp (_JumpStartPosition, _JumpEndPosition, (float)tmp_second / (float)tmp_frameTotal);
            switch (_moveType) {
            case BATTLE_PLAYER_MOVE_TYPE.LINEAR:
                break;
            case BATTLE_PLAYER_MOVE_TYPE.CURVE:
                tmp_pos.Set (tmp_pos.x, tmp_pos.y + (Vector3.Distance (_JumpStartPosition, _JumpEndPosition) * Mathf.Sin (((float)tmp_second) * Mathf.PI / (float)tmp_frameTotal) / 3), tmp_pos.z);
                break;
            case BATTLE_PLAYER_MOVE_TYPE.BEZIER:
                tmp_pos.Set (tmp_pos.x, myBezier.GetPointAtTime (((float)tmp_second / (float)tmp_frameTotal)).y, tmp_pos.z);
                break;
            default:
                break;
            }
            Gizmos.DrawLine (tmp_prev, tmp_pos);
            tmp_prev = tmp_pos;
        }
    }
    /// <summary>
    /// The boss target must be set before any stick, catapult, chance-time or damage path, because
    /// those paths read _Boss without a null check.
    /// </summary>
    public void SetTarget (IBoss target)
    {
        _Boss = target;
    }
    public void SetCoordinator (IBattleManager battleMgr){
        m_battleMgr = battleMgr;
    }
    /// <summary>
    /// True only when this player's data is the same object as Work.myPlayer.
    /// </summary>
    protected bool isControled {
        get {
            return m_data == Work.myPlayer;
        }
    }
    public void SetWeapon (BattleWeapon weaponData){
        _Weapon = weaponData;
    }
    // 間接参照しないように対策
    public Transform spriteTrans {
        get {
            return _spriteObject.transform;
        }
    }
    /// <summary>
    /// True once AvatarBase.Attach has returned an avatar, even if its ready callback has not fired
    /// yet.
    /// </summary>
    public bool IsSprite (){
        return m_avatar == null ? false : true;
    }

    public BtPlayerData data {
        get {
            return m_data;
        }
    }
    public Transform trans {
        get {
            return m_transform;
        }
    }
    public Vector3 pos {
        get {
            return m_transform.position;
        }
        set {
            m_transform.position = value;
        }
    }
    /// <summary>
    /// Returns 0 when no climb route is assigned.
    /// </summary>
    public int ClimbRouteId {
        get {
            return _ClimbRoute == null ? 0 : _ClimbRoute.id;
        }
    }
    public int ClimbPoint {
        get {
            return _ClimbPoint;
        }
    }
    public Vector3 BasePoint {
        get {
            return _basePosition;
        }
        set {
            _basePosition = value;
        }
    }
    /// <summary>
    /// The getter assumes an avatar exists. The setter ignores the value before the avatar is
    /// attached.
    /// </summary>
    public bool depthTest {
        get {
            return m_avatar.depthTest;
        }
        set {
            if (m_avatar != null) {
                m_avatar.depthTest = value;
            }
        }
    }
    public bool IsPlayerStick (){
        return (m_data.state == BATTLE_PLAYER_STATE.STICK || m_data.state == BATTLE_PLAYER_STATE.STICK_ATTACK) ? true : false;
    }
    /// <summary>
    /// True for any of the four chance-time states: CHANCE_TIME, CHANCE_TIME_MOVE,
    /// CHANCE_TIME_ATTACK and CHANCE_TIME_SKILL.
    /// </summary>
    public bool IsPlayerChanceTime (){
        return (
            m_data.state == BATTLE_PLAYER_STATE.CHANCE_TIME || 
            m_data.state == BATTLE_PLAYER_STATE.CHANCE_TIME_MOVE || 
            m_data.state == BATTLE_PLAYER_STATE.CHANCE_TIME_ATTACK || 
            m_data.state == BATTLE_PLAYER_STATE.CHANCE_TIME_SKILL
        ) ? true : false;
    }
    public bool IsWeaponWait (){
        return m_data.state == BATTLE_PLAYER_STATE.WEAPON_WAIT ? true : false;
    }
    public BATTLE_PLAYER_STATE GetBattlePlayerState(){
        return m_data.state;
    }
    public void SetWeaponExecFlag (bool flag_data){
        _WeaponExecFlag = flag_data;
    }

    // 止まっている状態
    protected virtual void _Idle ()
    {

    }

    // 座標の更新
    protected void UpdatePosition ()
    {
        // Dead players are never moved, even mid-path.
        if (m_data.life <= 0) {
            return;
        }
        // While progress has not reached its total, a move is still in flight.
        if (_JumpFrameCount != _JumpFrameTotal) {
            _JumpFrameCount += Time.deltaTime / _JumpTime;
            if (_JumpFrameCount >= _JumpFrameTotal) {
                _JumpFrameCount = _JumpFrameTotal;
            }
            // In WEAPON_WAIT the counter still advances, so the move works as a timer, but the
            // position is left alone.
            if (IsWeaponWait ()) {
                return;
            }
            pos = Vector3.Lerp (_JumpStartPosition, _JumpEndPosition, (float)_JumpFrameCount / (float)_JumpFrameTotal);
            switch (_moveType) {
            case BATTLE_PLAYER_MOVE_TYPE.LINEAR:
                break;
            case BATTLE_PLAYER_MOVE_TYPE.CURVE:
                // CURVE adds an arc of height distance/8 along a sine. For example, a 16-unit move
                // peaks 2 units above the straight line at its midpoint, and the arc is 0 at both
                // ends.
                Utility.SetY (m_transform, pos.y + Vector3.Distance(_JumpStartPosition, _JumpEndPosition) * Mathf.Sin (_JumpFrameCount * Mathf.PI / (float)_JumpFrameTotal) / 8F);
                break;
            case BATTLE_PLAYER_MOVE_TYPE.BEZIER:
                // BEZIER keeps x and z from the linear interpolation and takes only y from
                // myBezier.
                Utility.SetY (m_transform, myBezier.GetPointAtTime (_JumpFrameCount / _JumpFrameTotal).y);
                break;
            default:
                break;
            }
        } else {
            // With no move in flight, a stuck player follows the boss's stick point for its view
            // index every frame.
            if (IsPlayerStick ()) {
                pos = _Boss.GetStickPosition (m_data.viewIndex).position;
            }
        }
    }

    //外部から座標を変更するための処理
    public void UpdatePositionOutside(int target_boss_parts){
        if(m_data.life <= 0){
            return;
        }
        if(!IsPlayerChanceTime()){
            return;
        }
        if (m_data.state != BATTLE_PLAYER_STATE.CHANCE_TIME && m_data.state != BATTLE_PLAYER_STATE.SKILL) {
            return;
        }
        if(Work.GetBossData(0).postureStatus != 1){
            return;
        }
        pos = _Boss.GetClimbRoute(string.Format("point_{0}", target_boss_parts)).points[m_data.viewIndex].position;
        m_transform.rotation = _Boss.GetClimbRoute(string.Format("point_{0}", target_boss_parts)).points[m_data.viewIndex].rotation;
    }

    // 座標を移動させる位置の指定
    public void SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE moveType, Vector3 startPos, Vector3 endPos, float totalTime = 1F, float ratio = 1F)
    {
        // Resets progress to 0, so a new move always restarts from startPos, even if one was in
        // flight.
        _JumpStartPosition = startPos;
        _JumpEndPosition = endPos;
        _moveType = moveType;
        _JumpTime = ratio;
        _JumpFrameTotal = totalTime;
        _JumpFrameCount = 0;
        if(moveType == BATTLE_PLAYER_MOVE_TYPE.BEZIER){
            // Both inner control points sit at the midpoint of the segment.
            Vector3 halfpoint = (endPos + startPos) * 0.5f;
            myBezier = new Bezier(startPos, halfpoint, halfpoint, endPos);
        }
    }
    // 動きがおわったかどうか
    public bool IsMoveEnd()
    {
        // Exact comparison. It works because UpdatePosition clamps progress to the total.
        return _JumpFrameCount == _JumpFrameTotal;
    }

    // ウェポンから飛び出す演出
    public void CatapultDemo (){
        // If the player is dead, has no weapon, has no avatar point list, or has a view index
        // outside that list, the player is placed at the base point and left idle.
        if (m_data.life <= 0 || _Weapon == null || _Weapon.AvatarPoint == null || m_data.viewIndex < 0 || _Weapon.AvatarPoint.Length <= m_data.viewIndex) {
            pos = BasePoint;
            _updateFunc = _Idle;
            return;
        }
        m_data.state = BATTLE_PLAYER_STATE.WEAPON_WAIT;
        // A zero-length move of 4 units at ratio 1 holds the player at the weapon for 4 seconds
        // while in WEAPON_WAIT.
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.LINEAR, _Weapon.AvatarPoint[m_data.viewIndex].position, _Weapon.AvatarPoint[m_data.viewIndex].position, 4F, 1F);
        _updateFunc = _CatapultDemoStart;
    }
    /// <summary>
    /// Re-checks the weapon each frame, because it can change during the wait. It pins position and
    /// rotation to the weapon point until the timer ends, then sets NORMAL and moves on to launch.
    /// </summary>
    private void _CatapultDemoStart ()
    {
        if (_Weapon == null || _Weapon.AvatarPoint == null || m_data.viewIndex < 0 || _Weapon.AvatarPoint.Length <= m_data.viewIndex) {
            pos = BasePoint;
            _updateFunc = _Idle;
            return;
        }
        if (IsMoveEnd()) {
            m_data.state = BATTLE_PLAYER_STATE.NORMAL;
            _updateFunc = _CatapultFlyPreparation;
        } else {
            pos = _Weapon.AvatarPoint[m_data.viewIndex].position;
            m_transform.rotation = _Weapon.AvatarPoint[m_data.viewIndex].rotation;
        }
    }
    /// <summary>
    /// Starts a 1.5-second straight flight from the weapon point to the boss's stick point, with
    /// the fly motion.
    /// </summary>
    private void _CatapultFlyPreparation ()
    {
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.LINEAR, _Weapon.AvatarPoint[m_data.viewIndex].position, _Boss.GetStickPosition(m_data.viewIndex).position, 1.5f, 1F);
        _updateFunc = _CatapultFlying;
        m_avatar.ChangeMot (AvatarDefine.MotionId.battle_back_fly);
    }
    /// <summary>
    /// On arrival, switches to the fall motion and a 1.5-second BEZIER drop back to the base
    /// position, handled by _Falling.
    /// </summary>
    private void _CatapultFlying ()
    {
        if (IsMoveEnd()) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_back_fall);
            SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.BEZIER, m_transform.position, _basePosition, 1F, 1.5f);
            _updateFunc = _Falling;
        }
    }
    private void _CatapultFalling ()
    {
        if (IsMoveEnd()) {
            CheckStateMotion ();
            m_data.state = BATTLE_PLAYER_STATE.NORMAL;
            _updateFunc = _Idle;
            m_transform.position = _basePosition;
        }
    }

    // ウェポン演出の終了
    public void EndWeaponDemo (){
        _updateFunc = _Idle;
        m_transform.position = _basePosition;
        if (_WeaponExecFlag) {
            m_data.state = BATTLE_PLAYER_STATE.STICK;
        } else {
            m_data.state = BATTLE_PLAYER_STATE.NORMAL;
        }
    }

    // 動きがおわったらコールバックを呼ぶ
    public void ChanceTimeJump(Vector3 startPoint, Vector3 endPoint, bool backFlag, System.Action endFunc = null, float jumpTime = 1f){
        
        if(m_data.life <= 0){
            if( endFunc != null){
                endFunc();
            }
            return;
        }
        pos = BasePoint;
        m_actionCallback = endFunc;
        if(backFlag){
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_back_fly);
        }else{
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_jump);
        }
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, startPoint, endPoint, jumpTime, 0.6F);
        _updateFunc = _ChanceTimeJumping;
    }

    // 動きがおわったかどうか
    private void _ChanceTimeJumping()
    {
        // On landing, the player holds the back-catch pose, and the waiting caller is released
        // through CallActionCallback.
        if (IsMoveEnd()) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_back_catch);
            _updateFunc = _Idle;
            // 鉱石移動終わり待機解除
            CallActionCallback ();
        }
    }

    /// <summary>
    /// Only a stuck or chance-time player falls. It drops along a 1.5-second BEZIER path from the
    /// current position to the base point.
    /// </summary>
    public void Fall (){
        if(m_data.life <= 0){
            return;
        }
        if (IsPlayerStick () || IsPlayerChanceTime()) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_back_fall);
            SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.BEZIER, m_transform.position, BasePoint, 1F, 1.5f);
            _updateFunc = _Falling;
        }
    }
    private void _Falling ()
    {
        // On landing, the state motion is refreshed before the state is set to NORMAL, so the idle
        // motion is chosen from the state the player had before landing.
        if (IsMoveEnd()) {
            CheckStateMotion ();
            m_data.state = BATTLE_PLAYER_STATE.NORMAL;
            
            _updateFunc = _Idle;
        }
    }

    /// <summary>
    /// Straight run lasting 1 * 2.0 = 2 seconds. endFunc runs on arrival.
    /// </summary>
    public void PointMoveRun (Vector3 startPoint, Vector3 endPoint, System.Action endFunc = null){
        pos = BasePoint;
        m_actionCallback = endFunc;
        m_avatar.ChangeMot(AvatarDefine.MotionId.battle_run);
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.LINEAR, startPoint, endPoint, 1F, 2.0f);
        _updateFunc = _PointMoving;
    }
    private void _PointMoving ()
    {
        if (IsMoveEnd()) {
            CheckStateMotion ();
            _updateFunc = _Idle;
            CallActionCallback ();
        }
    }

    /// <summary>
    /// BEZIER jump lasting 2 seconds. endFunc runs on landing.
    /// </summary>
    public void PointMoveJump (Vector3 startPoint, Vector3 endPoint, System.Action endFunc = null){
        pos = BasePoint;
        m_actionCallback = endFunc;
        m_avatar.ChangeMot (AvatarDefine.MotionId.battle_jump);
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.BEZIER, startPoint, endPoint, 1F, 2.0f);
        _updateFunc = _PointJumping;
    }

    void _PointJumping ()
    {
        if (IsMoveEnd()) {
            CheckStateMotion ();
            _updateFunc = _Idle;
            CallActionCallback ();
        }
    }

    /// <summary>
    /// Two legs: a 1.5-second run to halfwayPoint, then a 1.5-second CURVE jump to endPoint.
    /// endFunc runs only after the jump, when _PointJumping finishes.
    /// </summary>
    public void PointMoveRunAndJump (Vector3 startPoint, Vector3 endPoint, Vector3 halfwayPoint, System.Action endFunc = null){
        pos = BasePoint;
        _JumpHalfwayPosition = endPoint;
        m_actionCallback = endFunc;
        m_avatar.ChangeMot(AvatarDefine.MotionId.battle_run);
        SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.LINEAR, startPoint, halfwayPoint, 1F, 1.5f);
        _updateFunc = _PointMoveRuning;
    }
    private void _PointMoveRuning ()
    {
        if (IsMoveEnd()) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_jump);
            // The jump leg starts from wherever the run actually ended.
            SetMovingPosition(BATTLE_PLAYER_MOVE_TYPE.CURVE, pos, _JumpHalfwayPosition, 1F, 1.5f);
            _updateFunc = _PointJumping;
        }
    }

    //モーション再生
    public void ChangeMotion(AvatarDefine.MotionId MotionID){
        m_avatar.ChangeMot(MotionID);
    }

    //状態異常エフェクトの付け外し
    public void CallAbnoramlityEffect ()
    {
        foreach (BtBuffData buff_data in m_data.enchant_update_remove) {
            BattleAbnoramlityKind abnormality_kind = Work.battle_skill_eff.GetBattleAbnormalityData (buff_data.id);
            if (abnormality_kind != null && abnormality_kind.effectID != BATTLE_BOMB_EFFECT.NONE) {
                m_avatar.RemoveEffect (abnormality_kind.effectID);
            }
        }

        foreach (BtBuffData buff_data in m_data.enchant_update_add) {
            BattleAbnoramlityKind abnormality_kind = Work.battle_skill_eff.GetBattleAbnormalityData (buff_data.id);
            if (abnormality_kind != null && abnormality_kind.effectID != BATTLE_BOMB_EFFECT.NONE) {
                m_avatar.AttachEffect (abnormality_kind.effectID, true, AvatarDefine.HookId.origin);
            }
        }

        // The motion is refreshed only when no action is pending, so a running move or jump keeps
        // its own motion.
        if (m_actionCallback == null) {
            CheckStateMotion ();
        }
    }

    /// <summary>
    /// Stuck players and zero damage skip the reaction and clear the stored damage. bossKind 3
    /// plays knockback and then refreshes the state motion. Other kinds play the damage motion with
    /// an empty completion.
    /// </summary>
    public void CallDamageReaction (int bossKind = 1, string message = null){

        if (IsPlayerStick () || m_recv_damage <= 0) {
            m_recv_damage = 0;
            return;
        }
        if (bossKind == 3) {	// ノックバックモーション
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_knockback, this, null,
                                              delegate {
                    CheckStateMotion ();
                });
        } else {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_damage, this, null,
                                              delegate {
                    
                });
        }
    }

    /// <summary>
    /// Shows the damage as a negative life counter. The player action is reported only when damage
    /// is nonzero.
    /// </summary>
    public void CallDamageBalloon (int bossKind = 1, string message = null)
    {
        if (m_data.life <= 0) {
            return;
        }
        if (m_recv_damage != 0) {
            m_data.OnCallPlayerAction ("damage",m_recv_damage);
        }
        
        m_battleMgr.GetUIMenu ().ShowLifeCounter (m_recv_damage*-1, this.pos, this.data.isMe);
    }

    public void CallDamageHitEffect ()
    {
        if (IsPlayerStick () || m_recv_damage <= 0) {
            return;
        }
        BattleEffect.Create (BATTLE_BOMB_EFFECT.PLAYER_DAMAGE_HIT, pos, 0.005f, Quaternion.identity, 1, true, null);
    }

    /// <summary>
    /// If life is full or no damage was taken, the stored damage is reset and nothing plays. A dead
    /// player plays the damaged idle but keeps m_recv_damage. A living player resets it and plays
    /// the wake motion unless bossKind is 3.
    /// </summary>
    public void CallGetUp (int bossKind = 1)
    {
        if (m_data.life == m_data.lifeMax || m_recv_damage <= 0) {
            // 回復、チャンスタイム等で蘇生
            m_recv_damage = 0;
            return;
        }
        if (m_data.life <= 0) {
            // ゲームオーバー時の起き上がりモーション
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_idle_dmg, this, null,
                                              delegate {
                    CheckStateMotion ();
                });
        } else {
            m_recv_damage = 0;
            if (bossKind != 3) {
                // 起き上がりモーション
                m_avatar.ChangeMot (AvatarDefine.MotionId.battle_wake, this, null,
                                                  delegate {
                        CheckStateMotion ();
                    });
            }
        }
    }

    /// <summary>
    /// Coroutine that presents received hits. It plays the damage motion, then spawns hit effects
    /// and damage numbers one hit at a time. After that come the tension display, attribute and
    /// skill effects, the weakness shake and guard break. It waits until every spawned effect has
    /// reported back before running m_effectCallback. Each retire-flag check ends it early, and in
    /// that case m_effectCallback does not run.
    /// </summary>
    protected IEnumerator CoCallDamageEffect ()
    {
        // Stuck or chance-time players are hit at their own position, others at the boss's attack
        // point for their view index and fort. The point is then shifted one unit sideways,
        // mirrored by hFlip.
        var tmp_vec = IsPlayerStick () || IsPlayerChanceTime () ? pos : _Boss.getAttackPoint (m_data.viewIndex, m_data.fortID).position;
        tmp_vec += m_transform.right * (m_avatar.Spr.hFlip ? -1 : 1);
        float effectSize = m_avatar._scl.x;
        int effect_count = 0;
        GameObject effect = null;

        int total_hit_count = m_damage_list.Count;
        // True if any pending hit is critical.
        bool critical_hit = System.Array.Exists (m_damage_list.ToArray (), (i) => { bool f=true; return i.critical == f; });

        // 被ダメモーション
        bool motion_wait = true;

        if (Work.battleData.battleRetireFlag) {
            yield break;
        }

        // Effects start only after the damage motion's start callback and a further delay of 2
        // frames, or 15 when stuck or in chance time. The loop below polls motion_wait.
        m_avatar.ChangeMot (IsPlayerStick () || IsPlayerChanceTime () ? AvatarDefine.MotionId.battle_back_damage : AvatarDefine.MotionId.battle_damage, this, delegate() {
            int delay_frame = 2;
            if (IsPlayerStick () || IsPlayerChanceTime ()) {
                delay_frame = 15;
            }
            // ダメージを受けるタイミング（モーション終了後）
            m_avatar.AddUpdateCallBack (delay_frame, delegate() {
                motion_wait = false;
            });
        });
        while (motion_wait) {
            yield return null;
        }

        // ダメージ数分のヒットエフェクトやダメージ表示
        // ヒットエフェクト
        ArmsTypeData armsTypeData = Work.db.GetArmsType (_arms_type);
        int play_effect_count = total_hit_count;
        int play_damage_count = 0;
        // The effect variant offset starts at 0, or for the local player at the hit count wrapped
        // to the four variants.
        if (m_data.isMe) {
            // For example, with 6 hits the offsets run 2, 3, 0, 1, 2, 3.
            play_damage_count = m_damage_list.Count % 4;
        }
        bool tmp_randomFlag = false;

        // Each pass spawns two effects, waits 0.1 s and counts one hit. With no usable arms-type
        // effect, it only waits.
        while (play_effect_count != 0) {
            if (Work.battleData.battleRetireFlag) {
                yield break;
            }

            if (armsTypeData != null && armsTypeData.damageEffect != BATTLE_BOMB_EFFECT.NONE) {
                effect_count++;
                effect = BattleEffect.Create (armsTypeData.damageEffect + play_damage_count, tmp_vec, effectSize, Quaternion.identity, 1, true, (GameObject spr) => {
                    effect_count--;
                    // 攻撃を受けたのでダメージ数値を表示
                    if (m_damage_list.Count > 0) {
                        var damageData = m_damage_list [0];

                        if (m_data.isMe) {
                            UIDamageDisplay.CreateHitDamage (damageData.point, tmp_vec, damageData.critical, m_physical_weakness, m_attribute_weakness, true, tmp_randomFlag);
                            tmp_randomFlag = true;
                        }

                        m_damage_list.RemoveAt (0);
                    }
                });
                // Both effects are pushed toward the camera (5 and 3 units) and raised by 1 unit,
                // so the nearer weapon effect draws in front.
                effect.transform.localPosition += (BattleCamera.Instance.main_cam.transform.position - tmp_vec).normalized * 5.0f;
                effect.transform.localPosition += effect.transform.up * 1f;
                effect.GetComponent<BattleEffect> ().hFlip = m_avatar.Spr.hFlip;

                play_damage_count = (play_damage_count + 1) % 4;
                effect_count++;
                effect = BattleEffect.Create (BATTLE_BOMB_EFFECT.DAMAGE_BASE, tmp_vec, effectSize, Quaternion.identity, 1, true, (GameObject spr) => {
                    effect_count--;
                });
                effect.transform.localPosition += (BattleCamera.Instance.main_cam.transform.position - tmp_vec).normalized * 3f;
                effect.transform.localPosition += effect.transform.up * 1f;
                effect.GetComponent<BattleEffect> ().hFlip = m_avatar.Spr.hFlip;
            }
            yield return new WaitForSeconds (0.1f);
            play_effect_count--;
        }

        if (Work.battleData.battleRetireFlag) {
            yield break;
        }

        // Other players show a single total-damage popup instead of per-hit numbers.
        if (!m_data.isMe) {
            UIDamageDisplay.CreateBossDamage (_damage_total, tmp_vec, critical_hit, m_physical_weakness, m_attribute_weakness, total_hit_count, m_data.isMe);
        }

        // Users are looked up by user ID, NPCs by NPC ID. With no log or zero tension gain the UI
        // updates at once, otherwise after the tension ball finishes. The third UpdateUIMenu
        // argument differs: true for users, false for NPCs.
        if (m_data.isUser) {
            // 上昇テンションが0なら玉を飛ばさない
            CommandLogData commandLogs = Work.commandLog.GetLog (m_data.userID);
            if (commandLogs == null || commandLogs.upTension == 0) {
                // スキルによるテンションUpがある場合はそちらを表示
                m_battleMgr.UpdateUIMenu (true, false, true, true);
            } else {
                // 上昇テンションのポップ
                if (m_data.isMe)
                    UITensionDisplay.Create (commandLogs.upTension, this.transform.position, BattleCamera.Instance.main_cam, m_physical_weakness, m_attribute_weakness, true);
                TensionBall.Create (this.transform, true, delegate {
                    m_battleMgr.UpdateUIMenu (true, false, true, true);
                });
            }
        } else {
            // 上昇テンションが0なら玉を飛ばさない
            CommandLogData commandLogs = Work.commandLog.GetLogNpcID (m_data.npcID);
            if (commandLogs == null || commandLogs.upTension == 0) {
                // スキルによるテンションUpがある場合はそちらを表示
                m_battleMgr.UpdateUIMenu (true, false, false, true);
            } else {
                TensionBall.Create (this.transform, false, delegate {
                    m_battleMgr.UpdateUIMenu (true, false, false, true);
                });
            }

        }

        // 攻撃武器の属性がなにかヒットエフェクト
        CardAttribute attributeData = Work.db.GetAttribute (_attribute);
        if (attributeData != null && attributeData.damageEffect != BATTLE_BOMB_EFFECT.NONE) {
            effect_count++;
            effect = BattleEffect.Create (attributeData.damageEffect, tmp_vec, effectSize, Quaternion.identity, 1, true, (GameObject spr) => {
                effect_count--;
            });
            effect.transform.localPosition += (BattleCamera.Instance.main_cam.transform.position - tmp_vec).normalized * 3f;
            effect.transform.localPosition += effect.transform.up * 1f;
            effect.GetComponent<BattleEffect> ().hFlip = m_avatar.Spr.hFlip;
        }

        // スキル追加エフェクト
        foreach (SkillInfo skill_data in m_skill_list) {
            SkillInfo skill_arms = Work.db_master.GetSkill (skill_data.skill_id);
            if (skill_arms != null) {
                BattleSkillKind skill_kind_info;
                // Skill kind 20 takes its effect from the weapon's attribute; other kinds use the
                // skill's own attribute. Skill effects are shown only above the LOW graphics
                // level.
                if (skill_arms.skill_kind == 20) {
                    skill_kind_info = Work.battle_skill_eff.GetBattleSkillData (skill_arms.skill_kind, _attribute, skill_arms.buff_id);
                } else {
                    skill_kind_info = Work.battle_skill_eff.GetBattleSkillData (skill_arms.skill_kind, skill_arms.attribute, skill_arms.buff_id);
                }
                if (skill_kind_info != null && skill_kind_info.effectID != BATTLE_BOMB_EFFECT.NONE && Work.option.graphicLevel > DRAW_LEVEL.GetDrawLevelParam (DrawLevel.LOW)) {
                    effect_count++;
                    effect = BattleEffect.Create (skill_kind_info.effectID, tmp_vec, effectSize, Quaternion.identity, 1, true, (GameObject spr) => {
                        effect_count--;
                    });
                    effect.transform.localPosition += (BattleCamera.Instance.main_cam.transform.position - tmp_vec).normalized * 3f;
                    effect.transform.localPosition += effect.transform.up * 1f;
                    effect.GetComponent<BattleEffect> ().hFlip = m_avatar.Spr.hFlip;
                }
            }
        }
        

        // 攻撃の結果弱点があった
        if (m_data.isMe) {
            if (m_attack_effect_state == 1) {
                BattleEffect.Create (BATTLE_BOMB_EFFECT.DAMAGE_WEAK_HIT, new Vector3 (0, 0, 0), new Vector3 (0.5f, 0.5f, 0.5f), Quaternion.identity, 1, true, null);
            }

            // Both weaknesses give the XY shake at high strength, one weakness the normal shake at
            // low strength, and none gives no shake.
            if (m_physical_weakness && m_attribute_weakness) {
                BattleCamera.Instance.ShakeCameraXY (this.highAttackShake);
            } else {
                if (m_physical_weakness || m_attribute_weakness) {
                    BattleCamera.Instance.ShakeCamera (this.lowAttackShake);
                }
            }
        }

        while (effect_count != 0) {
            yield return null;
        }

        if (Work.battleData.battleRetireFlag) {
            yield break;
        }

        // ガード崩し
        Vector3 point3 = UICamera.instance.camera.WorldToViewportPoint (this._Boss.DrainPoint.position);
        effectSize = 1f;
        if (m_skill_list.Find ((i) => i.skill_kind == 9) != null) {
            if (m_data.isMe) {
                effect_count++;
                effect = BattleEffect.Create (BATTLE_BOMB_EFFECT.GUARD_BREAK, new Vector3 (point3.x, point3.y, 0), effectSize, Quaternion.identity, 1, true, (GameObject spr) => {
                    effect_count--;
                });
            }

            // 属性弱点の時はここで表示（ガード崩しアイコンが出てきたタイミングで吹き出し表示）
            if (Work.GetBossData (0).guardBreakFlag) {
                Work.GetBossData (0).guardBreakFlag = false;
                string tmp_message = string.Empty;

                if (m_battleMgr.announceManager.CheckAnnounceLabel("BossHealth39")) {
                    tmp_message = string.Format (Lang.Get ((Lang.Battle)System.Enum.Parse (typeof(Lang.Battle), "BossHealth39")), m_data.name);
                    m_battleMgr.SetMessage (tmp_message, BattleAnnounceTrigger.effectArms, Navico.Type.navi_w, Navico.Face.face_04);
                }
            }

        }
        while (effect_count != 0) {
            yield return null;
        }

        if (m_effectCallback != null) {
            m_effectCallback ();
            m_effectCallback = null;
        }
    }

    
    /// <summary>
    /// Also resets the wait timer, so Update's timeout starts fresh for the next callback.
    /// </summary>
    protected void CallActionCallback ()
    {
        if (m_actionCallback != null) {
            m_actionCallback ();
            m_actionCallback = null;
            _actionWaitTime = 0f;
        }
    }

    // 死んだ時に、異常ステータスをクリア
    public void ClearAbnomality(){
        m_data.ClearUpdateEnchantStatus ();
        m_data.UpdateEnchantStatus ();
        m_data.ClearEnchantStatus ();
    }

    // エフェクトの生成
    public void CallAttachEffect (BATTLE_BOMB_EFFECT effectID)
    {
        m_avatar.AttachEffect (effectID, false, AvatarDefine.HookId.origin);
    }

    /// <summary>
    /// True when any current buff maps to an abnormality entry with an effect.
    /// </summary>
    protected bool IsAbnormality ()
    {
        foreach (BtBuffData buff_data in m_data.enchant_status) {
            BattleAbnoramlityKind abnormality_kind = Work.battle_skill_eff.GetBattleAbnormalityData (buff_data.id);
            if (abnormality_kind != null && abnormality_kind.effectID != BATTLE_BOMB_EFFECT.NONE) {
                return true;
            }
        }
        return false;
    }

    // デバッグ用
    public void SetBattlePlayerState(BATTLE_PLAYER_STATE state){
        m_data.state = state;
    }
    public void SetAvaterSize(float size_data){
        m_avatar._scl = new Vector3(size_data, size_data, size_data);
    }

    /// <summary>
    /// Attaches the skill's effect above LOW graphics, then applies the kind-specific result. For
    /// kind 19, life becomes min(lifeMax, life + value): life 80, max 100 and value 30 give 100.
    /// Kind 31 plays a sound and shows a tension popup and ball.
    /// </summary>
    public void CallProtectorEffect (int skill_id)
    {
        SkillInfo skill_data = Work.db_master.GetSkill (skill_id);
        if (skill_data != null) {
            BattleSkillKind skill_kind_info = Work.battle_skill_eff.GetBattleSkillData (skill_data.skill_kind, skill_data.attribute, skill_data.buff_id);

            if (skill_kind_info != null && skill_kind_info.effectID != BATTLE_BOMB_EFFECT.NONE && Work.option.graphicLevel > DRAW_LEVEL.GetDrawLevelParam(DrawLevel.LOW)) {
                m_avatar.AttachEffect (skill_kind_info.effectID, false, AvatarDefine.HookId.origin);
            }

            switch (skill_data.skill_kind) {
            case 19:
                // プレイヤーの回復
                m_battleMgr.GetUIMenu ().ShowLifeCounter (skill_data.skill_value_1, this.pos, this.data.isMe);
                m_data.SetLife (System.Math.Min (m_data.lifeMax, m_data.life + skill_data.skill_value_1));
                m_battleMgr.UpdateUIMenu (false, true, false, false);
                break;
            case 31:
                // 上昇テンションのポップ
                SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_eff_cheer", true, true, null);
                UITensionDisplay.Create (skill_data.skill_value_1, this.transform.position + new Vector3 (0, 2.5f, 0), BattleCamera.Instance.main_cam, false, false, false);

                TensionBall.Create (this.transform, true, delegate {
                    m_battleMgr.UpdateUIMenu (true, false, true, true);
                });
                break;
            }
        }
    }

    /// <summary>
    /// Exits when there is no boss data or the player is stuck. Under a battle lock, it clears the
    /// boss's knockback flag instead. Idle type 0 always knocks the boss back. Type 1 does so only
    /// with a kind 9 skill, and also turns off the boss's neutral motion.
    /// </summary>
    protected void CallKnockBackMotion ()
    {

        if (Work.GetBossData (0) == null) {
            return;
        }

        if (IsPlayerStick ()) {
            return;
        }
        if (m_battleMgr.battleLock) {
            Work.GetBossData (0).knockbackFlag = false;
            return;
        }
        switch(m_battleMgr.bossIdleType){
        case 0:
            _Boss.NockBackAction (null);
            break;
        case 1:
            if (m_skill_list.Find ((i) => i.skill_kind == 9) != null) {
                _Boss.NockBackAction (null);
                _Boss.SetNeutralMotion (false);
            }
            break;
        }
    }

    /// <summary>
    /// DIE gets the damaged idle. Any other state gets m_idle_motion_id, with the loop starting at
    /// a random frame between 0 and 5.
    /// </summary>
    public void CheckStateMotion(){
        if (m_data.state == BATTLE_PLAYER_STATE.DIE) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_idle_dmg);
        }else{
            m_avatar.ChangeMot (m_idle_motion_id, gameObject, delegate {
                m_avatar.Spr.AnimFrame = Random.Range(0f, 5f);
            });
        }
    }

    // 勝った時のモーションとか
    public void _PlayerWin ()
    {
        if (m_data.life > 0) {
            m_avatar.ChangeMot (AvatarDefine.MotionId.battle_win);
            m_data.state = BATTLE_PLAYER_STATE.END;
            _updateFunc = _End;
        }
    }
    private void _End ()
    {

    }

    /// <summary>
    /// Sets DIE when life is 0 or less and the state is not DIE yet. Sets REVIVE when life is above
    /// 0 but the state is still DIE. OnStateChanged reacts to both when the data reports the
    /// change.
    /// </summary>
    public void UpdateState(){
        if (m_data.life <= 0 && m_data.state != BATTLE_PLAYER_STATE.DIE) {
            m_data.state = BATTLE_PLAYER_STATE.DIE;
        }else if(m_data.life > 0 && m_data.state == BATTLE_PLAYER_STATE.DIE) {
            // HPがある状態で、死んでいた場合は、蘇生
            m_data.state = BATTLE_PLAYER_STATE.REVIVE;
        }
    }

    /// <summary>
    /// Empty in this class. A derived class can override these import hooks, and calls made on this
    /// class do nothing and leave endFunc uncalled.
    /// </summary>
    public virtual void ImportUseArmsCommand (CommandResult param, System.Action endFunc = null){

    }

    public virtual void ImportUseProtectorCommand (CommandResult param, System.Action endFunc = null){

    }

    public virtual void ImportBossAction (CommandResult param, System.Action endFunc = null){

    }

    public virtual void ImportTurnEndStatus (CommandResult param, System.Action endFunc = null){

    }

}

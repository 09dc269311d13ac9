/*
 * Shows the members of the friend room as avatars in a 3D room and lets the player move their own
 * avatar and turn and zoom a camera. Awake puts the camera under its pivot and collects the seat
 * points. Start passes the fetched members to SetMembers, which matches avatars to members by user
 * ID: it creates missing avatars, keeps existing ones and destroys the rest. Input handlers
 * subscribed in OnEnable turn taps into avatar moves, and drags and pinches into camera rotation
 * and field of view. LateUpdate turns every avatar toward the camera each frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Hall : MonoBehaviour, IEPinchListener {
    // カメラ操作（入力系）
    [SerializeField]
    private UIControl m_control = null;

    // カメラの調整値（倍数）
    [SerializeField]
    private float m_camMoveFactor;

    // 倉庫全体のキャッシュ
    [SerializeField]
    private MeshCollider m_roomCollider = null;

    // 倉庫のHALLカメラプレハブの格納先
    [SerializeField]
    private Camera m_avatarCam = null;

    // 倉庫のアバターカメラの中心
    [SerializeField]
    private Transform m_cameraPoint = null;

    // 倉庫のアバターカメラキャッシュ
    private Transform m_avatarCamTrans;

    // 最大引き数時のズーム
    [SerializeField]
    private float m_fieldOfViewMin = 0;

    // 最大拡大時のズーム
    [SerializeField]
    private float m_fieldOfViewMax = 0;

    // 倉庫のアバター座席位置
    [SerializeField]
    private Transform m_avatarPointRoot = null;

    // 倉庫アバターのプレハブ
    [SerializeField]
    private GameObject m_avatarPrefab = null;

    // 倉庫アバターのタップ位置にうめり込まない為のオフセット値
    [SerializeField]
    private float m_avatarHitOffset = 0;

    // 倉庫アバターのタップ後に向く位置を調速する為のオフセット
    [SerializeField]
    private float m_avatarOffset = 0;

    // 倉庫のUpper限界値(カメラの上下角度)
    [SerializeField]
    private float m_rotationXMin;

    // 倉庫のLower限界値(カメラの上下角度)
    [SerializeField]
    private float m_rotationXMax;

    // 倉庫のLeft限界値(カメラの左右角度)
    [SerializeField]
    private float m_rotationYMin;

    // 倉庫のRight限界値(カメラの左右角度)
    [SerializeField]
    private float m_rotationYMax;

    // 他プレイヤーのアバター座席
    private Transform[] m_avatarPoints;

    /// <summary>
    /// Avatars now placed in the room; SetMembers adds to it and removes from it, and Clear empties
    /// it.
    /// </summary>
    private List<HallAvatar> m_avatarList;
    /// <summary>
    /// The avatar whose member has isMe set; it is the only avatar a tap can move.
    /// </summary>
    private HallAvatar m_myAvatar = null;
    /// <summary>
    /// Field of view captured when a pinch begins, so each OnPinch scales from that start value
    /// instead of compounding frame by frame.
    /// </summary>
    private float m_fieldOfView;
    /// <summary>
    /// Set on touch down; it lets a drag rotate the camera only if the touch started off the UI
    /// while control was held.
    /// </summary>
    private bool m_cameraMove;

    // キャッシュしているメンバーリスト
    private IEnumerable<MemberData> m_memberList = null;

    /// <summary>
    /// The camera is reset to the pivot's origin and turned 180 degrees about Y relative to it, so
    /// rotating the pivot's child later stays relative to this frame.
    /// </summary>
    void Awake() {
        m_avatarCamTrans = m_avatarCam.transform;
        m_avatarCamTrans.parent = m_cameraPoint;
        m_avatarCamTrans.localPosition = Vector3.zero;
        m_avatarCamTrans.localRotation = Quaternion.Euler(0, 180, 0);
        m_avatarCamTrans.localScale = Vector3.one;

        // データの初期化
        m_avatarList = new List<HallAvatar>();
        // Seats are cached in child order; SetMembers picks them by member index, so the order of
        // children decides who sits where.
        m_avatarPoints = new Transform[m_avatarPointRoot.childCount];
        for (int i = 0; i < m_avatarPointRoot.childCount; ++i) {
            m_avatarPoints[i] = m_avatarPointRoot.GetChild(i);
        }
    }

    /// <summary>
    /// Runs after Awake, so the avatar list and seat array exist. ToList runs each UserBank.Get
    /// once; a lazy query stored in m_memberList would call Get again every time it is enumerated
    /// for release.
    /// </summary>
    void Start() {
        // 仲間ルームのメンバーを座らせる（一人ずつ参照を取り、SetMembers と OnDestroy が解放する）
        SetMembers(Work.friendRoom.Select(UserBank.Get).ToList());
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so a disabled hall reacts to no touch,
    /// drag or pinch.
    /// </summary>
    void OnEnable() {
        InputEvent.touchDown += OnTouchDown;
        InputEvent.touchUp += OnTouchUp;
        InputEvent.dragged += OnDragged;
        InputEvent.AddPinchListener(this);
    }

    void OnDisable() {
        InputEvent.RemovePinchListener(this);
        InputEvent.touchDown -= OnTouchDown;
        InputEvent.touchUp -= OnTouchUp;
        InputEvent.dragged -= OnDragged;
    }

    /// <summary>
    /// Releases every member reference still held by the last SetMembers call.
    /// </summary>
    void OnDestroy() {
        if (m_memberList != null) {
            foreach (var user in m_memberList) {
                UserBank.Release(user);
            }
            m_memberList = null;
        }
    }

    /// <summary>
    /// Each avatar is aimed at the camera again each frame, with m_avatarOffset adjusting the point
    /// it turns toward.
    /// </summary>
    void LateUpdate() {
        foreach (var a in m_avatarList) {
            a.LookAt(m_avatarCamTrans, m_avatarCam, m_avatarOffset);
        }
    }

    void OnDrawGizmos() {
        if (m_avatarPointRoot) {
            Gizmos.color = Color.green;
            // GetComponentsInChildren includes the root's own Transform and inactive children, so
            // a sphere is also drawn at the root.
            var points = m_avatarPointRoot.GetComponentsInChildren<Transform>(true);
            foreach (var p in points) {
                Gizmos.DrawSphere(p.position, 0.3f);
            }
        }
    }

    // 倉庫に配置されているアバターを削除
    public void Clear() {
        // Only the avatar objects go; the member references in m_memberList stay held until the
        // next SetMembers or OnDestroy.
        foreach (var a in m_avatarList) {
            Destroy(a.gameObject);
        }
        m_avatarList.Clear();
        m_myAvatar = null;
    }

    // 倉庫内に表示する他プレイヤーのデータを設定する
    public void SetMembers(IEnumerable<MemberData> memberList) {
        // The previous list's references are released before the new list is stored below.
        if (m_memberList != null) {
            foreach (var user in m_memberList) {
                UserBank.Release(user);
            }
            m_memberList = null;
        }

        // 破棄予約
        m_avatarList.ForEach((ava) => {
            ava.exists = false;
        });

        // 座席番号
        int i = 0;

        // 親
        Transform tf = transform;

        // 生存しているアバターを処理
        foreach (var member in memberList) {
            // アバターの取得
            var avatar = m_avatarList.Find(ava => ava.memberData.userID == member.userID);
            // もし見つからなければ生成
            if (avatar == null) {
                // Only new avatars get a seat, so avatars that stay keep their current position.
                avatar = Utility.Instantiate<HallAvatar>(m_avatarPrefab);
                avatar.transform.parent = tf;
                avatar.SetData(member);
                // Seat comes from the member's position in the new list, wrapped by the seat
                // count: with 4 seats, the sixth member (i = 5) takes seat 1.
                avatar.SetPosition(m_avatarPoints[i % m_avatarPoints.Length].position);

                m_avatarList.Add(avatar);
            }

            // 破棄予約解除
            avatar.exists = true;

            // アバターの保存
            if (member.isMe) {
                // Assigned only when the member is the player. If the player is absent from the
                // new list, the old avatar is destroyed below, and Unity's bool check in OnTouchUp
                // then treats it as missing.
                m_myAvatar = avatar;
            }

            i += 1;
        }

        // メンバリストを更新
        m_memberList = memberList;

        // 不要アバターを破棄
        for (int n = m_avatarList.Count - 1; 0 <= n; --n) {
            if (!m_avatarList[n].exists) {
                Destroy(m_avatarList[n].gameObject);
                m_avatarList.RemoveAt(n);
            }
        }
    }

    // コールバック用タッチエベント
    private void OnTouchDown(InputEventData data) {
        // Decided once per touch, so a drag that starts on the UI never rotates the camera.
        m_cameraMove = m_control.hasControl && !data.touchUI;
    }

    // コールバック用タッチエベント
    private void OnTouchUp(InputEventData data) {
        // Needs the player's avatar, a tap rather than a drag, a touch off the UI and held
        // control.
        if (m_myAvatar && data.tapped && !data.touchUI && m_control.hasControl) {
            // 　アバターのあるルーム（マップ）が対象範囲となる為
            RaycastHit hit;
            // The ray runs from the camera through the tapped screen point and is tested only
            // against the room's MeshCollider, up to the far clip plane.
            if (m_roomCollider.Raycast(m_avatarCam.ScreenPointToRay(data.screenPos), out hit, m_avatarCam.farClipPlane)) {
                // アバターは指定位置に移動
                m_myAvatar.MoveTo(hit.point + hit.normal * m_avatarHitOffset);
            }
        }
    }

    // コールバック用ドラッグ関数
    private void OnDragged(Vector2 vec, float duration) {
        // If control is lost in the middle of a drag, rotation stops for the rest of that touch.
        if (m_cameraMove) {
            if (!m_control.hasControl) {
                m_cameraMove = false;
                return;
            }

            // Vertical drag changes pitch (x) and horizontal drag changes yaw (y) with the sign
            // reversed, both scaled by m_camMoveFactor.
            Vector3 r = m_avatarCamTrans.rotation.eulerAngles;
            r.x += vec.y * m_camMoveFactor;
            r.y -= vec.x * m_camMoveFactor;
            // eulerAngles gives x in 0 to 360; values above 180 are moved to the negative range so
            // that upward tilt clamps properly, so 350 becomes -10 before the clamp.
            if (r.x > 180) {
                r.x -= 360;
            }

            r.x = Mathf.Clamp(r.x, m_rotationXMin, m_rotationXMax);
            // Yaw is not wrapped, so the Y limits are compared with the 0 to 360 yaw after the
            // drag is applied.
            r.y = Mathf.Clamp(r.y, m_rotationYMin, m_rotationYMax);

            Quaternion q = Quaternion.identity;
            q.eulerAngles = r;
            m_avatarCamTrans.rotation = q;
        }
    }

    /// <summary>
    /// A pinch cancels any drag rotation and records the current field of view as the baseline.
    /// </summary>
    public void OnPinchBegan() {
        m_cameraMove = false;
        m_fieldOfView = m_avatarCam.fieldOfView;
    }

    public void OnPinch(float scale) {
        // Dividing by scale narrows the view as the fingers spread: from 60 at scale 2 it gives
        // 30, then it is clamped between m_fieldOfViewMin and m_fieldOfViewMax.
        m_avatarCam.fieldOfView = Mathf.Clamp(m_fieldOfView / scale, m_fieldOfViewMin, m_fieldOfViewMax);
    }
}

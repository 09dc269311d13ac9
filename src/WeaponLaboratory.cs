/*
 * Drives the weapon laboratory screen: a row of weapon slot buttons, a featured weapon shown with
 * a 3D model, a build countdown and mascots, and a camera that swings back and forth around a
 * look-at point. Weapon data lives in Work. Start and Update request a fresh list when Work
 * reports it stale, and Import hands server results back to Work. Work's weaponStockUpdated event
 * calls Refresh to redraw the slots and the featured weapon. m_lock holds whichever request or
 * popup is open, and most input handlers return while it is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponLaboratory : MonoBehaviour
{
    private const string kRootNone = "weapon_none";
    private const string kRootManufact = "weapon_manufact";
    private const string kRootComp = "weapon_comp";

    [SerializeField]
    private UIControl m_control;

    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private WeaponButton[] m_buttons;

    /// <summary>
    /// 表示中武器
    /// </summary>
    private WeaponStock m_displayed;

    /// <summary>
    /// 武器モデル表示
    /// </summary>
    [SerializeField]
    private Transform m_modelPoint;
    /// <summary>
    /// Clone of the featured weapon's view prefab, destroyed and replaced each time
    /// SetDisplayWeapon runs.
    /// </summary>
    private GameObject m_weaponModel;

    /// <summary>
    /// マスコットキャラ
    /// </summary>
    [SerializeField]
    private GameObject m_mascotPrefab;

    /// <summary>
    /// マスコット用Transform
    /// </summary>
    [SerializeField]
    private Transform m_mascotRoot;

    /// <summary>
    /// マスコットの出現位置
    /// </summary>
    private Transform[] m_mascotPoints;

    /// <summary>
    /// 現在展開しているマスコットリスト
    /// </summary>
    private List<Mascot> m_mascotList;

    /// <summary>
    /// カメラの軸
    /// </summary>
    [SerializeField]
    private Transform m_camTrans;

    /// <summary>
    /// カメラのぐるぐるの軸
    /// </summary>
    [SerializeField]
    private Transform m_camLookAt;

    /// <summary>
    /// カメラのぐるぐるの振り幅
    /// </summary>
    [SerializeField]
    private float m_camAmp;

    /// <summary>
    /// カメラぐるぐるの時間
    /// </summary>
    [SerializeField]
    private float m_camDuration;

    /// <summary>
    /// カメラのぐるぐるの最大角度
    /// </summary>
    private float m_camAngle;

    /// <summary>
    /// カメラの高さ
    /// </summary>
    private float m_camHeight;

    /// <summary>
    /// カメラの幅
    /// </summary>
    private float m_camRange;

    /// <summary>
    /// カメラ時間経過
    /// </summary>
    private float m_cameraTime;

    [SerializeField]
    private GameObject m_weaponListPrefab;

    [SerializeField]
    private GameObject m_weaponDetailPrefab;

    [SerializeField]
    private GameObject m_workerBankPrefab;

	/// <summary>
	/// 通信中フラグ
	/// </summary>
    private UnityEngine.Object m_lock;

    private void Awake()
    {
        // カメラの初期位置を解析しておく
        Vector3 diff = m_camTrans.position - m_camLookAt.position;
        // Height and horizontal radius are stored separately so GetPoint can orbit at a fixed
        // height above the look-at point.
        m_camHeight = diff.y;
        diff.y = 0f;
        m_camRange = diff.magnitude;
        // The signed base angle keeps cameras to the left and right of the look-at point apart,
        // and matches GetPoint's sin and -cos terms so the orbit starts at the original position.
        m_camAngle = Mathf.Atan2(diff.x, -diff.z) * Mathf.Rad2Deg;

        // カメラの初期位置
        m_cameraTime = m_camDuration * 0.5f;

        // マスコットの出現位置を取得
        m_mascotPoints = m_mascotRoot.GetComponentsInChildren<Transform>();
        m_mascotList = new List<Mascot>();
    }

    private void Start()
    {
        // ボタン初期化
		m_layout.Load(m_layout.lwfName);
        m_layout.GotoAndPlayMovie("_root", kRootNone);
        for (int i = 0; i < m_buttons.Length; ++i)
        {
            RegisterButton(i);
        }
        m_layout.AddButtonReleaseHandler("in_hit_btn_timecut", ShortageWeapon);
        m_layout.AddButtonReleaseHandler("in_hit_btn_weapon_eng", OpenWorkerBank);

        // 武器リストの取得
        if (Work.IsWeaponStockNeedUpdate())
        {
            m_lock = ApiCommand.GetWeaponList(gameObject, Import);
        }
        else
        {
            Refresh();
        }

        // ユーザーデータ表示更新
        OnUserDataUpdated(Work.userData);
        Work.userData.updateCallbacks += OnUserDataUpdated;

        Work.weaponStockUpdated += Refresh;
    }

    private void OnDestroy()
    {
        Work.userData.updateCallbacks -= OnUserDataUpdated;
        Work.weaponStockUpdated -= Refresh;
    }

    private void Update()
    {
        // 通信中でなければ必要に応じてデータを更新する
        if (m_lock == null && Work.IsWeaponStockNeedUpdate())
        {
            m_lock = ApiCommand.GetWeaponList(gameObject, Import);
        }

        // カメラの更新
        m_cameraTime += Time.deltaTime;
        // PingPong runs from 0 to the duration and back, so step swings between -0.5 and 0.5. The
        // angle therefore stays within half the amplitude on either side of m_camAngle; an
        // amplitude of 40 gives -20 to +20 degrees around it.
        float step = Mathf.PingPong(m_cameraTime, m_camDuration) / m_camDuration - 0.5f;
        float angle = m_camAngle + m_camAmp * step;
        m_camTrans.position = GetPoint(angle);
        m_camTrans.LookAt(m_camLookAt);
    }

    private void OnDrawGizmos()
    {
        // Outside play mode Update does not run, so the camera is aimed here to keep the scene
        // view consistent.
        if (!Application.isPlaying)
        {
            m_camTrans.LookAt(m_camLookAt);
        }

        // カメラの軌道表示
        Gizmos.color = Color.white;
        // Draws the swing range as 32 segments, from one end of the amplitude to the other.
        int count = 32;
        float angle = m_camAngle - m_camAmp * 0.5f;
        float step = m_camAmp / count;
        Vector3 last = GetPoint(angle);
        for (int i = 0; i < count; i++)
        {
            Vector3 next = GetPoint(angle);
            angle += step;
            Gizmos.DrawLine(last, next);
            last = next;
        }

        // カメラの角度初期位置表示
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(GetPoint(m_camAngle), 1f);

        // カメラのLookAt
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(m_camLookAt.position, 1f);

        // マスコットの位置表示
        if (m_mascotPoints != null)
        {
            Gizmos.color = Color.cyan;
            Transform[] transforms = m_mascotRoot.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transforms)
            {
                Gizmos.DrawSphere(trans.position, 1f);
            }
        }
    }

    private Vector3 GetPoint(float degee)
    {
        float angle = degee * Mathf.Deg2Rad;
        // Angle 0 puts the camera on the -z side of the look-at point, and angles grow toward +x.
        // For example, 90 degrees gives an offset of (range, height, 0).
        return m_camLookAt.position + new Vector3(m_camRange * Mathf.Sin(angle), m_camHeight, -m_camRange * Mathf.Cos(angle));
    }

    /// <summary>
    /// ボタンを登録する
    /// </summary>
    private void RegisterButton(int index)
    {
        // A separate method gives each handler its own copy of index. A lambda inside the for loop
        // would share the loop variable and see its final value.
        m_layout.AddButtonReleaseHandler(m_buttons[index].name + ".in_hit_btn_weapon_manufact", () => OnButtonDown(index));
    }

    /// <summary>
    /// ボタンが押された
    /// </summary>
    private void OnButtonDown(int index)
    {
		if (m_lock || Work.weaponStock == null)
		{
			return;
		}

        // 空欄
        if (index >= Work.weaponStock.Length)
        {
            WeaponStock displaying = Array.Find(Work.weaponStock, i => i.status == 1); 
            if (displaying != null)
            {
                m_lock = MessagePopup.Check("兵器は同時に一つまでしか製造できない");
                return;
            }
            WeaponList.Create(m_weaponListPrefab);
        }
        else
        {
            // The detail popup is stored as the lock, so slot input stays blocked until the popup
            // is destroyed.
            m_lock = WeaponDetail.Create(m_weaponDetailPrefab, Work.weaponStock[index]);
        }
    }

    /// <summary>
    /// 武器生成時間短縮
    /// </summary>
    private void ShortageWeapon()
    {
		if (m_lock != null || m_displayed == null)
		{
			return;
		}

        // The reply is passed to Import, which stores it in Work.
        m_lock = ApiCommand.ShorteningTime(gameObject, m_displayed.serialNo, Import);
        LoadingIcon.Add(m_lock);
    }

    /// <summary>
    /// 倉庫を開く
    /// </summary>
    private void OpenWorkerBank()
    {
		if (m_lock || !m_control.hasControl)
		{
			return;
		}

        m_lock = WorkerBank.Create(m_workerBankPrefab);
    }

    /// <summary>
    /// インポート
    /// </summary>
    private void Import(CommandResult result, CommandError error)
    {
        if (error != null)
        {
            return;
        }
        Work.Import(result);
    }

    /// <summary>
    /// ユーザーデータ更新
    /// </summary>
    private void OnUserDataUpdated(UserData userData)
    {
        m_layout.SetNumberMovie("_root.weapon_bottom.weapon_eng_have_set.weapon_eng_have_counter", userData.worker);
    }

    private void Refresh()
    {
        WeaponStock[] stock = Work.weaponStock;

        // The weapon with status 1 is featured. If there is none, the last stocked weapon is
        // featured, and nothing is featured if the stock is empty.
        WeaponStock disp = Array.Find(stock, i => i.status == 1);
        if (disp == null && stock.Length > 0)
        {
            disp = stock[stock.Length - 1];
        }

        SetDisplayWeapon(disp);

        // 建築可能フラグ
        bool buildable = true;
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (i < stock.Length)
            {
                buildable = m_buttons[i].SetWeapon(m_layout, stock[i], buildable);
            }
            else
            {
                buildable = m_buttons[i].SetWeapon(m_layout, null, buildable);
            }
        }
    }

    /// <summary>
    /// 表示中の武器を変更
    /// </summary>
    private void SetDisplayWeapon(WeaponStock ws)
    {
        m_displayed = ws;
        // The countdown and mascots belong to the previously featured weapon, so they are stopped
        // before the new one is set up.
        CancelInvoke("UpdateBuildTime");
        ClearMascot();

        bool loadFlag = false;
        if (m_displayed == null)
        {
            m_layout.lwf.rootMovie.GotoAndPlay(kRootNone);
        }
        else
        {
            switch (m_displayed.status)
            {
                case (int)WeaponStock.WeaponStatus.Completed:
                case (int)WeaponStock.WeaponStatus.Selected:
                    m_layout.lwf.rootMovie.GotoAndPlay(kRootComp);
                    loadFlag = true;
                    break;
                case (int)WeaponStock.WeaponStatus.Constructed:
                    m_layout.lwf.rootMovie.GotoAndPlay(kRootManufact);
                    // The countdown starts immediately and refreshes every half second.
                    InvokeRepeating("UpdateBuildTime", 0f, 0.5f);

                    loadFlag = true;
                    SetMascot(MascotMotionID.Building);
                    break;
                default:
                    m_layout.lwf.rootMovie.GotoAndPlay(kRootNone);
                    break;
            }
            m_layout.SetNumberMovie("_root.weapon_attack_counter", m_displayed.attack);
            m_layout.SetText("txt_weapon_name", m_displayed.name);
        }

        // 武器モデル表示
        if (m_weaponModel)
        {
            Destroy(m_weaponModel);
            // Destroy takes effect at the end of the frame, so the field is cleared now to keep
            // later checks from seeing the old model.
            m_weaponModel = null;
        }
        if (loadFlag)
        {
            LoadModel(ws.weaponID);
        }
    }

    private void LoadModel(int weaponID)
    {
        // {0:D4} pads the ID to four digits, so ID 12 loads Weapon/0012/Weapon0012View. A missing
        // model falls back to ID 1, and if that is missing too, no model is shown.
        string modelPath = string.Format("Weapon/{0:D4}/Weapon{0:D4}View", weaponID);
        GameObject modelResource = Resources.Load(modelPath, typeof(GameObject)) as GameObject;
        if (modelResource == null)
        {
            Debug.LogWarning("Model not found. " + modelPath);
            modelResource = Resources.Load(string.Format("Weapon/{0:D4}/Weapon{0:D4}View", 1), typeof(GameObject)) as GameObject;
            if (modelResource == null)
            {
                return;
            }
        }
        m_weaponModel = Utility.Instantiate(modelResource);
        Transform trans = m_weaponModel.transform;
        trans.parent = m_modelPoint;
        // Only the local position is reset after parenting.
        trans.localPosition = Vector3.zero;
    }

    private void UpdateBuildTime()
    {
        if (m_displayed == null)
        {
            CancelInvoke("UpdateBuildTime");
            return;
        }

        string text = string.Empty;

        if (m_displayed.launchTime > DateTime.Now)
        {
            TimeSpan diff = m_displayed.launchTime - DateTime.Now;

            Lang.Home homeCmd = Lang.Home.WeaponBuildTimeS;
            // The format follows the largest nonzero unit of the remaining time. For example, 0
            // days, 2 hours and 5 minutes uses the hours-minutes-seconds format. Days, Hours,
            // Minutes and Seconds are TimeSpan components, not totals.
            if (diff.Days > 0)
            {
                homeCmd = Lang.Home.WeaponBuildTimeDHMS;
            }
            else if (diff.Hours > 0)
            {
                homeCmd = Lang.Home.WeaponBuildTimeHMS;
            }
            else if (diff.Minutes > 0)
            {
                homeCmd = Lang.Home.WeaponBuildTimeMS;
            }
            text = Lang.Format(homeCmd, diff.Seconds, diff.Minutes, diff.Hours, diff.Days);
        }

        // Once the launch time has passed, the text is cleared, but the repeating call keeps
        // running until SetDisplayWeapon cancels it.
        m_layout.SetText("txt_next_comp_time", text);
    }

    #region ぱお君

    private void ClearMascot()
    {
        m_mascotList.ForEach(mascot => mascot.Suicide());
        m_mascotList.Clear();
    }

    private void SetMascot(MascotMotionID motionID)
    {
        ClearMascot();

        foreach (Transform point in m_mascotPoints)
        {
            // The root's own Transform is in the list but is not a spawn point.
            if (point == m_mascotRoot)
            {
                continue;
            }

            Mascot mascot = Utility.Instantiate<Mascot>(m_mascotPrefab);
            mascot.SetPotition(point.position);
            mascot.SetMotion(motionID);
            // Targeting the model point makes each mascot flip to face the weapon model.
            mascot.target = m_modelPoint;
            m_mascotList.Add(mascot);
        }
    }

    #endregion //ぱお君

    /// <summary>
    /// 武器選択ボタン情報
    /// </summary>
    [Serializable]
    protected class WeaponButton
    {
        public string name;
        public TextMesh msg;
        public WeaponThumbnail thumb;

        /// <summary>
        /// 武器表示設定
        /// </summary>
        public bool SetWeapon(LWFObjectEx la, WeaponStock ws, bool buildable)
        {
            bool clear = true;
            if (ws != null)
            {
                switch (ws.status)
                {
                    case (int)WeaponStock.WeaponStatus.Constructed:   // 建築中
                        la.GotoAndPlayMovie(name, "icn_weapon");
                        msg.gameObject.SetActive(true);
                        msg.text = "建造中";
                        thumb.SetWeapon(ws.weaponID);
                        buildable = false;
                        clear = false;
                        break;
                    case (int)WeaponStock.WeaponStatus.Completed:   // 建築済み
                    case (int)WeaponStock.WeaponStatus.Selected:    // 選択中
                    case (int)WeaponStock.WeaponStatus.Prepare:     // 出撃準備
                    case (int)WeaponStock.WeaponStatus.Running:     // 出撃中
                        la.GotoAndPlayMovie(name, "icn_weapon_manufact_comp");
                        la.SetNumberMovie(name + ".weapon_lv_counter", ws.level);
                        // Only the selected weapon shows a caption; the other finished states hide
                        // it.
                        if (ws.status == (int)WeaponStock.WeaponStatus.Selected)
                        {
                            msg.gameObject.SetActive(true);
                            msg.text = "選択中";
                        }
                        else
                        {
                            msg.text = string.Empty;
                            msg.gameObject.SetActive(false);
                        }
                        thumb.SetWeapon(ws.weaponID);
                        clear = false;
                        break;
                }
            }
            // Null stock and any status not listed above fall through to the empty-slot look.
            if (clear)
            {
                la.GotoAndPlayMovie(name, buildable ? "icn_weapon_manufact_none" : "icn_weapon_greyout");
                msg.text = string.Empty;
                msg.gameObject.SetActive(false);
                thumb.Clear();
                buildable = false;
            }
            return buildable;
        }
    }
}

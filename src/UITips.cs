/*
 * Shows a reference-counted tips panel backed by one lazily created instance and a TipsData asset.
 * Open counts callers, creates the panel and data on first use, picks a starting tip and shows it.
 * Close hides the panel only when the last caller closes or a clear is forced. While the panel is
 * visible, Update rotates to the next tip every m_tipsChangeTime seconds.
 */
using UnityEngine;
using System;

public class UITips : MonoBehaviour
{
    private const string kDefaultAssetPath = "Settings/TipsData";

    // 開始するTipsのID (Open の tipsID, TipsData の id)
    public static class Category { public const int Battle = 1; }
    public static class Genre { public const int Battle = 1; }
    public static class MissionMode { public const int SkillCard = 2; }

    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private UIControl m_control;

    /// <summary>
    /// Seconds each tip stays before Update moves to the next.
    /// </summary>
    [SerializeField]
    private float m_tipsChangeTime;

    private float m_time;
    private int m_arrIndex;

    private TipsData m_data;

    private static UITips s_inst;
    /// <summary>
    /// Number of Open calls not yet matched by Close; Close keeps it from going below 0.
    /// </summary>
    private static int s_refCounter;

    public static void Open(int tipsID = 0)
    {
        // Two Opens and one Close leave the count at 1 and the panel shown; the second Close hides
        // it.
        s_refCounter++;

        if (s_refCounter > 0)
        {
            Init();
            s_inst.LoadLWF();
            s_inst.InitStartArrIndex(tipsID);
            s_inst.gameObject.SetActive(true);
        }
    }

    public static void Close(bool bClear = false)
    {
        // bClear hides the panel and resets the count to 0 even when other callers still have it
        // open.
        s_refCounter--;

        if (s_refCounter <= 0 || bClear)
        {
            if (bClear || s_refCounter < 0)
            {
                s_refCounter = 0;
            }

            if (isOpen)
            {
                // The leave transition starts for the panel before it is deactivated; nothing
                // happens if it is not showing.
                TransitionManager.Inst.InitLeaveTransition(s_inst.gameObject, true);
                s_inst.gameObject.SetActive(false);
            }
        }
    }

    public static bool isOpen
    {
        get
        {
            return s_inst != null && s_inst.gameObject.activeSelf;
        }
    }

    private static void Init()
    {
        if (s_inst == null)
        {
            GameObject prefab = PrefabCache.Load("UI/Prefabs/Tips");
            s_inst = Utility.Instantiate<UITips>(prefab);
            // The prefab is instantiated once and reused by every later Open.
            s_inst.m_control.enabled = false;
        }

        if (s_inst.m_data == null)
        {
            s_inst.m_data = Resources.Load(kDefaultAssetPath, typeof(TipsData)) as TipsData;
        }
    }

    /* MonoBehaviour method */

    private void Update()
    {
        m_time += Time.deltaTime;

        if (m_time >= m_tipsChangeTime)
        {
            m_time = 0.0f;

            m_arrIndex++;
            // Past the last tip the rotation wraps to the first.
            if (m_arrIndex >= m_data.tipsArr.Length)
            {
                m_arrIndex = 0;
            }
            
            // タイトル
            m_layout.SetText("txt_subhead", m_data.tipsArr[m_arrIndex].title);

            // Tips本文
            m_layout.SetText("txt_load_announce", m_data.tipsArr[m_arrIndex].text);
        }
    }

    /* Proc method */

    private void LoadLWF()
    {
        if (m_layout.isLoaded == false)
        {
            m_layout.Load(m_layout.lwfName);
        }
    }

    private void InitStartArrIndex(int tipsID)
    {
        if (tipsID == 0)
        {
            // tipsID 0 or an unknown id picks a random start; the int form of Random.Range
            // excludes its upper bound, so any index from 0 to Length - 1.
            m_arrIndex = UnityEngine.Random.Range(0, m_data.tipsArr.Length);
        }
        else
        {
            TipsData.Tips tipsData = Array.Find(m_data.tipsArr, (i) => i.id == tipsID);

            if (tipsData != null)
            {
                m_arrIndex = Array.IndexOf(m_data.tipsArr, tipsData);
            }
            else
            {
                m_arrIndex = UnityEngine.Random.Range(0, m_data.tipsArr.Length);
            }
        }

        // タイトル
        m_layout.SetText("txt_subhead", m_data.tipsArr[m_arrIndex].title);

        // Tips本文
        m_layout.SetText("txt_load_announce", m_data.tipsArr[m_arrIndex].text);

        // Resetting the timer gives the first tip a full m_tipsChangeTime before rotation.
        m_time = 0.0f;
    }
}

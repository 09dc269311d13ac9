/*
 * Shows a maintenance notice with a title, a message and start and end times. Like other popups it
 * is queued, so only one shows at a time. Create(CommandResult) reads the maintenance_info child
 * through Import, or falls back to a fixed message when no result is given. Start picks a layout
 * entry by message line count and fills in the texts. Every button calls Close, which only
 * dismisses the popup in the StartUp scene and otherwise loads that scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MaintenancePopup : MonoBehaviour
{
    [Serializable]
    protected class LayoutData
    {
        public string label;    //使用するラベル
        public string textName;
        public int lineNum;     //Commonラベルの行数を満たしているか
        public float offset;
    }

    private static MaintenancePopup s_current = null;
    private static List<MaintenancePopup> s_waitList = new List<MaintenancePopup> ();

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private LayoutData[] m_layoutData;

    private string m_title;
    private string m_message;
    private DateTime m_startTime;
    private DateTime m_endTime;
    private Action m_checkCallback;

    /// <summary>
    /// With a result, the message starts empty and is replaced only if Import finds a body entry.
    /// </summary>
    public static MaintenancePopup Create(CommandResult param, Action checkCallback = null)
    {
        MaintenancePopup popup = Create(param != null ? string.Empty : "メンテナンス中です", checkCallback);
        if(param != null)
        {
            popup.Import(param.GetChild("maintenance_info"));
        }

        return popup;
    }

    public static MaintenancePopup Create(string message, Action checkCallback = null)
    {
        GameObject obj = PrefabCache.Load("UI/Prefabs/MaintenancePopup");
        GameObject work = Instantiate(obj) as GameObject;
        work.name = obj.name;
        MaintenancePopup popup = work.GetComponent<MaintenancePopup> ();
        popup.m_message = message;
        // Both times default to the current time until Import overwrites them.
        popup.m_startTime = Work.currentTime;
        popup.m_endTime = Work.currentTime;
        popup.m_checkCallback = checkCallback;
        return popup;
    }

    public void Import(CommandResult param)
    {
        // The times are reset before the null check, so Import(null), or a result without time
        // keys, shows the current time for both. Title and message keep earlier values, and
        // unknown keys are ignored.
        m_startTime = Work.currentTime;
        m_endTime = Work.currentTime;

        if(param == null)
        {
            return;
        }

        foreach(ComValue i in param)
        {
            switch(i.Key)
            {
                case "start_time":
                    m_startTime = i.GetDate();
                    break;
                case "end_time":
                    m_endTime = i.GetDate();
                    break;
                case "title":
                    m_title = i.GetString();
                    break;
                case "body":
                    m_message = i.GetString();
                    break;
            }
        }
    }

    //文章だけ上書きして消せないポップアップにしたい時に使う
    public void Import(string body)
    {
        m_message = body;
    }

    public void Close()
    {
        string startUpSceneName = "StartUp";

        // Outside the StartUp scene the popup stays and its callback is not run; only the scene
        // load is requested.
        if(SceneManager.currentSceneName == startUpSceneName)
        {
            if(m_checkCallback != null)
            {
                m_checkCallback();
                m_checkCallback = null;
            }
            Destroy(gameObject);
        }
        else
        {
            SceneManager.Load(startUpSceneName);
        }
    }

    private void Awake()
    {
        if(s_current == null)
        {
            s_current = this;
        }
        else
        {
            s_waitList.Add(this);
        }
        //自分が最初だったら表示
        gameObject.SetActive(s_current == this);
    }

    private void OnDestroy()
    {
        // Same hand-over as in ErrorPopup: the first waiting popup becomes current and is
        // activated.
        if(s_current == this)
        {
            s_current = null;
            //次を表示
            if(s_waitList.Count > 0)
            {
                s_current = s_waitList[0];
                s_current.gameObject.SetActive(true);
                s_waitList.RemoveAt(0);
            }
        }
        else
        {
            s_waitList.Remove(this);
        }
    }

    private void Start()
    {
        m_layout.Load(m_layout.lwfName, false);

        //文章の行数判定
        string work = m_message;
        // A null message counts as zero lines, which matches only entries with a lineNum of 0 or
        // less.
        int lineNum = (work != null) ? Utility.GetLineCount(work) : 0;
        // Entries are tried in array order. The first whose lineNum is at most the message's count
        // sets the label, text and vertical offset; if none matches, the message is not written.
        for(int i = 0; i < m_layoutData.Length; ++i)
        {
            LayoutData layout = m_layoutData[i];
            if(lineNum >= layout.lineNum)
            {
                m_layout.GotoAndPlayMovie("_root", layout.label);
                m_layout.SetText(layout.textName, work ?? string.Empty);
                Utility.SetLocalY(m_layout.transform, layout.offset);
                break;
            }
        }
        // ボタンにハンドラ登録
        m_layout.AddButtonReleaseHandler ("in_hit_btn_next", Close);
        m_layout.AddButtonReleaseHandler ("in_hit_btn_yes", Close);
        m_layout.AddButtonReleaseHandler ("in_hit_btn_no", Close);
        m_layout.AddButtonReleaseHandler ("in_hit_btn_close", Close);
        m_layout.AddButtonReleaseHandler ("in_hit_btn_recog", Close);
        m_layout.AddButtonReleaseHandler ("in_hit_btn_ok", Close);

        if(!string.IsNullOrEmpty(m_title))
        {
            m_layout.SetText("txt_title", m_title);
        }
        // DateTime.ToString formats the times in the current culture.
        m_layout.SetText("txt_start", m_startTime.ToString());
        m_layout.SetText("txt_end", m_endTime.ToString());

        m_layout.UpdateLWF(0f);
    }
}

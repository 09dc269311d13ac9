/*
 * Runs the battle chat window with three tabs: free text through a keyboard, set phrases, and
 * stamps. UIBattleChat waits for stamp data and builds all three tabs once. It then switches
 * between them with SetTab, which disables the old tab, plays the new tab's label frame and
 * enables the new one. Touches are hooked while the window is active: a tap goes to the current
 * tab, which calls PublishMessage or PublishStamp, and those send through m_sync and close the
 * window. A touch that starts above the layout line, and not on other UI, closes the window on
 * release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for the chat tabs. It is marked Serializable, as are the derived tabs.
/// </summary>
[System.Serializable]
public class IChatTab
{
    [SerializeField]
    protected UIBattleChat m_observer;
    [SerializeField]
    private string m_label;

    public string label { get { return m_label; } }

    public virtual void Init() { }
    public virtual void OnEnable() { }
    public virtual void OnDisable() { }
    public virtual void OnTap(Vector2 position) { }
}

[System.Serializable]
public class UIChatTabFreeWord : IChatTab
{
    [SerializeField]
    private Keyboard m_keyboard;

    public override void OnEnable()
    {
        // Each enable opens the keyboard with empty text. Every submitted input is published,
        // which also closes the window.
        m_keyboard.Open(string.Empty, OnInput);
    }

    public override void OnDisable()
    {
        m_keyboard.Close();
    }

    private void OnInput(string txt)
    {
        m_observer.PublishMessage(txt);
    }
}


[System.Serializable]
public class UIChatTabSentence : IChatTab
{
    [SerializeField]
    private UIScrollList m_scrollList;
    [SerializeField]
    private GameObject m_phrasePref;

    private List<UIChatPhrase> m_phraseList =  new List<UIChatPhrase>();

    /// <summary>
    /// Fills rows made from the phrase prefab, with each row's UIChatPhrase children sorted by name
    /// so they fill in name order. A new row starts when the last one is full. The value passed to
    /// Init rises by one per phrase across all rows.
    /// </summary>
    public override void Init()
    {
        int colIndex = 0;
        int rowIndex = 0;
        UIChatPhrase[] rowArray = null;

        foreach(var str in Work.config.chatPhrase)
        {
            if(rowArray == null)
            {
                var row = Object.Instantiate(m_phrasePref) as GameObject;
                row.SetActive(true);
                m_scrollList.AddItem(row);
                rowArray = row.GetComponentsInChildren<UIChatPhrase>();
                System.Array.Sort(rowArray, (x, y) => x.name.CompareTo(y.name) );
                colIndex = 0;
            }

            var phrase = rowArray[colIndex];
            phrase.Init(rowIndex);
            phrase.SetText(str);

            rowIndex++;
            m_phraseList.Add(phrase);

            if((++colIndex) >= rowArray.Length)
            {
                rowArray = null;
            }
        }

        // The list starts hidden until this tab is chosen.
        OnDisable();
    }

    public override void OnEnable()
    {
        m_scrollList.gameObject.SetActive(true);
    }

    public override void OnDisable()
    {
        m_scrollList.gameObject.SetActive(false);
    }

    public override void OnTap(Vector2 position)
    {
        foreach(var p in m_phraseList)
        {
            if(p.Contains(position))
            {
                m_observer.PublishMessage(p.text);
                break;
            }   
        }
    }

    public int Current { get { return m_scrollList.Current; } }
    public int Count { get { return m_scrollList.Count; } }
    public Transform transform { get { return m_scrollList.transform; } }
}

[System.Serializable]
public class UIChatTabStamp : IChatTab
{
    [SerializeField]
    private UIScrollList m_scrollList;
    [SerializeField]
    private GameObject m_stampPref;

    private List<UIChatStamp> m_stampList =  new List<UIChatStamp>();
    public List<UIChatStamp> stampList { get { return m_stampList; } }

    public override void Init()
    {
        int colIndex = 0;
        UIChatStamp[] rowArray = null;

        foreach(var stampID in Work.stampData.stampIDs)
        {
            if(rowArray == null)
            {
                var row = Object.Instantiate(m_stampPref) as GameObject;
                row.SetActive(true);
                m_scrollList.AddItem(row);
                rowArray = row.GetComponentsInChildren<UIChatStamp>();
                System.Array.Sort(rowArray, (x, y) => x.name.CompareTo(y.name) );
                colIndex = 0;
            }

            var stamp = rowArray[colIndex];
            stamp.SetStamp(stampID);
            m_stampList.Add(stamp);

            if((++colIndex) >= rowArray.Length)
            {
                rowArray = null;
            }
        }

        // Unused slots in a partly filled last row are cleared. With 3 slots and 7 stamps,
        // colIndex ends at 1 and slots 1 and 2 are cleared; with 6 stamps rowArray is null and
        // nothing is cleared.
        for(int i=colIndex; rowArray != null && i<rowArray.Length; i++)
        {
            rowArray[i].Clear();
        }

        OnDisable();
    }

    public override void OnEnable()
    {
        m_scrollList.gameObject.SetActive(true);
    }

    public override void OnDisable()
    {
        m_scrollList.gameObject.SetActive(false);
    }

    public override void OnTap(Vector2 position)
    {
        UIChatStamp stamp = null;
        foreach(var s in m_stampList)
        {
            if(s.Contains(position))
            {
                m_observer.PublishStamp(s.stampID);
                stamp = s;
                break;
            }   
        }
        // The tapped stamp moves to the front of stampList, so it is hit-tested first next time.
        if(stamp != null)
        {
            m_stampList.Remove(stamp);
            m_stampList.Insert(0, stamp);
        }
    }

    public int Current { get { return m_scrollList.Current; } }
    public int Count { get { return m_scrollList.Count; } }
    public Transform transform { get { return m_scrollList.transform; } }
}

public class UIBattleChat : MonoBehaviour
{
    private enum Tab
    {
        Unknown,
        FreeWord,
        Sentence,
        Stamp,
    }

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private UIChatTabStamp m_tabStamp;
    [SerializeField]
    private UIChatTabSentence m_tabSentence;
    [SerializeField]
    private UIChatTabFreeWord m_tabFreeWord;

    private IChatTab m_tab;
    /// <summary>
    /// Last chosen tab, kept across closes. It defaults to Stamp in Awake and is set even when
    /// SetTab refuses, so InitWindow applies it later.
    /// </summary>
    private Tab m_tabPref;

    [SerializeField]
    private float m_touchThreshold;
    private bool m_closeOnTouchUp;
    private LWF.Movie m_movie;

    private bool m_initWindow;

    [SerializeField]
    private UIChatSync m_sync;

    [SerializeField]
    private GameObject m_hideObject;
    public UIChatTabStamp tabStamp { get { return m_tabStamp; } }

    private void Awake () 
    {
        m_tabPref = Tab.Stamp;
        gameObject.SetActive(false);
	}

    private void OnEnable()
    {
        // The free-word tab is not reopened on a plain enable; the window comes back on the stamp
        // tab. OpenFreeWord selects free word after activating, so this switch does not undo it.
        if(m_tabPref == Tab.FreeWord)
        {
            SetTabStamp();
        }

        if(m_tab != null)
        {
            m_tab.OnEnable();
        }
        if(m_movie != null)
        {
            m_movie.GotoAndPlay("close");
        }
        // Input handlers are added here and removed in OnDisable, so they run only while the
        // window is open.
        InputEvent.touchDown += OnTouchDown;
        InputEvent.touchUp += OnTouchUp;
        if (m_hideObject)
        {
			m_hideObject.SetActive(false);
		}
    }

    private void OnDisable()
    {
        if(m_tab != null)
        {
            m_tab.OnDisable();
        }
        if(m_movie != null)
        {
            m_movie.GotoAndPlay("open");
        }
        InputEvent.touchDown -= OnTouchDown;
        InputEvent.touchUp -= OnTouchUp;
		Utility.UntouchUI(this);
		if (m_hideObject)
		{
			m_hideObject.SetActive(true);
		}
    }

    private void OnDestroy()
    {
        m_movie = null;
    }

    private IEnumerator Start()
    {
        while(!Work.stampData)yield return null;

        InitWindow();
    }

	private void OnDrawGizmosSelected() {
		if (m_layout) {
			var pos = m_layout.transform.position;
			pos.x = 0;
			// Draws a gizmo line across the screen at the layout's y plus m_touchThreshold, the
			// boundary that OnTouchDown uses.
			pos.y += m_touchThreshold;

			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(pos + Vector3.right * UIScreen.width, pos - Vector3.right * UIScreen.width);
		}
	}

	private void OnTouchDown(InputEventData e) {
		m_closeOnTouchUp = false;

		// A touch above that line closes the window on release unless it landed on UI. A touch at
		// or below it marks this window as touching UI until release.
		if (e.pos.y > m_layout.transform.position.y + m_touchThreshold) {
			m_closeOnTouchUp = !e.touchUI;
		} else {
			Utility.TouchUI(this);
		}
	}

	private void OnTouchUp(InputEventData e) {
		Utility.UntouchUI(this);
		// While any layout button is pressed, the tap and the close are both skipped.
		if (LWFObjectEx.IsPressAnyButton()) {
			return;
		}

		if(e.tapped && m_tab != null)
        {
            m_tab.OnTap(e.pos);
        }
		if (m_closeOnTouchUp) {
			Close();
		}

	}

    private void InitWindow()
    {
        if(!m_layout.isLoaded)
        {
            m_layout.Load(m_layout.lwfName);
            m_layout.AddMovieEventHandler("chat_board", m => 
            {
				var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
				// The sentence and stamp lists sit 70 units below the chat board's point.
				Utility.SetLocalY(m_tabSentence.transform, -pos.y - 70f);
				Utility.SetLocalY(m_tabStamp.transform, -pos.y - 70f);
            });
        }
        
        m_tabFreeWord.Init();
        m_tabSentence.Init();
        m_tabStamp.Init();

        m_layout.AddButtonReleaseHandler("in_hit_speech", SetTabFreeWord);
        m_layout.AddButtonReleaseHandler("in_hit_btn_stamp", SetTabStamp);
        m_layout.AddButtonReleaseHandler("in_hit_btn_routine", SetTabSentence);
        // Set before a tab is chosen, since SetTab does nothing while it is false.
        m_initWindow = true;

        switch(m_tabPref)
        {
            case Tab.FreeWord:
            {
                SetTabFreeWord();
                break;
            }
            case Tab.Sentence:
            {
                SetTabSentence();
                break;
            }
            case Tab.Stamp:
            {
                SetTabStamp();
                break;
            }
        }
    }

    void Update()
    {
        if(m_initWindow)
        {
            // FreeWord keeps -1 and 0, so both page buttons hide, because -1 > 0 and -1 < -1 are
            // both false. On page 2 of 3, current is 1 and both buttons show.
            var current = -1;
            var count = 0;
            switch(m_tabPref)
            {
                case Tab.Sentence:
                {
                    current = m_tabSentence.Current;
                    count = m_tabSentence.Count;
                    break;
                }
                case Tab.Stamp:
                {
                    current = m_tabStamp.Current;
                    count = m_tabStamp.Count;
                    break;
                }
            }
            m_layout.SetPageMarker("_root.chat_board_base.chat_board.pos_marker", current, count);
            m_layout.GotoAndPlayMovie("btn_page_change_back", (current > 0)? "visible" : "invisible", false);
            m_layout.GotoAndPlayMovie("btn_page_change_next", (current < count - 1)? "visible" : "invisible", false);
        }
    }

    private bool SetTab(IChatTab tab)
    {
        // Returns false with no change before the window is built, or when the tab is already
        // current.
        if(!m_initWindow || m_tab == tab)
        {
            return false;
        }
        if(m_tab != null)
        {
            m_tab.OnDisable();
        }
        m_tab = tab;

        // The tab's label names the layout frame for that tab.
        m_layout.GotoAndPlayMovie("_root", m_tab.label, false);
        m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false);

        if(m_tab != null)
        {
            m_tab.OnEnable();
        }
        return true;
    }

    private void SetTabFreeWord()
    {
        SetTab(m_tabFreeWord);
        m_tabPref = Tab.FreeWord;
    }

    private void SetTabSentence()
    {
        SetTab(m_tabSentence);
        m_tabPref = Tab.Sentence;
    }

    private void SetTabStamp()
    {
        SetTab(m_tabStamp);
        m_tabPref = Tab.Stamp;
    }

    public void Open(LWF.Movie movie = null)
    {
        // This movie has "close" played when the window opens and "open" played when it closes;
        // OnDestroy drops it.
        m_movie = movie;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OpenFreeWord()
    {
        gameObject.SetActive(true);
        SetTabFreeWord();
    }

    public void OpenSentence()
    {
        SetTabSentence();
        gameObject.SetActive(true);
    }

    public void OpenStamp()
    {
        SetTabStamp();
        gameObject.SetActive(true);
    }

    public void PublishMessage(string message)
    {
        m_sync.PublishMessage(message);
        Close();
    }

    public void PublishStamp(int stampID)
    {
        m_sync.PublishStamp(stampID);
        Close();
    }
}

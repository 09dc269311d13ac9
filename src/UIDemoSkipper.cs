/*
 * Shows a skip button over a demo and reports a skip to its owner: the button, or any plain tap
 * off UI when m_onTouchAny is set, calls the skip callback and then destroys the object. The end
 * callback runs in OnDestroy, so it fires after a skip and on any other destruction too.
 */
using UnityEngine;
using System;

public class UIDemoSkipper : MonoBehaviour
{
    [SerializeField] LWFObjectEx m_layout;

    [SerializeField] bool m_onTouchAny;

    System.Action m_skipCallback;
    System.Action m_endCallback;

    public static UIDemoSkipper Create(System.Action skipCallback, System.Action endCallback = null)
    {
        GameObject prefab = PrefabCache.Load("Battle/DemoSkipper");
        UIDemoSkipper obj = Utility.Instantiate<UIDemoSkipper>(prefab);
        // Callbacks are set right after instantiation, before Start loads the layout.
        obj.m_skipCallback = skipCallback;
        obj.m_endCallback = endCallback;
        return obj;
    }

	void Start ()
    {
        m_layout.Load(m_layout.lwfName, false);
        m_layout.AddButtonReleaseHandler("in_hit_btn_skip", OnTapSkip);
    }

    void OnEnable()
    {
        InputEvent.touchUp += OnTouchUp;
    }

    void OnDisable()
    {
        InputEvent.touchUp -= OnTouchUp;
        Utility.UntouchUI(this);
    }

    void OnDestroy()
    {
        if (m_endCallback != null)
            m_endCallback();
    }

    void OnTouchUp(InputEventData ev)
    {
        if (ev.tapped && !ev.touchUI && m_onTouchAny)
            OnTapSkip();
    }

    void OnTapSkip()
    {
        if (m_skipCallback != null)
            m_skipCallback();
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}

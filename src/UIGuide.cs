/*
 * Shows an animated finger guide over a target LWF layout. A factory loads the prefab and stores
 * the label, control and optional close callback. Start then loads the guide's own layout,
 * measures the fingertip offset and plays the label. When a target layout and movie path are
 * given, a movie event handler on the target keeps the guide on that movie, and a "guid_end" event
 * on the target closes it. Close unregisters both handlers, runs the callback and destroys the
 * object.
 */
using UnityEngine;
using LWF;

public class UIGuide : MonoBehaviour
{
	private const string EVENT_GUIDE_END = "guid_end";
	public const string GUIDE_INVISIBLE = "invisible";
	public const string GUIDE_TAP = "tap";
	public const string GUIDE_LONG_TAP = "tap_long";
	public const string GUIDE_FLICK_UP = "flick_length";
	public const string GUIDE_FLICK_LEFT = "flick_beside";
	public const string GUIDE_ARROW = "arrow";
	public const string GUIDE_ARROW_UP = "arrow_up";
	[SerializeField]	private LWFObjectEx m_layout;

	private UIControl m_control;
	private string m_guideTypeLabel;
	private Vector2 m_offset;		// adjustment of position
	
	private LWFObjectEx m_tgtLayout;
	private string m_tgtPath;
	private int m_posHandlerID;

	private int m_endHandlerID;

	private System.Action m_closeCB;

	public static UIGuide Create(string guideTypeLabel, UIControl control, System.Action closeCB = null)
	{
		var prefab = PrefabCache.Load("UI/Prefabs/UIGuide");
		var ui = Utility.Instantiate<UIGuide>(prefab);
		ui.m_guideTypeLabel = guideTypeLabel;
		ui.m_control = control;
		// In this overload m_tgtLayout is unset, so no end event is hooked and the guide closes
		// only by an explicit Close or destruction.
		ui.SetEndHandler();
		ui.m_closeCB = closeCB;
		return ui;
	}

	public static UIGuide Create(string guideTypeLabel, LWFObjectEx tgt, string tgtPath, System.Action closeCB = null)
	{
		var prefab = PrefabCache.Load("UI/Prefabs/UIGuide");
		var ui = Utility.Instantiate<UIGuide>(prefab);
		ui.m_guideTypeLabel = guideTypeLabel;
		// Must run before SetEndHandler, which only hooks the end event once m_tgtLayout is set.
		ui.SetTgtLayout(tgt, tgtPath);
		ui.m_control = tgt.control;
		ui.SetEndHandler();
		ui.m_closeCB = closeCB;
		return ui;
	}

	public void SetGuideType(string guideTypeLabel)
	{
		m_guideTypeLabel = guideTypeLabel;
		UpdateLabel();
	}

	public void SetTgtLayout(LWFObjectEx tgt, string tgtPath)
	{
		RemovePosHandler();

		m_tgtLayout = tgt;
		m_tgtPath = tgtPath;
		// 対象レイアウトがUIならZを前にをずらす
		float addZPos = ((tgt.gameObject.layer == LayerMask.NameToLayer("UI")) ? 0.1f : -0.1f);
		Utility.SetZ(transform, tgt.transform.position.z + addZPos);
		SetPosHandler();
	}

	private void SetEndHandler()
	{
		if (m_tgtLayout != null)
			m_tgtLayout.AddEventHandler(EVENT_GUIDE_END, (m, b) => { Close(); },
										id => { m_endHandlerID = id; });
	}

	private void RemoveEndHandler()
	{
		if (m_tgtLayout != null)
			m_tgtLayout.RemoveEventHandler(EVENT_GUIDE_END, m_endHandlerID);
	}

	public void Close()
	{
		RemovePosHandler();
		RemoveEndHandler();
		if (m_closeCB != null)		m_closeCB();
		Destroy(gameObject);
	}
	
	private void UpdateLabel()
	{
		// Before Start has loaded the layout, SetGuideType only stores the label, and Start plays
		// it later.
		if (m_layout.isLoaded)
			m_layout.GotoAndPlayMovie("_root.tap_finger_base", m_guideTypeLabel, false);
	}

	private void SetPosHandler()
	{
		if (m_tgtLayout != null && !string.IsNullOrEmpty(m_tgtPath))
		{
			m_tgtLayout.AddMovieEventHandler(m_tgtPath, null, null, null, null,
				m => 
				{
					// 親のレイアウトに対しての位置を算出
					var pos = m.parent.LocalToGlobal(new Point(m.x, m.y));
					var basePos = (Vector2)m_tgtLayout.transform.position;
					basePos += m_offset;
					if (m_layout != null) Utility.SetLocalXY(m_layout.transform, basePos.x + pos.x, basePos.y - pos.y);
				}, 
				null, 
				id => { m_posHandlerID = id; });
		}
	}

	private void RemovePosHandler()
	{
		if (m_tgtLayout != null && !string.IsNullOrEmpty(m_tgtPath))
		{
			m_tgtLayout.RemoveMovieEventHandler(m_tgtPath, m_posHandlerID);
			// Clearing the path makes later calls no-ops, so a second removal through Close does
			// nothing.
			m_tgtPath = string.Empty;
		}
	}
	
	public void SetPosXY(Vector2 pos)
	{
		pos += m_offset;
		Utility.SetLocalXY(m_layout.transform, pos.x, pos.y);
	}
	
	// Use this for initialization
	void Start()
	{
		// load layout
		m_layout.Load(m_layout.lwfName, false);
		m_layout.control = m_control;

		m_layout.AddMovieEventHandler("_root.tap_finger_base.tap_finger_tgt",
			m => {
				// The offset cancels the fingertip's position inside the guide layout, so the tip
				// rather than the layout origin lands on the point. Y keeps its sign to match the
				// y flip in SetPosHandler.
				m_offset.x = -(m.x + m.parent.x);
				m_offset.y = m.y + m.parent.y;			
				SetPosXY(transform.localPosition);
			});
		UpdateLabel();
	}
	
	void OnDestroy()
	{
	}
}

/*
 * Shows a titled web page popup with either a single OK button or consent and no-consent buttons.
 * Start loads the layout, sets the title, switches the button set by ButtonType and wires its
 * handlers. It then initializes the web view, sizes it from m_viewArea and loads the URL. Agree
 * runs the agree callback and Close runs the close callback; either one destroys the object, and
 * OnDestroy fires any close callback still pending. A load error hides the popup and offers to
 * retry the same URL.
 */
using UnityEngine;
using LWF;

public class UIWebViewPopup : MonoBehaviour
{
	/// <summary>
	/// Chooses the button set Start shows: OK wires one button to Close, and AskAgree wires consent
	/// to Agree and no-consent to Close.
	/// </summary>
	public enum ButtonType
	{
		OK,
		AskAgree,
	}

	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private WebViewObject m_webView;
	[SerializeField] private Rect m_viewArea;
	/// <summary>
	/// Pixel margins last passed to the web view, written by SetMargins.
	/// </summary>
	public int m_magineLeft;
	public int m_magineRight;
	public int m_magineTop;
	public int m_magineBottom;

	private string m_title;
	private string m_url;
	private ButtonType m_btn;
	private System.Action m_closeCallback;
	private System.Action m_agreeCallback;

	/// <summary>
	/// Ratios of the default screen size to Config.ScreenSize, kept after SetMargins computes them.
	/// </summary>
	private float m_rateX;
	private float m_rateY;



	public static UIWebViewPopup Create(GameObject prefab, string title, string url, ButtonType btn = ButtonType.OK, System.Action closeCallback = null, System.Action agreeCallback = null)
	{
		var ui = Utility.Instantiate<UIWebViewPopup>(prefab);
		ui.m_title      = title;
		ui.m_url        = url;
		ui.m_btn        = btn;
		ui.m_closeCallback = closeCallback;
		ui.m_agreeCallback = agreeCallback;
		return ui;
	}
	
	public static UIWebViewPopup Create(string title, string url, ButtonType btn = ButtonType.OK, System.Action closeCallback = null, System.Action agreeCallback = null)
	{
        var prefab = PrefabCache.Load("UI/Prefabs/LargeWebViewPopup");
		return Create(prefab, title, url, btn, closeCallback, agreeCallback);
	}
    
	public void Agree()
	{
		if (m_agreeCallback != null)
		{
			m_agreeCallback();
			m_agreeCallback = null;
			// Clearing the close callback means an agreed popup does not also report a close from
			// OnDestroy. With no agree callback, the close callback stays, and OnDestroy still
			// fires it.
			m_closeCallback = null;
		}

		Destroy(gameObject);
	}

	public void Close()
    {
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }

		Destroy(gameObject);
	}

	void OnEnable()
	{
		m_webView.SetVisibility(true);
	}
	
	void OnDisable()
	{
		m_webView.SetVisibility(false);
	}
	
	void OnDestroy()
	{
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }

        Destroy(m_webView);
	}

	// Use this for initialization
	void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
		m_layout.SetText("txt_subhead", m_title);

		switch(m_btn)
		{
		case ButtonType.OK:
			m_layout.GotoAndPlayMovie("btn_switch_set", "ok", false);
			m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Close);
			break;
		case ButtonType.AskAgree:
			m_layout.GotoAndPlayMovie("btn_switch_set", "consent", false);
			m_layout.AddButtonReleaseHandler("in_hit_btn_consent", Agree);
			m_layout.AddButtonReleaseHandler("in_hit_btn_no_consent", Close);
			break;
		}

        StartWebView();
	}
    
    private void StartWebView()
    {
        m_webView.Init(msg => {
            Debug.LogWarning("webViewObject.callback = " + msg);
        });

		SetMargins();
		LoadURL(m_url);
	}
		
	// マージンの指定
	private void SetMargins()
	{
		float hieght = UIScreen.height - Config.ScreenSize.y;
		float magineLeft    = m_viewArea.x;
		float magineRight   = UIScreen.width - (magineLeft + m_viewArea.width);
		float magineTop     = UIScreen.height + m_viewArea.y - (hieght * 0.5f);
		float magineBottom  = UIScreen.height - (magineTop + m_viewArea.height);

		// Left and right are scaled by this ratio and then averaged; for example, 20 and 40 become
		// 30 each, which centers the view horizontally.
		m_rateX = Config.defaultScreenWidth / Config.ScreenSize.x;
		magineLeft  *= m_rateX;
		magineRight *= m_rateX;

		if (magineLeft != magineRight)
		{
            float magineMax = (magineLeft + magineRight) / 2.0f;
			magineLeft  = magineMax;
			magineRight = magineMax;
		}

		m_rateY = Config.defaultScreenHeight / Config.ScreenSize.y;
		magineTop       *= m_rateY;
		magineBottom    *= m_rateY;

		m_magineLeft    = (int)magineLeft;
		m_magineRight   = (int)magineRight;
		// Top and bottom are stored swapped relative to the local names, and the casts truncate
		// fractions.
		m_magineTop     = (int)magineBottom;
		m_magineBottom  = (int)magineTop;

		m_webView.SetMargins(m_magineLeft, m_magineTop, m_magineRight, m_magineBottom);
	}
	
	// URL読込み
	public void LoadURL(string url)
	{
		m_url = url;
		m_webView.LoadURL(m_url, 
			(error) => {
				// Hiding the object hides the web view through OnDisable during the prompt. Yes
				// shows it again and reloads m_url, and No calls Close.
				gameObject.SetActive(false);
				MessagePopup.YesNo(Lang.Get(Lang.Error.NetRespErrorRetry), 
								() => {
									gameObject.SetActive(true); 
									LoadURL(m_url);
								}, Close);
			});
		m_webView.SetVisibility(true);
	}
}

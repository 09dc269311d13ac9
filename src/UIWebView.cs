/*
 * Shows a web page inside an LWF frame, opened with a prefab, a URL and an optional close
 * callback. Start loads the layout, wires the back and OK buttons to Close, initializes the web
 * view, sizes it from m_viewArea and loads the URL. Enabling or disabling the object shows or
 * hides the web view. A load error offers a retry, and links with the "scene" scheme close the
 * view and open a scene by host name. The close callback fires at most once, from Close or
 * OnDestroy.
 */
using UnityEngine;
using LWF;

public class UIWebView : MonoBehaviour
{
	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private WebViewObject m_webView;
	[SerializeField] private Rect m_viewArea;
	private int m_marginLeft;
	private int m_marginRight;
	private int m_marginTop;
	private int m_marginBottom;

	private string m_url;
	private System.Action m_closeCallback;

	public static UIWebView Create(GameObject prefab, string url, System.Action closeCallback = null)
	{
		var ui = Utility.Instantiate<UIWebView>(prefab);
		ui.m_url = url;
		ui.m_closeCallback = closeCallback;
		return ui;
	}
	
	public static UIWebView Create(string url, System.Action closeCallback = null)
	{
        var prefab = PrefabCache.Load("UI/Prefabs/WebView");
		return Create(prefab, url, closeCallback);
	}
    
    public static UIWebView CreateInfo(string url, System.Action closeCallback = null)
    {
        var prefab = PrefabCache.Load("UI/Prefabs/WebViewInfo");
        return Create(prefab, url, closeCallback);
    }
	
	public void Close()
	{
		if (m_closeCallback != null)
		{
			m_closeCallback();
			// Nulled so that OnDestroy, reached through the Destroy below, does not call it a
			// second time.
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
	private void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_web_back", Close);
		m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Close);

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
        
        float MagineMag = Config.defaultScreenWidth / Config.ScreenSize.x;
        magineLeft  *= MagineMag;
        magineRight *= MagineMag;
        
        // Example: a screen width of 640, a view x of 20 and a width of 580 give a right margin of
        // 40. At a scale of 1, both margins become 30, which centers the view horizontally.
        if (magineLeft != magineRight)
        {
            float magineMax = (magineLeft + magineRight) / 2.0f;
            magineLeft  = magineMax;
            magineRight = magineMax;
        }
        
        MagineMag = Config.defaultScreenHeight / Config.ScreenSize.y;
        magineTop       *= MagineMag;
        magineBottom    *= MagineMag;
        
        m_marginLeft    = (int)magineLeft;
        m_marginRight   = (int)magineRight;
        // The value computed as magineBottom is stored as the top margin, and magineTop as the
        // bottom. The int casts truncate fractions.
        m_marginTop     = (int)magineBottom;
        m_marginBottom  = (int)magineTop;
        
        m_webView.SetMargins(m_marginLeft, m_marginTop, m_marginRight, m_marginBottom);
    }
	
	// URL読込み
	public void LoadURL(string url)
	{
		m_url = url;
		m_webView.LoadURL(m_url, OnLoadError, OnCallAction);
		m_webView.SetVisibility(true);
	}

	// 読込みエラー時の対応
	private void OnLoadError(string message)
	{
		// Deactivating hides the web view through OnDisable while the retry prompt shows. Yes
		// reactivates the object and reloads the same URL; No closes it.
		gameObject.SetActive(false);
		MessagePopup.YesNo(Lang.Get(Lang.Error.NetRespErrorRetry), 
						() => {
							gameObject.SetActive(true); 
							LoadURL(m_url);
						}, Close);
	}

	// USLのスキームからの処理
	private void OnCallAction(string uri_string)
	{
		var uri = new System.Uri(uri_string);
		var scheme = uri.Scheme;

		switch(scheme)
		{
		case "scene":
			// Close runs first, so the close callback fires before the linked scene opens.
			Close();
			LinkManager.Open(uri.Host);
			break;
		default:
			// nothing
			break;
		}
	}
}

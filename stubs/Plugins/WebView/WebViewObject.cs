// Stand-in for the unity-webview plug-in (WebViewObject): a browser that shows nothing. LoadURL keeps the URL and
// fetches the page before it returns (the server sees the page read); no load error ever comes from the page.
// FollowLink is the user's tap on a link of the page (the host's input): it hands the link to the page's callback
// (onCallAction of LoadURL, e.g. "scene://Shop").
using System;
using System.Net.Http;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	Action<string> m_callback;
	Action<string> m_onCallAction;

	public string url { get; private set; }
	public bool visibility { get; private set; }

	public void Init(Action<string> callback) { m_callback = callback; }

	public void LoadURL(string url, Action<string> onError = null, Action<string> onCallAction = null)
	{
		this.url = url;
		m_onCallAction = onCallAction;
		Debug.Log("WebViewObject.LoadURL: " + url);
		try { s_http.GetByteArrayAsync(url).GetAwaiter().GetResult(); } catch (Exception) { }
	}

	public void SetVisibility(bool visibility) { this.visibility = visibility; }

	public void SetMargins(int left, int top, int right, int bottom) { }

	/// <summary>A link of the page tapped: false when the page takes no links.</summary>
	public bool FollowLink(string link)
	{
		if (m_onCallAction == null) return false;
		m_onCallAction(link);
		return true;
	}
}

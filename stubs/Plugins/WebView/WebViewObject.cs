// Stand-in for the unity-webview plug-in (WebViewObject): a browser with no page. LoadURL keeps the URL and fetches
// nothing; no load error and no link (callback) ever comes from the page.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_callback;

	public string url { get; private set; }
	public bool visibility { get; private set; }

	public void Init(Action<string> callback) { m_callback = callback; }

	public void LoadURL(string url, Action<string> onError = null, Action<string> onCallAction = null)
	{
		this.url = url;
		Debug.Log("WebViewObject.LoadURL: " + url);
	}

	public void SetVisibility(bool visibility) { this.visibility = visibility; }

	public void SetMargins(int left, int top, int right, int bottom) { }
}

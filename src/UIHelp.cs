/*
 * Browses help pages read from comma-separated text assets under "Help/", where each row gives a
 * path, a type and a title. A "head" row opens another list after pushing the current path and
 * scroll position onto m_pageStack. A "body" row opens a UIHelpItemDetail over the hidden list,
 * and "browser" or "webview" rows open a URL. Back closes an open detail first, then pops the
 * stack, and closes the screen when the stack is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIHelp : MonoBehaviour {

	struct HelpData {
		public string path;
		public string type;
		public string title;

		public HelpData(string path, string type, string title) {
			this.path = path;
			this.type = type;
			this.title = title;
		}
	}

	struct HelpHistory {
		public string path;
		public float pos;

		public HelpHistory(string path, float pos) {
			this.path = path;
			this.pos = pos;
		}
	}

	[SerializeField]
	LWFObjectEx m_layout; // Live描画コンポーネント
	[SerializeField]
	UIScrollList m_scrollList;
	[SerializeField]
	UIControl m_control;
	[SerializeField]
	GameObject m_itemPrefab;
	[SerializeField]
	GameObject m_detailPrefab;

	[SerializeField]
	string helpTop;

	/// <summary>
	/// Set only after a list has loaded, so a pushed history entry holds the page last shown.
	/// </summary>
	string currentPath;

	UIHelpItemDetail m_detail;
	List<HelpData> m_helpList;
	Stack<HelpHistory> m_pageStack;

	void Start () {
		m_scrollList.transform.Translate(0,-UIScreen.difference.y,0);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y*2);
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

		m_helpList = new List<HelpData>();
		m_pageStack = new Stack<HelpHistory>();

		OpenHelpList(helpTop, 0);
	}

	void OnEnable() {
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Help));
	}

	void OnDestroy() {
	}

	void OpenHelpList(string path, float pos) {
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("Help/"+path, asset => {
			TextAsset text = asset as TextAsset;
			if (text == null) {
				return;
			}

			m_helpList.Clear();
			// A row needs at least three comma-separated fields; extra fields are ignored, so a
			// title cannot hold a comma.
			string[] line = text.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			foreach (string i in line) {
				string[] col = i.Split(',');
				if (col.Length > 2) {
					m_helpList.Add(new HelpData(col[0], col[1], col[2]));
				}
			}

			// The rows of the page left are destroyed; they are not kept for reuse.
			m_scrollList.ClearList(true);

			foreach (HelpData item in m_helpList) {
				// Types ending in _ios are listed only when platformInfo is 1, those ending in
				// _and only when it is 2; other rows show on any platform.
				if (item.type.EndsWith("_ios")) {
					if (Config.platformInfo != 1) {
						continue;
					}
				}
				if (item.type.EndsWith("_and")) {
					if (Config.platformInfo != 2) {
						continue;
					}
				}

				UIHelpItem uiItem = UIHelpItem.Create(m_itemPrefab, m_control, item.title, item.path, OnTapListItem);
				m_scrollList.AddItem(uiItem);
			}

			m_scrollList.ScrollTo(pos);
			currentPath = path;
		});
	}

	void OnTapListItem(string path) {
		// Taps are ignored while a detail page is open.
		if (m_detail != null) {
			return;
		}

		// The first row with the tapped path is used.
		int index = m_helpList.FindIndex(i => i.path == path);
		if (index < 0) {
			return;
		}

		HelpData data = m_helpList[index];

		// Only the text before the first underscore picks the action, so "body_ios" acts as
		// "body".
		switch (data.type.Split(char.Parse("_"))[0]) {
		case "body":
		{
			SingletonMonoBehaviour<ResourceManager>.Instance.Load("Help/"+data.path, asset => {
				TextAsset text = asset as TextAsset;
				if (text == null) {
					return;
				}

				m_scrollList.gameObject.SetActive(false);
				m_detail = UIHelpItemDetail.Create(m_detailPrefab, m_control, data.title, text.text, () => {
					m_scrollList.gameObject.SetActive(true);
				});
				m_detail.transform.parent = transform;
			});
			break;
		}
		case "head":
			m_pageStack.Push(new HelpHistory(currentPath, m_scrollList.CurrentPos));
			OpenHelpList(data.path, 0);
			break;
		case "browser":
			OpenBrowser(data.path);
			break;
		case "webview":
			OpenWebView(data.path);
			break;
		}
	}

	string UriReplace(string uri) {
		if (string.IsNullOrEmpty(uri)) {
			return uri;
		}

		//!< add session_id
		if(!uri.StartsWith("http://") && !uri.StartsWith("https://")) {
			string parm = uri.Contains("?") ? "&" : "?";
			uri = string.Format("{0}/{1}{2}ssid={3}", Work.BaseURIWebRoot, uri, parm, Work.sessionID);
		}

		//!< replace platform id
		return System.Text.RegularExpressions.Regex.Replace(uri, "#TARGET_ID#", Config.platformInfo.ToString());
	}

	void OpenBrowser(string uri) {
		string url = UriReplace(uri);
		if (string.IsNullOrEmpty(url)) {
			return;
		}

		Application.OpenURL(url);
	}

	void OpenWebView(string uri) {
		string url = UriReplace(uri);
		if (string.IsNullOrEmpty(url)) {
			return;
		}

		m_scrollList.gameObject.SetActive(false);
		UIWebView.Create(url, () => {
			m_scrollList.gameObject.SetActive(true);
		});
	}

	public void Back() {
		if (m_detail == null) {
			if (m_pageStack.Count > 0) {
				HelpHistory data = m_pageStack.Pop();
				OpenHelpList(data.path, data.pos);

			} else {
				TransitionManager.Inst.InitLeaveTransition(gameObject);
				GameObject.Destroy(gameObject);
			}
		} else {
			// With a detail open, only the detail is destroyed; its OnDestroy callback shows the
			// list again.
			TransitionManager.Inst.InitLeaveTransition(gameObject);
			GameObject.Destroy(m_detail.gameObject);
		}
	}
}

/*
 * Drives a download screen. Start begins asset bundle loading and picks a layout by tutorial step.
 * LateUpdate then polls the resource manager, updating the percentage text and gauge until it is
 * no longer busy, and hands off to CheckFinish, which either finishes or opens a retry popup. Back
 * opens a cancel confirmation. The open popup is kept in m_lock. On destroy, a success saves the
 * server data version, and the result goes to the callback or picks the next scene.
 */
using UnityEngine;
using System;

public class UIDownload : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx		m_layout;

	[SerializeField]
	private LWFNumber		m_progress;
	[SerializeField]
	private UIGuage			m_progressGauge;
	[SerializeField]
	private Transform[]		m_tips;

	[SerializeField]
	private string			m_firstLWFName;
	[SerializeField]
	private string			m_normalLWFName;

	private float			m_gaugeRatio;
	/// <summary>
	/// Set true only when the loader reports SUCCESS; OnDestroy reads it to save the version and
	/// choose where to go.
	/// </summary>
	private bool			m_complete = false;

	/// <summary>
	/// The currently open popup; while it is non-null, Back does nothing.
	/// </summary>
	private UnityEngine.Object	m_lock;

	/// <summary>
	/// Set only by Create; when false, OnDestroy loads a scene instead of calling the callback.
	/// </summary>
	private bool			m_destroyOnBack;
	private Action<bool>	m_backCallback;

	bool					m_isFirst;


	public static UIDownload Create(GameObject prefab, UnityEngine.Object request, Action<bool> backCallback = null)
	{
		GameObject go = Utility.Instantiate(prefab);
		var self = go.GetComponent<UIDownload>();

		self.m_backCallback   = backCallback;
		self.m_destroyOnBack  = true;
		return self;
	}

	public static UIDownload Create(UnityEngine.Object request, Action<bool> backCallback = null)
	{
		GameObject prefab = PrefabCache.Load("UI/Prefabs/Download");
		return Create(prefab, request, backCallback);
	}


	void Start()
	{
		ResourceManager mgr = ResourceManager.Instance;
		// When loading does not start, the gauge is hidden and no layout or handlers are set up,
		// so m_isFirst stays false.
		if (!mgr.LoadAssetBundle())
		{
			m_progressGauge.gameObject.SetActive(false);
			return;
		}
		// A tutorial step of 1000 or less counts as the first download: it uses the first layout
		// and leaves the tip objects active.
		m_isFirst = Work.tutorial.Step <= 1000;
		if (m_isFirst)
		{
			UITips.Close(false);

			m_layout.Load(m_firstLWFName, false);

			m_layout.AddButtonReleaseHandler("in_hit_btn_cancel", Back);
		}
		else
		{
			m_layout.Load(m_normalLWFName, false);

			m_layout.AddButtonReleaseHandler("in_hit_btn_cancel", Back);

			foreach (Transform t in m_tips)
			{
				t.gameObject.SetActive(false);
			}
		}

		// Each tips movie's alpha is copied onto the matching tip renderer, so m_tips needs at
		// least three entries.
		m_layout.AddMovieEventHandler("tips01", null, null, null, null, (LWF.Movie m) => { UpdateFirstDownloadTips(m_tips[0].renderer, m.alpha); });
		m_layout.AddMovieEventHandler("tips02", null, null, null, null, (LWF.Movie m) => { UpdateFirstDownloadTips(m_tips[1].renderer, m.alpha); });
		m_layout.AddMovieEventHandler("tips03", null, null, null, null, (LWF.Movie m) => { UpdateFirstDownloadTips(m_tips[2].renderer, m.alpha); });

		m_progress.Init(m_layout);
		m_progressGauge.Init(0, 100);
	}

	void OnDestroy()
	{
		Destroy(m_lock);
		if (m_complete)
		{
			ResourceManager.clientDataVersion = GameManager.serverDataVersion;
			ResourceManager.SaveSetting();
		}

		if (m_destroyOnBack)
		{
			if (m_backCallback != null)
			{
				m_backCallback(m_complete);
				// Cleared so the callback runs once.
				m_backCallback = null;
			}
		}
		else
		{
			// A failure or cancel returns to "StartUp".
			SceneManager.Load(m_complete ? SceneManager.nextSceneName : "StartUp");
		}
	}

	void LateUpdate()
	{
		if (SceneManager.isLoading)
		{
			return;
		}

		ResourceManager mgr = ResourceManager.Instance;
		// Not busy means loading has ended, whether it succeeded or failed.
		if (!mgr.isBusy)
		{
			CheckFinish();
		}
		else
		{
			SetRatio(mgr.RequestCachingProgress);
		}
	}

	
	// フェードのアルファに合わせてTipsの表示を更新する.
	private void UpdateFirstDownloadTips(Renderer r, float a)
	{
		Color c = r.material.color;
		// Only acts when the alpha changed: the renderer is switched off at alpha 0 and back on
		// once alpha rises above 0.
		if(c.a != a){
			if(r.enabled && a==0){
				r.enabled = false;
			}
			else if(!r.enabled && a>0){
				r.enabled = true;
			}
			
			c.a = a;
			r.material.color = c;
		}
	}

	private void SetRatio(float ratio)
	{
		m_gaugeRatio = Mathf.Clamp01(ratio);
		
		// For example, ratio 0.456 becomes 45.6, rounds to 46 and shows "46/100%"; values outside
		// 0..1 are clamped first.
		int per = Mathf.RoundToInt(100f * m_gaugeRatio);
		m_layout.SetText("txt_dl_counter", string.Format("{0}/100%", per));
		
		m_progressGauge.SetRatio(m_gaugeRatio);
	}
	
	private void CheckFinish()
	{
		// Lockから戻ってくると再度この処理が呼ばれるのでスキップする.
		this.enabled = false;

		ResourceManager resMgr = ResourceManager.Instance;
		AssetBundleLoader.ResultCode code = resMgr.resultCode;
		if (code == AssetBundleLoader.ResultCode.SUCCESS)
		{
			m_complete = true;
			Destroy(gameObject);
			return;
		}

		if (m_lock != null)
		{
			// Any older popup is destroyed before the new one replaces it.
			Destroy(m_lock);
		}

		if (!m_isFirst)
		{
			UITips.Close(false);
		}

		var popup = MessagePopup.YesNo(Lang.Get(Lang.Error.NetRespErrorRetry),
		                               delegate
		{
				resMgr.LoadAssetBundle();
				if(!m_isFirst)
				{
					UITips.Open(0);
				}
				// Re-enabling resumes LateUpdate polling for the retried load.
				this.enabled = true;
		},
		                               delegate
		{
				m_complete = false;
				Destroy(gameObject);
		});

		// For Create-made screens, the popup loses its SceneObject and is parented here, so it is
		// destroyed along with this object.
		if (m_destroyOnBack)
		{
			SceneObject so = popup.gameObject.GetComponent<SceneObject>();
			if (so != null)
			{
				Destroy(so);
			}
			popup.transform.parent = gameObject.transform;
		}

		m_lock = popup;

	}


	public void Back()
	{
		if (m_lock != null)
		{
			return;
		}

		if (!m_isFirst)
		{
			UITips.Close(false);
		}

		ResourceManager resMgr = ResourceManager.Instance;

		// Loading stays paused while the confirmation is open; choosing No resumes it.
		resMgr.pause = true;

		MessagePopup popup = MessagePopup.YesNo(Lang.Get(Lang.Download.CancelConfirm),
		                                        delegate
		{
				m_complete = false;
				Destroy(gameObject);
		},
		                                        delegate
		{
				resMgr.pause = false;

				if(!m_isFirst)
				{
					UITips.Open(0);
				}
		});

		if (m_destroyOnBack)
		{
			SceneObject so = popup.gameObject.GetComponent<SceneObject>();
			if (so != null)
			{
				Destroy(so);
			}
			popup.transform.parent = gameObject.transform;
		}

		m_lock = popup;
	}
}

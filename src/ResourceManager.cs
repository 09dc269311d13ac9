/*
 * Keeps loaded asset bundles and a cache of loaded objects, and loads queued bundles one at a time
 * from Update. Callers queue bundles with RegisterLoadList, then call LoadAssetBundle to enable
 * the component. Update takes the first request. If the bundle is not cached, it first sends a
 * download log through ApiCommand, then creates an AssetBundleLoader. The loader's callback stores
 * the bundle and drops the request, or records the failing result and stops. Object loads are
 * queued separately and resolved by CoLoad from the cache, then the bundles, then Resources, while
 * the data version persists in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// アセットバンドルリソース管理
/// </summary>
public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
	/// <summary>
	/// PlayerPrefs key under which LoadSetting and SaveSetting keep the data version, defaulting to
	/// 0 when absent.
	/// </summary>
	const string kVersionKey = "data.version";

	/// <summary>
	/// Keyed by file name only (Path.GetFileName), so two paths in different folders with the same
	/// file name share one entry.
	/// </summary>
	Dictionary<string, Object>	m_resourceCache;

	/// <summary>
	/// バンドルロード中情報
	/// </summary>
	class BundleInfo
	{
		public AssetBundleInfo.BundleData data;
		public System.Action<AssetBundleInfo.BundleData,AssetBundleLoader.ResultCode,AssetBundle> callback;
	}
	/// <summary>
	/// Bundles waiting to load, in request order; Update always takes index 0, and a request leaves
	/// the list only when its load succeeds.
	/// </summary>
	List<BundleInfo>	m_bundleRequest;
	Dictionary<string, AssetBundle>	m_assetBundles;

	AssetBundleLoader.ResultCode	m_resultCode;
	bool	m_isDone;
	/// <summary>
	/// m_requestCount is the queue size when LoadAssetBundle ran and m_loadingCount counts loaders
	/// created since then; Update divides them to get RequestCachingProgress.
	/// </summary>
	int		m_loadingCount;
	int		m_requestCount;

	AssetBundleLoader	m_loader;
	/// <summary>
	/// While this reports locked, Update starts nothing; the pending download-log command is added
	/// to it.
	/// </summary>
	LockObject			m_lock;

	public AssetBundleLoader.ResultCode resultCode { get{ return m_resultCode; } }
	public bool													isDone				{ get { return m_isDone; } }
	public bool													isBusy				{ get { return !m_isDone; } }

	int				m_dataVersion = 0;
	public static int clientDataVersion
	{
		get{ return Instance.m_dataVersion;}
		set{ Instance.m_dataVersion = value;}
	}

	public static void LoadSetting()
	{
		Instance.m_dataVersion = PlayerPrefs.GetInt(kVersionKey, 0);
	}
	public static void SaveSetting()
	{
		PlayerPrefs.SetInt(kVersionKey, Instance.m_dataVersion);
	}

	/// <summary>
	/// The component starts disabled and marked done, so Update does no work until LoadAssetBundle
	/// enables it.
	/// </summary>
	protected override void Awake()
	{
		m_lock					= new LockObject();
		m_resourceCache			= new Dictionary<string, Object>();
		m_assetBundles			= new Dictionary<string,AssetBundle>();
		m_bundleRequest			= new List<BundleInfo>();

		base.Awake();

		LoadSetting();

		enabled				= false;
		m_isDone			= true;
		m_resultCode		= AssetBundleLoader.ResultCode.NONE;
	}

	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();

		foreach(var bundle in m_assetBundles.Values){
			bundle.Unload(false);
		}
		m_assetBundles.Clear();
	}

	public AssetBundle GetBundle(string bundleName)
	{
		AssetBundle bundle = null;
		m_assetBundles.TryGetValue( bundleName, out bundle );
		return bundle;
	}

	/// <summary>
	/// unloadFlag goes to AssetBundle.Unload; true also destroys objects already loaded from the
	/// bundle.
	/// </summary>
	public void UnloadBundle( string bundleName, bool unloadFlag=false )
	{
		AssetBundle bundle;
        if( m_assetBundles.TryGetValue( bundleName, out bundle ) ){
            bundle.Unload( unloadFlag );
			m_assetBundles.Remove( bundleName );
        }
    }

	/// <summary>
	/// Null data or an empty name gets ERROR_OTHER at once, and an already loaded bundle gets
	/// SUCCESS with that bundle at once. A name already queued is dropped, and the new callback is
	/// neither stored nor called.
	/// </summary>
	public void RegisterLoadList(AssetBundleInfo.BundleData bundleData, System.Action<AssetBundleInfo.BundleData,AssetBundleLoader.ResultCode,AssetBundle> callback=null)
	{
		if(bundleData==null || string.IsNullOrEmpty(bundleData.name)){
			if(callback!=null)callback(bundleData,AssetBundleLoader.ResultCode.ERROR_OTHER,null);
			return;
		}
		//すでに読み込み済み
		if(m_assetBundles.ContainsKey(bundleData.name)){
			if(callback!=null)callback(bundleData,AssetBundleLoader.ResultCode.SUCCESS,GetBundle(bundleData.name));
			return;
		}
		//リクエストリストにあるならばスキップ
		foreach(var bundle in m_bundleRequest){
			if(bundle.data.name == bundleData.name){
				return;
			}
		}
		//リロードか最初のリクエスト
		if(m_bundleRequest.Count == 0){
			// The first registration into an empty queue clears the result left by an earlier
			// batch.
			m_resultCode = AssetBundleLoader.ResultCode.NONE;
		}

		//バンドル情報登録
		var bundleInfo		= new BundleInfo();
		bundleInfo.data		= bundleData;
		bundleInfo.callback	= callback;
		m_bundleRequest.Add(bundleInfo);
	}

	public bool hasLoadRequest{
		get{
			return m_bundleRequest!=null && m_bundleRequest.Count>0;
		}
	}

	/// <summary>
	/// SceneManager.Load uses this to send the player to the download scene when any queued bundle
	/// is not yet cached.
	/// </summary>
	public bool hasDownloadRequest{
		get{
			foreach(var bundleInfo in m_bundleRequest){
				if(!AssetBundleLoader.IsCached(bundleInfo.data)){
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// With an empty queue it returns false and reports SUCCESS. Otherwise it unloads, with true,
	/// any loaded bundle whose name is queued, which also destroys objects taken from it. It then
	/// enables Update with PROGRESS.
	/// </summary>
	public bool LoadAssetBundle()
	{
		if(hasLoadRequest){
			RequestCachingProgress	= 0f;
			m_loadingCount			= 0;
			m_requestCount			= m_bundleRequest.Count;

			foreach(var bundleInfo in m_bundleRequest){
				//すでにAssetBundleが登録されていたら破棄
                if (m_assetBundles.ContainsKey(bundleInfo.data.name)){
                    m_assetBundles[bundleInfo.data.name].Unload(true);
                    m_assetBundles[bundleInfo.data.name] = null;
                    m_assetBundles.Remove(bundleInfo.data.name);
                }
			}

			enabled				= true;
			m_isDone			= false;
			m_resultCode		= AssetBundleLoader.ResultCode.PROGRESS;

			return true;
		}else{
			m_isDone			= true;
			m_resultCode		= AssetBundleLoader.ResultCode.SUCCESS;
			return false;
		}
	}

	public void Cancel()
	{
		if(m_loader != null){
			m_loader.Cancel();
		}
	}

	void Update()
	{
		if(m_loader != null){
			// Example: with 3 requests and the second loader created (m_loadingCount 2) at
			// progress 0.5, this gives (2+0.5-1)/3 = 0.5.
			RequestCachingProgress = (m_loadingCount+m_loader.progress-1) / m_requestCount;
		}else{
			if (m_lock.isLocked) return;
			if(m_bundleRequest.Count>0){
				var bundleInfo	= m_bundleRequest[0];
				if(!AssetBundleLoader.IsCached(bundleInfo.data)){
					// The loader for an uncached bundle is created only in this command's
					// callback; until then m_lock makes Update return early, so no second request
					// starts.
					m_lock += ApiCommand.SetDownloadLog(this.gameObject, bundleInfo.data.name, bundleInfo.data.version, (r,e)=>
					{
						CreateBundleLoader(bundleInfo);
					}).hideIndicator();
				}else{
					CreateBundleLoader(bundleInfo);
				}
			}else{
				// Reaching an empty queue while a batch is running marks it SUCCESS and disables
				// Update.
				if(m_loader == null && !m_isDone){
					m_resultCode	= AssetBundleLoader.ResultCode.SUCCESS;
					enabled			= false;
					m_isDone		= true;
				}
			}
		}
	}

	/// <summary>
	/// On success the request leaves the queue and the bundle is stored unless that name is already
	/// present. Any other result is recorded and stops Update, leaving the remaining requests
	/// queued. The callback runs in both cases. m_loadingCount rises when a loader is created, not
	/// when it finishes.
	/// </summary>
	void CreateBundleLoader(BundleInfo bundleInfo)
	{
		//AssetBundleイコール実体
		m_loader = AssetBundleLoader.Create(this.gameObject, bundleInfo.data, (result,ab)=>
		{
			if(result == AssetBundleLoader.ResultCode.SUCCESS){
				m_bundleRequest.Remove(bundleInfo);
				if(!m_assetBundles.ContainsKey(bundleInfo.data.name)){
					m_assetBundles.Add(bundleInfo.data.name, ab);
				}
			}else{
				m_resultCode	= result;
				enabled			= false;
				m_isDone		= true;
			}
			if(bundleInfo.callback!=null) bundleInfo.callback.Invoke(bundleInfo.data, result, ab);
		});

		++m_loadingCount;
	}

	/// <summary>
	/// Pause maps onto enabled; setting it is ignored once loading is done, so unpausing cannot
	/// restart Update on an idle manager.
	/// </summary>
	public bool pause
	{
		get{
			return !enabled;
		}
		set{
			if(!m_isDone){
				enabled = !value;
			}
		}
	}

	public float RequestCachingProgress { get; private set; }
    
    /// <summary>
    /// Looks in the object cache by key, then in every loaded bundle.
    /// </summary>
    public bool Contains(string fname)
	{
		if (m_resourceCache.ContainsKey(fname)){
			return true;
		}
		foreach (var bundle in m_assetBundles) {
			if( bundle.Value.Contains( fname )) {
				return true;
			}
		}
		return false;
	}

	struct LoadRequest
	{
		public LoadRequest(string path, System.Action<Object> callback=null, System.Type typeInstance=null, bool isCached=false )
		{
			this.path			= path;
			this.callback		= callback;
			this.typeInstance	= typeInstance;
			this.isCached		= false;
		}
		public string				path;
		public System.Action<Object>	callback;
		public System.Type			typeInstance;
		public bool					isCached;
	}
	List<LoadRequest>	m_requestQueue = new List<LoadRequest>();

	/// <summary>
	/// CoLoad starts only when this request is the first in the queue. A request added while CoLoad
	/// runs, for example from a callback, is picked up by its loop. LoadEntry only queues, and
	/// LoadBegin then starts one CoLoad for the whole batch.
	/// </summary>
	public void Load( string path, System.Action<Object> callback=null, System.Type typeInstance=null, bool isCached=false)
	{
		m_requestQueue.Add(new LoadRequest(path,callback,typeInstance,isCached));
		if(m_requestQueue.Count == 1) {
			StartCoroutine("CoLoad");
		}
	}

	public void LoadEntry( string path, System.Action<Object> callback=null, System.Type typeInstance=null, bool isCached=false)
	{
		m_requestQueue.Add(new LoadRequest(path,callback,typeInstance,isCached));
	}
	public void LoadBegin()
	{
		if(m_requestQueue.Count!=0) StartCoroutine("CoLoad");
	}

	/// <summary>
	/// There is no yield inside the loop, so the whole queue is handled within the StartCoroutine
	/// call. Each name is looked up in the cache, then the first bundle that yields a non-null
	/// object, then Resources with the full path. On a miss the callback gets null after a warning.
	/// </summary>
	IEnumerator CoLoad()
	{
		while(m_requestQueue.Count > 0){
			var request =  m_requestQueue[0];

			Object resource = null;

			var fname = Path.GetFileName(request.path);
			if (!m_resourceCache.TryGetValue(fname, out resource) ){
				// AssetBundle から取り出してみます
				foreach (var assetBundle in m_assetBundles.Values) {
					if( assetBundle.Contains(fname) ) {
						resource = request.typeInstance!=null ? assetBundle.Load(fname,request.typeInstance) : assetBundle.Load(fname);
						if( resource != null ) break;
					}
				}
				// Unity リソースでも読み込んでみます
				if (resource == null) {
					resource = request.typeInstance!=null ? Resources.Load(request.path,request.typeInstance) : Resources.Load(request.path);
				}
				if( resource == null ) {
					Debug.LogWarning("Resources not found["+request.path+"]" );
				} else if (request.isCached) {
					m_resourceCache.Add(fname,resource);
				}
			}

			if(request.callback!=null)request.callback(resource);
			
			// Removing by value takes the first entry with equal fields, which is the index 0
			// entry just handled.
			m_requestQueue.Remove(request);
		}

		yield break;
	}

	/// <summary>
	/// Checks only the cache and Resources, not bundles; a miss returns null, while an object of
	/// another type makes the cast throw.
	/// </summary>
	public T LoadSync<T>(string path) where T : UnityEngine.Object
	{
		UnityEngine.Object resource;
		var fname = Path.GetFileName(path);
		if (!m_resourceCache.TryGetValue(fname, out resource) ){
			resource = Resources.Load(path);
			if (resource == null) Debug.LogWarning(path+" not found" );
		}
		return (T)resource;
	}

	public void CleanCache()
	{
		StartCoroutine("ResourceCacheClear");
	}


	/// <summary>
	/// Waits for any running bundle batch to finish before emptying the cache; SceneManager yields
	/// on this during a scene change.
	/// </summary>
	public IEnumerator ResourceCacheClear()
	{
		while( isBusy ) yield return null;
		
		m_resourceCache.Clear();
	}

	public void UnloadUnusedAssets()
	{
		StartCoroutine(yUnloadUnusedAssets());
	}
	IEnumerator yUnloadUnusedAssets()
	{
		yield return Resources.UnloadUnusedAssets();
	}

	public bool isCached(string path)
	{
		var fname = Path.GetFileName(path);
		return m_resourceCache!=null && m_resourceCache.ContainsKey(fname);
	}
	
	public void InspectRequest(System.Action<string> func)
	{
		if(m_bundleRequest==null) {
			return;
		}
		
		foreach (var request in m_bundleRequest) {
			// One line per queued bundle, as name,version,crc.
			func(string.Format("{0},{1},{2}", request.data.name, request.data.version, request.data.crc));
		}
	}

	public void InspectAssetBundle(System.Action<string> func)
	{
		if(m_assetBundles==null) {
			return;
		}
		foreach (var bundle in m_assetBundles) {
			func(string.Format("{0}", bundle.Key));
		}
	}

	public void InspectCache(System.Action<string> func)
	{
		if(m_resourceCache==null) {
			return;
		}
		
		foreach (var cache in m_resourceCache) {
			func(cache.Key);
		}
	}
}

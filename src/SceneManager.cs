/*
 * Switches scenes, each held as a root GameObject, and keeps a back stack and a cache of
 * deactivated scene roots. Load may redirect to the Download scene when the data version differs
 * or bundles need downloading, and it lets TutorialManager swap the name before starting
 * LoadConcrete. LoadConcrete destroys stray root objects and waits for ResourceManager. It may
 * clear caches, then reactivates the same scene, revives a cached root, or loads the level
 * additively. The new scene's SceneRoot then calls SetCurrentScene, which caches or destroys the
 * previous root. m_isLoading blocks Load and BackScene until LoadConcrete ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
    static SceneManager m_instance;
    static GameObject m_sceneObj;
    /// <summary>
    /// Deactivated roots of scenes in sceneListOfCached, keyed by scene name; a root leaves this
    /// cache when it is revived.
    /// </summary>
    static Dictionary<string, GameObject> m_sceneCache = new Dictionary<string, GameObject>(); // Scene is GameObject.

    static bool m_isLoading;

    [HideInInspector]
    public List<string> sceneListOfCached;
    [HideInInspector]
    public List<string> sceneListOfClearCache;
    /// <summary>
    /// Entering one of these scenes pushes the scene being left onto m_stack; entering any other
    /// scene empties the stack.
    /// </summary>
    [HideInInspector]
    public List<string> stackedScenes;
    
    Stack<string> m_stack = new Stack<string>();
    bool m_isBackLoad;

    const string kDownloadScene = "Download";
    static string m_tmpNextSceneName;           //  次のnextSceneNameが確定するまでのtmp.
    static string m_nextSceneName;
    /// <summary>
    /// Set when Load redirects to the Download scene. m_nextSceneName then keeps the requested
    /// scene after the load, so nextSceneName still reports it. Example: "Shop" with a version
    /// mismatch loads "Download", and nextSceneName stays "Shop".
    /// </summary>
    static bool m_snatchScene;
    
	public static event System.Action cleanCacheCallback;

    void Awake()
    {
        if( m_instance ) {
            Debug.LogWarning( "SceneManager already exists." );
            Destroy(this.gameObject);
            return;
        }

        m_tmpNextSceneName = string.Empty;
        m_instance = this;
    }

    void OnDestroy()
    {
        if(m_instance == this) {
            m_instance = null;
        }
		cleanCacheCallback = null;
    }

    public static void Load( string nextSceneName )
    {
        if(m_isLoading) {
            Debug.LogWarning( "Now Loading Any Scene " );
            return;
        }

        m_tmpNextSceneName = nextSceneName;
        // Requesting the scene already shown sends BackEventNotice.NoticeAll instead of loading
        // anything.
        if(nextSceneName == currentSceneName) {
            BackEventNotice.NoticeAll();
            m_tmpNextSceneName = string.Empty;
            return;
        }

        m_snatchScene = false;
        m_nextSceneName = nextSceneName;

        // バージョンが違っていたらとりあえずダウンロードシーンに飛ばす.
        bool needDownLoad = ResourceManager.clientDataVersion != GameManager.serverDataVersion
                            || ResourceManager.Instance.hasDownloadRequest;
        if( needDownLoad && currentSceneName != kDownloadScene ) {
            nextSceneName = kDownloadScene;
            m_snatchScene = true;
        }

        nextSceneName = TutorialManager.CheckAndSwapSceneName(nextSceneName);

        m_tmpNextSceneName = nextSceneName;

        Debug.Log("<color=yellow>nextSceneName = " + nextSceneName + "</color>");

        m_instance.StopAllCoroutines();
        m_instance.StartCoroutine(m_instance.LoadConcrete(nextSceneName));
    }

    IEnumerator LoadConcrete(string nextSceneName)
    {
        m_isLoading = true;
        TransitionManager.Inst.isLock = true;

        var isSame = m_sceneObj && m_sceneObj.name == nextSceneName;
        var isBack = m_isBackLoad;

        // The requested name is cleared when it is the scene being loaded; it survives only a
        // redirect.
        if( m_nextSceneName == nextSceneName ) {
            m_nextSceneName = string.Empty;
        }

        ScreenTransitionBlur.Start(null);

        //  現在シーンより上位にあるGameObjectを破棄する
        {
            // Destroys every root object not tagged DontDestroyOnLoad and without a SceneRoot, so
            // the current and cached scene roots survive.
            Object[] allObjects = GameObject.FindObjectsOfType(typeof(GameObject));
            foreach( Object itr in allObjects ) {
                if(itr == null) {
                    continue;
                }

                //  消すもの
                {
                    GameObject go = itr as GameObject;
                    if( go ) {
                        if( go.transform.parent == null
                        && go.tag != "DontDestroyOnLoad"
                        && go.GetComponent(typeof(SceneRoot)) == null ) {
                            Destroy(go);
                        }
                    }
                }
            }
        }

        if( ResourceManager.Exists() ) {
            yield return ResourceManager.Instance.ResourceCacheClear();
        }

        //  GameObject clean up and push stack.
        if(m_sceneObj) {
            SceneObject.DestroyAll(m_sceneObj.gameObject);
        }

        //  挿入済みシーンの場合
        if( stackedScenes.Contains(nextSceneName) && m_sceneObj ) {
            //  シーンスタックを積む
            if( currentSceneName != kDownloadScene && !isBack ) {
                m_stack.Push(m_sceneObj.name);
            }
        } else {
            //  スタックを空にする.
            m_stack.Clear();
        }

        //  キャッシュの破棄(Resourcesディレクトリ以下を対象)
        if( sceneListOfClearCache.Contains(nextSceneName) ) {
			if( cleanCacheCallback != null ) cleanCacheCallback();
            ClearSceneCache();
            Destroy(m_sceneObj);
            m_sceneObj = null;

            PrefabCache.ClearCache();

            System.GC.Collect();
			
            yield return Resources.UnloadUnusedAssets();
        }

        while(ScreenTransitionBlur.isTransition) {
            yield return null;
        }

        //  同じシーンをロード
        if( m_sceneObj && isSame ) {
            // Toggling the root reruns OnDisable and OnEnable in its children instead of reloading
            // the level.
            m_sceneObj.SetActive(false);
            m_sceneObj.SetActive(true);
        }
        else {
            //  Cached GameObject
            GameObject sceneObj;
            if(m_sceneCache.TryGetValue(nextSceneName, out sceneObj)) {
                m_sceneCache.Remove(nextSceneName);
                sceneObj.SetActive(true);

                SetCurrentScene(sceneObj);
            }
            else {
                // The loaded level's SceneRoot.Awake calls SetCurrentScene, which replaces
                // m_sceneObj.
                yield return Application.LoadLevelAdditiveAsync(nextSceneName);
            }
        }

        yield return Resources.UnloadUnusedAssets();
        Shader.WarmupAllShaders();

        if(m_snatchScene == false) {
            m_nextSceneName = string.Empty;
        }

        m_tmpNextSceneName = string.Empty;
        TransitionManager.Inst.isLock = false;
        m_isLoading = false;
    }

    public static void BackScene()
    {
        if(m_isLoading) {
            Debug.LogWarning( "Now Loading Any Scene " );
            return;
        }

        // A load started from here does not push the scene being left.
        if(m_instance.m_stack.Count>0) {
            // LoadConcrete copies this flag on its first step, which StartCoroutine runs before
            // returning, so it is already captured when reset below.
            m_instance.m_isBackLoad = true;
            Load(m_instance.m_stack.Pop());
            m_instance.m_isBackLoad = false;
        }
    }
    
    public void InspectStack(System.Action<string> func)
    {
        foreach (var stackName in m_stack) {
            func(stackName);
        }
    }
    
    public static string currentSceneName
    {
        get {
            return m_sceneObj ? m_sceneObj.name : string.Empty;
        }
    }

    public static string nextSceneName
    {
        get {
            return string.IsNullOrEmpty(m_nextSceneName) ? m_tmpNextSceneName : m_nextSceneName;
        }
    }

    public static void SetCurrentScene( GameObject sceneObj )
    {
        // The old root is cached only if its scene is in sceneListOfCached and the new scene is
        // not in sceneListOfClearCache. Otherwise its cameras are disabled at once, because
        // Destroy takes effect only after the current frame's update.
        if( m_sceneObj && m_sceneObj != sceneObj ) {
            //  Global Resource
            if( m_instance.sceneListOfCached.Contains(m_sceneObj.name)
            &&  !m_instance.sceneListOfClearCache.Contains(sceneObj.name) ) {
                m_sceneObj.SetActive(false);
                m_sceneCache[m_sceneObj.name] = m_sceneObj;
            }
            //  Local Resource
            else {
                Camera[] cams = m_sceneObj.GetComponentsInChildren<Camera>();
                foreach(var cam in cams) {
                    cam.enabled = false;
                }
                Destroy(m_sceneObj);
            }
        }
        m_sceneObj = sceneObj;
    }

    public static void ClearSceneCache()
    {
        foreach(var sceneObj in m_sceneCache.Values) {
            Destroy(sceneObj);
        }
        m_sceneCache.Clear();
    }

    public static void Inspect( System.Action<string> func )
    {
        foreach(var name in m_sceneCache.Keys) {
            func(name);
        }
    }

    public static GameObject sceneObject
    {
        get {
            return m_sceneObj;
        }
    }

    public static bool isLoading
    {
        get {
            return m_isLoading;
        }
    }
}

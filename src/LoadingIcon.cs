/*
 * Shows a loading icon while any registered request object is alive. Add creates the single
 * instance on demand and records the object. Every LateUpdate drops entries that compare equal to
 * null, as destroyed Unity objects do, and destroys the icon once none remain, so a later Add
 * builds a fresh one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadingIcon : MonoBehaviour
{
    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private UIFilter m_filter;

    private List<UnityEngine.Object> m_request = new List<UnityEngine.Object>();
    private bool m_dispProgress;
    private static LoadingIcon s_instance;

    public static void Add(UnityEngine.Object request)
    {
        if(s_instance == null)
        {
            s_instance = PrefabCache.Instantiate<LoadingIcon>("UI/Prefabs/LoadingIcon");
        }
        s_instance.m_request.Add(request);
    }

    public static void Remove(UnityEngine.Object request)
    {
        if(s_instance != null)
        {
            s_instance.m_request.Remove(request);
        }
    }

    public static bool isLoading
    {
        // Uses Unity's object-to-bool conversion, so this is false once the instance has been
        // destroyed.
        get{ return s_instance; }
    }

    private void Start()
    {
        m_layout.Load(m_layout.lwfName, false);
        m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        m_layout.lwf.rootMovie.GotoAndStop(m_dispProgress ? "visible" : "invisible");
        m_layout.SetText("txt_subhead", string.Empty);
        m_layout.SetText("txt_load_announce", string.Empty);
    }

    private void OnEnable()
    {
        // Decided once per enable: progress is shown only while the ResourceManager exists, has a
        // download request and caching is below 1.
        m_dispProgress = SingletonMonoBehaviour<ResourceManager>.Instance
            && SingletonMonoBehaviour<ResourceManager>.Instance.hasDownloadRequest
            && SingletonMonoBehaviour<ResourceManager>.Instance.RequestCachingProgress < 1f;
    }

    private void OnDisable()
    {
        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        // プログレス表示.
        if (m_dispProgress)
        {
            // A progress of 0.456 rounds to 46 and is right-aligned in three characters.
            string progress = string.Format("Loading... {0,3}%", Mathf.RoundToInt(SingletonMonoBehaviour<ResourceManager>.Instance.RequestCachingProgress * 100f)); 
            m_layout.SetText("txt_load_announce", progress);
        }

        m_request.RemoveAll(i => i == null);

        if(m_request.Count == 0)
        {
            Destroy(gameObject);
        }
    }
}

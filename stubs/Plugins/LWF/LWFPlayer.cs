// Stand-in for LWFPlayer of the LWF library (the MonoBehaviour that loads one LWF and plays it by itself,
// with frame caching). The .lwf data is missing art: any path loads an empty movie that plays on.
using System;
using UnityEngine;
using LWF;

public class LWFPlayer : MonoBehaviour
{
	[NonSerialized] public LWF.LWF lwf;
	bool m_autoPlay;
	Action<LWFPlayer> m_destroyCallback;

	public virtual bool Load(string path, string texturePrefix = "", string fontPrefix = "",
		float zOffset = 0, float zRate = 1, int renderQueueOffset = 0, int cachingFrames = 0,
		Camera camera = null, bool autoPlay = true,
		bool useAdditionalColor = false,
		Func<Data, bool> lwfDataCallback = null,
		Action<LWFPlayer> lwfLoadCallback = null,
		Action<LWFPlayer> lwfDestroyCallback = null,
		Func<string, byte[]> lwfDataLoader = null,
		Func<string, Texture2D> textureLoader = null,
		Action<Texture2D> textureUnloader = null)
	{
		DestroyLWF();
		var data = new Data();
		if (lwfDataCallback != null && !lwfDataCallback(data)) return false;
		lwf = new LWF.LWF(this, data);
		m_autoPlay = autoPlay;
		m_destroyCallback = lwfDestroyCallback;
		if (lwfLoadCallback != null) lwfLoadCallback(this);
		return true;
	}

	void Update()
	{
		if (m_autoPlay && lwf != null) lwf.Exec(Time.deltaTime);
	}

	void OnDestroy()
	{
		DestroyLWF();
	}

	void DestroyLWF()
	{
		if (lwf == null) return;
		lwf.Destroy();
		if (m_destroyCallback != null) m_destroyCallback(this);
		m_destroyCallback = null;
		lwf = null;
	}
}

/*
 * Option settings kept in PlayerPrefs under fixed keys. Load reads each value, defaulting volumes
 * to 100 and graphics to the HIGH level parameter, and pushes the volumes to SoundManager. Save
 * writes the fields back without touching sound. Being a struct, calling Load on a copy fills only
 * that copy.
 */
using UnityEngine;

/// <summary>
/// オプション設定 (Work.option). PlayerPrefs に保存する.
/// </summary>
public struct OptionData
{
	private const string kBgmKey = "Option.bgmVolume";
	private const string kSeKey = "Option.seVolume";
	private const string kGraphicKey = "Option.graphicLevel";

	public int bgmVolume;		// BGM音量 (%)
	public int seVolume;		// SE音量 (%)
	public int graphicLevel;	// 描画レベル (DRAW_LEVEL.GetDrawLevelParam)

	/// <summary>
	/// 読み込んで音量をサウンドに反映する.
	/// </summary>
	public void Load()
	{
		bgmVolume = PlayerPrefs.GetInt(kBgmKey, 100);
		seVolume = PlayerPrefs.GetInt(kSeKey, 100);
		graphicLevel = PlayerPrefs.GetInt(kGraphicKey, DRAW_LEVEL.GetDrawLevelParam(DrawLevel.HIGH));
		// Load needs a SoundManager in the scene, since Instance is dereferenced here.
		SoundManager.Instance.Bgm.Volume = bgmVolume;
		SoundManager.Instance.Se.Volume = seVolume;
	}

	public void Save()
	{
		PlayerPrefs.SetInt(kBgmKey, bgmVolume);
		PlayerPrefs.SetInt(kSeKey, seVolume);
		PlayerPrefs.SetInt(kGraphicKey, graphicLevel);
	}
}

using UnityEngine;

/// <summary>
/// FOX分析コンバージョンデータクラス
/// </summary>
[System.Serializable]
public class ConversionData
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="url">コンバージョンURL</param>
	public ConversionData(string url)
	{
		// Stored in the serialized private field, so Unity saves it; Url only wraps it.
		this.url = url;
	}

	/// <summary>
	/// コンバージョンURL
	/// </summary>
	public string Url {
		get { return url; }
		set { url = value; }
	}

	// コンバージョンURL
	[SerializeField] private string url;
}

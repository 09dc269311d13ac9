using System.Collections.Generic;

/// <summary>
/// サーバから受け取ったアセットバンドルの一覧 (Work.bundleInfo). バンドル名で引く.
/// 応答 data_list は一件ずつのオブジェクトの配列: [{ "name", "version", "crc", "size", "id" }, ...]
/// (id は省略するとバンドル名と同じ)
/// </summary>
public class AssetBundleInfo
{
	public class BundleData
	{
		public string name;		// バンドル名(ファイル名)
		public int version;
		public uint crc;
		public int size;
		public string id;		// 読み込み後の振り分けに使う種類
	}

	private Dictionary<string, BundleData> m_data = new Dictionary<string, BundleData>();

	/// 無い名前は例外になる
	public BundleData this[string name]
	{
		get { return m_data[name]; }
	}

	public int Count
	{
		get { return m_data.Count; }
	}

	/// data_list の一件を取り込む
	public void Import(CommandResult result)
	{
		var data = new BundleData();
		data.name = result.GetString("name", string.Empty);
		data.version = result.GetInt("version");
		data.crc = (uint)result.GetLong("crc");
		data.size = result.GetInt("size");
		data.id = result.GetString("id", data.name);
		if (!string.IsNullOrEmpty(data.name))
			m_data[data.name] = data;
	}
}

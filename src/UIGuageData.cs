using UnityEngine;

/// <summary>
/// ゲージ情報
/// </summary>
public class UIGuageData : ScriptableObject {
	/// <summary>
	/// テクスチャ情報
	/// </summary>
	[System.Serializable]
	public class TextureInfo {
		/// <summary>テクスチャGUID</summary>
		public string GUID;

		/// <summary>テクスチャX座標オフセット</summary>
		public float offsetX;

		/// <summary>テクスチャY座標オフセット</summary>
		public float offsetY;

		/// <summary>
		/// テクスチャの有無を取得します
		/// </summary>
		public bool isEmpty { get { return string.IsNullOrEmpty(GUID); } }
	}

	/// <summary>ゲージ本体</summary>
	public TextureInfo main = null;

	/// <summary>減算ゲージ</summary>
	public TextureInfo damage = null;

	/// <summary>ゲージ枠</summary>
	public TextureInfo bg = null;

	/// <summary>
	/// ゲージ値の変化に合わせてフラッシュさせる
	/// </summary>
	public bool flash;

	/// <summary>ゲージ情報があるアトラス</summary>
	public UIAtlasData atlas;

	/// <summary>
	/// メインゲージの配置マップの取得
	/// </summary>
	public UIAtlasData.Placement mapMain { get { return atlas.Get(main.GUID); } }

	/// <summary>
	/// 減算ゲージの配置マップの取得
	/// </summary>
	public UIAtlasData.Placement mapDamage { get { return atlas.Get(damage.GUID); } }

	/// <summary>
	/// ゲージ枠の配置マップの取得
	/// </summary>
	public UIAtlasData.Placement mapBg { get { return atlas.Get(bg.GUID); } }
}

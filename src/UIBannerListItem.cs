/*
 * Banner row. Init loads its layout, sizes the row from it, routes the banner button to the
 * owner's callback with this item, and sets the texture from the banner asset bundle.
 */
using System;
using UnityEngine;

/// <summary>
/// ホームのバナー1つ. タップで持ち主に知らせる (リンクを開くのは持ち主).
/// </summary>
public class UIBannerListItem : UIListItem
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] Renderer m_image;

	BannerData m_data;

	public BannerData data { get { return m_data; } }

	public void Init(BannerData data, UIControl control, Action<UIBannerListItem> hitCallback)
	{
		m_data = data;

		m_layout.Load(m_layout.lwfName, false);
		m_layout.control = control;
		m_layout.interactiveInView = true;
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		// A null callback makes the tap do nothing.
		m_layout.AddButtonReleaseHandler("in_hit_btn_banner", () => { if (hitCallback != null) hitCallback(this); });

		// 画像は Banner バンドルの中の image の名前
		var bundle = SingletonMonoBehaviour<ResourceManager>.Instance.GetBundle(Work.bannerBundleName);
		// A missing bundle or an empty image name leaves the material's texture as it is.
		if (bundle != null && !string.IsNullOrEmpty(data.image))
		{
			m_image.material.mainTexture = bundle.Load(data.image, typeof(Texture2D)) as Texture2D;
		}
	}
}

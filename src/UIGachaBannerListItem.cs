/*
 * Creates an active list item showing a banner image loaded by name from the banner bundle; with
 * no bundle or an empty name, the material keeps its current texture.
 */
using UnityEngine;

/// <summary>
/// 画像だけのバナー1つ (招待画面など).
/// </summary>
public class UIGachaBannerListItem : UIListItem
{
	[SerializeField] Renderer m_image;

	/// <summary>
	/// image は Banner バンドルの中の画像の名前
	/// </summary>
	public static UIGachaBannerListItem Create(GameObject prefab, string image)
	{
		var item = Utility.Instantiate<UIGachaBannerListItem>(prefab);
		item.gameObject.SetActive(true);
		var bundle = SingletonMonoBehaviour<ResourceManager>.Instance.GetBundle(Work.bannerBundleName);
		if (bundle != null && !string.IsNullOrEmpty(image))
		{
			item.m_image.material.mainTexture = bundle.Load(image, typeof(Texture2D)) as Texture2D;
		}
		return item;
	}
}

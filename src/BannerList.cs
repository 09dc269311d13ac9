using System.Collections.Generic;

/// <summary>
/// バナー一覧 (banner_list [{category, image, link}]).
/// </summary>
public class BannerList
{
	private List<BannerData> m_list = new List<BannerData>();

	public void Import(CommandResult[] param)
	{
		m_list.Clear();
		foreach (CommandResult i in param) {
			m_list.Add(new BannerData(i));
		}
	}

	/// <summary>
	/// 種類 (BannerCategory / BannerData.Category) のバナー
	/// </summary>
	public List<BannerData> GetCategoryList(int category)
	{
		return m_list.FindAll(i => i.category == category);
	}
}

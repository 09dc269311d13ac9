/// <summary>
/// バナー (banner_list の要素 {category, image, link}).
/// </summary>
public class BannerData
{
	/// <summary>
	/// バナーの種類. 値は CSDEF.BANNER の BANNER_TYPE_*.
	/// </summary>
	public static class Category
	{
		public const int INVITE = CSDEF.BANNER.BANNER_TYPE_INVITE;
	}

	public int category;
	public string image;		// 画像名 (Banner バンドル内)
	public string link;			// タップ時に開くリンク

	public BannerData(CommandResult param)
	{
		category = param.GetInt("category");
		image = param.GetString("image", string.Empty);
		link = param.GetString("link", string.Empty);
	}
}

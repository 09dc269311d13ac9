/// <summary>
/// バナーの種類 (BannerData.category). 値は CSDEF.BANNER の BANNER_TYPE_*.
/// </summary>
public static class BannerCategory
{
	public const int Home = CSDEF.BANNER.BANNER_TYPE_HOME;
}

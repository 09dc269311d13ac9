/// <summary>
/// 描画レベル (OptionData.graphicLevel) の値. 大きいほど多く描く。NOTING はどの設定でも描かない。
/// </summary>
public static class DRAW_LEVEL
{
	public static int GetDrawLevelParam(DrawLevel level)
	{
		return (int)level;
	}
}

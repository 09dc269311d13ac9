/// <summary>
/// Region of a packed texture sheet (pixels) that an SsSprite bank samples; AvatarBase lists one
/// per AvatarContext.TextureType.
/// </summary>
public class SsTexData
{
	public int x;
	public int y;
	public int w;
	public int h;

	public SsTexData(int x, int y, int w, int h)
	{
		this.x = x;
		this.y = y;
		this.w = w;
		this.h = h;
	}
}

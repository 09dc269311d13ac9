/// <summary>
/// SpriteManagerコンテキスト: what SpriteManager builds a Sprite from, a name and the animation
/// of each bank (an effect uses bank 0 only; an avatar body 0, face 1, head 2, arms 3).
/// </summary>
public class SsSpriteContext
{
	public struct Anim
	{
		public string name;
	}

	public string name;
	public Anim[] anim = new Anim[4];
	/// <summary>
	/// Base (skeleton) animation shared by the banks; empty for effects.
	/// </summary>
	public string baseAnim;
}

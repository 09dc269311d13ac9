/// <summary>
/// ビットの集まり. [i] は i ビット目.
/// </summary>
public struct BitFlag
{
	public int flags;

	public bool this[int index]
	{
		get { return (flags & (1 << index)) != 0; }
		set { flags = value ? (flags | (1 << index)) : (flags & ~(1 << index)); }
	}
}

/// <summary>
/// 複数の非同期処理の終了待ち. Ref で数を増やし、終わったものが Unref で減らす.
/// </summary>
public class WaitCounter
{
	public int Count { get; private set; }

	public void Ref()
	{
		++Count;
	}

	public void Unref()
	{
		--Count;
	}
}

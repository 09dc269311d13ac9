/// <summary>
/// What happened during the current player turn; Init clears it when a turn ends.
/// </summary>
public struct battleTurnFlags
{
	public bool battleWin;
	public bool battleLose;
	public bool bossDown;
	public bool partsBreak;
	public bool vitalPointBreak;
	public bool playerTurnTimeUp;

	public void Init()
	{
		battleWin = false;
		battleLose = false;
		bossDown = false;
		partsBreak = false;
		vitalPointBreak = false;
		playerTurnTimeUp = false;
	}
}

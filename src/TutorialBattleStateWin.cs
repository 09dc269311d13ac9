/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStateWin; it behaves as that phase.
/// </summary>
public class TutorialBattleStateWin : BattleStateWin
{
}

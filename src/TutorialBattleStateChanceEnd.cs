/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStatePlayerChanceEnd; it behaves as that phase.
/// </summary>
public class TutorialBattleStateChanceEnd : BattleStatePlayerChanceEnd
{
}

/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStatePlayerWait; it behaves as that phase.
/// </summary>
public class TutorialBattleStatePlayerWait : BattleStatePlayerWait
{
}

/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStatePlayerChanceWait; it behaves as that phase.
/// </summary>
public class TutorialBattleStateChanceWait : BattleStatePlayerChanceWait
{
}

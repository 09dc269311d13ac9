/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStateBossWait; it behaves as that phase.
/// </summary>
public class TutorialBattleStateBossWait : BattleStateBossWait
{
}

/// <summary>
/// Reinforce screen used until the reinforce tutorial is over (UIEquipReinforce.Create picks it);
/// UIEquipReinforce itself sends the tutorial's reinforce command while that flag is not ended.
/// </summary>
public class UITutorialReinforce : UIEquipReinforce
{
}

/// <summary>
/// フォロー状態 (UserBase.followStatus). 値は CSDEF.FOLLOW の STATUS_*.
/// </summary>
public static class UserState
{
	public const int NONE = CSDEF.FOLLOW.STATUS_REMOVE;
	public const int FOLLOW = CSDEF.FOLLOW.STATUS_FOLLOW;
	public const int FOLLOWER = CSDEF.FOLLOW.STATUS_FOLLOWER;
	public const int FRIEND = CSDEF.FOLLOW.STATUS_FOLLOW_EACH_OTHER;
}

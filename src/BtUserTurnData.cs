/// <summary>
/// Holds one user's turn entry, with user ID, turn ID and start and end times read by key from a
/// server result; absent keys keep their prior values.
/// </summary>
public class BtUserTurnData {
	
	public const string userIDKey	= "user_id";
	public int user_id ;
	public int turn_id ;
	public int start_time;
	public int end_time ;

	public BtUserTurnData () {

	}
	// データインポート
	public void Import( CommandResult param )
	{	
		foreach (ComValue i in param)
		{
			switch (i.Key)
			{
			case userIDKey:	 	user_id = i.GetInt();	break;
			case "id":  		turn_id = i.GetInt();	break;
			case "start_time": 	start_time = i.GetInt(); break;
			case "end_time":    end_time = i.GetInt(); break;

			}
		}
	}
}

/*
 * Debug screen that lists active battle rooms from the server and shows the users joined to a
 * chosen room. RoomState waits until WebSocketManager.Instance is connected, then makes one
 * automatic GetActiveRoom call through the _updatefunc delegate, which afterwards points at a
 * no-op. Replies are stored as RoomData entries in mRoomDatas, which OnGUI draws as one button per
 * room in the Root state. Choosing a room requests its users and switches to RoomInfo, which shows
 * the names returned into that room's RoomData until Cancel returns to Root.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 部屋情報
/// </summary>
public class RoomData
{
	/// <summary>
	/// 部屋ID
	/// </summary>
	public int roomID;	
	/// <summary>
	/// 部屋作成者ユーザーID
	/// </summary>
	public int createUserID;

    /// <summary>
    /// 部屋作成者ユーザー名
    /// </summary>
    public string createUserName;

    /// <summary>
    /// 部屋に参加しているユーザー
    /// </summary>
    public List<string> JoinUserName;

	public RoomData()
	{
        // JoinUserName is created here so that callers can add to or clear it without a null
        // check.
        JoinUserName = new List<string>();
	}
}


/// <summary>
/// 部屋情報取得
/// </summary>
public class RoomState : MonoBehaviour
{

	/// <summary>
	/// Taken from WebSocketManager.Instance in Start. Update returns early until it reports
	/// connected, so no request is sent before the socket is up.
	/// </summary>
	private WebSocketManager websocket_manager;
	
	private State mState = State.Root;

    /// <summary>
    /// The room whose users are requested and displayed in the RoomInfo state.
    /// </summary>
    private int SelectRoomID = 0;

    /// <summary>
    /// 部屋情報
    /// </summary>
    private List<RoomData> mRoomDatas = new List<RoomData>();

    enum State : int
    {
        Root,
        RoomInfo,
    }


	void Start()
	{

        //WebSocketマネージャー取得
		websocket_manager = WebSocketManager.Instance;

        // The first connected Update runs _GetRoomList, which sends the room list request.
        _updatefunc = _GetRoomList;

	}


	void Update()
	{
        if( !websocket_manager.connected )
        {
            return;
        }

        if (_updatefunc != null)
        {
            _updatefunc();
        }
    }
        


    /// <summary>
    /// GUI表示
    /// </summary>
	void OnGUI()
	{
        // Every room and refresh button spans the full screen width and a tenth of the screen
        // height.
        GUILayoutOption layout_w = GUILayout.Width(Screen.width );
        GUILayoutOption layout_h = GUILayout.Height(Screen.height * 0.1f);


		// 現在の状態によって、処理を分岐させている
		switch (mState)
        {

            case State.Root:
                {
                    if (mRoomDatas.Count > 0)
                    {
                        foreach( RoomData data in mRoomDatas)
                        {
                            string text = string.Format("RoomID:{0} 作成者:{1}", data.roomID, data.createUserName);

                            if (GUILayout.Button(new GUIContent(text), layout_w, layout_h))
                            {
                                // The names are cleared before the request so that the reply
                                // replaces, rather than adds to, the names from an earlier
                                // selection of the same room.
                                data.JoinUserName.Clear();

                                SelectRoomID = data.roomID;
                                mState = State.RoomInfo;
                                
                                Dictionary<string, object> kvp = new Dictionary<string, object>();
                                kvp.Add("room_id", SelectRoomID);
                                websocket_manager.CallAsync("debug.battle.GetRoomUserById", kvp, this, OnRecieveGetRoomUserById);
                            }
                        }
                    }


                    if (GUILayout.Button(new GUIContent("更新"), layout_w, layout_h))
                    {
                        // Clearing first matters because OnRecieveGetActiveRoom appends to
                        // mRoomDatas rather than replacing it.
                        mRoomDatas.Clear();
                        
                        Dictionary<string, object> kvp = new Dictionary<string, object>();
                        websocket_manager.CallAsync("debug.battle.GetActiveRoom", kvp, this, OnRecieveGetActiveRoom);
                    }
                }
                break;


            case State.RoomInfo:

                // Rows are laid out from a quarter of the screen height downward in steps of a
                // tenth. At a height of 1000, the id box is at y 250, the names at 350 and Cancel
                // at 450.
                Rect rect = new Rect(0, Screen.height * 0.5f - Screen.height * 0.25f, Screen.width, Screen.height * 0.1f);
                GUI.Box(rect, string.Format(string.Format("RoomID:{0}", SelectRoomID)));

                rect.y += Screen.height * 0.1f;
                
                //途中参加者情報名初期化
                string txt = string.Empty;

                //途中参加者情報名
                foreach (RoomData data in mRoomDatas)
                {
                    // The names box is drawn only when the selected room is found in mRoomDatas.
                    if (data.roomID == SelectRoomID)
                    {
                        foreach( string name in data.JoinUserName)
                        {
                            txt += name + "\n"; 
                        }


                        GUI.Box(rect, txt);

                        break;   
                    }
                }

                rect.y += Screen.height * 0.1f;


                //キャンセルボタン
                if (GUI.Button(rect, "キャンセル"))
                {
                    mState = State.Root;
                }
                break;
        }        
	}


    /// <summary>
    /// 更新用関数ポインタ
    /// </summary>
    protected delegate void UpdateFunc();
    protected UpdateFunc _updatefunc;



    /// <summary>
    /// 部屋の情報取得
    /// </summary>
    private void _GetRoomList()
    {
        Debug.Log("debug.battle.GetActiveRoom");
        //送信データ
        Dictionary<string, object> kvp = new Dictionary<string, object>();
        websocket_manager.CallAsync("debug.battle.GetActiveRoom", kvp, this, OnRecieveGetActiveRoom);

        // Switching to the empty wait function keeps later frames from sending the request again.
        // After this, new lists come only from the refresh button or from the retry on failure.
        _updatefunc = _GetRoomListWait;
    }


    private void _GetRoomListWait()
    {}

    /// <summary>
    /// 部屋情報取り込み
    /// </summary>
    /// <param name="roomDatas">部屋情報</param>
    private void ImportRoomData(CommandResult[] roomDatas)
    {
        // Appends one RoomData per child; a missing id defaults to 0.
        foreach (var roomData in roomDatas)
        {
            //部屋情報
            RoomData data = new RoomData();
            data.roomID = roomData.GetInt("room_id", 0);
            data.createUserID = roomData.GetInt("create_user_id", 0);
            data.createUserName = roomData.GetString("create_user_name");

            mRoomDatas.Add(data);
        }
    }

	#region コールバック


    /// <summary>
    /// 部屋の情報を取得　レス
    /// </summary>
    void OnRecieveGetActiveRoom(CommandResult result, CommandError error)
    {
        // A null result triggers an immediate resend with no retry limit; the error object is not
        // inspected.
        if (result != null)
        {
            CommandResult[] room_datas = result.GetChildren("active_room");

            ImportRoomData(room_datas);
        }
        //失敗したらやり直し
        else
        {
            //送信データ
            Dictionary<string, object> kvp = new Dictionary<string, object>();
            websocket_manager.CallAsync("debug.battle.GetActiveRoom", kvp, this, OnRecieveGetActiveRoom);
        }
    }

    void OnRecieveGetRoomUserById(CommandResult result, CommandError error)
    {
        if (result != null)
        {
            CommandResult[] room_datas = result.GetChildren("room_user");

            foreach (RoomData data in mRoomDatas)
            {
                //合致する部屋に部屋参加者名を格納
                if (data.roomID == result.GetInt("room_id", 0))
                {
                    foreach (CommandResult user_data in room_datas)
                    {
                        data.JoinUserName.Add(user_data.GetString("name"));
                    }

                    break;
                }
            }
        }
    }
#endregion
}

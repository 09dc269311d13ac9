using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル中のチャットを同期する. 発言とスタンプはチャットのトピック "chat.{chat_id}" に WebSocket で
/// publish し、自分の分はすぐ Work.chat に載せる. ほかの人の publish は受けて Work.chat に取り込む.
/// 過去の発言 (chat.GetComments) は部屋に入った時と、抜けを見つけた時に取り直す.
/// 中身は comment_list と同じ {comment_id, pre_comment_id, user_id, name, body, stamp_id}.
/// </summary>
public class UIChatSync : MonoBehaviour
{
	string m_topic;

	void Awake()
	{
		Work.chat.changeChatID += OnChangeChatID;
		OnChangeChatID(Work.chat);
	}

	void OnDestroy()
	{
		Work.chat.changeChatID -= OnChangeChatID;
		Unsubscribe();
	}

	// The log is fetched when the room is entered and again after a gap (ChatData.needRefresh).
	void Update()
	{
		if (Work.chat.needRefresh) Work.chat.Refresh(gameObject);
	}

	void OnChangeChatID(ChatData chat)
	{
		Unsubscribe();
		if (chat.chatID != 0 && WebSocketManager.Instance != null)
		{
			m_topic = string.Format("chat.{0}", chat.chatID);
			WebSocketManager.Instance.AddSubscribeCallback(m_topic, OnReceive);
		}
	}

	void Unsubscribe()
	{
		if (m_topic != null && WebSocketManager.Instance != null)
		{
			WebSocketManager.Instance.RemoveSubscribeCallback(m_topic, OnReceive);
		}
		m_topic = null;
	}

	public void PublishMessage(string message)
	{
		if (string.IsNullOrEmpty(message)) return;
		Publish(message, 0);
	}

	public void PublishStamp(int stampID)
	{
		if (stampID == 0) return;
		Publish(string.Empty, stampID);
	}

	void Publish(string message, int stampID)
	{
		if (m_topic == null) OnChangeChatID(Work.chat);
		if (m_topic == null) return;

		// The local entry takes the ID after the newest comment, so it sorts in place at once.
		var log = new ChatLog(Work.userData.userID, Work.userData.name, Work.chat.topCommentID, message, stampID);
		Work.chat.Add(log);

		var data = new Dictionary<string, object>();
		data[ChatLog.commentIDKey] = log.commentID;
		data["pre_comment_id"] = log.prevCommentID;
		data["user_id"] = log.userID;
		data["name"] = log.username;
		data["body"] = log.message;
		data["stamp_id"] = log.stampID;
		WebSocketManager.Instance.Publish(m_topic, data);
	}

	void OnReceive(object payload)
	{
		var data = payload as IDictionary<string, object>;
		if (data == null) return;

		var comment = new CommandResult(data);
		// 自分の発言は送った時に載せてある
		if (comment.GetInt("user_id") == Work.userData.userID) return;

		Work.chat.ImportComment(comment);
	}
}

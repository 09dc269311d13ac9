// Stand-in for the WAMP v1 WebSocket client library (WampClient; WampRPC is in WampRPC.cs), over System.Net.WebSockets.ClientWebSocket
// (sub-protocol "wamp"). Messages are JSON arrays: WELCOME [0,sessionId,protocolVersion,serverIdent],
// CALL [2,callId,procURI,arg], CALLRESULT [3,callId,result], CALLERROR [4,callId,errorURI,desc,details],
// SUBSCRIBE [5,topic], UNSUBSCRIBE [6,topic], PUBLISH [7,topic,event], EVENT [8,topic,event].
// The socket is read on a worker thread; what arrives is queued and handed to the listeners (IWampListener, declared
// by the project) from this component's Update, on the frame thread. The payload given to OnCallResult/OnEvent is the
// message's result/event element as parsed JSON. A connection lost without Disconnect() is reported by
// OnConnectClosed and made again one second later (the next WELCOME follows).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class WampClient : MonoBehaviour
{
	public string WebSocketURL { get; set; }
	public bool AllowUntrustedCertificate { get; set; }

	readonly List<IWampListener> m_listeners = new List<IWampListener>();
	readonly ConcurrentQueue<Action> m_received = new ConcurrentQueue<Action>();
	readonly object m_sendLock = new object();
	volatile ClientWebSocket m_socket;		// the open connection, or null
	CancellationTokenSource m_run;			// the connection loop, from Connect to Disconnect

	public static WampClient Create(GameObject owner)
	{
		return owner.AddComponent<WampClient>();
	}

	public void AttachIWampListener(IWampListener listener)
	{
		if (!m_listeners.Contains(listener)) { m_listeners.Add(listener); }
	}

	public void DetachIWampListener(IWampListener listener)
	{
		m_listeners.Remove(listener);
	}

	public void Connect()
	{
		Disconnect();
		m_run = new CancellationTokenSource();
		var token = m_run.Token;
		var uri = new Uri(WebSocketURL);
		var untrusted = AllowUntrustedCertificate;
		Task.Run(() => Run(uri, untrusted, token));
	}

	// Closes the connection (close handshake) and stops reconnecting; nothing more is reported from it.
	public void Disconnect()
	{
		if (m_run == null) { return; }
		m_run.Cancel();
		m_run = null;
		Close(m_socket, true);
	}

	// Drops the TCP connection without a close handshake (as a lost network does).
	public void DisconnectResume()
	{
		var ws = m_socket;
		if (ws != null) { ws.Abort(); }
	}

	// Closes the connection with the close handshake, as the server would.
	public void TestDisconnect()
	{
		Close(m_socket, false);
	}

	public void Call(string callId, string procURI, object arg)
	{
		Send(new object[] { (int)WampMessageType.Call, callId, procURI, arg });
	}

	public void Subscribe(string topic)
	{
		Send(new object[] { (int)WampMessageType.Subscribe, topic });
	}

	public void Unsubscribe(string topic)
	{
		Send(new object[] { (int)WampMessageType.Unsubscribe, topic });
	}

	public void Publish(string topic, object payload)
	{
		Send(new object[] { (int)WampMessageType.Publish, topic, payload });
	}

	void Send(object[] message)
	{
		var ws = m_socket;
		if (ws == null || ws.State != WebSocketState.Open)
		{
			Debug.LogWarning("WampClient: not connected, message dropped: " + message[0] + " " + message[1]);
			return;
		}
		var bytes = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(message));
		lock (m_sendLock)
		{
			try { ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult(); }
			catch (Exception e) { Debug.LogWarning("WampClient: send failed: " + e.Message); }
		}
	}

	void Close(ClientWebSocket ws, bool abortLater)
	{
		if (ws == null || ws.State != WebSocketState.Open) { return; }
		Task.Run(() =>
		{
			try { lock (m_sendLock) { ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).GetAwaiter().GetResult(); } }
			catch (Exception) { }
		});
		// A server that never answers the close does not keep the connection.
		if (abortLater) { Task.Delay(2000).ContinueWith(_ => ws.Abort()); }
	}

	async Task Run(Uri uri, bool untrusted, CancellationToken token)
	{
		while (!token.IsCancellationRequested)
		{
			var ws = new ClientWebSocket();
			ws.Options.AddSubProtocol("wamp");
			if (untrusted) { ws.Options.RemoteCertificateValidationCallback = (s, c, ch, e) => true; }
			bool opened = false;
			try
			{
				await ws.ConnectAsync(uri, token);
				opened = true;
				m_socket = ws;
				if (token.IsCancellationRequested) { Close(ws, true); }
				var buffer = new byte[8192];
				var text = new MemoryStream();
				while (true)
				{
					var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) { break; }
					text.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) { continue; }
					var message = MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(text.ToArray())) as List<object>;
					text.SetLength(0);
					if (message != null && message.Count > 0) { Post(token, () => Dispatch(message)); }
				}
			}
			catch (Exception e)
			{
				if (!token.IsCancellationRequested) { Post(token, () => Debug.LogWarning("WampClient: " + uri + ": " + e.Message)); }
			}
			if (m_socket == ws) { m_socket = null; }
			ws.Dispose();
			if (opened) { Post(token, () => { foreach (var l in m_listeners.ToArray()) { l.OnConnectClosed(); } }); }
			try { await Task.Delay(1000, token); } catch (OperationCanceledException) { }
		}
	}

	// Queued for the frame thread; dropped once the connection loop it came from is stopped.
	void Post(CancellationToken token, Action action)
	{
		m_received.Enqueue(() => { if (!token.IsCancellationRequested) { action(); } });
	}

	void Update()
	{
		Action action;
		while (m_received.TryDequeue(out action)) { action(); }
	}

	void OnDestroy()
	{
		Disconnect();
	}

	void Dispatch(List<object> m)
	{
		var type = (WampMessageType)Convert.ToInt32(m[0]);
		foreach (var l in m_listeners.ToArray())
		{
			switch (type)
			{
			case WampMessageType.Welcome: l.OnWelcome(Text(m, 1), Convert.ToInt32(At(m, 2)), Text(m, 3)); break;
			case WampMessageType.CallResult: l.OnCallResult(Text(m, 1), At(m, 2)); break;
			case WampMessageType.CallError: l.OnCallError(Text(m, 1), Text(m, 2), Text(m, 3), Text(m, 4)); break;
			case WampMessageType.Event: l.OnEvent(Text(m, 1), At(m, 2)); break;
			}
		}
	}

	static object At(List<object> m, int i) { return i < m.Count ? m[i] : null; }

	static string Text(List<object> m, int i)
	{
		var v = At(m, i);
		return (v == null || v is string) ? (string)v : MiniJSON.Json.Serialize(v);
	}
}

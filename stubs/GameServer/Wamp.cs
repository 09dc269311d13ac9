// Game-server stand-in: the battle WebSocket, WAMP v1 on /ws (sub-protocol "wamp"). Each connection gets WELCOME
// [0,session,1,ident]; CALL [2,callId,proc,arg] is answered by CALLRESULT [3,callId,["<envelope>"]], the envelope being
// the JSON text of {"resultCode","result","gameState"} as on the HTTP side (never CALLERROR: failures are result.error
// codes); SUBSCRIBE [5,topic] / UNSUBSCRIBE [6,topic]; PUBLISH [7,topic,event] goes to the other subscribers of the topic
// as EVENT [8,topic,event] (chat.<chat_id> lines are also kept in the chat log). The rooms and the battle (Battle.cs)
// send their broadcasts as EVENTs of topic room.<room_id> carrying command_name. account.WebSocketSignIn {ssid} binds a
// connection to the player of that HTTP session; a player stays in his room across connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>One WebSocket connection.</summary>
		internal sealed class Peer
		{
			public readonly string Id = Guid.NewGuid().ToString("N");
			public readonly HashSet<string> Topics = new HashSet<string>();
			public readonly Channel<string> Out = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
			public WebSocket Socket;
			public int UserId;		// 0 until signed in
			public void Send(string text) { Out.Writer.TryWrite(text); }
		}

		readonly List<Peer> m_peers = new List<Peer>();
		readonly Dictionary<string, int> m_sessionUsers = new Dictionary<string, int>();

		/// <summary>The rooms and the battle of the WebSocket side.</summary>
		public Battle Battle { get; private set; }

		partial void MapWebSocket(WebApplication app)
		{
			Battle = new Battle(this);
			app.Map("/ws", WebSocketSession);
			// Stopping the server drops the open connections (a client would keep them open).
			app.Lifetime.ApplicationStopping.Register(() => { lock (m_peers) foreach (var p in m_peers) p.Socket.Abort(); });
		}

		/// <summary>Raised on each WAMP call (its procedure and argument) and publish ("publish " + topic, and its event) as it comes.</summary>
		public event Action<string, JsonNode> wampReceived;

		/// <summary>Test hook: a session that signs in on the WebSocket as another player of data "users" (a second client).</summary>
		public string NewSessionAs(int userId)
		{
			var ssid = NewSession();
			lock (m_sessionUsers) m_sessionUsers[ssid] = userId;
			return ssid;
		}

		readonly List<string> m_dropped = new List<string>();

		/// <summary>Test hook: the next call of that procedure is run but its CALLRESULT is lost on the way.</summary>
		public void DropReply(string proc) { lock (m_dropped) m_dropped.Add(proc); }

		/// <summary>True while a connection is signed in as this player.</summary>
		public bool Connected(int userId) { lock (m_peers) return m_peers.Any(p => p.UserId == userId); }

		/// <summary>EVENT [8,topic,payload] to every connection of these players.</summary>
		/// <summary>Publishes on a topic as another player's client would: a chat.&lt;chat_id&gt; line joins that chat's log, the subscribers get it.</summary>
		public void Publish(string topic, JsonNode payload) { Relay(null, topic, payload); }

		void Relay(Peer from, string topic, JsonNode payload)
		{
			if (topic.StartsWith("chat.") && payload is JsonObject) Battle.Chat(topic, (JsonObject)payload);
			var text = new JsonArray(8, topic, payload.DeepClone()).ToJsonString(s_json);
			lock (m_peers) foreach (var p in m_peers.Where(p => p != from && p.Topics.Contains(topic))) p.Send(text);
		}

		internal void SendEvent(IEnumerable<int> userIds, string topic, JsonObject payload)
		{
			var ids = new HashSet<int>(userIds);
			var text = new JsonArray(8, topic, payload.DeepClone()).ToJsonString(s_json);
			lock (m_peers) foreach (var p in m_peers.Where(p => ids.Contains(p.UserId))) p.Send(text);
		}

		async Task WebSocketSession(HttpContext context)
		{
			if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
			var protocol = context.WebSockets.WebSocketRequestedProtocols.Contains("wamp") ? "wamp" : null;
			using (var ws = await context.WebSockets.AcceptWebSocketAsync(protocol))
			{
				var peer = new Peer { Socket = ws };
				lock (m_peers) m_peers.Add(peer);
				var pump = Task.Run(async () =>
				{
					await foreach (var text in peer.Out.Reader.ReadAllAsync())
					{
						try { await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None); }
						catch (Exception) { return; }
					}
				});
				peer.Send(new JsonArray(0, peer.Id, 1, "GameServer stand-in").ToJsonString(s_json));
				try
				{
					var buffer = new byte[8192];
					var message = new MemoryStream();
					while (ws.State == WebSocketState.Open)
					{
						var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), context.RequestAborted);
						if (r.MessageType == WebSocketMessageType.Close) break;
						message.Write(buffer, 0, r.Count);
						if (!r.EndOfMessage) continue;
						JsonArray m = null;
						try { m = JsonNode.Parse(message.ToArray()) as JsonArray; } catch (Exception) { }
						message.SetLength(0);
						if (m != null && m.Count > 0) Receive(peer, m);
					}
				}
				catch (Exception) { }	// lost connection
				lock (m_peers) m_peers.Remove(peer);
				peer.Out.Writer.TryComplete();
				await pump;
				try { if (ws.State == WebSocketState.CloseReceived) await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None); }
				catch (Exception) { }
				if (peer.UserId != 0) Battle.Disconnected(peer.UserId);
			}
		}

		void Receive(Peer peer, JsonArray m)
		{
			switch (Store.I(m[0]))
			{
			case 2:	// CALL
				{
					var callId = Store.S(m[1]);
					var proc = m.Count > 2 ? Store.S(m[2]) : string.Empty;
					wampReceived?.Invoke(proc, m.Count > 3 ? m[3] : null);
					var env = WampCall(peer, proc, m.Count > 3 ? m[3] as JsonObject : null);
					lock (m_dropped) if (m_dropped.Remove(proc)) break;	// run, but its answer lost
					peer.Send(new JsonArray(3, callId, new JsonArray(env.ToJsonString(s_json))).ToJsonString(s_json));
				}
				break;
			case 5: lock (m_peers) peer.Topics.Add(Store.S(m[1])); break;	// SUBSCRIBE
			case 6: lock (m_peers) peer.Topics.Remove(Store.S(m[1])); break;	// UNSUBSCRIBE
			case 7:	// PUBLISH
				{
					var payload = m.Count > 2 ? m[2] : null;
					wampReceived?.Invoke("publish " + Store.S(m[1]), payload);
					if (payload != null) Relay(peer, Store.S(m[1]), payload);
				}
				break;
			}
		}

		/// <summary>The envelope of one RPC.</summary>
		JsonObject WampCall(Peer peer, string proc, JsonObject arg)
		{
			lock (m_received) m_received.Add(proc);
			var env = new JsonObject { ["resultCode"] = Success, ["result"] = new JsonObject(), ["gameState"] = new JsonObject() };
			if (proc == "account.WebSocketSignIn")
			{
				var ssid = Store.S(arg?["ssid"]);
				int userId;
				if (!HasSession(ssid)) return Fail(env, SessionError, string.Empty);
				lock (m_sessionUsers) if (!m_sessionUsers.TryGetValue(ssid, out userId)) userId = 0;
				lock (Store.Lock) peer.UserId = userId != 0 ? userId : Store.UserID;
				env["result"] = new JsonObject { ["server_time"] = Store.Time(DateTime.Now) };
				return env;
			}
			if (peer.UserId == 0) return Fail(env, SessionError, string.Empty);
			try { env["result"] = Battle.Call(peer.UserId, proc, arg ?? new JsonObject()); }
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + proc + ": " + e);
				return Fail(env, Other, e.Message);
			}
			return env;
		}

		static JsonObject Fail(JsonObject env, int code, string message)
		{
			env["resultCode"] = code;
			env["errorCode"] = "Code:" + code;
			env["errorMessage"] = message;
			return env;
		}
	}
}

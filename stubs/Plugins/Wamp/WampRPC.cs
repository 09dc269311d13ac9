// Stand-in for the WAMP v1 client library's RPC helper (WampRPC, with its delegates CallBackMethod and
// CallBackEventMethod), over the WampClient stand-in.
using System;
using System.Collections.Generic;

/// Remote procedure calls over a WampClient: each call gets its own callId; its CALLRESULT goes to onSuccess(result),
/// its CALLERROR (or a connection lost before the answer) to onError([errorURI, desc, details] or null).
/// EVENTs are kept until CallEventDelegate hands them on. Everything runs on the frame thread (WampClient.Update).
public class WampRPC : IWampListener
{
	public delegate void CallBackMethod(object payload);
	public delegate void CallBackEventMethod(string topic, object payload);

	readonly WampClient m_client;
	readonly Dictionary<string, CallBackMethod[]> m_calls = new Dictionary<string, CallBackMethod[]>();
	readonly Queue<KeyValuePair<string, object>> m_events = new Queue<KeyValuePair<string, object>>();

	public WampRPC(WampClient client)
	{
		m_client = client;
		m_client.AttachIWampListener(this);
	}

	public void CallAsync(string procURI, object arg, CallBackMethod onSuccess, CallBackMethod onError)
	{
		var callId = Guid.NewGuid().ToString();
		m_calls[callId] = new CallBackMethod[] { onSuccess, onError };
		m_client.Call(callId, procURI, arg);
	}

	public void CallEventDelegate(CallBackEventMethod method)
	{
		while (m_events.Count > 0)
		{
			var e = m_events.Dequeue();
			if (method != null) { method(e.Key, e.Value); }
		}
	}

	void Answer(string callId, int index, object payload)
	{
		CallBackMethod[] callbacks;
		if (callId == null || !m_calls.TryGetValue(callId, out callbacks)) { return; }
		m_calls.Remove(callId);
		if (callbacks[index] != null) { callbacks[index](payload); }
	}

	void IWampListener.OnWelcome(string sessionId, int protocolVersion, string serverIdent) { }
	void IWampListener.OnCallResult(string callId, object payload) { Answer(callId, 0, payload); }
	void IWampListener.OnCallError(string callId, string errorId, string errorDesc, string errorDetails) { Answer(callId, 1, new List<object> { errorId, errorDesc, errorDetails }); }
	void IWampListener.OnEvent(string topic, object payload) { m_events.Enqueue(new KeyValuePair<string, object>(topic, payload)); }

	void IWampListener.OnConnectClosed()
	{
		foreach (var callId in new List<string>(m_calls.Keys)) { Answer(callId, 1, null); }
	}
}

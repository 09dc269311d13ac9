/*
 * Owns a WAMP client as a scene singleton and drives the connection in Update as a state machine:
 * Connect, WaitConnect, SignIn after OnWelcome, WaitSignIn, then ExecCallCallback after a good
 * sign-in reply, ending in Success. Work queued with AddConnectedCallback runs once Success is
 * reached, and subscribes, unsubscribes and RPC sends all pass through that queue. Topic events
 * from the listener methods are queued under a lock and dispatched to subscribers in Update. RPCs
 * complete on RPCObject entries that Update later removes, running callbacks or raising an error
 * popup, and a closed connection sets ReConnect and queues resubscription of every current topic.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WebSocketManager : MonoBehaviour, IWampListener
{
    public delegate void CallAsyncCallback(CommandResult result, CommandError error);

    // Public Event
    public event Action connectedCallback;
    public event Action disconnectedCallback;
    public event Action<string, CommandResult> rpcCallback;

    // Static variables
    static private WebSocketManager s_instance = null;

    // Singleton instance
    static public WebSocketManager Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not registered an instance yet, and
            // returns null if none exists.
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(WebSocketManager)) as WebSocketManager;
            }
            return s_instance;
        }
    }

    // Serialize variables
    [SerializeField]
    WampClient m_wampClient = null;

    // Private variables
    private WampRPC m_wampRPC;

    // WebSocketMgr states
    private enum State
    {
        Disconnect,
        WaitDisconnect,
        Connect,
        WaitConnect,
        SignIn,
        WaitSignIn,
        ExecCallCallback,
        Success,
        Error,
        ReConnect,
    }
    /// <summary>
    /// ReConnect has no Update step; it waits for OnWelcome, which accepts it alongside
    /// WaitConnect.
    /// </summary>
    private State m_state = State.Disconnect;
    private string m_signInCallID = null;
    /// <summary>
    /// Multicast delegate of work waiting for Success; the ExecCallCallback step invokes it once
    /// and resets it to null.
    /// </summary>
    private Action m_connectedCallbacks = null;


    // Topics
    private struct Payload
    {
        public string topic;
        public object data;
        public Payload(string topic, object data)
        {
            this.topic = topic;
            this.data = data;
        }
    }
    /// <summary>
    /// Holds one combined delegate per topic; a topic has an entry only while at least one callback
    /// is registered.
    /// </summary>
    private Dictionary<string, Action<object>> m_subscribeMap = null;
    private Queue m_payloads = null;

    // RPC
    private class RPCObject
    {
        // Extra prepare for multi threading
        static private int s_magic = 0;

        private int m_magic;
        private string m_procedureID;
        private bool m_isDone;
        private CommandResult m_result;
        private CommandError m_error;
        private UnityEngine.Object m_owner;
        private CallAsyncCallback m_callback;

        public RPCObject(string procedureID, UnityEngine.Object owner, CallAsyncCallback callback)
        {
            Debug.Log("RPC Post:" + procedureID);
            // Magic numbers count up from 1 and wrap back to 1 instead of reaching int.MaxValue,
            // so they stay positive and never equal the -1 that CallAsync returns on rejection.
            if (++s_magic == int.MaxValue)
            {
                s_magic = 1;
            }
            m_procedureID = procedureID;
            m_magic = s_magic;
            m_owner = owner;
            m_callback = callback;
        }
        public void DoCallback()
        {
            // Runs when no owner was given or the owner is still alive; Unity's != null is false
            // for a destroyed object, so a destroyed owner's callback is skipped. Clearing the
            // callback afterwards makes it run once.
            if (m_isDone && (ReferenceEquals(m_owner, null) || m_owner != null) && m_callback != null)
            {
                m_callback(m_result, m_error);
                m_callback = null;
            }
        }
        public void Start()
        {
        }
        /// <summary>
        /// A cancelled RPC is marked done with no callback, so Update removes it on the next frame
        /// without calling anything.
        /// </summary>
        public void Cancel()
        {
            m_result = null;
            m_error = null;
            m_callback = null;
            m_isDone = true;
        }
        public void OnSuccess(object payload)
        {
            m_result = null;
            var res = payload as IList;   // WebSocket data is IList.
            // The reply is the first list element as a JSON string; a code other than 200 becomes
            // a CommandError, which makes Update raise the error popup.
            if (res != null && res[0] is string)
            {
                var rpc = MiniJSON.Json.Deserialize((string)res[0]) as IDictionary<string, object>;
                var result = new Garvetra.WT.WebApi.WTCommandResult(rpc);
                if ((int)result.ResultCode != 200)
                {
                    m_error = new CommandError(result);
                }
                else
                {
                    m_result = new CommandResult((IDictionary<string, object>)(result.GetResult()));
                }
            }
            else
            {
                Debug.LogWarning("RPC Result Format Error. " + (payload == null ? "null" : payload));
                m_error = new CommandError();
            }
            m_isDone = true;
        }
        public void OnError(object playload)
        {
            // Marks the RPC done without setting an error, so Update takes the non-error path and
            // runs DoCallback.
            m_result = null;
            m_isDone = true;
        }
        public string procedureID
        {
            get
            {
                return m_procedureID;
            }
        }
        public int magic
        {
            get
            {
                return m_magic;
            }
        }
        public bool isDone
        {
            get
            {
                return m_isDone;
            }
        }
        public CommandError error
        {
            get
            {
                return m_error;
            }
        }
    }
    /// <summary>
    /// Entries stay until Update sees them done, and cancelled entries count as done;
    /// WaitDisconnect waits for this list to empty.
    /// </summary>
    private List<RPCObject> m_rpcList = null;      // RPC execution list.

    // Unity event method
    private void Awake()
    {
        // singleton
        if (s_instance == null)
        {
            s_instance = this;
        }
        // A second manager removes only its own component and leaves the first as the instance.
        if (s_instance != this)
        {
            Destroy(this);
            return;
        }
        m_subscribeMap = new Dictionary<string, Action<object>>();
        m_payloads = new Queue();
        m_rpcList = new List<RPCObject>();
    }

    // Unity event method
    private void Start()
    {
        // create WampClient
        if (m_wampClient == null)
        {
            // Creates the WAMP client on this GameObject when none is serialized; the listener
            // registration and WampRPC both use it.
            m_wampClient = WampClient.Create(this.gameObject);
        }
        m_wampClient.AttachIWampListener(this);
        m_wampRPC = new WampRPC(m_wampClient);
        m_wampClient.AllowUntrustedCertificate = Config.AllowUntrustedCertificate;
    }

    // Unity event method
    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
        if (m_wampClient != null)
        {
            m_wampClient.Disconnect();
            m_wampClient.DetachIWampListener(this);
        }
    }

    /// <summary>
    /// While this popup object exists, Update leaves finished RPCs in the list; Unity's bool
    /// conversion treats a null or destroyed popup as false.
    /// </summary>
    private ErrorPopup m_errorPopup;
    private void Update()
    {
        // Connect WebSocket flow.
        switch (m_state)
        {
        case State.Connect:
            m_wampClient.WebSocketURL = Work.BaseURIWebSocket;
            m_wampClient.Connect();
            SetState(State.WaitConnect);
            break;
        case State.WaitDisconnect:
            // Wait until no RPC request.
            if (m_rpcList.Count == 0)
            {
                // The socket closes only after every RPC has finished or been cancelled.
                m_wampClient.Disconnect();
                SetState(State.Disconnect);
            }
            break;
        case State.SignIn:
            // Sign-in is retried each frame until a session ID is available.
            if (!string.IsNullOrEmpty(Work.sessionID))
            {
                SetState(State.WaitSignIn);
                var arg = new Dictionary<string, string>();
                arg["ssid"] = Work.sessionID;
                // The GUID call ID lets OnCallResult and OnCallError pick out the sign-in reply
                // among other calls.
                m_signInCallID = GenerateCallID();
                m_wampClient.Call(m_signInCallID, "account.WebSocketSignIn", arg);
            }
            break;
        case State.ExecCallCallback:
            // Success is set before the callbacks run, so a callback that queues more work through
            // AddConnectedCallback runs it at once instead of adding it to the delegate about to
            // be cleared.
            SetState(State.Success);
            if (connectedCallback != null)
            {
                connectedCallback();
            }
            if (m_connectedCallbacks != null)
            {
                m_connectedCallbacks();
                m_connectedCallbacks = null;
            }
            break;
        case State.Error:
            break;
        }

        // RPC result callback
        m_wampRPC.CallEventDelegate(new WampRPC.CallBackEventMethod(RPCCallbackAdapter));

        // Subscribed topics.
        lock (m_payloads.SyncRoot)
        {
            while (m_payloads.Count > 0)
            {
                var pl = (WebSocketPayload)m_payloads.Dequeue();
                Action<object> calb;
                if (m_subscribeMap.TryGetValue(pl.topic, out calb) && calb != null)
                {
                    calb(pl.data);
                }
            }
        }

        // RPC callback execution called from Unity's main thread.
        if (m_errorPopup == false)
        {
            // Walking backwards keeps RemoveAt from skipping entries. The first RPC with an error
            // raises a popup that is given DoCallback, and the loop stops so that at most one
            // popup is open; the remaining finished RPCs wait for later frames.
            for (int i = m_rpcList.Count - 1; i >= 0; i--)
            {
                var rpc = m_rpcList[i];
                if (rpc.isDone)
                {
                    m_rpcList.RemoveAt(i);
                    if (rpc.error != null)
                    {
                        m_errorPopup = ErrorPopup.Create(
                                rpc.error.ErrorCode,
                                rpc.error.ErrorMessage,
                                rpc.DoCallback);
                        break;
                    }
                    else
                    {
                        rpc.DoCallback();
                    }
                }
            }
        }
    }

    // set WebSocketMgr.State
    private void SetState(State state)
    {
        m_state = state;
        Debug.Log("WebSocketMgr.state:" + state); // for debug.
    }

    // Generate GUID.
    private string GenerateCallID()
    {
        return System.Guid.NewGuid().ToString();
    }

    // WAMP event method
    public void OnWelcome(string sessionID, int protocolVersion, string serverIDent)
    {
        // Websocket Connect success -> SignIn process.
        if (m_state != State.WaitConnect && m_state != State.ReConnect)
        {
            Debug.LogWarning("Unknown state:" + m_state);
            return;
        }
        SetState(State.SignIn);
    }

    // WAMP event method
    public void OnCallResult(string callID, object payload)
    {
        // SignIn process completed.
        if (m_state == State.WaitSignIn && callID == m_signInCallID)
        {
            var res = payload as IList;   // WebSocket data is IList.
            if (res != null && res[0] is string)
            {
                var rpc = MiniJSON.Json.Deserialize((string)res[0]) as IDictionary<string, object>;
                var result = new Garvetra.WT.WebApi.WTCommandResult(rpc);
                // Only an explicit non-200 code fails sign-in; a reply in any other shape still
                // moves on to ExecCallCallback.
                if ((int)result.ResultCode != 200)
                {
                    SetState(State.Error);
                    return;
                }
            }
            // Set "connected" next Update().
            SetState(State.ExecCallCallback);
        }
    }

    // WAMP event method
    public void OnCallError(string callID, string errorID, string errorDesc, string errorDetails)
    {
        // Only a sign-in call error moves the manager to Error, after which Update does
        // nothing more for connecting.
        if (m_state == State.WaitSignIn && callID == m_signInCallID)
        {
            SetState(State.Error);
        }
        Debug.LogWarning(string.Format("CallID:{0} ErrorID:{1} ErrorDesc:{2} ErrorDetails:{3}", callID, errorID, errorDesc, errorDetails));
    }

    // WAMP event method
    public void OnEvent(string topic, object payload)
    {
        // Uses the same lock that Update holds while draining, so enqueueing and dispatching never
        // interleave; subscribers are then called from Update.
        lock (m_payloads.SyncRoot)
        {
            m_payloads.Enqueue(new WebSocketPayload(topic, payload));
        }
    }

    // WAMP event method
    public void OnConnectClosed()
    {
        // Websocket Connection Closed!
        if (disconnectedCallback != null)
        {
            disconnectedCallback();
        }
        // ReConnect.
        SetState(State.ReConnect);
        // The resubscribe runs after the new session signs in and reads m_subscribeMap at that
        // time, so topics added or removed in the meantime are reflected.
        AddConnectedCallback(() =>
        {
            foreach (var topic in m_subscribeMap.Keys)
            {
                m_wampClient.Subscribe(topic);
            }
        });
    }

    // Connect WebSocket
    public void Connect()
    {
        // Only a fully disconnected manager can start a connection; Update opens it on the next
        // frame using Work.BaseURIWebSocket.
        if (m_state != State.Disconnect)
        {
            Debug.LogWarning("WebSocketManager.State is " + m_state);
            return;
        }
        SetState(State.Connect);
    }

    // Disconnect WebSocket
    public void Disconnect()
    {
        // Before Success, RPCs not yet sent sit in the connected-callback queue, so they are
        // cancelled to let WaitDisconnect drain the list; a connected manager lets them finish
        // instead.
        if (!connected && m_state != State.WaitDisconnect)
        {
            m_rpcList.ForEach((RPCObject rpc) => rpc.Cancel());
        }
        SetState(State.WaitDisconnect);
    }

    // Close only TCP socket, keep WebSocket close handshake. -> disconnectedCallback()
    public void DisconnectResume()
    {
        m_wampClient.DisconnectResume();
    }

    // Close WebSocket close handshake. -> disconnectedCallback()
    public void TestDisconnection()
    {
        m_wampClient.TestDisconnect();
    }

    // WebSocket is Connect.
    public bool connected
    {
        get { return m_state == State.Success; }
    }

    // When connected, callback called. If not connected, Wait connect.
    public void AddConnectedCallback(Action callback)
    {
        // When already connected, the callback runs at once and is not stored.
        if (connected)
        {
            callback();
        }
        else
        {
            m_connectedCallbacks += callback;
        }
    }

    // Remove connect callback
    public void RemoveConnectedCallback(Action callback)
    {
        m_connectedCallbacks -= callback;
    }

    // Attach WAMP event listerner.
    public void AttachIWampListener(IWampListener iWampListener)
    {
        if (m_wampClient == null)
        {
            return;
        }
        m_wampClient.AttachIWampListener(iWampListener);
    }

    // Detach WAMP event listerner.
    public void DetachIWampListener(IWampListener iWampListener)
    {
        if (m_wampClient == null)
        {
            return;
        }
        m_wampClient.DetachIWampListener(iWampListener);
    }

    // publish, only server side. Usually not used in client.
    public void Publish(string topic, object payload)
    {
        if (m_wampClient == null)
        {
            return;
        }
        m_wampClient.Publish(topic, payload);
    }

    // Set/Update subscription callback.
    public void AddSubscribeCallback(string topic, Action<object> callback)
    {
        Action<object> calb;
        if (m_subscribeMap.TryGetValue(topic, out calb))
        {
            // Delegates are immutable, so the combined delegate must be written back into the map.
            calb += callback;
            m_subscribeMap[topic] = calb;
        }
        else
        {
            // Only the first callback for a topic queues a server subscribe; later ones just join
            // the delegate.
            m_subscribeMap.Add(topic, callback);
            // Post subscription signal.
            AddConnectedCallback(() =>
            {
                m_wampClient.Subscribe(topic);
            });
        }
    }

    // Update/Remove subscription callback.
    public void RemoveSubscribeCallback(string topic, Action<object> callback)
    {
        Action<object> calb;
        if (m_subscribeMap.TryGetValue(topic, out calb))
        {
            calb -= callback;
            // Removing the last callback drops the entry and queues a server unsubscribe; removing
            // a callback that was never added leaves the delegate unchanged.
            if (calb == null)
            {
                m_subscribeMap.Remove(topic);

                // Post unscription signal.
                AddConnectedCallback(() =>
                {
                    m_wampClient.Unsubscribe(topic);
                });
            }
            else
            {
                m_subscribeMap[topic] = calb;
            }
        }
    }

    // RPC Callback entrypoint
    private void RPCCallbackAdapter(string topics, object payload)
    {
        var result = payload as IDictionary<string, object>;
        result["topics"] = topics; // append topics.
        if (rpcCallback != null)
        {
            rpcCallback(topics, new CommandResult(result));
        }
    }

    // RPC Request. Postpone until WebSocket is Connected.
    public int CallAsync(string procedureID, object payload, UnityEngine.Object callbackOwner = null, CallAsyncCallback callback = null)
    {
        // Enabled WebSocket request when Connected.
        if (m_state == State.WaitDisconnect || m_state == State.Disconnect)
        {
            // Requests are refused with -1 while disconnecting or disconnected; any other state,
            // including an unfinished sign-in, queues them.
            return -1;
        }

        // add version.
        if (payload != null && (payload as IDictionary<string, object>).ContainsKey("version") == false)
        {
            (payload as IDictionary<string, object>).Add("version", Config.version);
        }

        // WebSocket request queue.
        var rpc = new RPCObject(procedureID, callbackOwner, callback);
        // The RPC enters the list right away, so WaitDisconnect waits for it even before it is
        // sent.
        m_rpcList.Add(rpc);
        AddConnectedCallback(() =>
        {
            // An RPC cancelled while it waited for the connection is skipped here when its queued
            // send finally runs.
            if (m_wampRPC == null || rpc.isDone)
            {
                rpc.Cancel();
                return;
            }
            rpc.Start();
            m_wampRPC.CallAsync(
                    procedureID,
                    payload,
                    new WampRPC.CallBackMethod(rpc.OnSuccess),
                    new WampRPC.CallBackMethod(rpc.OnError)
                    );
        });

        // Tell RPC's magic
        return rpc.magic;
    }

    // Cancel RPC Request
    public void CancelCallAync(int magic)
    {
        // An unknown magic does nothing; a found RPC is only marked done here, and Update removes
        // it.
        var rpc = m_rpcList.Find((RPCObject i) => i.magic == magic);
        if (rpc != null)
        {
            rpc.Cancel();
        }
    }

    // for debug use
    public void InpspectRPC(Action<string> func)
    {
        // Reports the procedure ID of every RPC still in the list, whether sent or not.
        m_rpcList.ForEach((RPCObject rpc) => func(rpc.procedureID));
    }
}

/*
 * Subscribes one topic through the WebSocketManager singleton and hands each received payload,
 * wrapped as WebSocketPayload, to a single callback while the component is enabled. The Connect
 * coroutine waits frame by frame until the manager exists, then registers OnReceive, and m_state
 * records whether that has not started, is pending or is done. SetTopic moves the registration to
 * a new topic, and OnDestroy removes it.
 */
using UnityEngine;
using System;
using System.Collections;

public class WebSocketClient : MonoBehaviour
{
    [SerializeField]
    private string m_topic; public string topic { get { return m_topic; } }
    private enum State
    {
        Default,
        Setup,
        Success,
    }
    private State m_state;
    private Action<WebSocketPayload> m_callback;

    public static WebSocketClient Create(GameObject owner, string topic)
    {
        var client = owner.AddComponent<WebSocketClient>();
        client.m_topic = topic;
        return client;
    }

    // Unity event method
    private void Awake()
    {
        m_state = State.Default;
    }

    // Unity event method
    private void Start()
    {
        if (m_state == State.Default)
        {
            StartConnect();
        }
    }

    // Unity event method
    private void OnEnable()
    {
        // A pending Setup is restarted when re-enabled, since deactivating the GameObject stops
        // the running coroutine.
        if (m_state == State.Setup)
        {
            StartConnect();
        }
    }

    // Unity event method
    private void OnDestroy()
    {
        if (WebSocketManager.Instance)
        {
            WebSocketManager.Instance.RemoveSubscribeCallback(m_topic, OnReceive);
        }
        m_callback = null;
    }

    private void StartConnect()
    {
        // Stopping by name first keeps at most one Connect coroutine running.
        StopCoroutine("Connect");
        StartCoroutine("Connect");
    }

    private IEnumerator Connect()
    {
        m_state = State.Setup;

        while (!WebSocketManager.Instance)
        {
            yield return null;
        }
        WebSocketManager.Instance.AddSubscribeCallback(m_topic, OnReceive);
        m_state = State.Success;
    }

    private void OnReceive(object payload)
    {
        var pl = WebSocketPayload.Create(payload);
        // A disabled client stays registered but drops payloads, and a payload that fails to wrap
        // is dropped too.
        if (this.enabled && m_callback != null && pl != null)
        {
            m_callback(pl);
        }
    }

    public void SetTopic(string topic)
    {
        if (WebSocketManager.Instance)
        {
            WebSocketManager.Instance.RemoveSubscribeCallback(m_topic, OnReceive);
        }
        m_topic = topic;
        // A client still in Default leaves connecting to Start with the new topic; otherwise it
        // reconnects now if active and enabled, or later through OnEnable.
        if (m_state != State.Default)
        {
            m_state = State.Setup;
            if (gameObject.activeInHierarchy && this.enabled)
            {
                StartConnect();
            }
        }
    }

    public void SetCallback(Action<WebSocketPayload> callback)
    {
        m_callback = callback;
    }

    public void Publish(WebSocketPayload payload)
    {
        if (WebSocketManager.Instance == null)
        {
            Debug.LogWarning("WebSocketManager not exists.");
            return;
        }
        WebSocketManager.Instance.Publish(topic, payload.data);
    }
}

/// <summary>
/// The data of a topic event: WebSocketManager queues received events as these until Update hands
/// them to the topic's subscribers, and WebSocketClient gives them to its callback and publishes
/// them.
/// </summary>
public class WebSocketPayload
{
    public string topic;
    public object data;

    public WebSocketPayload(string topic, object data)
    {
        this.topic = topic;
        this.data = data;
    }

    /// <summary>
    /// Wraps event data for a WebSocketClient, whose topic is its own. Nothing (null) gives null.
    /// </summary>
    public static WebSocketPayload Create(object data)
    {
        return data == null ? null : new WebSocketPayload(null, data);
    }
}

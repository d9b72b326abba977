// Stands in for the live-chat MQTT broker: a plain MQTTnet broker on 127.0.0.1 that relays each message to the clients
// subscribed to its topic and accepts any client id and credentials. What a viewer sends to "{chat_node}_chat" is handed
// on to the room's own topic "{chat_node}", where every viewer listens.
using System.Net;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;

public static class Mqtt_Broker
{
    // Kept so the broker lives as long as the process.
    private static MqttServer Server;

    public static Task Start_Mqtt_Broker(int port)
    {
        var options = new MqttServerOptionsBuilder()
            .WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
            .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
            .WithDefaultEndpointPort(port)
            .Build();
        var server = new MqttServerFactory().CreateMqttServer(options);
        Server = server;
        server.InterceptingPublishAsync += e =>
        {
            string topic = e.ApplicationMessage.Topic;
            if (topic.EndsWith("_chat"))
            {
                var message = new MqttApplicationMessageBuilder().WithTopic(topic.Substring(0, topic.Length - "_chat".Length)).WithPayload(e.ApplicationMessage.Payload).Build();
                return server.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = "broker" });
            }
            return Task.CompletedTask;
        };
        return server.StartAsync();
    }
}

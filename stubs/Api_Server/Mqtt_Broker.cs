// Stands in for the live-chat MQTT broker: a plain MQTTnet broker on 127.0.0.1 that relays each message to the clients
// subscribed to its topic and accepts any client id and credentials.
using System.Net;
using System.Threading.Tasks;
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
        Server = new MqttServerFactory().CreateMqttServer(options);
        return Server.StartAsync();
    }
}

// Stands in for M2Mqtt's uPLibrary.Networking.M2Mqtt.MqttClient (package not served): the calls Chat_Control makes,
// handed on to the served MQTTnet client. The host may carry ":port" (the stand-in broker's port); default 1883.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

    public class MqttClient
    {
        private readonly string Host;
        private readonly int Port = 1883;
        private readonly IMqttClient Client = new MqttClientFactory().CreateMqttClient();
        private readonly List<MqttTopicFilter> Pending_Filters = new List<MqttTopicFilter>();
        private int Message_Id;

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        public MqttClient(string brokerHostName)
        {
            string[] parts = brokerHostName.Split(':');
            Host = parts[0];
            if (parts.Length > 1)
            {
                Port = int.Parse(parts[1]);
            }
            Client.ApplicationMessageReceivedAsync += e =>
            {
                MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                return Task.CompletedTask;
            };
        }

        /// Blocks until the broker answers; returns the CONNACK code (0 = accepted). Subscriptions made before are sent now.
        public byte Connect(string clientId, string username, string password)
        {
            return Task.Run(async () =>
            {
                var options = new MqttClientOptionsBuilder().WithTcpServer(Host, Port).WithClientId(clientId).WithCredentials(username, password).Build();
                var result = await Client.ConnectAsync(options).ConfigureAwait(false);
                MqttTopicFilter[] filters;
                lock (Pending_Filters)
                {
                    filters = Pending_Filters.ToArray();
                    Pending_Filters.Clear();
                }
                foreach (var filter in filters)
                {
                    await Client.SubscribeAsync(new MqttClientSubscribeOptions { TopicFilters = { filter } }).ConfigureAwait(false);
                }
                return (byte)result.ResultCode;
            }).GetAwaiter().GetResult();
        }

        /// Before Connect the topics are kept and sent on connecting.
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            // Each topic goes to MQTTnet as a SUBSCRIBE of its own; M2Mqtt's Subscribe sends all
            // the topics in one SUBSCRIBE message.
            for (int i = 0; i < topics.Length; i++)
            {
                var filter = new MqttTopicFilterBuilder().WithTopic(topics[i]).WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevels[i]).Build();
                lock (Pending_Filters)
                {
                    if (!Client.IsConnected)
                    {
                        Pending_Filters.Add(filter);
                        continue;
                    }
                }
                Client.SubscribeAsync(new MqttClientSubscribeOptions { TopicFilters = { filter } }).GetAwaiter().GetResult();
            }
            return Next_Message_Id();
        }

        /// QoS 0, not retained; sent in the background as M2Mqtt queues it.
        public ushort Publish(string topic, byte[] message)
        {
            _ = Client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(message).Build());
            return Next_Message_Id();
        }

        /// <summary>
        /// Ids come only from this local counter and not from the packets MQTTnet sends, unlike
        /// M2Mqtt, whose Subscribe and Publish return the id of the message they send.
        /// </summary>
        private ushort Next_Message_Id()
        {
            return (ushort)Interlocked.Increment(ref Message_Id);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Database.Query;
using Microsoft.AspNetCore.Builder;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using WelneNia.Models;
using Xunit;

namespace WelneNia.Tests
{
    /// <summary>
    /// The chat jobs send and receive through the Firebase and M2Mqtt stand-ins and the stand-in server's
    /// Firebase REST tree and MQTT broker, run here in-process on 127.0.0.1.
    /// </summary>
    public class Chat_Transport_Tests
    {
        /// <summary>
        /// Polls the condition every 20 ms for at most 250 rounds, about 5 seconds, and returns
        /// quietly either way, so the caller's assertions are what report a timeout.
        /// </summary>
        private static async Task Wait_Until(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++)
            {
                await Task.Delay(20);
            }
        }

        [Fact]
        public async Task Firebase_Post_And_Pin_Reach_Another_Clients_Stream()
        {
            string url = "http://127.0.0.1:" + Api_Server_Fixture.Free_Port();
            var app = WebApplication.CreateBuilder().Build();
            app.Urls.Add(url);
            app.Map_Firebase();
            await app.StartAsync();
            try
            {
                // The writer and the reader address the same node in different ways: this one uses
                // a trailing slash and separate Child calls, the reader uses one joined child
                // path.
                var room = new FirebaseClient(url + "/firebase/").Child("1/chat_master").Child("1234").Child("1TOM");
                await room.PostAsync(new MessageToSend { message = "before" }, true);
                var seen = new ConcurrentQueue<Firebase.Database.Streaming.FirebaseEvent<MessageToSend>>();
                using (new FirebaseClient(url + "/firebase").Child("1/chat_master/1234/1TOM").AsObservable<MessageToSend>().Subscribe(seen.Enqueue))
                {
                    // Waits for the event carrying the message posted before subscribing, so the
                    // later count of three is counted from this first event.
                    await Wait_Until(() => seen.Count == 1);
                    var posted = await room.PostAsync(new MessageToSend { message = "hello", pin = "0" }, true);
                    // Replacing only the pin child of the posted message is expected to raise a
                    // second event under the same key, which brings the total to three.
                    await room.Child(posted.Key).Child("pin").PutAsync("1");
                    await Wait_Until(() => seen.Count == 3);

                    Assert.StartsWith("-", posted.Key);
                    Assert.Equal(new[] { "before", "hello", "hello" }, seen.Select(e => e.Object.message));
                    Assert.Equal(new[] { null, "0", "1" }, seen.Select(e => e.Object.pin));
                    Assert.Equal(posted.Key, seen.Last().Key);
                }
            }
            finally
            {
                await app.StopAsync();
            }
        }

        [Fact]
        public async Task Mqtt_Chat_Message_Reaches_The_Room_Topic_Subscribed_Before_Connecting()
        {
            string broker = "127.0.0.1:" + Api_Server_Fixture.Free_Port();
            await Mqtt_Broker.Start_Mqtt_Broker(int.Parse(broker.Split(':')[1]));
            var sender = new MqttClient(broker);
            var receiver = new MqttClient(broker);
            var received = new TaskCompletionSource<string>();
            receiver.MqttMsgPublishReceived += (s, e) => received.TrySetResult(e.Topic + " " + Encoding.UTF8.GetString(e.Message));
            // Subscribing before Connect is the case under test, so the subscription has to take
            // effect once the receiver connects.
            receiver.Subscribe(new[] { "room" }, new[] { MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE });

            // A return value of 0 means the broker accepted the connection.
            Assert.Equal(0, receiver.Connect("2", "Student", "cst"));
            Assert.Equal(0, sender.Connect("1", "Teacher", "cst"));
            // The message is published to room_chat, and the assertion below expects it to arrive
            // with the topic room.
            sender.Publish("room_chat", Encoding.UTF8.GetBytes("{\"type\":\"text\"}"));

            // WhenAny returns whichever task finishes first, so if the 5 second delay wins, the
            // message never arrived.
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
            Assert.Equal("room {\"type\":\"text\"}", await received.Task);
        }
    }
}

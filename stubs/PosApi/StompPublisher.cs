// A stand-in for the platform's REST backend, written for this project: the pushes it sends to
// the broker, as a small STOMP 1.2 client that only sends (CONNECT, SEND, DISCONNECT).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace PosApi
{
    public static class StompPublisher
    {
        // The broker: ActiveMQ's STOMP port (stubs/broker/start.sh).
        const string BrokerHost = "127.0.0.1";
        const int BrokerPort = 61613;

        // Sends each body to /topic/<name>; a broker that is down is logged and nothing else happens.
        public static void Publish(string[] topics, string body)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(BrokerHost, BrokerPort).Wait(3000))
                        throw new IOException("connect timeout");
                    var stream = client.GetStream();
                    stream.ReadTimeout = 3000;

                    Send(stream, "CONNECT\naccept-version:1.2\nhost:/\n\n");
                    Expect(stream, "CONNECTED");

                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    foreach (var topic in topics)
                    {
                        Send(stream, $"SEND\ndestination:/topic/{topic}\ncontent-type:application/json;charset=utf-8\ncontent-length:{bytes.Length}\n\n", bytes);
                        Console.WriteLine($"push /topic/{topic} {body}");
                    }

                    Send(stream, "DISCONNECT\nreceipt:bye\n\n");
                    Expect(stream, "RECEIPT");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"broker {BrokerHost}:{BrokerPort} not reached, push dropped: {ex.Message}");
            }
        }

        static void Send(Stream stream, string head, byte[] body = null)
        {
            stream.Write(Encoding.UTF8.GetBytes(head));
            if (body != null)
                stream.Write(body);
            stream.WriteByte(0);
        }

        // Reads one frame (up to its NUL) and checks its command.
        static void Expect(Stream stream, string command)
        {
            var frame = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) > 0)
                frame.WriteByte((byte)b);
            string text = Encoding.UTF8.GetString(frame.ToArray()).TrimStart('\r', '\n');
            if (!text.StartsWith(command))
                throw new IOException("broker answered " + text.Split('\n')[0]);
        }
    }
}

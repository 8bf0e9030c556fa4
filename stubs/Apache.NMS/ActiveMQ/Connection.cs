// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Apache.NMS.ActiveMQ
{
    // One TCP connection to the broker's STOMP port; a reader thread hands each MESSAGE to its consumer.
    public class Connection : IConnection
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _output;
        private readonly BufferedStream _input;
        private readonly Dictionary<string, MessageConsumer> _consumers = new Dictionary<string, MessageConsumer>();
        private int _lastId;
        private bool _closing;

        public bool IsStarted { get; private set; }

        public event ExceptionListener ExceptionListener;

        public Connection(string host, int port, string userName, string password)
        {
            _client = new TcpClient(host, port);
            _output = _client.GetStream();
            _input = new BufferedStream(_output);

            Send("CONNECT", "accept-version:1.2", "host:" + host, "login:" + userName, "passcode:" + password);
            try
            {
                string command = ReadFrame(out Dictionary<string, string> headers, out byte[] body);
                if (command != "CONNECTED")
                    throw new IOException("STOMP " + command + ": " + Encoding.UTF8.GetString(body));
            }
            catch
            {
                _client.Close();
                throw;
            }

            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        public void Start()
        {
            // This only sets the flag. The reader thread started by the constructor hands messages
            // to consumers whether or not Start was called, unlike Apache NMS, where a connection
            // delivers no messages until it is started.
            IsStarted = true;
        }

        public ISession CreateSession()
        {
            return new Session(this);
        }

        public void Close()
        {
            _closing = true;
            IsStarted = false;
            try
            {
                Send("DISCONNECT");
            }
            finally
            {
                _client.Close();
            }
        }

        public MessageConsumer Subscribe(string destination)
        {
            string id = Interlocked.Increment(ref _lastId).ToString();
            var consumer = new MessageConsumer(this, id);
            lock (_consumers)
                _consumers[id] = consumer;
            Send("SUBSCRIBE", "id:" + id, "destination:" + destination, "ack:auto");
            return consumer;
        }

        public void Unsubscribe(string id)
        {
            lock (_consumers)
                _consumers.Remove(id);
            Send("UNSUBSCRIBE", "id:" + id);
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    string command = ReadFrame(out Dictionary<string, string> headers, out byte[] body);
                    if (command == "ERROR")
                        throw new IOException("STOMP ERROR: " + Encoding.UTF8.GetString(body));
                    if (command != "MESSAGE")
                        continue;

                    MessageConsumer consumer;
                    lock (_consumers)
                        _consumers.TryGetValue(headers["subscription"], out consumer);
                    // A message for a consumer with no Listener attached yet is dropped here.
                    // Apache NMS instead keeps it queued in the consumer until a listener is set
                    // or it is received.
                    consumer?.Deliver(new TextMessage(Encoding.UTF8.GetString(body)));
                }
            }
            catch (Exception e)
            {
                IsStarted = false;
                _client.Close();
                if (!_closing)
                    ExceptionListener?.Invoke(e);
            }
        }

        private void Send(string command, params string[] headers)
        {
            string frame = command + "\n" + string.Concat(Array.ConvertAll(headers, h => h + "\n")) + "\n\0";
            byte[] bytes = Encoding.UTF8.GetBytes(frame);
            lock (_output)
                _output.Write(bytes, 0, bytes.Length);
        }

        // A frame: command line, header lines, a blank line, the body up to NUL (or content-length bytes and a NUL).
        private string ReadFrame(out Dictionary<string, string> headers, out byte[] body)
        {
            string command = ReadLine();
            while (command == "")   // heart-beats
                command = ReadLine();

            headers = new Dictionary<string, string>();
            for (string line = ReadLine(); line != ""; line = ReadLine())
            {
                int colon = line.IndexOf(':');
                string name = line.Substring(0, colon);
                if (!headers.ContainsKey(name))
                    headers[name] = line.Substring(colon + 1);
            }

            var bytes = new MemoryStream();
            if (headers.TryGetValue("content-length", out string length))
            {
                for (int i = int.Parse(length); i > 0; i--)
                    bytes.WriteByte((byte)ReadByte());
                ReadByte();   // the NUL after the body
            }
            else
            {
                for (int b = ReadByte(); b != 0; b = ReadByte())
                    bytes.WriteByte((byte)b);
            }
            body = bytes.ToArray();
            return command;
        }

        private string ReadLine()
        {
            var bytes = new MemoryStream();
            for (int b = ReadByte(); b != '\n'; b = ReadByte())
                bytes.WriteByte((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private int ReadByte()
        {
            int b = _input.ReadByte();
            if (b < 0)
                throw new IOException("STOMP connection closed by the broker");
            return b;
        }
    }
}

// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
namespace Apache.NMS.ActiveMQ
{
    public class MessageConsumer : IMessageConsumer
    {
        private readonly Connection _connection;
        private readonly string _id;

        public event MessageListener Listener;

        public MessageConsumer(Connection connection, string id)
        {
            _connection = connection;
            _id = id;
        }

        public void Deliver(IMessage message)
        {
            Listener?.Invoke(message);
        }

        public void Close()
        {
            _connection.Unsubscribe(_id);
        }
    }
}

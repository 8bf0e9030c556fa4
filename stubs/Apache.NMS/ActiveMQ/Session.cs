// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
namespace Apache.NMS.ActiveMQ
{
    public class Session : ISession
    {
        private readonly Connection _connection;

        public Session(Connection connection)
        {
            _connection = connection;
        }

        public ITopic GetTopic(string name)
        {
            return new Topic(name);
        }

        public IMessageConsumer CreateConsumer(IDestination destination)
        {
            return _connection.Subscribe("/topic/" + ((ITopic)destination).TopicName);
        }

        // STOMP has no sessions: nothing to close.
        public void Close()
        {
        }
    }
}

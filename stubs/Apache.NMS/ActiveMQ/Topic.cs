// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
namespace Apache.NMS.ActiveMQ
{
    public class Topic : ITopic
    {
        public string TopicName { get; }

        public Topic(string name)
        {
            TopicName = name;
        }
    }
}

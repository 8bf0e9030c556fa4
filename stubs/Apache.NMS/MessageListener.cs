// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
namespace Apache.NMS
{
    public delegate void MessageListener(IMessage message);
}

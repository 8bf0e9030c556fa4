// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
namespace Apache.NMS.ActiveMQ
{
    public class TextMessage : ITextMessage
    {
        public string Text { get; }

        public TextMessage(string text)
        {
            Text = text;
        }
    }
}

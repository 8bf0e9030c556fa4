/*
 * Holds a message as an integer type, a uuid string and an untyped payload object.
 */
namespace milaZa.model
{
    public class MqttMessage
    {
        public int messageType { get; set; }
        public string uuid { get; set; }
        public object data { get; set; }
    }
}

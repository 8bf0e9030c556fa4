/*
 * Describes one printer entry; PrintSetting stores the whole list as JSON in the registry.
 */
namespace milaZa.model
{
    public class PrintInfo
    {
        public string ConnectType { get; set; }
        public string Port { get; set; }
        public int BaudRate { get; set; }
        public int ReciptDeliNum { get; set; }
        public int SlipDeliNum { get; set; }
    }
}

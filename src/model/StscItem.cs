/*
 * One order row in a statistics list; its id opens the detail dialog.
 */
namespace milaZa.model
{
    public class StscItem
    {
        public string id { get; set; }
        public string createDateTime { get; set; }
        public int totalCost { get; set; }
    }
}

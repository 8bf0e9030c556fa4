/*
 * One statistics entry of counts and costs; MallStatistics adds all six fields across every
 * returned entry.
 */
namespace milaZa.model
{
    public class StcsData
    {
        public int deliveryCount { get; set; }
        public int deliveryCost { get; set; }
        public int wrapCount { get; set; }
        public int wrapCost { get; set; }
        public int bundleCount { get; set; }
        public int bundleCost { get; set; }
    }
}

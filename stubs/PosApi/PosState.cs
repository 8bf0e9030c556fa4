// A stand-in for the platform's REST backend, written for this project: its state in memory,
// loaded from seed.json, where a date written "@-30m", "@-2h" or "@-3d" means that long before
// the start ("@+..." after it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PosApi
{
    public class PosState
    {
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public JObject User;        // loginId, loginPassword, userId
        public JObject Launcher;    // version, downloadUrl
        public List<JObject> Shops, Agencies, MappingShops, Orders, Shipments, Notices;
        public Dictionary<string, int> Tokens = new Dictionary<string, int>();
        int orderNo = 1;

        public static PosState Load(string path)
        {
            var seed = Parse(File.ReadAllText(path));
            DateTime start = DateTime.Now;
            foreach (var v in seed.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).StartsWith("@")).ToList())
            {
                string s = (string)v;
                double n = double.Parse(s.Substring(1, s.Length - 2), CultureInfo.InvariantCulture);
                char unit = s[s.Length - 1];
                v.Value = (unit == 'd' ? start.AddDays(n) : unit == 'h' ? start.AddHours(n) : start.AddMinutes(n)).ToString(TimeFormat);
            }

            List<JObject> list(string name) => seed[name].Children<JObject>().ToList();
            var state = new PosState
            {
                User = (JObject)seed["user"],
                Launcher = (JObject)seed["launcher"],
                Shops = list("shops"),
                Agencies = list("agencies"),
                MappingShops = list("mappingShops"),
                Orders = new List<JObject>(),
                Shipments = list("shipments"),
                Notices = list("notices"),
            };
            foreach (var order in list("orders"))
                state.AddOrder(order);
            return state;
        }

        // JSON as the client writes it; dates stay the strings they are.
        public static JObject Parse(string json) =>
            JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

        public JObject Shop(int id) => Shops.FirstOrDefault(s => (int)s["id"] == id);

        public JObject Order(string id) => Orders.FirstOrDefault(o => (string)o["id"] == id);

        // Fills what a new order lacks: id, shop fields, status 1, product names and the total.
        public JObject AddOrder(JObject input)
        {
            var order = new JObject
            {
                ["id"] = DateTime.Now.ToString("yyMMdd") + (orderNo++).ToString("0000"),
                ["createDateTime"] = DateTime.Now.ToString(TimeFormat),
                ["orderStatus"] = 1, ["deliveryType"] = 1, ["paymentType"] = 6,
                ["agencyType"] = 0, ["agencyAllocateType"] = 0, ["completeTime"] = 0, ["wrapAlarmPushCount"] = 0,
                ["cancelType"] = 0, ["couponDiscountCost"] = 0, ["deliveryCost"] = 0, ["deliveryAdditionalCost"] = 0,
                ["productList"] = new JArray(),
            };
            order.Merge(input);
            var shop = Shop((int)order["shopId"]);
            order["topShopId"] = shop["topShopId"];
            order["shopName"] = shop["shopName"];
            order["shopTel"] = shop["shopTel"];
            var products = order["productList"].SelectMany(p => p["product"]).ToList();
            order["productName"] = new JArray(products.Select(p => p["name"]));
            if (order["totalCost"] == null)
                order["totalCost"] = products.Sum(p => (int)p["price"] * (int)p["count"])
                    + (int)order["deliveryCost"] + (int)order["deliveryAdditionalCost"] - (int)order["couponDiscountCost"];
            Orders.Add(order);
            return order;
        }

        // "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" or "yyyyMMdd"
        public static DateTime Time(string text) =>
            DateTime.ParseExact(text, new[] { TimeFormat, "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);

        public static int[] Ints(string csv) =>
            string.IsNullOrEmpty(csv) ? new int[0] : csv.Split(',').Select(int.Parse).ToArray();
    }
}

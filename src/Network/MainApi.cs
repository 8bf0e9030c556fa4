/*
 * Wraps the POS back end's HTTP API for one signed-in shop. Each public method builds a URL from
 * the configured base address, sends synchronous HttpWebRequests with a 10-second timeout, and
 * turns the JSON reply into model objects or a true/false result. The constructor reads the base
 * URL from app settings and the shop id and device uuid from WPF application properties, and fixes
 * a date window. Many read methods reuse that shop id and window, and most write methods stamp the
 * uuid into their bodies. WebException is caught everywhere, logged through LogUtil and turned
 * into an empty object or collection, Stream.Null, false or nothing; other exceptions reach the
 * caller. The store-level order list and count read their shop ids from the current user's
 * registry, seeding them from getBottomShopList on first use.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using milaZa.model;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace milaZa.Network
{
    /// <summary>
    /// Create instances only after login. The constructor needs the WPF Application object, and its
    /// Properties must already hold "userInfo" and "uuid"; the instance keeps what it read at that
    /// moment.
    /// </summary>
    public class MainApi
    {
        /// <summary>
        /// Every endpoint path is appended to this by plain concatenation, so a trailing slash in
        /// the setting would produce a double slash in every URL.
        /// </summary>
        readonly string baseUrl;

        /// <summary>
        /// Holds the logged-in user's userId and is used as the shop id in most URLs and bodies. It
        /// is public, so a caller can point the instance at another shop by assigning it. Several
        /// methods take a parameter also named shopId, which hides this field inside them.
        /// </summary>
        public int shopId;

        /// <summary>
        /// This query window is shared by the order, shipment and count reads and is fixed at
        /// construction. Built at 15:30 on day D, startTs is midnight of D−20 and endTs is midnight
        /// of D+1, so the window covers the last twenty days plus today. It does not move if the
        /// instance outlives midnight.
        /// </summary>
        string startTs;
        string endTs;
        /// <summary>
        /// Sent as "uuid" in most write bodies. A missing property gives null, which Json.NET
        /// writes as a JSON null.
        /// </summary>
        string uuid;

        public MainApi()
        {
            // A missing PosApiUrl key yields null, so each URL becomes a bare path.
            // WebRequest.Create then throws UriFormatException, and no method here catches it.
            baseUrl = System.Configuration.ConfigurationManager.AppSettings["PosApiUrl"];
            // The custom format keeps the real date but writes a literal midnight time, so the
            // hour of construction never enters the window.
            startTs = DateTime.Now.AddDays(-20).ToString("yyyy-MM-dd 00:00:00");
            endTs = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd 00:00:00");


            // If "userInfo" is absent or not a UserInfo, the as-cast yields null and reading
            // userId throws NullReferenceException, so construction fails.
            shopId = (System.Windows.Application.Current.Properties["userInfo"] as UserInfo).userId;
            uuid = System.Windows.Application.Current.Properties["uuid"] as string;
        }

        /// <summary>
        /// Sends the given object unchanged as the PUT body; no uuid is added. Returns true once
        /// GetResponse succeeds. The reply body is read but not inspected, so any response that
        /// HttpWebRequest does not raise as an error counts as success.
        /// </summary>
        public bool PutWeatherExtraChange(PutWeatherStatus putWeatherStatus)
        {
             {
                var json = JsonConvert.SerializeObject(putWeatherStatus);
                string url = baseUrl + "/shop/v2/extra/weather";

                // Timeout is in milliseconds and bounds GetRequestStream and GetResponse. Expiry
                // raises WebException, which the catch below turns into false.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";
                httpWebRequest.Timeout = 10000;

                try
                {
                    // The body must be written and the writer closed before GetResponse is called.
                    // Closing the writer also closes the request stream, which is when
                    // HttpWebRequest finishes sending the body.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();

                        // HttpWebRequest raises error status codes as WebException, so reaching
                        // the next line means the server answered without an error status.
                        var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            var str = streamReader.ReadToEnd();

                            return true;
                        }
                    }
                }
                catch (WebException ex)
                {
                    // On an HTTP error, ex.Response holds the error reply and is closed to release
                    // its connection. On a timeout or connection failure it is null, hence the
                    // null-conditional call.
                    ex.Response?.Close();
                    // The log line records the JSON body, so the exact payload can be replayed
                    // from the log.
                    LogUtil.Instance().Log($"error in PutWeatherExtraChange : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                    return false;
                }
            }
        }

        /// <summary>
        /// Fetches one order, scoped by the shopId field in the query. On a failed request it
        /// returns a new OrdDetailData with default fields instead of null, so callers have to
        /// recognise an empty object as failure. Malformed JSON throws from DeserializeObject and
        /// is not caught.
        /// </summary>
        public OrdDetailData getOrdDetail(string ordId)
        {
            // ordId is concatenated into the path unescaped. An id containing '/' or '?' would
            // change the path or start the query early.
            string url = baseUrl + "/order/v2/" + ordId + $"?shopId={shopId}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<OrdDetailData>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getOrdDetail : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }


            return new OrdDetailData();
        }

        /// <summary>
        /// Unlike getOrdDetail, no shopId query is sent; the order id alone selects the products. A
        /// failure returns an empty ObservableCollection, which callers cannot tell apart from an
        /// order with no products.
        /// </summary>
        public ObservableCollection<OrdProduct> getOrdProduct(string ordId)
        {
            string url = baseUrl + "/order/v2/product/" + ordId;

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<ObservableCollection<OrdProduct>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getOrdProduct : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<OrdProduct>();
        }
        /// <summary>
        /// Lists orders for this shop together with the shops recorded in the registry. The
        /// registry list is read (and seeded on first use) before any request. Both code lists go
        /// out comma-joined, and the result is the deserialized page, or an empty collection when a
        /// guard trips or the request fails.
        /// </summary>
        public ObservableCollection<OrdItem> getStoreOrdList(int[] ordTpcd, List<int> deliTpcd, int pageIdx, int lmtCnt)
        {
            // Logs every argument before the guards run, so calls rejected by the guards still
            // leave a trace.
            LogUtil.Instance().Log("[getStoreOrdList] 호출 파라미터 - ordTpcd: " + string.Join(",", ordTpcd.Select(x => x.ToString()).ToArray()) +
                ", deliTpcd: " + string.Join(",", deliTpcd.Select(x => x.ToString()).ToArray()) +
                ", " + string.Format("pageIdx: {0}, lmtCnt: {1}", pageIdx, lmtCnt));
            // An empty status list, an empty delivery-type list or a page index below 1 (pages
            // start at 1) returns an empty collection with no registry access and no request.
            if (ordTpcd.Length < 1 || deliTpcd.Count < 1 || pageIdx < 1)
            {
                return new ObservableCollection<OrdItem>();
            }

            List<int> shopIds = new List<int>();

            // The key is opened writable under HKEY_CURRENT_USER and created when missing, so the
            // next OpenSubKey runs on a key that exists.
            RegistryKey softKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
            if (softKey == null)
            {
                softKey = Registry.CurrentUser.CreateSubKey("milaZa");
            }

            // A missing AlarmShopReg key means first use. The key is created and its ShopIds value
            // is seeded from the server's sub-belong list, written as for example "30,31". This
            // method never rewrites an existing value, so later changes on the server show up only
            // if ShopIds is rewritten elsewhere.
            RegistryKey alarmKey = softKey.OpenSubKey("AlarmShopReg", true);
            if (alarmKey == null)
            {
                alarmKey = softKey.CreateSubKey("AlarmShopReg");
                var bottomList = getBottomShopList().ToList();

                bottomList.ForEach(x =>
                {
                    shopIds.Add(x.id);
                });
                alarmKey.SetValue("ShopIds", string.Join(",", shopIds.Select(i => i.ToString()).ToArray()));
                LogUtil.Instance().Log("[getStoreOrdList] 새로 저장된 ShopIds: " + string.Join(",", shopIds.Select(x => x.ToString()).ToArray()));
            }

            // Every comma-separated piece goes through int.Parse, so "30,31" adds 30 and 31. An
            // empty value is skipped. A piece that is not a number throws FormatException, which
            // is not caught here, and the keys are then left open.
            if (alarmKey.GetValue("ShopIds") as string != null && alarmKey.GetValue("ShopIds") as string != "")
            {
                var searchStr = (alarmKey.GetValue("ShopIds") as string).Split(',');
                foreach (var str in searchStr)
                {
                    shopIds.Add(int.Parse(str));
                }
            }
            // Both registry keys are closed before any network work, so they are not held open for
            // the length of the request.
            alarmKey.Close();
            softKey.Close();

            // With no shop ids, for example when the seeded sub-belong list was empty and ShopIds
            // was stored as "", no request is sent.
            if (shopIds.Count < 1)
            {
                return new ObservableCollection<OrdItem>();
            }

            var shopList = shopIds.Select(x => x.ToString()).ToArray();
            var ordTpList = Array.ConvertAll(ordTpcd, x => x.ToString());
            var deliTpList = deliTpcd.Select(x => x.ToString()).ToArray();

            // Example: shopId 12, statuses {1,2}, delivery types [1], page 1, limit 20 and stored
            // ids 30,31 give
            // /order/v2/store/12?startDateTime=…&endDateTime=…&orderStatusList=1,2&deliveryTypeList=1&pageIndex=1&limitCount=20&shopIdList=30,31.
            string url = baseUrl + $"/order/v2/store/{shopId}" +
                $"?startDateTime={startTs}&endDateTime={endTs}" +
                $"&orderStatusList={string.Join(",", ordTpList)}" +
                $"&deliveryTypeList={string.Join(",", deliTpList)}" +
                $"&pageIndex={pageIdx}&limitCount={lmtCnt}" +
                $"&shopIdList={string.Join(",", shopList)}";

            LogUtil.Instance().Log("[getStoreOrdList] URL: " + url);

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var response = streamReader.ReadToEnd();
                    // The full response body is logged before parsing, which helps match a UI list
                    // against what the server sent.
                    LogUtil.Instance().Log("[getStoreOrdList] 응답: " + response);
                    var result = JsonConvert.DeserializeObject<ObservableCollection<OrdItem>>(response);
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"[getStoreOrdList] 예외 발생: {ex}, url: {httpWebRequest.Method}, {url}");
            }

            LogUtil.Instance().Log("[getStoreOrdList] 예외 처리 후 빈 리스트 반환");
            return new ObservableCollection<OrdItem>();
        }
        /// <summary>
        /// Same query and guards as getStoreOrdList, but against the shop endpoint and without
        /// shopIdList, so the registry is not touched. Example: statuses {1}, types [1,2], page 2,
        /// limit 10 give
        /// orderStatusList=1&amp;deliveryTypeList=1,2&amp;pageIndex=2&amp;limitCount=10.
        /// </summary>
        public ObservableCollection<OrdItem> getOrdList(int[] ordTpcd, List<int> deliTpcd, int pageIdx, int lmtCnt)
        {
            if (ordTpcd.Length < 1 || deliTpcd.Count < 1 || pageIdx < 1)
            {
                return new ObservableCollection<OrdItem>();
            }
            var ordTpList = Array.ConvertAll(ordTpcd, x => x.ToString());
            var deliTpList = deliTpcd.Select(x => x.ToString()).ToArray();

            string url = baseUrl + $"/order/v2/shop/{shopId}" +
                $"?startDateTime={startTs}&endDateTime={endTs}" +
                $"&orderStatusList={string.Join(",", ordTpList)}" +
                $"&deliveryTypeList={string.Join(",", deliTpList)}" +
                $"&pageIndex={pageIdx}&limitCount={lmtCnt}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<ObservableCollection<OrdItem>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getOrdList : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<OrdItem>();
        }

        /// <summary>
        /// Fetches one shipment by numeric id. The path carries no shop id and there is no guard,
        /// so an id of 0 is sent as is. A failure returns a default MallOrdDetailData.
        /// </summary>
        public MallOrdDetailData getMallOrdDetail(int shipmentId)
        {
            string url = baseUrl + $"/shipment/v2/{shipmentId}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<MallOrdDetailData>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getMallOrdDetail : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new MallOrdDetailData();
        }

        /// <summary>
        /// Returns the live response stream of the export. The caller must read it and dispose it,
        /// which also releases the response and its connection. On failure it returns Stream.Null,
        /// which reads as zero bytes, so an empty read means the export failed.
        /// </summary>
        public Stream GetExcelFile(int topShopId, int shopId, string shopName, List<int> shipmentStatusList)
        {
            string statusName = "";
            // Only the first status chooses the label in the file name. An empty list makes the
            // indexer throw ArgumentOutOfRangeException before any request, and codes outside 1–5
            // give an empty label.
            switch (shipmentStatusList[0])
            {
                case 1:
                    statusName = "신규";
                    break;
                case 2:
                    statusName = "준비중";
                    break;
                case 3:
                    statusName = "배송중";
                    break;
                case 4:
                    statusName = "완료";
                    break;
                case 5:
                    statusName = "취소/환불";
                    break;
                default:
                    statusName = "";
                    break;
            }

            string url = this.baseUrl + "/excel/v2/shipment";
            // The file name mixes Korean text and parentheses, so it is escaped with
            // EscapeDataString. Status 2 and shop name "A" send the escaped form of 준비중배송데이터(A).
            // excelDataType is always 1.
            string query1 = $"?createFileName={Uri.EscapeDataString($"{statusName}배송데이터({shopName})")}" + "&excelDataType=1";
            // These query values come from the topShopId and shopId parameters, not the field, so
            // the export can target a shop other than the logged-in one; the dates still come from
            // the constructor window.
            string query2 = $"&startDateTime={startTs}&endDateTime={endTs}&topShopId={topShopId}&shopId={shopId}";
            var statusList = shipmentStatusList.Select(x => x.ToString()).ToArray();
            // The whole status list goes to the server even though only its first entry named the
            // file. [2,3] sends shipmentStatusList=2,3 under the 준비중 label.
            string query3 = "&shipmentStatusList=" + string.Join(",", statusList);
            string query4 = "&shipmentTypeList=1,2,3";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + query1 + query2 + query3 + query4);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                return httpResponse.GetResponseStream();
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in GetExcelFile : {ex} \t url : {httpWebRequest.Method} \t {url + query1 + query2 + query3 + query4}");
            }

            return Stream.Null;
        }

        /// <summary>
        /// A shopType of 4 selects the shop count path. Any other value, including 0, selects the
        /// store path. Both send the constructor window and the fixed shipment types 1,2,3, and a
        /// failure returns a default MallOrdCnt.
        /// </summary>
        public MallOrdCnt getMallOrdCnt(int shopType)
        {
            string url = this.baseUrl + $"/shipment/v2/shop/count/{shopId}";
            if (shopType != 4)
            {
                url = this.baseUrl + $"/shipment/v2/store/count/{shopId}";
            }


            string query1 = "?startDateTime=" + startTs + "&endDateTime=" + endTs + "&shipmentTypeList=1,2,3";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + query1);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<MallOrdCnt>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getMallOrdCnt : {ex} \t url : {httpWebRequest.Method} \t {url + query1}");
            }

            return new MallOrdCnt();
        }

        /// <summary>
        /// Paged shipment list using the same path choice as getMallOrdCnt: shopType 4 uses the
        /// shop path, anything else the store path. Example: statuses [1,2], page 1, limit 30 give
        /// shipmentStatusList=1,2&amp;shipmentTypeList=1,2,3&amp;pageIndex=1&amp;limitCount=30.
        /// </summary>
        public List<MallOrdListItem> getMallOrdList(int shopType, List<int> shipmentStatusList, int pageIdx, int lmtCnt)
        {
            // An empty status list or a page index below 1 returns an empty list without a
            // request.
            if (shipmentStatusList.Count < 1 || pageIdx < 1)
            {
                return new List<MallOrdListItem>();
            }

            string url = this.baseUrl + $"/shipment/v2/shop/{shopId}";

            if (shopType != 4)
            {
                url = this.baseUrl + $"/shipment/v2/store/{shopId}";
            }

            var ordList = shipmentStatusList.Select(i => i.ToString()).ToArray();
            string query1 = $"?startDateTime={startTs}&endDateTime={endTs}&shipmentStatusList={string.Join(",", ordList)}" + $"&shipmentTypeList=1,2,3&pageIndex={pageIdx}&limitCount={lmtCnt}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + query1);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<List<MallOrdListItem>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getMallOrdList : {ex} \t url : {httpWebRequest.Method} \t {url + query1}");
            }

            return new List<MallOrdListItem>();
        }

        /// <summary>
        /// All four filter arguments are inserted verbatim, so the caller supplies ready-formatted
        /// strings such as "30,10,20". An empty string is still sent, as an empty parameter, and
        /// nothing is escaped.
        /// </summary>
        public ObservableCollection<StcsData> getShopStscs(string startTime, string endTime, string payTpcd, string deliTypeList)
        {
            // &paymentList={30,10,20}
            // &deliveryTypeList={1,2}
            // &startDate=YYYYMMdd	// 기간 시작일, 미입력시 당일 필터링
            // &endDate=YYYYMMdd	// 기간 종료일, 미입력시 당일 필터링
            string url = this.baseUrl + "/statistics/shop" +
                $"?startDate={startTime}&endDate={endTime}&shopId={shopId}&paymentList={payTpcd}&deliveryTypeList={deliTypeList}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = JsonConvert.DeserializeObject<ObservableCollection<StcsData>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getShopStscs : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<StcsData>();
        }
        /// <summary>
        /// Same filters as getShopStscs, but the shopId field is sent under the name storeId to the
        /// store statistics path.
        /// </summary>
        public ObservableCollection<StcsData> getStoreStscs(string startTime, string endTime, string payTpcd, string deliTypeList)
        {
            // &paymentList={30,10,20}
            // &deliveryTypeList={1,2}
            // &startDate=YYYYMMdd	// 기간 시작일, 미입력시 당일 필터링
            // &endDate=YYYYMMdd	// 기간 종료일, 미입력시 당일 필터링
            // &storeId={storeId}
            string url = this.baseUrl + "/statistics/store" +
                $"?startDate={startTime}&endDate={endTime}&storeId={shopId}&paymentList={payTpcd}&deliveryTypeList={deliTypeList}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<ObservableCollection<StcsData>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getStoreStscs : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<StcsData>();
        }

        /// <summary>
        /// Uses the caller's start and end strings instead of the constructor window. lmtCnt
        /// defaults to 7 rows per page, and a failure returns a default MallStscsList.
        /// </summary>
        public MallStscsList getMallOrdListStat(int topShopId, string startTime, string endTime, string payTpcd, int pageIdx, int lmtCnt = 7)
        {
            string url = this.baseUrl + "/shipment/v2/search" +
                $"?startDateTime={startTime}&endDateTime={endTime}&paymentTypeList={payTpcd}&pageIndex={pageIdx}&limitCount={lmtCnt}&topShopId={topShopId}";

            // When the logged-in shop is itself the top shop, no shopId filter is added and the
            // search spans the whole top shop. Otherwise it is narrowed to this shop: topShopId 5
            // with shopId 9 appends &shopId=9.
            if (topShopId != shopId)
            {
                url += $"&shopId={shopId}";
            }

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<MallStscsList>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getMallOrdListStat : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }
            return new MallStscsList();
        }
        /// <summary>
        /// Order counterpart of getMallOrdListStat, with the same seven-row default and the same
        /// rule for adding shopId. The reply is deserialized into StscsList.
        /// </summary>
        public StscsList getOrdListStat(int topShopId, string startTime, string endTime, string payTpcd, int pageIdx, int lmtCnt = 7)
        {
            string url = this.baseUrl + "/order/v2/search" +
                $"?startDateTime={startTime}&endDateTime={endTime}&paymentTypeList={payTpcd}&pageIndex={pageIdx}&limitCount={lmtCnt}&topShopId={topShopId}";

            if (topShopId != shopId)
            {
                url += $"&shopId={shopId}";
            }

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<StscsList>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getOrdListStat : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new StscsList();
        }


        /// <summary>
        /// A targetShopId of 0, the default, means the logged-in shop; any other value is queried
        /// directly. The raw reply is logged before parsing, and a failure returns a default
        /// ShopInfo.
        /// </summary>
        public ShopInfo getShopInfo(int targetShopId = 0)
        {
            int sId = (targetShopId == 0) ? shopId : targetShopId;
            string url = this.baseUrl + $"/shop/v2/{sId}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var txt = streamReader.ReadToEnd();
                    LogUtil.Instance().Log(txt);
                    var result = JsonConvert.DeserializeObject<ShopInfo>(txt);
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in ShopInfo : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ShopInfo();
        }

        /// <summary>
        /// Lists the shops under this shop. getStoreOrdList and getStoreOrdCnt seed the registry
        /// from it, and PostCallRiderCnel takes its shop id from it. On failure it returns an empty
        /// collection, which those callers treat as having no shops.
        /// </summary>
        public ObservableCollection<BottomShopItem> getBottomShopList()
        {
            string url = this.baseUrl + $"/shop/v2/sub-belong/{shopId}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<ObservableCollection<BottomShopItem>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getBottomShopList : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<BottomShopItem>();
        }

        /// <summary>
        /// Id is used exactly as given; there is no 0-means-own-shop rule as in getAllDeliAgcy.
        /// Only agencies whose ConnectionStatus is 1 are kept, so three agencies with statuses 1, 0
        /// and 1 return two.
        /// </summary>
        public ObservableCollection<DeliAgcyItem> getUseDeliAgcy(int Id)
        {
            string url = this.baseUrl + $"/agency/v2/{Id}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<List<DeliAgcyItem>>(streamReader.ReadToEnd());
                    return new ObservableCollection<DeliAgcyItem>(result.Where(e => e.ConnectionStatus == 1));
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getUseDeliAgcy : {ex} \t url : {httpWebRequest.Method} \t {url}");
            }

            return new ObservableCollection<DeliAgcyItem>();
        }

        /// <summary>
        /// The shopId parameter hides the field, and agcyTpcd goes out as agencyType. The request,
        /// the status code and the body are all logged on every call, and the empty result is
        /// returned from inside the catch.
        /// </summary>
        public ObservableCollection<MappingShop> getUseDeliAgcyFind(int shopId, int agcyTpcd)
        {
            string url = this.baseUrl + $"/agency/v2/shops/{shopId}/code" + $"?agencyType={agcyTpcd}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            LogUtil.Instance().Log($"[Request] Method: {httpWebRequest.Method}, URL: {url}");

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                LogUtil.Instance().Log($"[Response] StatusCode: {httpResponse.StatusCode}");

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var responseBody = streamReader.ReadToEnd();
                    LogUtil.Instance().Log($"[Response] Body: {responseBody}");

                    var result = JsonConvert.DeserializeObject<ObservableCollection<MappingShop>>(responseBody);
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getUseDeliAgcyFind : {ex} \t Method: {httpWebRequest.Method} \t URL: {url}");
                return new ObservableCollection<MappingShop>();
            }
        }
        /// <summary>
        /// An Id of 0, the default, stands for the logged-in shop. No connection-status filter is
        /// applied, so disconnected agencies are included, unlike in getUseDeliAgcy.
        /// </summary>
        public ObservableCollection<DeliAgcyItem> getAllDeliAgcy(int Id = 0)
        {
            int sId = (Id == 0) ? shopId : Id;
            string url = this.baseUrl + $"/agency/v2/{sId}";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<ObservableCollection<DeliAgcyItem>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getAllDeliAgcy : {ex} \t url : {httpWebRequest.Method} \t {url} ");
            }

            return new ObservableCollection<DeliAgcyItem>();
        }

        /// <summary>
        /// Counts this shop's orders in the constructor window, with delivery types fixed to 1 and
        /// 2. A failure returns a default OrdCntResponse.
        /// </summary>
        public OrdCntResponse getOrdCnt()
        {
            string url = this.baseUrl + $"/order/v2/shop/count/{shopId}" + "?startDateTime=" + startTs + "&endDateTime=" + endTs + "&deliveryTypeList=1,2";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<OrdCntResponse>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getOrdCnt : {ex} \t url : {httpWebRequest.Method} \t {url} ");
            }

            return new OrdCntResponse();
        }
        /// <summary>
        /// Reads the same registry value as getStoreOrdList (HKEY_CURRENT_USER milaZa\AlarmShopReg,
        /// value ShopIds), seeding it on first use. It sends those ids as shopIdList to the store
        /// count endpoint, with delivery types fixed to 1 and 2.
        /// </summary>
        public OrdCntResponse getStoreOrdCnt()
        {
            List<int> shopIds = new List<int>();

            RegistryKey softKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
            if (softKey == null)
            {
                softKey = Registry.CurrentUser.CreateSubKey("milaZa");
            }

            RegistryKey alarmKey = softKey.OpenSubKey("AlarmShopReg", true);
            if (alarmKey == null)
            {
                alarmKey = softKey.CreateSubKey("AlarmShopReg");
                var bottomList = getBottomShopList().ToList();

                // This log line calls getBottomShopList again, so seeding here sends a second
                // request to the sub-belong endpoint. Interpolating the collections writes their
                // type names, not their items.
                LogUtil.Instance().Log($"{getBottomShopList()},      가즈아아아아아ㅏ   {bottomList}");

                bottomList.ForEach(x =>
                {
                    shopIds.Add(x.id);
                });
                alarmKey.SetValue("ShopIds", string.Join(",", shopIds.Select(i => i.ToString()).ToArray()));
            }

            // Same test as in getStoreOrdList, written with IsNullOrEmpty. The same int.Parse rule
            // applies to every piece of the stored value.
            if (!string.IsNullOrEmpty(alarmKey.GetValue("ShopIds") as string))
            {
                var searchStr = (alarmKey.GetValue("ShopIds") as string).Split(',');
                foreach (var str in searchStr)
                {
                    shopIds.Add(int.Parse(str));
                }
            }
            alarmKey.Close();
            softKey.Close();


            // With no stored shop ids, a default OrdCntResponse is returned and no request is
            // sent.
            if (shopIds.Count < 1)
            {
                return new OrdCntResponse();
            }

            string url = this.baseUrl + $"/order/v2/store/count/{shopId}" + "?startDateTime=" + startTs + "&endDateTime=" + endTs + "&shopIdList=" + string.Join(",", shopIds.Select(i => i.ToString()).ToArray()) + "&deliveryTypeList=1,2";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<OrdCntResponse>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getStoreOrdCnt : {ex} \t url : {httpWebRequest.Method} \t {url} ");
            }

            return new OrdCntResponse();
        }

        /// <summary>
        /// Asks for the first page of type-1 notices for targetId, with a limit of one. A failure
        /// returns an empty list.
        /// </summary>
        public List<NotiListItem> getLastNoti(int targetId)
        {
            string url = this.baseUrl + "/notice" + $"?noticeType=1&targetId={targetId}&pageIndex=1&limitCount=1";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Timeout = 10000;

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // 응답받은 Json을 객체로 반환
                    var result = JsonConvert.DeserializeObject<List<NotiListItem>>(streamReader.ReadToEnd());
                    return result;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in getLastNoti : {ex} \t url : {httpWebRequest.Method} \t {url} ");
            }

            return new List<NotiListItem>();
        }

        // status - 2면 준비중, 3이면 배송시작, 4면 완료, 5는 취소
        public bool PutShipmentStatusChange(
            int status,
            int shipmentId,
            object shipmentList = null,
            int prevStatus = 0,
            int cancelType = 0,
            string cancelReason = "",
            ObservableCollection<OutOfProduct> soldOutItems = null)
        {
            // baseUrl + "/shipment/v2/status/accept" PUT 준비중 put status, shipmentId
            // baseUrl + "/shipment/v2/status/start" PUT 배송시작 status, shipmentList [{ shipmentId }]
            // baseUrl + "/shipment/v2/status/complete" PUT 완료 status, shipmentId
            // baseUrl + "/shipment/v2/status/cancel" PUT 취소 channelType, shipmentId, prevShipmentStatus, cancelType, cancelReason, productList
            var sendObj = new Dictionary<string, object>()
            {
                { "uuid", uuid },
            };
            // Every case that reaches the request below assigns url. Any other status, for example
            // 1 or 6, returns false from the default branch before anything is sent.
            string url;

            switch (status)
            {
                case 2:
                    url = baseUrl + "/shipment/v2/status/accept";
                    // For accept, the list is used only when shipmentId is 0 and a list is given.
                    // Otherwise shipmentId is sent, even when it is 0 and the list is null.
                    if (shipmentId == 0 && shipmentList != null)
                    {
                        sendObj["shipmentList"] = shipmentList;
                    }
                    else
                    {
                        sendObj["shipmentId"] = shipmentId;
                    }
                    break;
                case 3:
                    url = baseUrl + "/shipment/v2/status/start";
                    // Start always sends shipmentList, so a null argument goes out as a JSON null.
                    sendObj["shipmentList"] = shipmentList;
                    break;
                case 4:
                    url = baseUrl + "/shipment/v2/status/complete";
                    // Complete follows the same rule as accept: a zero shipmentId together with a
                    // non-null list sends the list, otherwise the id.
                    if (shipmentId == 0 && shipmentList != null)
                    {
                        sendObj["shipmentList"] = shipmentList;
                    }
                    else
                    {
                        sendObj["shipmentId"] = shipmentId;
                    }
                    break;
                case 5:
                    url = baseUrl + "/shipment/v2/status/cancel";
                    // The cancel body always carries channelType 1. prevShipmentStatus and
                    // cancelType default to 0 and cancelReason to an empty string when the caller
                    // omits them.
                    sendObj["channelType"] = 1;
                    sendObj["shipmentId"] = shipmentId;
                    sendObj["prevShipmentStatus"] = prevStatus;
                    sendObj["cancelType"] = cancelType;
                    sendObj["cancelReason"] = cancelReason;
                    // The product list is added only when it holds at least one item, so a null or
                    // empty collection leaves the key out instead of sending null or [].
                    if (soldOutItems != null && soldOutItems.Count > 0)
                    {
                        sendObj["productList"] = soldOutItems;
                    }
                    break;
                default:
                    return false;
            }

            // Example: status 4, shipmentId 0 and a list of two entries serialize to
            // {"uuid":…,"shipmentList":[…,…]}.
            var json = JsonConvert.SerializeObject(sendObj);

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;
            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutShipmentStatusChange : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        /// <summary>
        /// Sends a shop status change. modifierId and shopId are both the given shop's id, and
        /// modifierType is always 1. prevShopStatus is taken from the ShopInfo, so the object
        /// should reflect the current server state.
        /// </summary>
        public bool PutShopSta(ShopInfo shopInfo, int shopStat, string startDt = "", string endDt = "")
        {
            // topShopId is the shop's own id when shopType is 1 and its topShopId otherwise, so a
            // shopType-1 shop with id 7 sends topShopId 7.
            var sendObj = new Dictionary<string, object>()
            {
                { "topShopId", (shopInfo.shopType == 1) ? shopInfo.id : shopInfo.topShopId },
                { "shopId", shopInfo.id},
                { "modifierId", shopInfo.id },
                { "modifierType", 1 },
                { "shopStatus", shopStat },
                { "uuid", uuid  },
                { "prevShopStatus", shopInfo.shopStatus }
            };

            // Status 7 sends both sales times and status 6 sends only the start; other statuses
            // send neither. Omitted times default to empty strings, which are sent as "".
            if (shopStat == 7)
            {
                sendObj["salesStartDateTime"] = startDt;
                sendObj["salesEndDateTime"] = endDt;
            }


            if (shopStat == 6)
            {
                sendObj["salesStartDateTime"] = startDt;
            }

            var json = JsonConvert.SerializeObject(sendObj);

            string url = this.baseUrl + "/shop/v2/status";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutShopSta : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 매장 복합 상태 변경
        public bool PutShopMultiSta(ShopInfo shopInfo, List<MultiShopStatusItem> shopStatusItemList)
        {
            // The topShopId rule here tests shopType 4, not 1 as in PutShopSta: a type-4 shop
            // sends its topShopId and every other type sends its own id. modifierType is the
            // shop's type instead of a fixed 1.
            var sendObj = new Dictionary<string, object>()
            {
                { "uuid", uuid },
                { "modifierId", shopInfo.id },
                { "modifierType", shopInfo.shopType },
                { "topShopId", (shopInfo.shopType == 4) ? shopInfo.topShopId : shopInfo.id},
                { "shopStatusItemList", shopStatusItemList },
            };

            var json = JsonConvert.SerializeObject(sendObj);

            string url = this.baseUrl + "/shop/v2/multi-status";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                // Shows the request body with the exception message as the caption.
                // MessageBox.Show blocks the calling thread until the user dismisses it, so false
                // is returned only after that.
                System.Windows.MessageBox.Show(json, ex.Message);
                LogUtil.Instance().Log($"error in PutShopMultiSta : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 주문 조리 시작
        public bool PutOrdStaCook(string ordId, int cmplExpTime)
        {
            // The start-cook, wrap-complete, client-pickup, rider-pickup and delivery-complete
            // calls all send this same PutChangeState shape (orderId, completeTime, uuid); they
            // differ only in the path. cmplExpTime is passed through as completeTime without any
            // check.
            PutChangeState putOrdInfo = new PutChangeState()
            {
                orderId = ordId,
                completeTime = cmplExpTime,
                uuid = this.uuid
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/start-cook";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaCook : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 포장 완료
        public bool PutOrdStaWrapCmpl(string ordId, int cmplExpTime)
        {
            // Same body as the start-cook call. Only the path differs.
            PutChangeState putOrdInfo = new PutChangeState()
            {
                orderId = ordId,
                completeTime = cmplExpTime,
                uuid = this.uuid
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/wrap-complete";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaWrapCmpl : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        //주문 취소
        public bool PutOrdStaCnel(string ordId, int prevOrdTpcd, string cnelReason, int cnelTpcd, ObservableCollection<OutOfProduct> product)
        {
            // channelType is always 1. The product list is sent as given, so a null collection is
            // serialized as null, unlike the shipment cancel, which omits an empty list.
            CancelOrdRequest putOrdInfo = new CancelOrdRequest()
            {
                orderId = ordId,
                cancelType = cnelTpcd,
                cancelReason = cnelReason,
                prevOrderStatus = prevOrdTpcd,
                productList = product,
                channelType = 1,
                uuid = this.uuid,
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/cancel";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaCnel : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        /// <summary>
        /// The shopId parameter hides the field, and this body carries no uuid. operTmList is
        /// serialized in whatever shape the caller passes. True is returned after the reply is
        /// read, without checking its content.
        /// </summary>
        public bool PostShopStaSched(int shopId, int storeId, object operTmList)
        {
            var sendObj = new Dictionary<string, object>()
            {
                { "storeId", storeId },
                { "shopId", shopId },
                { "operTmList", operTmList }
            };

            var json = JsonConvert.SerializeObject(sendObj);
            string url = this.baseUrl + "/shop/sta/sched";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }
                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PostShopStaSched : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 배달대행 연결하기
        public bool PostDeliAgcy(int shopTp, int connSta, int agcyTpcd, string agcyAuthCode, string agcyConnKey, int Id = 0)
        {
            // The auth code and connection key are logged only as "***" or "", so the log shows
            // whether they are present without their values.
            LogUtil.Instance().Log($"Auth : {(string.IsNullOrEmpty(agcyAuthCode) ? "" : "***")}, Con : {(string.IsNullOrEmpty(agcyConnKey) ? "" : "***")}");
            // modifierId is always the logged-in shop (the field). The target shopId is Id when it
            // is non-zero and the logged-in shop otherwise, so one shop can connect an agency on
            // behalf of another.
            DeliAgcyConnRequest connRequest = new DeliAgcyConnRequest()
            {
                uuid = this.uuid,
                connectionKey = agcyConnKey,
                modifierId = shopId,
                modifierType = shopTp,
                shopId = (Id == 0) ? shopId : Id,
                agencyType = agcyTpcd,
                connectionStatus = connSta,
                authKey = agcyAuthCode,
            };

            var json = JsonConvert.SerializeObject(connRequest);
            string url = this.baseUrl + "/agency/v2/connection";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        // The success reply is logged in full, which is the only place its content
                        // is used.
                        LogUtil.Instance().Log("응 답있음 ~ : " + str);
                    }
                    return true;
                }
            }
            catch (WebException ex)
            {
                // The error response is read for its body and logged, and the using block disposes
                // it. The failure log that follows leaves out the request body, which holds the
                // auth and connection keys.
                using (var errorResponse = (HttpWebResponse)ex.Response)
                {
                    if (errorResponse != null)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            var errorBody = reader.ReadToEnd();
                            LogUtil.Instance().Log("Error Response: " + errorBody);
                        }
                    }
                }

                LogUtil.Instance().Log($"error in PostDeliAgcy : {ex} \t url : {httpWebRequest.Method} \t {url}");

                return false;
            }
        }

        // 주문 픽업 완료
        public bool PutOrdStaPkupCmpl(string ordId, int cmplExpTime)
        {
            // Same body as the start-cook call, sent to the client-pickup path.
            PutChangeState putOrdInfo = new PutChangeState()
            {
                orderId = ordId,
                completeTime = cmplExpTime,
                uuid = this.uuid
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/client-pickup";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaPkupCmpl : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 라이더 픽업
        public bool PutOrdStaPkup(string ordId, int cmplExpTime)
        {
            // Same body as the start-cook call, sent to the rider-pickup path.
            PutChangeState putOrdInfo = new PutChangeState()
            {
                orderId = ordId,
                completeTime = cmplExpTime,
                uuid = this.uuid
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/rider-pickup";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaPkup : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        //주문 배달 완료 처리
        public bool PutOrdStaDeliCmpl(string ordId, int cmplExpTime)
        {
            // Same body as the start-cook call, sent to the delivery-complete path.
            PutChangeState putOrdInfo = new PutChangeState()
            {
                orderId = ordId,
                completeTime = cmplExpTime,
                uuid = this.uuid
            };

            var json = JsonConvert.SerializeObject(putOrdInfo);

            string url = this.baseUrl + "/order/v2/status/delivery-complete";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdStaDeliCmpl : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        //라이더 호출 오더 번호를 통한 데이터
        public bool PostCallRider(string ordId, int shopId, int agcyTpcd, int reqRiderTm)
        {
            // The shopId here is the parameter, which hides the field, so the rider is requested
            // for the shop the caller names. reqRiderTm goes out unchanged as riderCallTime.
            var riderRequest = new CallRiderRequest()
            {
                uuid = this.uuid,
                shopId = shopId,
                orderId = ordId,
                agencyType = agcyTpcd,
                riderCallTime = reqRiderTm
            };

            var json = JsonConvert.SerializeObject(riderRequest);
            string url = this.baseUrl + "/agency/v2/rider-call";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }
                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PostCallRider : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        //라이더 호출 취소하기
        public bool PostCallRiderCnel(string ordId, int agcyTpcd)
        {
            // The cancel is sent for the first shop returned by the sub-belong list, not for the
            // field shopId. If that list is empty, because there are no sub-shops or the lookup
            // failed, false is returned and no request is sent.
            var bottomList = getBottomShopList().ToList();
            if (bottomList.Count < 1)
            {
                return false;
            }

            var riderRequest = new CallRiderCnelRequest()
            {
                uuid = this.uuid,
                shopId = bottomList[0].id,
                orderId = ordId,
                agencyType = agcyTpcd
            };

            var json = JsonConvert.SerializeObject(riderRequest);
            string url = this.baseUrl + "/agency/v2/rider-cancel";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }
                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PostCallRiderCnel : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        // 포장서비스 호출
        public bool PostWrapPush(string ordId)
        {
            // Body holds only the order id and the uuid. True means the server accepted the call,
            // nothing more about the push itself.
            var postWrap = new PostWrapPushRequest()
            {
                orderId = ordId,
                uuid = this.uuid,
            };

            var json = JsonConvert.SerializeObject(postWrap);
            string url = this.baseUrl + "/wrap/alarm-push";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }
                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PostWrapPush : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }


        public bool PutBottomShopPause(int modiId, int modiTp, int targetId, string startTm, string endTm)
        {
            // Pauses a single target shop with status code 5. The two time strings are passed
            // through unformatted, and storeId is the logged-in shop from the field.
            var modiInfo = new List<BottomShopPauseItem>(){new BottomShopPauseItem()
            {
                shopId = targetId,
                pauseEndTs = endTm,
                pauseStartTs = startTm,
                shopStaTpcd = 5,
            } };

            // modifierId and modifierTp come from the caller rather than the field, and chanlTpcd
            // is always 1. The body is serialized from the private struct, so its field names are
            // the JSON keys.
            var sendObj = new BottomShopPauseRequest()
            {
                uuid = uuid,
                modifierId = modiId,
                modifierTp = modiTp,
                chanlTpcd = 1,
                storeId = shopId,
                modiInfo = modiInfo
            };

            var json = JsonConvert.SerializeObject(sendObj);
            string url = baseUrl + "/shop/v2";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }

                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutBottomShopPause : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        public void PutBottomShopStart(int modiId, int modiTp, int targetId)
        {
            // Counterpart of PutBottomShopPause: status code 6, no times, same path. It returns
            // nothing, so a failure only appears in the log.
            var modiInfo = new List<BottomShopStartItem>(){new BottomShopStartItem()
            {
                shopId = targetId,
                shopStaTpcd = 6,
            } };

            var sendObj = new BottomShopStartRequest()
            {
                uuid = uuid,
                modifierId = modiId,
                modifierTp = modiTp,
                chanlTpcd = 1,
                storeId = shopId,
                modiInfo = modiInfo
            };

            var json = JsonConvert.SerializeObject(sendObj);
            string url = baseUrl + "/shop/v2";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }

                    return;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutBottomShopStart : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return;
            }
        }

        // 주문 관리 상태 변경
        public bool PutOrdMgtSta(int modiId, int modiTp, string ordId, int shopId)
        {
            // ordTp is always 1. The shopId parameter hides the field, so the order can belong to
            // a shop other than the logged-in one.
            MgtSta mgtSta = new MgtSta()
            {
                uuid = uuid,
                modifierId = modiId,
                modifierTp = modiTp,
                ordId = ordId,
                ordTp = 1,
                shopId = shopId
            };

            var json = JsonConvert.SerializeObject(mgtSta);
            string url = baseUrl + "/order/mgt/sta";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }

                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutOrdMgtSta : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        public void PutShopResume(ShopInfo shopInfo, object shopStatusItemList)
        {
            // Same body shape and topShopId rule as PutShopPause, but it returns nothing, so
            // callers cannot see whether the change was applied.
            var sendObj = new Dictionary<string, object>()
            {
                { "uuid", uuid },
                { "modifierId", shopInfo.id },
                { "modifierType", shopInfo.shopType},
                { "topShopId", (shopInfo.shopType == 4) ? shopInfo.topShopId : shopInfo.id},
                { "shopStatusItemList", shopStatusItemList },
            };

            var json = JsonConvert.SerializeObject(sendObj);
            string url = baseUrl + "/shop/v2/status/pause";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();
                    }

                    return;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutShopResume : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return;
            }
        }

        public bool PutShopPause(ShopInfo shopInfo, object shopStatusItemList)
        {
            // topShopId is the shop's topShopId when shopType is 4 and its own id otherwise.
            // shopStatusItemList is serialized in whatever shape the caller passes.
            var sendObj = new Dictionary<string, object>()
            {
                { "uuid", uuid },
                { "modifierId", shopInfo.id },
                { "modifierType", shopInfo.shopType},
                { "topShopId", (shopInfo.shopType == 4) ? shopInfo.topShopId : shopInfo.id},
                { "shopStatusItemList", shopStatusItemList },
            };

            var json = JsonConvert.SerializeObject(sendObj);
            string url = baseUrl + "/shop/v2/status/pause";

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";
            httpWebRequest.Timeout = 10000;

            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var str = streamReader.ReadToEnd();

                    }

                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                LogUtil.Instance().Log($"error in PutShopPause : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                return false;
            }
        }

        public void PutShopOrdCmplTm(ShopInfo shopInfo, object modiInfo)
        {
            // modiInfo must really be a List<Dictionary<string, object>>. Any other type makes the
            // as-cast yield null, and the foreach then throws NullReferenceException.
            var modiObj = modiInfo as List<Dictionary<string, object>>;

            foreach (var item in modiObj)
            {
                // Each dictionary is changed in place: uuid, modifierId and modifierType are added
                // or overwritten in the caller's objects before serialization.
                item["uuid"] = this.uuid;

                item["modifierId"] = shopInfo.id;
                item["modifierType"] = shopInfo.shopType;

                // One PUT is sent per dictionary, in list order, so three entries make three
                // separate requests.
                var json = JsonConvert.SerializeObject(item);
                string url = this.baseUrl + "/shop/v2";

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";
                httpWebRequest.Timeout = 10000;

                try
                {
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();

                        var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            streamReader.ReadToEnd();
                        }

                        // Moves on to the next entry after a successful request.
                        continue;
                    }
                }
                catch (WebException ex)
                {
                    ex.Response?.Close();
                    LogUtil.Instance().Log($"error in PutShopOrdCmplTm : {ex} \t url : {httpWebRequest.Method} \t {url} \t Body : {json}");

                    // A failed entry is logged and skipped; the remaining entries are still sent
                    // and the caller gets no signal.
                    continue;
                }
            }
        }

        /// <summary>
        /// Request bodies for PutBottomShopStart. Json.NET writes each public field under its own
        /// name, so renaming a field changes the JSON key the server receives.
        /// </summary>
        private struct BottomShopStartRequest
        {
            public int modifierId;
            public int modifierTp;
            public int chanlTpcd;
            public int storeId;
            public string uuid;
            public List<BottomShopStartItem> modiInfo;
        }

        /// <summary>
        /// One shop entry for the start request; shopStaTpcd carries the status code, which
        /// PutBottomShopStart sets to 6.
        /// </summary>
        private struct BottomShopStartItem
        {
            public int shopId;
            public int shopStaTpcd;
        }

        /// <summary>
        /// Body for PutOrdMgtSta. The field names, including ordId and ordTp, are the JSON keys.
        /// </summary>
        private struct MgtSta
        {
            public string uuid;
            public int modifierId;
            public int modifierTp;
            public string ordId;
            public int shopId;
            public int ordTp;
        }

        /// <summary>
        /// Body for PutBottomShopPause, with the same keys as BottomShopStartRequest apart from the
        /// element type of modiInfo.
        /// </summary>
        private struct BottomShopPauseRequest
        {
            public int modifierId;
            public int modifierTp;
            public string uuid;
            public int chanlTpcd;
            public int storeId;
            public List<BottomShopPauseItem> modiInfo;
        }

        /// <summary>
        /// One pause entry. The two timestamps are strings sent exactly as the caller formatted
        /// them, and shopStaTpcd carries the status code (5 in PutBottomShopPause).
        /// </summary>
        private struct BottomShopPauseItem
        {
            public int shopId;
            public string pauseEndTs;
            public string pauseStartTs;
            public int shopStaTpcd;
        }

    }
}

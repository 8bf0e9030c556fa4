// A stand-in for the platform's REST backend, written for this project: every request that
// MainApi, LoginViewModel and LauncherUpdateService send, answered from the state of seed.json,
// with the pushes the platform makes after a change (StompPublisher), and POST /order/v2, where a
// customer's order comes in. Listens on http://127.0.0.1:5080 (PosApiUrl and LoginApiUrl of App.config).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using milaZa.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PosApi;
using static PosApi.PosState;

var state = PosState.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var app = WebApplication.CreateBuilder(args).Build();

// One request at a time: the state is plain lists.
var gate = new SemaphoreSlim(1);
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

// ── 로그인 (LoginViewModel) ──
app.MapPost("/login", async (HttpRequest req) =>
{
    var body = await Body(req);
    if ((string)body["loginId"] != (string)state.User["loginId"] || (string)body["loginPassword"] != (string)state.User["loginPassword"])
        return Results.StatusCode(401);
    string token = Guid.NewGuid().ToString("N");
    state.Tokens[token] = (int)state.User["userId"];
    return Answer<UserInfo>(new JObject { ["userId"] = state.User["userId"], ["token"] = token });
});
app.MapPost("/login/token", async (HttpRequest req) =>
{
    var body = await Body(req);
    string token = req.Headers.Authorization.ToString().Replace("Bearer ", "");
    if (!state.Tokens.TryGetValue(token, out int userId) || userId != (int)body["userId"])
        return Results.StatusCode(401);
    return Answer<UserInfo>(new JObject { ["userId"] = userId, ["token"] = token });
});

app.MapGet("/launcher/version", () => Results.Content(state.Launcher.ToString(Formatting.None), "application/json"));
// The stand-in has no launcher of its own: a placeholder's bytes stand at seed.json's downloadUrl.
app.MapGet("/launcher/milaZaLauncher.exe", () => Results.File(System.Text.Encoding.ASCII.GetBytes("milaZaLauncher placeholder"), "application/octet-stream"));

// ── 매장 ──
app.MapGet("/shop/v2/{id:int}", (int id) => state.Shop(id) is JObject shop ? Answer<ShopInfo>(shop) : Results.NotFound());
app.MapGet("/shop/v2/sub-belong/{id:int}", (int id) =>
    Answer<List<BottomShopItem>>(new JArray(state.Shops.Where(s => (int)s["topShopId"] == id || ((int)s["id"] == id && (int)s["shopType"] == 4)))));
// 상태, 일시정지, 준비시간, 날씨 할증: each body (or each item of its list) changes the shop it names.
app.MapPut("/shop/v2/status", async (HttpRequest req) => ChangeShops(new[] { await Body(req) }));
app.MapPut("/shop/v2/multi-status", async (HttpRequest req) => ChangeShops((await Body(req))["shopStatusItemList"]));
app.MapPut("/shop/v2/status/pause", async (HttpRequest req) => ChangeShops((await Body(req))["shopStatusItemList"]));
app.MapPut("/shop/v2/extra/weather", async (HttpRequest req) => ChangeShops(new[] { await Body(req) }));
app.MapPut("/shop/v2", async (HttpRequest req) =>
{
    var body = await Body(req);
    return ChangeShops(body["modiInfo"] ?? new JArray(body));
});
app.MapPost("/shop/sta/sched", async (HttpRequest req) => ChangeShops(new[] { await Body(req) }));

// ── 주문 ──
app.MapGet("/order/v2/shop/{shopId:int}", (int shopId, HttpRequest req) =>
    Answer<List<OrdItem>>(Page(OrdersOf(req).Where(o => (int)o["shopId"] == shopId), req)));
app.MapGet("/order/v2/store/{storeId:int}", (int storeId, HttpRequest req) =>
    Answer<List<OrdItem>>(Page(OrdersOf(req).Where(o => (int)o["topShopId"] == storeId && Ints(req.Query["shopIdList"]).Contains((int)o["shopId"])), req)));
app.MapGet("/order/v2/shop/count/{shopId:int}", (int shopId, HttpRequest req) =>
    OrdCnt(OrdersOf(req).Where(o => (int)o["shopId"] == shopId)));
app.MapGet("/order/v2/store/count/{storeId:int}", (int storeId, HttpRequest req) =>
    OrdCnt(OrdersOf(req).Where(o => (int)o["topShopId"] == storeId && Ints(req.Query["shopIdList"]).Contains((int)o["shopId"]))));
app.MapGet("/order/v2/{id}", (string id) => state.Order(id) is JObject order ? Answer<OrdDetailData>(order) : Results.NotFound());
app.MapGet("/order/v2/product/{id}", (string id) => state.Order(id) is JObject order ? Answer<List<OrdProduct>>(order["productList"]) : Results.NotFound());
app.MapGet("/order/v2/search", (HttpRequest req) => Search<StscsList>(state.Orders, req, o => (int)o["orderStatus"] >= 5 && (int)o["orderStatus"] <= 6));

app.MapPut("/order/v2/status/start-cook", async (HttpRequest req) => SetOrderStatus(await Body(req), 2, "cookStartDateTime"));
app.MapPut("/order/v2/status/rider-pickup", async (HttpRequest req) => SetOrderStatus(await Body(req), 3, "pickupDateTime"));
app.MapPut("/order/v2/status/wrap-complete", async (HttpRequest req) => SetOrderStatus(await Body(req), 4, "wrapCompleteDateTime"));
app.MapPut("/order/v2/status/client-pickup", async (HttpRequest req) => SetOrderStatus(await Body(req), 5, "completeDateTime"));
app.MapPut("/order/v2/status/delivery-complete", async (HttpRequest req) => SetOrderStatus(await Body(req), 6, "completeDateTime"));
app.MapPut("/order/v2/status/cancel", async (HttpRequest req) => SetOrderStatus(await Body(req), 7, "cancelDateTime"));
app.MapPut("/order/mgt/sta", async (HttpRequest req) => state.Order((string)(await Body(req))["ordId"]) != null ? Results.Ok() : Results.NotFound());

// 고객 주문 (stub only): {"shopId":101,"deliveryType":1,"roadAddress":"...","productList":[{"product":[{"id":1,"name":"...","count":1,"price":18000}]}]}
app.MapPost("/order/v2", async (HttpRequest req) =>
{
    var body = await Body(req);
    string uuid = (string)body["uuid"] ?? "customer-" + Guid.NewGuid().ToString("N");
    body.Remove("uuid");
    if (body["shopId"] == null || state.Shop((int)body["shopId"]) == null)
        return Results.BadRequest();
    var order = state.AddOrder(body);
    var names = (JArray)order["productName"];
    Push(3, uuid, (int)order["shopId"], new AddOrderMessage
    {
        orderId = (string)order["id"],
        shopId = (int)order["shopId"],
        topShopId = (int)order["topShopId"],
        shopName = (string)order["shopName"],
        shopMemo = (string)order["shopMemo"],
        address = $"{order["roadAddress"]} {order["addressDetail"]}".Trim(),
        productTitle = names.Count > 1 ? $"{names[0]} 외 {names.Count - 1}개" : (string)names.FirstOrDefault(),
        paymentType = (int)order["paymentType"],
        deliveryType = (int)order["deliveryType"],
        totalCost = (int)order["totalCost"],
        serviceType = 1,
    });
    return Answer<OrdDetailData>(order);
});

// ── 배달대행 ──
app.MapGet("/agency/v2/{shopId:int}", (int shopId) => Answer<List<DeliAgcyItem>>(new JArray(state.Agencies.Where(a => (int)a["shopId"] == shopId))));
app.MapGet("/agency/v2/shops/{shopId:int}/code", (int shopId, int agencyType) =>
    Answer<List<MappingShop>>(new JArray(state.MappingShops.Where(m => (int)m["shopId"] == shopId && (int)m["agencyType"] == agencyType))));
app.MapPost("/agency/v2/connection", async (HttpRequest req) =>
{
    var body = await Body(req);
    var agency = state.Agencies.FirstOrDefault(a => (int)a["shopId"] == (int)body["shopId"] && (int)a["agencyType"] == (int)body["agencyType"]);
    if (agency == null)
        return Results.NotFound();
    agency["ConnectionStatus"] = body["connectionStatus"];
    agency["authKey"] = body["authKey"];
    agency["connectionKey"] = body["connectionKey"];
    return Results.Ok();
});
// The stand-in agency takes a call at once (riderStatus 2); a cancel gives riderStatus 3. Both are
// the agency's answer, pushed under a uuid of its own, so the terminal that called gets them too.
app.MapPost("/agency/v2/rider-call", async (HttpRequest req) =>
{
    var body = await Body(req);
    var order = state.Order((string)body["orderId"]);
    if (order == null)
        return Results.NotFound();
    order["agencyType"] = body["agencyType"];
    order["agencyAllocateType"] = 2;
    order["riderCallMinutes"] = body["riderCallTime"];
    Push(10, "agency-" + Guid.NewGuid().ToString("N"), (int)order["shopId"], new SetRiderMessage
    {
        orderId = (string)order["id"], riderStatus = 2, agencyType = (int)body["agencyType"], riderCallMinutes = (int)body["riderCallTime"],
    });
    return Results.Ok();
});
app.MapPost("/agency/v2/rider-cancel", async (HttpRequest req) =>
{
    var body = await Body(req);
    var order = state.Order((string)body["orderId"]);
    if (order == null)
        return Results.NotFound();
    order["agencyType"] = 0;
    order["agencyAllocateType"] = 3;
    Push(10, "agency-" + Guid.NewGuid().ToString("N"), (int)order["shopId"], new SetRiderMessage
    {
        orderId = (string)order["id"], riderStatus = 3, agencyType = (int)body["agencyType"],
    });
    return Results.Ok();
});

// 포장 완료 알림
app.MapPost("/wrap/alarm-push", async (HttpRequest req) =>
{
    var body = await Body(req);
    var order = state.Order((string)body["orderId"]);
    if (order == null)
        return Results.NotFound();
    order["wrapAlarmPushCount"] = (int)order["wrapAlarmPushCount"] + 1;
    Push(7, (string)body["uuid"], (int)order["shopId"], new SendWrapCmplAlarmMessage { orderId = (string)order["id"] });
    return Results.Ok();
});

// ── 통계 ── one row of sums of the completed orders (deliveryTypeList 1,2) or shipments (4)
app.MapGet("/statistics/shop", (HttpRequest req) => Statistics(req, s => (int)s["shopId"] == int.Parse(req.Query["shopId"])));
app.MapGet("/statistics/store", (HttpRequest req) => Statistics(req, s => (int)s["topShopId"] == int.Parse(req.Query["storeId"])));

app.MapGet("/notice", (HttpRequest req) =>
    Answer<List<NotiListItem>>(Page(state.Notices.Where(n => (string)n["noticeType"] == req.Query["noticeType"]).OrderByDescending(n => (string)n["createDateTime"]), req)));

// ── 쇼핑몰 배송 ──
app.MapGet("/shipment/v2/{shipmentId:int}", (int shipmentId) => Shipment(shipmentId) is JObject s ? Answer<MallOrdDetailData>(s) : Results.NotFound());
app.MapGet("/shipment/v2/shop/{shopId:int}", (int shopId, HttpRequest req) =>
    Answer<List<MallOrdListItem>>(Page(ShipmentsOf(req).Where(s => (int)s["shopId"] == shopId), req)));
app.MapGet("/shipment/v2/store/{storeId:int}", (int storeId, HttpRequest req) =>
    Answer<List<MallOrdListItem>>(Page(ShipmentsOf(req).Where(s => (int)s["topShopId"] == storeId), req)));
app.MapGet("/shipment/v2/shop/count/{shopId:int}", (int shopId, HttpRequest req) => MallCnt(ShipmentsOf(req).Where(s => (int)s["shopId"] == shopId)));
app.MapGet("/shipment/v2/store/count/{storeId:int}", (int storeId, HttpRequest req) => MallCnt(ShipmentsOf(req).Where(s => (int)s["topShopId"] == storeId)));
app.MapGet("/shipment/v2/search", (HttpRequest req) => Search<MallStscsList>(state.Shipments, req, s => (int)s["shipmentStatus"] == 4));
app.MapPut("/shipment/v2/status/accept", async (HttpRequest req) => SetShipmentStatus(await Body(req), 2, "acceptDateTime"));
app.MapPut("/shipment/v2/status/start", async (HttpRequest req) => SetShipmentStatus(await Body(req), 3, "deliveryStartDateTime"));
app.MapPut("/shipment/v2/status/complete", async (HttpRequest req) => SetShipmentStatus(await Body(req), 4, "completeDateTime"));
app.MapPut("/shipment/v2/status/cancel", async (HttpRequest req) => SetShipmentStatus(await Body(req), 5, "cancelDateTime"));
app.MapGet("/excel/v2/shipment", (HttpRequest req) =>
{
    int shopId = int.Parse(req.Query["shopId"]), topShopId = int.Parse(req.Query["topShopId"]);
    var statusNames = new[] { "", "신규", "준비중", "배송중", "완료", "취소/환불" };
    var rows = new List<object[]> { new object[] { "번호", "주문번호", "주문일시", "배송번호", "배송상태", "상품", "수량", "결제금액", "수령인", "연락처", "주소", "상세주소", "배송메모", "택배사", "송장번호" } };
    foreach (var s in ShipmentsOf(req).Where(s => (int)s["shopId"] == shopId || (shopId == topShopId && (int)s["topShopId"] == topShopId)))
        rows.Add(new object[] { rows.Count, (string)s["orderId"], (string)s["createDateTime"], (int)s["shipmentId"], statusNames[(int)s["shipmentStatus"]],
            string.Join(", ", s["productList"].Select(p => (string)p["name"])), s["productList"].Sum(p => (int)p["count"]), (int)s["totalCost"],
            (string)s["customerName"], (string)s["customerTel"], (string)s["roadAddress"], (string)s["addressDetail"], (string)s["shipmentMemo"],
            (string)s["courierName"], (string)s["transportDocumentNumber"] });
    return Results.File(XlsxWriter.Write(rows), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", req.Query["createFileName"] + ".xlsx");
});

app.Run("http://127.0.0.1:5080");

// ── helpers ──

static async Task<JObject> Body(HttpRequest req) => Parse(await new StreamReader(req.Body).ReadToEndAsync());

// The answer as JSON, checked first to read into the class the client reads it into.
static IResult Answer<T>(JToken value)
{
    string json = value.ToString(Formatting.None);
    JsonConvert.DeserializeObject<T>(json);
    return Results.Content(json, "application/json; charset=utf-8");
}

static JArray Page(IEnumerable<JObject> list, HttpRequest req)
{
    int limit = int.Parse(req.Query["limitCount"]);
    return new JArray(list.Skip((int.Parse(req.Query["pageIndex"]) - 1) * limit).Take(limit));
}

// Created between startDateTime and endDateTime, newest first.
static IEnumerable<JObject> Between(IEnumerable<JObject> list, HttpRequest req)
{
    DateTime from = Time(req.Query["startDateTime"]), to = Time(req.Query["endDateTime"]);
    return list.Where(o => Time((string)o["createDateTime"]) >= from && Time((string)o["createDateTime"]) < to)
        .OrderByDescending(o => (string)o["createDateTime"]);
}

IEnumerable<JObject> OrdersOf(HttpRequest req)
{
    int[] status = Ints(req.Query["orderStatusList"]), delivery = Ints(req.Query["deliveryTypeList"]);
    return Between(state.Orders, req).Where(o => (status.Length == 0 || status.Contains((int)o["orderStatus"])) && delivery.Contains((int)o["deliveryType"]));
}

IEnumerable<JObject> ShipmentsOf(HttpRequest req)
{
    int[] status = Ints(req.Query["shipmentStatusList"]), types = Ints(req.Query["shipmentTypeList"]);
    return Between(state.Shipments, req).Where(s => (status.Length == 0 || status.Contains((int)s["shipmentStatus"])) && types.Contains((int)s["shipmentType"]));
}

JObject Shipment(int id) => state.Shipments.FirstOrDefault(s => (int)s["shipmentId"] == id);

// The three order tabs: new and in progress (1-4), complete (5, 6), cancelled (7).
static IResult OrdCnt(IEnumerable<JObject> orders) => Answer<OrdCntResponse>(new JObject
{
    ["newAndStartCount"] = orders.Count(o => (int)o["orderStatus"] <= 4),
    ["completeCount"] = orders.Count(o => (int)o["orderStatus"] == 5 || (int)o["orderStatus"] == 6),
    ["cancelCount"] = orders.Count(o => (int)o["orderStatus"] == 7),
});

static IResult MallCnt(IEnumerable<JObject> shipments) => Answer<MallOrdCnt>(new JObject
{
    ["newCount"] = shipments.Count(s => (int)s["shipmentStatus"] == 1),
    ["readyCount"] = shipments.Count(s => (int)s["shipmentStatus"] == 2),
    ["deliveryCount"] = shipments.Count(s => (int)s["shipmentStatus"] == 3),
    ["completeCount"] = shipments.Count(s => (int)s["shipmentStatus"] == 4),
    ["cancelCount"] = shipments.Count(s => (int)s["shipmentStatus"] == 5),
});

// Orders or shipments of topShopId (and shopId when given) paid by paymentTypeList, one page and the total.
static IResult Search<T>(IEnumerable<JObject> list, HttpRequest req, Func<JObject, bool> done)
{
    int[] payments = Ints(req.Query["paymentTypeList"]);
    var found = Between(list, req).Where(o => done(o) && (int)o["topShopId"] == int.Parse(req.Query["topShopId"])
        && (string.IsNullOrEmpty(req.Query["shopId"]) || (int)o["shopId"] == int.Parse(req.Query["shopId"]))
        && payments.Contains((int)o["paymentType"])).ToList();
    return Answer<T>(new JObject { ["totalCount"] = found.Count, ["list"] = Page(found, req) });
}

IResult Statistics(HttpRequest req, Func<JObject, bool> ofShop)
{
    DateTime from = Time(req.Query["startDate"]), to = Time(req.Query["endDate"]).AddDays(1);
    int[] payments = Ints(req.Query["paymentList"]);
    bool mall = Ints(req.Query["deliveryTypeList"]).Contains(4);
    // kind 1 배달, 2 포장, 3 묶음: an order's deliveryType, a shipment's shipmentType
    var done = mall
        ? state.Shipments.Where(s => (int)s["shipmentStatus"] == 4).Select(s => (s, kind: (int)s["shipmentType"]))
        : state.Orders.Where(o => (int)o["orderStatus"] == 5 || (int)o["orderStatus"] == 6).Select(o => (s: o, kind: (int)o["deliveryType"]));
    var rows = done.Where(x => ofShop(x.s) && payments.Contains((int)x.s["paymentType"])
        && Time((string)x.s["createDateTime"]) >= from && Time((string)x.s["createDateTime"]) < to).ToList();
    int count(int kind) => rows.Count(x => x.kind == kind);
    int cost(int kind) => rows.Where(x => x.kind == kind).Sum(x => (int)x.s["totalCost"]);
    return Answer<List<StcsData>>(new JArray(new JObject
    {
        ["deliveryCount"] = count(1), ["deliveryCost"] = cost(1),
        ["wrapCount"] = count(2), ["wrapCost"] = cost(2),
        ["bundleCount"] = count(3), ["bundleCost"] = cost(3),
    }));
}

// Copies a body's values onto the shop it names (shopStaTpcd is the shop's status); the
// request's own fields (uuid, modifier, store) are left out, and a body naming no shop changes nothing.
IResult ChangeShops(IEnumerable<JToken> items)
{
    var skip = new[] { "uuid", "modifierId", "modifierType", "modifierTp", "chanlTpcd", "storeId", "topShopId", "shopId", "prevShopStatus" };
    foreach (JObject item in items.Where(i => i["shopId"] != null))
    {
        var shop = state.Shop((int)item["shopId"]);
        if (shop == null)
            return Results.NotFound();
        foreach (var p in item.Properties().Where(p => !skip.Contains(p.Name)))
            shop[p.Name == "shopStaTpcd" ? "shopStatus" : p.Name] = p.Value;
    }
    return Results.Ok();
}

// Sets the order's status and the time of that step, then pushes messageType 6.
IResult SetOrderStatus(JObject body, int status, string timeField)
{
    var order = state.Order((string)body["orderId"]);
    if (order == null)
        return Results.NotFound();
    order["orderStatus"] = status;
    order[timeField] = DateTime.Now.ToString(TimeFormat);
    if (body["completeTime"] != null)
        order["completeTime"] = body["completeTime"];
    if (status == 7)
    {
        order["cancelType"] = body["cancelType"];
        order["cancelReason"] = body["cancelReason"];
    }
    Push(6, (string)body["uuid"], (int)order["shopId"], new SetOrderStatusMessage
    {
        orderId = (string)order["id"],
        orderStatus = status,
        completeTime = (int)order["completeTime"],
        cancelReason = (string)order["cancelReason"],
        cancelType = (int)order["cancelType"],
    });
    return Results.Ok();
}

// shipmentId, or shipmentList [{shipmentId, courierType, transportDocumentNumber}]
IResult SetShipmentStatus(JObject body, int status, string timeField)
{
    var items = body["shipmentList"]?.Children<JObject>().ToList() ?? new List<JObject> { body };
    foreach (var item in items)
    {
        var shipment = Shipment((int)item["shipmentId"]);
        if (shipment == null)
            return Results.NotFound();
        shipment["shipmentStatus"] = status;
        shipment[timeField] = DateTime.Now.ToString(TimeFormat);
        foreach (var name in new[] { "courierType", "transportDocumentNumber", "cancelType", "cancelReason" })
            if (item[name] != null)
                shipment[name] = item[name];
    }
    return Results.Ok();
}

// {messageType, uuid, data} on the topics of the shop and of its store.
void Push(int messageType, string uuid, int shopId, object data)
{
    var shop = state.Shop(shopId);
    var topics = new List<string> { $"1-{shop["shopType"]}-{shop["id"]}" };
    if (state.Shop((int)shop["topShopId"]) is JObject store)
        topics.Add($"1-{store["shopType"]}-{store["id"]}");
    StompPublisher.Publish(topics.ToArray(), JsonConvert.SerializeObject(new MqttMessage { messageType = messageType, uuid = uuid, data = data }));
}

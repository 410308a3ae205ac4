// Stand-in for the card service, the server the program calls (../shared/card-service.md): it
// answers those calls alone, from data it holds in memory. Payment is a billing service, so an
// order stays unpaid until this stand-in's own POST stub/pay marks it paid; the program never
// makes that call.
using System.Security.Cryptography;
using System.Text;
using QRCoder;

var key = RSA.Create();
key.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "private.pem")));
string Decrypt(string value) =>
    Encoding.UTF8.GetString(key.Decrypt(Convert.FromBase64String(value), RSAEncryptionPadding.Pkcs1));

var cards = new List<Card>
{
    new Card { id = "1", cardNo = "16909060", cardholderName = "张三", cardholderMobile = "13800000001", balance = 12300 },
    new Card { id = "2", cardNo = "305419896", cardholderName = "李四", cardholderMobile = "13800000002", balance = 5000 },
};
var choices = new List<RechargeFree>
{
    new RechargeFree(10000, 500),
    new RechargeFree(20000, 1500),
    new RechargeFree(50000, 5000),
};
var orders = new Dictionary<string, PayOrder>();
var locker = new object();

var app = WebApplication.Create(args);

app.MapPost("admin/login", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form["username"] == "admin" && Decrypt(form["password"]) == "123456")
    {
        return Message.Success("", new { userId = "1", username = "admin", stationId = "1", stationName = "第一服务站" });
    }
    return Message.Error("用户名或密码错误");
});

app.MapGet("logout", () => Results.Ok());

app.MapGet("admin/cardMgr/rechargeFree/getList", () => Message.Success("", choices));

app.MapGet("admin/cardMgr/cardInfo", (string cardNo) =>
{
    lock (locker)
    {
        Card card = cards.Find(c => c.cardNo == cardNo);
        return card == null ? Message.Error("未找到该卡信息") : Message.Success("", card);
    }
});

// A known card number keeps its id and balance and takes the holder details sent; an unknown one
// is created with a zero balance.
app.MapPost("admin/cardMgr/cardInfo/activePersonalCards", (List<Card> sent) =>
{
    lock (locker)
    {
        var saved = new List<Card>();
        foreach (Card item in sent)
        {
            Card card = cards.Find(c => c.cardNo == item.cardNo);
            if (card == null)
            {
                card = new Card { id = (cards.Count + 1).ToString(), cardNo = item.cardNo };
                cards.Add(card);
            }
            card.cardholderName = item.cardholderName;
            card.cardholderMobile = item.cardholderMobile;
            saved.Add(card);
        }
        return Message.Success("保存成功", saved);
    }
});

app.MapGet("admin/cardMgr/cardInfo/findByIds", (string cardIds) =>
{
    lock (locker)
    {
        return Message.Success("", cardIds.Split(',').Select(id => cards.Find(c => c.id == id)).ToList());
    }
});

app.MapPost("admin/cardMgr/cardInfo/refund", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string cardId = Decrypt(form["cardId"]);
    long amount = (long)decimal.Parse(Decrypt(form["amount"]));
    lock (locker)
    {
        Card card = cards.Find(c => c.id == cardId);
        if (card == null)
        {
            return Message.Error("未找到该卡信息");
        }
        if (amount > card.balance)
        {
            return Message.Error("退款金额不能大于电卡余额");
        }
        card.balance -= amount;
        return Message.Success("退款成功", card);
    }
});

app.MapPost("pay/weChatNavitePay/getPayString", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var order = new PayOrder
    {
        payOrderNo = Guid.NewGuid().ToString("N"),
        money = long.Parse(form["money"]),
        cardIds = Decrypt(form["cardIds"]).Split(','),
    };
    order.qrCode = "pay:" + order.payOrderNo;
    lock (locker)
    {
        if (order.cardIds.Any(id => !cards.Exists(c => c.id == id)))
        {
            return Message.Error("未找到该卡信息");
        }
        orders.Add(order.payOrderNo, order);
    }
    return Message.Success("", new { order.payOrderNo, order.qrCode });
});

app.MapGet("admin/cardMgr/recharge/getQRCode", (string content, int width) =>
{
    using var data = new QRCodeGenerator().CreateQrCode(content, QRCodeGenerator.ECCLevel.M);
    int pixelsPerModule = Math.Max(1, width / data.ModuleMatrix.Count);
    return Results.File(new PngByteQRCode(data).GetGraphic(pixelsPerModule), "image/png");
});

app.MapPost("admin/cardMgr/recharge/isSucc", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (locker)
    {
        return Results.Json(new { isSucc = orders.TryGetValue(form["tradeNo"], out PayOrder order) && order.paid });
    }
});

// Marks an order paid once, crediting each of its cards with the money and the bonus of the
// top-up choice of that amount.
app.MapPost("stub/pay", (string tradeNo) =>
{
    lock (locker)
    {
        if (!orders.TryGetValue(tradeNo, out PayOrder order))
        {
            return Results.NotFound();
        }
        if (!order.paid)
        {
            order.paid = true;
            long free = choices.Find(c => c.rechargeMoney == order.money)?.freeMoney ?? 0;
            foreach (string id in order.cardIds)
            {
                cards.Find(c => c.id == id).balance += order.money + free;
            }
        }
        return Results.Json(new { isSucc = true });
    }
});

app.Run();

class Card
{
    public string id { get; set; }
    public string cardNo { get; set; }
    public string cardholderName { get; set; }
    public string cardholderMobile { get; set; }
    public double balance { get; set; }
}

record RechargeFree(long rechargeMoney, long freeMoney);

class PayOrder
{
    public string payOrderNo { get; set; }
    public string qrCode { get; set; }
    public long money { get; set; }
    public string[] cardIds { get; set; }
    public bool paid { get; set; }
}

static class Message
{
    public static IResult Success(string content, object result) =>
        Results.Json(new { type = "success", content, result });

    public static IResult Error(string content) =>
        Results.Json(new { type = "error", content, result = (object)null });
}

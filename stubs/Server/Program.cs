// Stand-in for the app's backend: the calls the app makes, answered from data.json. Passwords
// changed through the app are kept for the server's lifetime only.
using System.Text.Json;
using CrazyPoints_ForClient;
using CrazyPoints_ForClient.Models;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
var security = new DataSecurityClass();

string Decr(string text)
{
    try { return security.Decr(text ?? ""); }
    catch (FormatException) { return null; }
    catch (System.Security.Cryptography.CryptographicException) { return null; }
}

async Task<Dictionary<string, string>> Form(HttpRequest request) =>
    (await request.ReadFormAsync()).ToDictionary(field => field.Key, field => field.Value.ToString());

Member ByCid(Dictionary<string, string> form) => data.Members.FirstOrDefault(m => m.CID == form.GetValueOrDefault("CID"));

app.MapPost("/Client/ClientLogin", async (HttpRequest request) =>
{
    var form = await Form(request);
    string uid = Decr(form.GetValueOrDefault("UID")), password = Decr(form.GetValueOrDefault("PAS"));
    var member = data.Members.FirstOrDefault(m => m.UID == uid && m.PASSWORD == password);
    if (member == null)
        return new { CID = "", CNAME = "", BM = "", BD = "", TID = "", POINTS = "", STATUS = "Invalid Login ID or Password" };
    return new { member.CID, CNAME = security.Encr(member.CNAME), member.BM, member.BD, TID = security.Encr(member.TID), POINTS = security.Encr(member.POINTS), STATUS = "SUCCESS" };
});

app.MapPost("/Client/ClientForgotLoginPassword", async (HttpRequest request) =>
{
    var form = await Form(request);
    bool registered = data.Members.Any(m => m.UID == form.GetValueOrDefault("UID"));
    return new { STATUS = registered ? "Your password has been sent to your registered mobile number." : "This mobile number is not registered." };
});

app.MapPost("/Client/GetMyPoints", async (HttpRequest request) =>
{
    var member = ByCid(await Form(request));
    return member == null ? Results.NotFound() : Results.Ok(new { TID = security.Encr(member.TID), POINTS = security.Encr(member.POINTS) });
});

app.MapPost("/Client/GetClientTransaction", async (HttpRequest request) =>
{
    var member = ByCid(await Form(request));
    return member == null ? Results.NotFound() : Results.Ok(member.TRANSACTIONS.Select(t => new
    {
        BNAME = security.Encr(t.BNAME), FBA = security.Encr(t.FBA), BNO = security.Encr(t.BNO),
        AMT = security.Encr(t.AMT), PR = security.Encr(t.PR), PC = security.Encr(t.PC), t.TDATE,
    }));
});

app.MapPost("/Client/ChangeLoginPassword", async (HttpRequest request) =>
{
    var form = await Form(request);
    var member = ByCid(form);
    if (member == null || member.PASSWORD != Decr(form.GetValueOrDefault("LPASS")))
        return new { STATUS = "Current Password is Wrong" };
    member.PASSWORD = Decr(form.GetValueOrDefault("NLPASS"));
    return new { STATUS = "Login Password Changed Successfully" };
});

app.MapPost("/Business/GetAllCities", async (HttpRequest request) =>
{
    var form = await Form(request);
    return data.Cities.Where(c => c.STATE == form.GetValueOrDefault("STATE")).Select(c => new { c.CITY });
});

app.MapPost("/Business/GetAllMerchantsInCities", async (HttpRequest request) =>
{
    var form = await Form(request);
    return data.Merchants.Where(m => m.CITY == form.GetValueOrDefault("CITY")).Select(m => new
    {
        m.BCAT, BNAME = security.Encr(m.BNAME), MBA = security.Encr(m.MBA), OFFER = security.Encr(m.OFFER),
    });
});

app.Run();

class Data
{
    public List<Member> Members { get; set; }
    public List<City> Cities { get; set; }
    public List<Merchant> Merchants { get; set; }
}

class Member : CLoginClass
{
    public string UID { get; set; }
    public string PASSWORD { get; set; }
    public string BM { get; set; }
    public string BD { get; set; }
    public List<MyTransactionsClass> TRANSACTIONS { get; set; }
}

class City : CityClass
{
    public string STATE { get; set; }
}

class Merchant : OfferClass
{
    public string CITY { get; set; }
}

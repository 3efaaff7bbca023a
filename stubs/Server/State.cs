// Stand-in for the DaiLi back end: its state (agents, orders, money, reviews), seeded from data.json and kept in memory.
using System.Reflection;
using System.Text.Json;

namespace DaiLi.Server;

public class Settings
{
    public decimal WithdrawFee { get; set; } = 2.00m;
    public decimal AuthFee { get; set; } = 2.00m;
    public int ReviewSeconds { get; set; } = 30;   // a submitted bank card / ID photos pass review after this long (0: never)
    public int CaptchaMinutes { get; set; } = 5;
    public int SmsMinutes { get; set; } = 10;
    public int PageSize { get; set; } = 10;
}

public class AppVersion
{
    public int AppType { get; set; }
    public string Version { get; set; }
    public bool ForceUpdate { get; set; }
    public string AndroidDownUrl { get; set; }
    public string IosDownUrl { get; set; }
    public string Description { get; set; }
}

public class BankCard
{
    public string CardNo { get; set; }
    public string UserName { get; set; }
    public string BankName { get; set; }
    public string BankOfDeposit { get; set; }
    public string Province { get; set; }
    public string City { get; set; }
    public int Status { get; set; }                 // AgentBankCardStatus: None -10, Submit 0, Success 10, Reject 20
    public double MinutesAgo { get; set; }
    public DateTime Submitted { get; set; }
}

public class IdPhotos
{
    public string CardFront { get; set; }
    public string CardBack { get; set; }
    public string CardBody { get; set; }
    public int Status { get; set; } = 30;           // IdentityCardImgStatus: Submit 0, Success 10, Fail 20, Not 30
    public double MinutesAgo { get; set; }
    public DateTime Submitted { get; set; }
}

public class Agent
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }
    public string AreaCode { get; set; } = "+86";
    public string Password { get; set; }
    public string PayPassword { get; set; }
    public int Level { get; set; }                  // UserLevel: Normal 0, Vip 5, Area 10, Director 20, BonusDirector 30
    public string ParentId { get; set; }
    public string HeadImage { get; set; }
    public bool IsAuthenticate { get; set; }
    public string RealName { get; set; }
    public bool CanBigProduct { get; set; }
    public decimal Balance { get; set; }
    public string CompanyName { get; set; }
    public string CompanyAccount { get; set; }
    public string CompanyBank { get; set; }
    public string CompanyBankOfDeposit { get; set; }
    public double MinutesAgo { get; set; }
    public DateTime Created { get; set; }
    public BankCard BankCard { get; set; }
    public IdPhotos IdPhotos { get; set; }
}

public class OrderItem
{
    public string ProductName { get; set; }
    public int Count { get; set; }
    public decimal Price { get; set; }
    public decimal? Commission { get; set; }
    public string Unit { get; set; }
}

public class Order
{
    public string Id { get; set; }
    public string OrderNo { get; set; }
    public string OwnerId { get; set; }             // the agent the order counts for (its commission)
    public string BuyerId { get; set; }             // the team member who bought (null: a customer of the owner)
    public string BuyerName { get; set; }
    public int Status { get; set; }                 // OrderStatus: NoPay 0, HasPay 10, Confirm 15, NoReceive 20, HasReceive 30, HasCancel 100
    public bool Refund { get; set; }
    public double MinutesAgo { get; set; }
    public DateTime Created { get; set; }
    public List<OrderItem> Items { get; set; } = new();

    public decimal Amount => Items.Sum(i => i.Price * i.Count);
    public decimal Commission => Valid ? Items.Sum(i => (i.Commission ?? 0) * i.Count) : 0;
    public bool Valid => Status != 100 && !Refund;
}

public class Withdrawal
{
    public string Id { get; set; }
    public string AgentId { get; set; }
    public decimal Price { get; set; }
    public decimal Fee { get; set; }
    public string BankName { get; set; }
    public string BankNo { get; set; }
    public int Status { get; set; }                 // WithdrawType: Normal 0, Success 10, Fail 20
    public double MinutesAgo { get; set; }
    public double StatusMinutesAgo { get; set; }
    public DateTime Created { get; set; }
    public DateTime? StatusTime { get; set; }
}

public class AuthRecord
{
    public string AgentId { get; set; }
    public string RealName { get; set; }
    public bool Success { get; set; }
    public string Reason { get; set; }
    public decimal Cost { get; set; }
    public double MinutesAgo { get; set; }
    public DateTime Created { get; set; }
}

public class Product
{
    public string Name { get; set; }
    public decimal VipPrice { get; set; }
    public decimal SellPrice { get; set; }
    public int Type { get; set; }
    public string ThumbImage { get; set; }
}

public class Region
{
    public Guid Id { get; set; }
    public Guid FatherId { get; set; }
    public string Name { get; set; }
}

public class Country
{
    public string Code { get; set; }
    public string Name { get; set; }
}

public class Feedback
{
    public string AgentId { get; set; }
    public int FeedbackType { get; set; }
    public string Content { get; set; }
    public DateTime Created { get; set; }
}

public class DirectorApplication
{
    public string AgentId { get; set; }
    public string Mobile { get; set; }
    public string CountryCode { get; set; }
    public string UserName { get; set; }
    public string CardNO { get; set; }
    public string Area { get; set; }
    public string Address { get; set; }
    public string Reason { get; set; }
    public DateTime Created { get; set; }
}

public class Data
{
    public Settings Settings { get; set; } = new();
    public List<AppVersion> AppVersions { get; set; } = new();
    public List<Agent> Agents { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Order> PlatformOrders { get; set; } = new();
    public List<Withdrawal> Withdrawals { get; set; } = new();
    public List<AuthRecord> AuthRecords { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public List<string> Banks { get; set; } = new();
    public List<Region> Regions { get; set; } = new();
    public List<Country> Countries { get; set; } = new();
    public List<Feedback> Feedbacks { get; set; } = new();
    public List<DirectorApplication> DirectorApplications { get; set; } = new();
}

public record Code(string Value, DateTime Expires);

/// <summary>The whole back end's memory; every handler runs under its lock.</summary>
public class State
{
    public readonly object Lock = new();
    public Data Data;
    public readonly Dictionary<string, string> Tokens = new();           // token -> agent id
    public readonly Dictionary<string, Code> Captchas = new();           // identify -> captcha
    public readonly Dictionary<string, Code> Sms = new();                // phone -> SMS code
    public readonly Dictionary<string, (string Type, byte[] Bytes)> Images = new(); // uploaded pictures by file name
    public readonly HashSet<string> SeedImages = new(StringComparer.OrdinalIgnoreCase);
    readonly Random random = new();

    public Settings Settings => Data.Settings;

    public static State Load(string dataFile)
    {
        string json;
        if (dataFile != null) json = File.ReadAllText(dataFile);
        else
        {
            var beside = Path.Combine(Path.GetDirectoryName(typeof(State).Assembly.Location) ?? AppContext.BaseDirectory, "data.json");
            if (File.Exists(beside)) json = File.ReadAllText(beside);
            else
            {
                using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("DaiLi.Server.data.json");
                json = new StreamReader(s).ReadToEnd();
            }
        }
        var data = JsonSerializer.Deserialize<Data>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var now = DateTime.Now;
        foreach (var a in data.Agents)
        {
            a.Created = now.AddMinutes(-a.MinutesAgo);
            a.BankCard ??= new BankCard { Status = -10 };
            a.BankCard.Submitted = now.AddMinutes(-a.BankCard.MinutesAgo);
            a.IdPhotos ??= new IdPhotos();
            a.IdPhotos.Submitted = now.AddMinutes(-a.IdPhotos.MinutesAgo);
        }
        foreach (var o in data.Orders.Concat(data.PlatformOrders))
        {
            o.Created = now.AddMinutes(-o.MinutesAgo);
            if (string.IsNullOrEmpty(o.Id)) o.Id = Guid.NewGuid().ToString();
        }
        foreach (var w in data.Withdrawals)
        {
            w.Created = now.AddMinutes(-w.MinutesAgo);
            if (w.Status != 0) w.StatusTime = now.AddMinutes(-w.StatusMinutesAgo);
            w.Id ??= Guid.NewGuid().ToString();
        }
        foreach (var r in data.AuthRecords) r.Created = now.AddMinutes(-r.MinutesAgo);
        var state = new State { Data = data };
        foreach (var path in data.Agents.SelectMany(a => new[] { a.HeadImage, a.IdPhotos.CardFront, a.IdPhotos.CardBack, a.IdPhotos.CardBody })
                     .Concat(data.Products.Select(p => p.ThumbImage)))
            if (!string.IsNullOrEmpty(path) && path.StartsWith("images/")) state.SeedImages.Add(path.Substring("images/".Length));
        return state;
    }

    public string NewDigits(int n)
    {
        var chars = new char[n];
        for (int i = 0; i < n; i++) chars[i] = (char)('0' + random.Next(10));
        return new string(chars);
    }

    public Agent AgentById(string id) => Data.Agents.FirstOrDefault(a => a.Id == id);
    public Agent AgentByPhone(string phone) => Data.Agents.FirstOrDefault(a => a.Phone == phone);
    public IEnumerable<Agent> Children(Agent a) => Data.Agents.Where(c => c.ParentId == a.Id);

    public List<Agent> Descendants(Agent a)
    {
        var all = new List<Agent>();
        var queue = new Queue<Agent>(Children(a));
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            all.Add(c);
            foreach (var g in Children(c)) queue.Enqueue(g);
        }
        return all;
    }

    /// <summary>Reviews that the back office would have done by now (bank cards and ID photos pass after ReviewSeconds).</summary>
    public void RunReviews(Agent a)
    {
        if (Settings.ReviewSeconds <= 0) return;
        var due = DateTime.Now.AddSeconds(-Settings.ReviewSeconds);
        if (a.BankCard.Status == 0 && a.BankCard.Submitted <= due) a.BankCard.Status = 10;
        if (a.IdPhotos.Status == 0 && a.IdPhotos.Submitted <= due) a.IdPhotos.Status = 10;
    }

    // Periods as the app names them: Total 0, Month 1, Week 2, Today 3 (anything else: all time).
    public static DateTime PeriodStart(int period)
    {
        var today = DateTime.Today;
        return period switch
        {
            1 => new DateTime(today.Year, today.Month, 1),
            2 => today.AddDays(-(((int)today.DayOfWeek + 6) % 7)),
            3 => today,
            _ => DateTime.MinValue,
        };
    }

    public static bool InPeriod(DateTime t, int period) => t >= PeriodStart(period);
}

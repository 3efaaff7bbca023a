// Stand-in for the DaiLi back end: every endpoint the app posts to (APIPath, APIPathTwo, the image upload) and its rules.
using System.IO.Compression;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace DaiLi.Server;

public class Routes
{
    readonly State s;
    readonly Dictionary<string, (bool Login, Func<Req, object> Run)> handlers;
    byte[] apk;

    public Routes(State state)
    {
        s = state;
        handlers = new(StringComparer.OrdinalIgnoreCase)
        {
            // account
            ["VCCode"] = (false, Captcha),
            ["VCode"] = (false, Captcha),
            ["Login"] = (false, Login),
            ["SendSMSCode"] = (false, SendSMSCode),
            ["Register"] = (false, Register),
            ["FindPassword"] = (false, FindPassword),
            ["ChangePassword"] = (true, ChangePassword),
            ["LoginOut"] = (false, LoginOut),
            ["GetCountry"] = (false, GetCountry),
            ["AppInterface"] = (false, AppInterface),
            // home and team
            ["TransductiveReport"] = (true, TransductiveReport),
            ["UserCommissionReport"] = (true, UserCommissionReport),
            ["OrderReport"] = (true, OrderReport),
            ["WithdrawReport"] = (true, WithdrawReport),
            ["WithdrawList"] = (true, WithdrawList),
            ["UserInfo"] = (true, r => Team(r, false)),
            ["Family"] = (true, r => Team(r, true)),
            ["UserInfoCharts"] = (true, UserInfoCharts),
            ["RecommendedProduct"] = (false, RecommendedProduct),
            // orders
            ["OrderInfoReport"] = (true, OrderInfoReport),
            ["Order"] = (true, r => Orders(r, s.Data.Orders)),
            ["OrderDetail"] = (true, r => OrderDetail(r, s.Data.Orders)),
            ["PlatformOrder"] = (true, r => r.User.CanBigProduct ? Orders(r, s.Data.PlatformOrders) : Fail("您没有查看平台订单的权限")),
            ["PlatformOrderDetail"] = (true, r => r.User.CanBigProduct ? OrderDetail(r, s.Data.PlatformOrders) : Fail("您没有查看平台订单的权限")),
            ["GetOrderRelationList"] = (true, GetOrderRelationList),
            // money
            ["GetAgentPayData"] = (true, GetAgentPayData),
            ["CheckedAgentPay"] = (true, CheckedAgentPay),
            ["PayServiceCharge"] = (true, PayServiceCharge),
            ["AgentSinglePay"] = (true, AgentSinglePay),
            ["GetWithdrawList"] = (true, WithdrawList),
            ["UserMobileSMSSend"] = (true, UserMobileSMSSend),
            ["ValidateSmsCode"] = (true, ValidateSmsCode),
            ["PayPasswordSave"] = (true, PayPasswordSave),
            ["BankCardName"] = (false, r => Ok(s.Data.Banks.ToList())),
            ["BankCardCity"] = (false, r => Ok(s.Data.Regions.Select(g => new { g.Id, g.FatherId, g.Name }).ToList())),
            ["AgentBankCardInfo"] = (true, AgentBankCardInfo),
            ["AgentBankCard"] = (true, AgentBankCard),
            // identity and the rest
            ["RealNameAuth"] = (true, RealNameAuth),
            ["RealNameAuthList"] = (true, RealNameAuthList),
            ["IdentityCardImgChecked"] = (true, IdentityCardImgChecked),
            ["IdentityCardImgAdd"] = (true, IdentityCardImgAdd),
            ["DirectorUpgradeCheck"] = (true, DirectorUpgradeCheck),
            ["DirectorUpgrade"] = (true, DirectorUpgrade),
            ["DirectorUpgradeNoUser"] = (false, DirectorUpgradeNoUser),
            ["FeedbackType"] = (true, Feedback),
        };
    }

    public string Find(string segment) => handlers.Keys.FirstOrDefault(k => string.Equals(k, segment, StringComparison.OrdinalIgnoreCase));

    public object Handle(string name, Req r)
    {
        var (login, run) = handlers[name];
        if (string.IsNullOrEmpty(AsText(Req.Get(r.Root, "Sign")))) return Fail("签名错误");
        if (r.Token != null && s.Tokens.TryGetValue(r.Token, out var id)) r.User = s.AgentById(id);
        if (login && r.User == null) return Fail("登录已失效，请重新登录", 401);
        if (r.User != null) s.RunReviews(r.User);
        return run(r);
    }

    static string AsText(JsonNode n) => Req.AsString(n);

    // ---- replies -------------------------------------------------------------------------------------------------
    public static object Ok(object data, string message = "成功") => new { Code = 0, Message = message, Data = data };
    public static object Fail(string message, int code = 1) => new { Code = code, Message = message };   // no Data: a typed value (bool) stays its default
    static decimal M(decimal d) => Math.Round(d, 2) + 0.00m;
    static string T(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
    static List<T> Page<T>(IEnumerable<T> items, int? page, int size) => items.Skip(Math.Max(0, page ?? 0) * size).Take(size).ToList();
    static string Mask(string cardNo) => string.IsNullOrEmpty(cardNo) || cardNo.Length < 8 ? cardNo ?? "" : cardNo[..4] + " **** **** " + cardNo[^4..];
    static bool IsMobile(string m, string country = "+86") =>
        m != null && (country == null || country.TrimStart('+') == "86" ? Regex.IsMatch(m, @"^1\d{10}$") : Regex.IsMatch(m, @"^\d{5,15}$"));
    static bool IsIdNo(string n) => n != null && Regex.IsMatch(n, @"^\d{17}[\dXx]$");
    static bool IsCardNo(string n) => n != null && Regex.IsMatch(n, @"^\d{12,19}$");
    static bool Empty(params string[] values) => values.Any(string.IsNullOrEmpty);
    static readonly int[] Periods = { 0, 1, 2, 3 }; // Total, Month, Week, Today

    object UserInfoOf(Agent a, string token, Req r) => new
    {
        UserId = a.Id,
        UserName = a.Name,
        Mobile = a.Phone,
        PhoneNum = a.Phone,
        PhoneAreCode = a.AreaCode,
        HeadImage = r.Url(a.HeadImage),
        UserLevel = a.Level,
        IsAuthenticate = a.IsAuthenticate,
        CanBigProduct = a.CanBigProduct,
        RealName = a.RealName ?? "",
        CreateTime = T(a.Created),
        Token = token,
    };

    object MemberOf(Agent a, Req r) => new
    {
        UserId = a.Id,
        UserName = a.Name,
        Mobile = a.Phone,
        HeadImage = r.Url(a.HeadImage),
        UserLevel = a.Level,
        CreateTime = T(a.Created),
        ChildCount = s.Children(a).Count(),
    };

    // ---- captcha and SMS -----------------------------------------------------------------------------------------
    object Captcha(Req r)
    {
        var identify = r.Str();
        if (string.IsNullOrEmpty(identify)) return Fail("设备标识不能为空");
        var code = s.NewDigits(4);
        s.Captchas[identify] = new Code(code, DateTime.Now.AddMinutes(s.Settings.CaptchaMinutes));
        ServerHost.ShowCaptcha(identify, code);
        return Ok(Convert.ToBase64String(Png.Captcha(code, Environment.TickCount)), "获取验证码成功");
    }

    /// <summary>Checks (and uses up) an image captcha: the one issued to <paramref name="identify"/>, or, when the request
    /// does not name its device, any live captcha with that code. Returns the error, or null.</summary>
    string CheckCaptcha(string identify, string code)
    {
        if (string.IsNullOrEmpty(code)) return "请输入图片验证码";
        var now = DateTime.Now;
        string key = null;
        if (!string.IsNullOrEmpty(identify))
        {
            if (!s.Captchas.TryGetValue(identify, out var c)) return "请先获取图片验证码";
            if (c.Expires < now) { s.Captchas.Remove(identify); return "图片验证码已过期，请重新获取"; }
            if (!string.Equals(c.Value, code, StringComparison.OrdinalIgnoreCase)) return "图片验证码错误";
            key = identify;
        }
        else
        {
            key = s.Captchas.Where(kv => kv.Value.Expires >= now && string.Equals(kv.Value.Value, code, StringComparison.OrdinalIgnoreCase))
                .Select(kv => kv.Key).FirstOrDefault();
            if (key == null) return "图片验证码错误";
        }
        s.Captchas.Remove(key);
        return null;
    }

    void SendSms(string phone)
    {
        var code = s.NewDigits(6);
        s.Sms[phone] = new Code(code, DateTime.Now.AddMinutes(s.Settings.SmsMinutes));
        ServerHost.ShowSms(phone, code);
    }

    string CheckSms(string phone, string code, bool useUp)
    {
        if (string.IsNullOrEmpty(code)) return "请输入短信验证码";
        if (phone == null || !s.Sms.TryGetValue(phone, out var c) || c.Value != code) return "短信验证码错误";
        if (c.Expires < DateTime.Now) { s.Sms.Remove(phone); return "短信验证码已过期，请重新获取"; }
        if (useUp) s.Sms.Remove(phone);
        return null;
    }

    object SendSMSCode(Req r)
    {
        string mobile = r.Str("mobile"), country = r.Str("countryCode"), captcha = r.Str("validateCode");
        if (string.IsNullOrEmpty(mobile)) return Fail("请输入手机号");
        if (!IsMobile(mobile, country)) return Fail("手机号格式不正确");
        var error = CheckCaptcha(null, captcha);
        if (error != null) return Fail(error);
        if (r.Int("type") == 1 && s.AgentByPhone(mobile) == null) return Fail("该手机号未注册");
        SendSms(mobile);
        return Ok(true, "验证码发送成功");
    }

    object UserMobileSMSSend(Req r)
    {
        var error = CheckCaptcha(r.Str("identify"), r.Str("validateCode"));
        if (error != null) return Fail(error);
        SendSms(r.User.Phone);
        return Ok(true, "验证码发送成功");
    }

    object ValidateSmsCode(Req r)
    {
        var error = CheckSms(r.User.Phone, r.Str(), false);
        return error != null ? Fail(error) : Ok(true, "验证成功");
    }

    // ---- account -------------------------------------------------------------------------------------------------
    string NewToken(Agent a)
    {
        var token = Guid.NewGuid().ToString("N");
        s.Tokens[token] = a.Id;
        return token;
    }

    void EndTokens(Agent a)
    {
        foreach (var t in s.Tokens.Where(kv => kv.Value == a.Id).Select(kv => kv.Key).ToList()) s.Tokens.Remove(t);
    }

    object Login(Req r)
    {
        string mobile = r.Str("mobile"), password = r.Str("password"), captcha = r.Str("validateCode");
        if (string.IsNullOrEmpty(mobile)) return Fail("请输入手机号");
        if (string.IsNullOrEmpty(password)) return Fail("请输入密码");
        var error = CheckCaptcha(null, captcha);
        if (error != null) return Fail(error);
        var agent = s.AgentByPhone(mobile);
        if (agent == null || agent.Password != password) return Fail("手机号或密码错误");
        return Ok(UserInfoOf(agent, NewToken(agent), r), "登录成功");
    }

    static string PasswordRule(string p) => p.Length < 6 || p.Length > 20 ? "密码长度需为6-20位" : null;

    object Register(Req r)
    {
        string mobile = r.Str("mobile"), password = r.Str("password"), code = r.Str("code");
        if (Empty(mobile, password, code)) return Fail("有信息未输入");
        if (!IsMobile(mobile)) return Fail("手机号格式不正确");
        if (s.AgentByPhone(mobile) != null) return Fail("该手机号已注册");
        var error = PasswordRule(password) ?? CheckSms(mobile, code, true);
        if (error != null) return Fail(error);
        var agent = new Agent
        {
            Id = Guid.NewGuid().ToString(), Name = mobile, Phone = mobile, Password = password, Level = 0, Created = DateTime.Now,
            HeadImage = "", BankCard = new BankCard { Status = -10 }, IdPhotos = new IdPhotos(),
        };
        s.Data.Agents.Add(agent);
        return Ok(UserInfoOf(agent, NewToken(agent), r), "注册成功");
    }

    object FindPassword(Req r)
    {
        string mobile = r.Str("mobile"), password = r.Str("password"), code = r.Str("code");
        if (Empty(mobile, password, code)) return Fail("有信息未输入");
        var agent = s.AgentByPhone(mobile);
        if (agent == null) return Fail("该手机号未注册");
        var error = PasswordRule(password) ?? CheckSms(mobile, code, true);
        if (error != null) return Fail(error);
        agent.Password = password;
        EndTokens(agent);
        return Ok(null, "密码修改成功");
    }

    object ChangePassword(Req r)
    {
        string oldPassword = r.Str("oldpassword"), newPassword = r.Str("newpassword");
        if (Empty(oldPassword, newPassword)) return Fail("有信息未输入");
        if (r.User.Password != oldPassword) return Fail("原密码错误");
        if (newPassword == oldPassword) return Fail("新密码不能与原密码相同");
        var error = PasswordRule(newPassword);
        if (error != null) return Fail(error);
        r.User.Password = newPassword;
        EndTokens(r.User);
        return Ok(null, "密码修改成功");
    }

    object LoginOut(Req r)
    {
        if (r.Token != null) s.Tokens.Remove(r.Token);
        return Ok(null, "退出成功");
    }

    object GetCountry(Req r) => Ok(s.Data.Countries.Select(c => new { c.Code, Name = WebUtility.UrlEncode(c.Name) }).ToList());

    object AppInterface(Req r)
    {
        var type = r.Data is JsonObject ? r.Int("AppType") : 60;
        var v = s.Data.AppVersions.FirstOrDefault(x => x.AppType == type);
        if (v == null) return Fail("不支持的应用类型");
        return Ok(new { v.AppType, v.Version, v.ForceUpdate, AndroidDownUrl = r.Url(v.AndroidDownUrl), IosDownUrl = r.Url(v.IosDownUrl), v.Description });
    }

    // ---- home reports and team -----------------------------------------------------------------------------------
    IEnumerable<Order> OwnOrders(Agent a) => s.Data.Orders.Where(o => o.OwnerId == a.Id);

    object TransductiveReport(Req r) =>
        Ok(Periods.Select(p => new { TransductiveType = p, Count = s.Children(r.User).Count(c => State.InPeriod(c.Created, p)) }).ToList());

    object UserCommissionReport(Req r) =>
        Ok(Periods.Select(p => new { CommissionType = p, Count = M(OwnOrders(r.User).Where(o => State.InPeriod(o.Created, p)).Sum(o => o.Commission)) }).ToList());

    object OrderReport(Req r) =>
        Ok(Periods.Select(p => new { CommissionType = p, Count = OwnOrders(r.User).Count(o => o.Status != 100 && State.InPeriod(o.Created, p)) }).ToList());

    IEnumerable<Withdrawal> Withdrawals(Agent a) => s.Data.Withdrawals.Where(w => w.AgentId == a.Id);

    object WithdrawReport(Req r)
    {
        decimal Sum(int p) => M(Withdrawals(r.User).Where(w => w.Status != 20 && State.InPeriod(w.Created, p)).Sum(w => w.Price));
        return Ok(new { Total = Sum(0), Month = Sum(1), Week = Sum(2), Today = Sum(3) });
    }

    static string WithdrawStatus(int status) => status switch { 10 => "成功", 20 => "失败", _ => "处理中" };

    object WithdrawalOf(Withdrawal w) => new
    {
        w.Id,
        Month = w.Created.ToString("yyyy年MM月"),
        CreateTime = T(w.Created),
        StatusTime = w.StatusTime.HasValue ? T(w.StatusTime.Value) : "",
        w.BankName,
        BankNo = Mask(w.BankNo),
        Status = WithdrawStatus(w.Status),
        StatusEnum = w.Status,
        Price = M(w.Price),
        ServiceCharge = M(w.Fee),
    };

    object WithdrawList(Req r) =>
        Ok(Page(Withdrawals(r.User).OrderByDescending(w => w.Created), r.Int(), s.Settings.PageSize).Select(WithdrawalOf).ToList());

    object Team(Req r, bool allDescendants)
    {
        var root = r.User;
        var query = r.Str("QueryUserId");
        if (!string.IsNullOrEmpty(query) && query != r.User.Id)
        {
            root = s.AgentById(query);
            if (root == null) return Fail("用户不存在");
            if (!s.Descendants(r.User).Contains(root)) return Fail("无权查看该用户的团队");
        }
        var members = (allDescendants ? s.Descendants(root) : s.Children(root)).AsEnumerable();
        var period = r.Int("UserInfoQueryType") ?? 100;
        members = members.Where(m => State.InPeriod(m.Created, period));
        var level = r.Int("UserLevel") ?? 100;
        if (level != 100) members = members.Where(m => level == 20 ? m.Level >= 20 : m.Level == level);
        var key = r.Str("Key");
        if (!string.IsNullOrEmpty(key)) members = members.Where(m => m.Name.Contains(key) || m.Phone.Contains(key));
        var list = members.OrderByDescending(m => m.Created).ToList();
        return Ok(new { Count = list.Count, Items = Page(list, r.Int("PageIndex"), s.Settings.PageSize).Select(m => MemberOf(m, r)).ToList() });
    }

    object UserInfoCharts(Req r)
    {
        int type = r.Int("ChartsType") ?? 0, period = r.Int("TimeSpanType") ?? 0;
        decimal Sales(Agent a) => OwnOrders(a).Where(o => o.Valid && State.InPeriod(o.Created, period)).Sum(o => o.Amount);
        IEnumerable<Agent> who = s.Data.Agents;
        Func<Agent, decimal> value;
        switch (type)
        {
            case 0: value = a => s.Descendants(a).Count(d => State.InPeriod(d.Created, period)); break;            // 团队: new team members
            case 1: value = Sales; break;                                                                            // 个人: own sales
            case 2: value = a => OwnOrders(a).Where(o => State.InPeriod(o.Created, period)).Sum(o => o.Commission); break; // 佣金收入
            case 3: who = who.Where(a => a.Level == 10); value = a => Sales(a) + s.Descendants(a).Sum(Sales); break;   // 区域服务中心: team sales
            case 4: who = who.Where(a => a.Level == 5); value = Sales; break;                                        // VIP共享中心: own sales
            default: return Fail("榜单类型不正确");
        }
        var ranked = who.Select(a => (Agent: a, Value: value(a))).Where(x => x.Value > 0)
            .OrderByDescending(x => x.Value).ThenBy(x => x.Agent.Created).ToList();
        var list = ranked.Take(5).Select((x, i) => new { OrderNo = i + 1, UserName = x.Agent.Name, Mobile = x.Agent.Phone, IsSelf = x.Agent == r.User, Value = M(x.Value) }).ToList();
        if (!list.Any(x => x.IsSelf))
        {
            var rank = ranked.FindIndex(x => x.Agent == r.User);
            list.Add(new { OrderNo = rank + 1, UserName = r.User.Name, Mobile = r.User.Phone, IsSelf = true, Value = M(rank >= 0 ? ranked[rank].Value : 0) });
        }
        return Ok(list);
    }

    object RecommendedProduct(Req r)
    {
        var type = r.Int("Type") ?? 0;
        return Ok(Page(s.Data.Products.Where(p => p.Type == type), r.Int("PageIndex"), s.Settings.PageSize)
            .Select(p => new { ThumbImage = r.Url(p.ThumbImage), p.Name, VipPrice = M(p.VipPrice), SellPrice = M(p.SellPrice), p.Type }).ToList());
    }

    // ---- orders --------------------------------------------------------------------------------------------------
    static string OrderStatusText(Order o) => o.Refund ? "退款" : o.Status switch
    {
        0 => "待支付", 10 => "已支付", 15 => "待确认", 20 => "待收货", 30 => "已完成", 100 => "已取消", _ => "未知",
    };

    object OrderInfoReport(Req r)
    {
        var own = OwnOrders(r.User).ToList();
        return Ok(new[]
        {
            new { OrderInfoType = 0, Count = M(own.Sum(o => o.Commission)) },
            new { OrderInfoType = 1, Count = M(own.Where(o => o.Valid).Sum(o => o.Amount)) },
            new { OrderInfoType = 2, Count = (decimal)own.Count(o => o.Status != 100) },
        });
    }

    object OrderOf(Order o) => new
    {
        OrderId = o.Id,
        o.OrderNo,
        CreateTime = T(o.Created),
        ProductName = o.Items.Count > 1 ? $"{o.Items[0].ProductName} 等{o.Items.Count}件商品" : o.Items.FirstOrDefault()?.ProductName,
        Count = o.Items.Sum(i => i.Count),
        TotalPrice = M(o.Amount),
        UserCommissionPrice = M(o.Commission),
        Status = OrderStatusText(o),
        OrderStatus = o.Status,
        BuyerName = o.BuyerId != null ? s.AgentById(o.BuyerId)?.Name : o.BuyerName,
    };

    object Orders(Req r, List<Order> source)
    {
        var orders = source.Where(o => o.OwnerId == r.User.Id);
        var period = r.Int("OrderQueryType") ?? 0;
        orders = orders.Where(o => State.InPeriod(o.Created, period));
        switch (r.Int("OrderStatus") ?? 0)
        {
            case 10: orders = orders.Where(o => o.Status == 30 && !o.Refund); break;                    // 已完成
            case 20: orders = orders.Where(o => o.Status < 30 && !o.Refund); break;                     // 未完成
            case 30: orders = orders.Where(o => o.Refund); break;                                       // 退款
        }
        var key = r.Str("Key");
        if (!string.IsNullOrEmpty(key)) orders = orders.Where(o => o.OrderNo.Contains(key));
        var list = orders.OrderByDescending(o => o.Created).ToList();
        return Ok(new { Count = list.Count, Items = Page(list, r.Int("PageIndex"), s.Settings.PageSize).Select(OrderOf).ToList() });
    }

    object OrderDetail(Req r, List<Order> source)
    {
        var id = r.Str();
        if (string.IsNullOrEmpty(id)) return Fail("订单号不能为空");
        var o = source.FirstOrDefault(x => x.OwnerId == r.User.Id && (x.Id == id || x.OrderNo == id));
        if (o == null) return Fail("订单不存在");
        return Ok(new
        {
            OrderId = o.Id,
            o.OrderNo,
            CreateTime = T(o.Created),
            TotalPrice = M(o.Amount),
            Status = OrderStatusText(o),
            OrderDetail = o.Items.Select(i => new
            {
                i.ProductName, i.Count, Price = M(i.Price), i.Unit,
                UserCommissionPrice = i.Commission.HasValue && o.Valid ? M(i.Commission.Value * i.Count) : (decimal?)null,
            }).ToList(),
        });
    }

    object GetOrderRelationList(Req r)
    {
        var no = r.Str();
        if (string.IsNullOrEmpty(no)) return Fail("请输入订单号");
        var team = s.Descendants(r.User).Append(r.User).Select(a => a.Id).ToHashSet();
        var o = s.Data.Orders.FirstOrDefault(x => x.OrderNo == no && team.Contains(x.OwnerId));
        if (o == null) return Fail("未找到该订单");
        var related = s.AgentById(o.BuyerId ?? o.OwnerId);
        return Ok(new { o.OrderNo, OrderCreateTime = T(o.Created), UserRelationTime = T(related.Created) });
    }

    // ---- money ---------------------------------------------------------------------------------------------------
    static int CardStatus(Agent a) => a.Level >= 20 ? (string.IsNullOrEmpty(a.CompanyAccount) ? -10 : 10) : a.BankCard.Status;
    static (string Name, string No) PayCard(Agent a) => a.Level >= 20 ? (a.CompanyBank, a.CompanyAccount) : (a.BankCard.BankName, a.BankCard.CardNo);

    object GetAgentPayData(Req r)
    {
        var own = OwnOrders(r.User).ToList();
        return Ok(new
        {
            CanWithdraw = M(r.User.Balance),
            NotCanWithdraw = M(own.Where(o => o.Status < 30).Sum(o => o.Commission)),
            TotalOrderCost = M(own.Where(o => o.Valid).Sum(o => o.Amount)),
            TotalWithdraw = M(Withdrawals(r.User).Where(w => w.Status != 20).Sum(w => w.Price)),
            Total = M(own.Sum(o => o.Commission)),
        });
    }

    object CheckedAgentPay(Req r) => Ok(new
    {
        IsAgentBankCard = CardStatus(r.User),
        IsAuthPhoto = r.User.IdPhotos.Status,
        IsAuthenticate = r.User.IsAuthenticate,
        IsSetPayPassword = !string.IsNullOrEmpty(r.User.PayPassword),
    });

    object PayServiceCharge(Req r)
    {
        if (CardStatus(r.User) != 10) return Fail("请先绑定银行卡");
        var card = PayCard(r.User);
        return Ok(new { BankName = card.Name, BankNo = Mask(card.No), PayServiceCharge = M(s.Settings.WithdrawFee), CanWithdraw = M(r.User.Balance) });
    }

    object AgentSinglePay(Req r)
    {
        var u = r.User;
        if (!u.IsAuthenticate) return Fail("提现前，需要先进行实名认证");
        if (CardStatus(u) != 10) return Fail("提现前，需要先绑定银行卡");
        if (u.IdPhotos.Status != 10) return Fail("提现前，需要先进行身份证认证");
        if (string.IsNullOrEmpty(u.PayPassword)) return Fail("提现前，需要先设置提现密码");
        var password = r.Str("PayPassword");
        if (string.IsNullOrEmpty(password)) return Fail("请输入提现密码");
        if (password != u.PayPassword) return Fail("提现密码错误");
        var cost = r.Dec("Cost");
        if (cost == null || cost <= 0 || decimal.Round(cost.Value, 2) != cost) return Fail("提现金额不正确");
        var fee = s.Settings.WithdrawFee;
        if (cost + fee > u.Balance) return Fail($"可提现余额不足（提现金额加手续费{M(fee)}元超过余额{M(u.Balance)}元）");
        var card = PayCard(u);
        var w = new Withdrawal { Id = Guid.NewGuid().ToString(), AgentId = u.Id, Price = cost.Value, Fee = fee, BankName = card.Name, BankNo = card.No, Status = 0, Created = DateTime.Now };
        s.Data.Withdrawals.Add(w);
        u.Balance -= cost.Value + fee;
        return Ok(WithdrawalOf(w), "提现申请已提交");
    }

    object PayPasswordSave(Req r)
    {
        string password = r.Str("Password"), code = r.Str("Code");
        if (string.IsNullOrEmpty(password) || !Regex.IsMatch(password, @"^\d{6}$")) return Fail("提现密码须为6位数字");
        var error = CheckSms(r.User.Phone, code, true);
        if (error != null) return Fail(error);
        r.User.PayPassword = password;
        return Ok(true, "设置密码成功");
    }

    bool ValidRegion(string province, string city)
    {
        var p = s.Data.Regions.FirstOrDefault(x => x.FatherId == Guid.Empty && x.Name == province);
        return p != null && s.Data.Regions.Any(x => x.FatherId == p.Id && x.Name == city);
    }

    object AgentBankCardInfo(Req r)
    {
        var u = r.User;
        if (u.Level >= 20)
            return Ok(new
            {
                CardNo = "", UserName = "", BankName = u.CompanyBank ?? "", BankOfDeposit = u.CompanyBankOfDeposit ?? "", Province = "", City = "",
                Status = CardStatus(u), CompanyAccount = u.CompanyAccount ?? "", CompanyName = u.CompanyName ?? "",
            });
        var c = u.BankCard;
        return Ok(new
        {
            CardNo = c.CardNo ?? "", UserName = c.UserName ?? "", BankName = c.BankName ?? "", BankOfDeposit = c.BankOfDeposit ?? "",
            Province = c.Province ?? "", City = c.City ?? "", Status = c.Status, CompanyAccount = "", CompanyName = "",
        });
    }

    object AgentBankCard(Req r)
    {
        var u = r.User;
        if (u.Level >= 20) return Fail("公司银行卡信息不可修改，如需修改请联系客服");
        if (!u.IsAuthenticate) return Fail("需要先进行实名认证！");
        if (u.BankCard.Status == 0) return Fail("银行卡信息审核中，请勿重复提交");
        if (u.BankCard.Status == 10) return Fail("银行卡已绑定");
        string cardNo = r.Str("CardNo"), name = r.Decoded("UserName"), bank = r.Decoded("BankName"), deposit = r.Decoded("BankOfDeposit"),
            province = r.Decoded("Province"), city = r.Decoded("City");
        if (Empty(cardNo, name, bank, deposit, province, city)) return Fail("有信息未输入！");
        if (!IsCardNo(cardNo)) return Fail("银行卡号格式不正确");
        if (name != u.RealName) return Fail("持卡人须与实名认证姓名一致");
        if (!s.Data.Banks.Contains(bank)) return Fail("不支持该银行");
        if (!ValidRegion(province, city)) return Fail("开户地区不正确");
        u.BankCard = new BankCard { CardNo = cardNo, UserName = name, BankName = bank, BankOfDeposit = deposit, Province = province, City = city, Status = 0, Submitted = DateTime.Now };
        return Ok(null, "提交数据成功，请等待结果！");
    }

    // ---- identity ------------------------------------------------------------------------------------------------
    object RealNameAuth(Req r)
    {
        var u = r.User;
        if (u.IsAuthenticate) return Fail("您已通过实名认证");
        string name = r.Decoded("RealName"), idNo = r.Str("IdentityNo"), bankNo = r.Str("BankNo"), mobile = r.Str("Mobile"),
            bank = r.Decoded("BankName"), province = r.Decoded("Province"), city = r.Decoded("City");
        if (Empty(name, idNo, bankNo, mobile, bank, province, city)) return Fail("有信息未输入");
        var error = CheckCaptcha(r.Str("CodeId"), r.Str("Code"));
        if (error != null) return Fail(error);
        var reason = name.Length < 2 || name.Length > 20 ? "姓名不正确"
            : !IsIdNo(idNo) ? "身份证号格式不正确"
            : !IsCardNo(bankNo) ? "银行卡号格式不正确"
            : !IsMobile(mobile) ? "银行卡预留手机号格式不正确"
            : !s.Data.Banks.Contains(bank) ? "不支持该银行"
            : !ValidRegion(province, city) ? "开户地区不正确"
            : null;
        var record = new AuthRecord { AgentId = u.Id, RealName = name, Success = reason == null, Reason = reason, Created = DateTime.Now };
        s.Data.AuthRecords.Add(record);
        if (reason != null) return Ok(20, "认证失败：" + reason);
        record.Cost = s.Settings.AuthFee;
        u.IsAuthenticate = true;
        u.RealName = name;
        if (u.BankCard.Status != 0 && u.BankCard.Status != 10)
            u.BankCard = new BankCard { CardNo = bankNo, UserName = name, BankName = bank, Province = province, City = city, Status = -10 };
        return Ok(10, "认证成功");
    }

    object RealNameAuthList(Req r) =>
        Ok(Page(s.Data.AuthRecords.Where(a => a.AgentId == r.User.Id).OrderByDescending(a => a.Created), r.Int(), s.Settings.PageSize)
            .Select(a => new { a.RealName, Status = a.Success ? "认证成功" : "认证失败", CreateTime = T(a.Created), Cost = M(a.Cost), a.Reason }).ToList());

    object IdentityCardImgChecked(Req r)
    {
        var p = r.User.IdPhotos;
        return Ok(new { CardFront = r.Url(p.CardFront), CardBack = r.Url(p.CardBack), CardBody = r.Url(p.CardBody), p.Status });
    }

    bool Stored(string url)
    {
        if (string.IsNullOrEmpty(url)) return false;
        var name = url.Split('?')[0].Split('/').Last();
        return s.Images.ContainsKey(name) || s.SeedImages.Contains(name);
    }

    object IdentityCardImgAdd(Req r)
    {
        var p = r.User.IdPhotos;
        if (p.Status == 0) return Fail("身份证照片审核中，请勿重复提交");
        if (p.Status == 10) return Fail("身份证照片已审核通过");
        string front = r.Str("CardFront"), back = r.Str("CardBack"), body = r.Str("CardBody");
        if (string.IsNullOrEmpty(front)) return Fail("未选择身份证正面照");
        if (string.IsNullOrEmpty(back)) return Fail("未选择身份证背面照");
        if (string.IsNullOrEmpty(body)) return Fail("未选择全身照");
        if (!Stored(front) || !Stored(back) || !Stored(body)) return Fail("图片不存在，请重新上传");
        r.User.IdPhotos = new IdPhotos { CardFront = front, CardBack = back, CardBody = body, Status = 0, Submitted = DateTime.Now };
        return Ok(true, "提交数据成功，请等待结果！");
    }

    string DirectorBlock(Agent u) =>
        u.Level >= 20 ? "您已经是董事，无需申请"
        : s.Data.DirectorApplications.Any(a => a.AgentId == u.Id || a.Mobile == u.Phone) ? "您的申请已提交，请等待客服联系"
        : null;

    object DirectorUpgradeCheck(Req r)
    {
        var error = DirectorBlock(r.User);
        return error != null ? Fail(error) : Ok("", "可以申请");
    }

    string CheckApplication(Req r, out DirectorApplication app)
    {
        app = new DirectorApplication
        {
            Mobile = r.Str("Moboile"), UserName = r.Decoded("UserName"), CardNO = r.Str("CardNO"), Area = r.Decoded("Area"),
            Address = r.Decoded("Address"), Reason = r.Decoded("Reason"), CountryCode = r.Str("CountryCode") ?? "+86", Created = DateTime.Now,
        };
        if (string.IsNullOrEmpty(app.Mobile)) return "请输入手机号";
        if (string.IsNullOrEmpty(app.CardNO)) return "请输入身份证号";
        if (string.IsNullOrEmpty(app.UserName)) return "请输入姓名";
        if (string.IsNullOrEmpty(app.Area)) return "请输入地区";
        if (string.IsNullOrEmpty(app.Address)) return "请输入地址";
        if (string.IsNullOrEmpty(app.Reason)) return "请输入申请理由";
        if (!IsMobile(app.Mobile, app.CountryCode)) return "手机号格式不正确";
        if (!IsIdNo(app.CardNO)) return "身份证号格式不正确";
        return null;
    }

    object DirectorUpgrade(Req r)
    {
        var error = CheckApplication(r, out var app);
        error = DirectorBlock(r.User) ?? error;
        if (error != null) return Fail(error);
        if (app.Mobile != r.User.Phone) return Fail("手机号与当前账号不一致");
        app.AgentId = r.User.Id;
        s.Data.DirectorApplications.Add(app);
        return Ok(null, "提交信息成功，请等待客服联系。");
    }

    object DirectorUpgradeNoUser(Req r)
    {
        var error = CheckApplication(r, out var app);
        if (error != null) return Fail(error);
        var agent = s.AgentByPhone(app.Mobile);
        if (agent != null && agent.Level >= 20) return Fail("该手机号已是董事");
        if (s.Data.DirectorApplications.Any(a => a.Mobile == app.Mobile)) return Fail("该手机号已提交申请，请等待客服联系");
        error = CheckSms(app.Mobile, r.Str("Code"), true);
        if (error != null) return Fail(error);
        app.AgentId = agent?.Id;
        s.Data.DirectorApplications.Add(app);
        return Ok(null, "提交信息成功，请等待客服联系。");
    }

    object Feedback(Req r)
    {
        var content = r.Decoded("Content");
        var type = r.Int("FeedbackType");
        if (string.IsNullOrEmpty(content)) return Fail("请输入反馈内容");
        if (content.Length > 200) return Fail("反馈内容不能超过200字");
        if (type is null or < 0 or > 3) return Fail("请选择反馈类型!");
        s.Data.Feedbacks.Add(new Feedback { AgentId = r.User.Id, FeedbackType = type.Value, Content = content, Created = DateTime.Now });
        return Ok(null, "意见已经反馈。");
    }

    // ---- image server and downloads ------------------------------------------------------------------------------
    const int MaxImage = 5 * 1024 * 1024;

    /// <summary>UploadImage/Index.aspx: a picture as base64 in JSON ({ Base64 } or { content }) or as a multipart file.</summary>
    public async Task<object> Upload(HttpContext ctx, string baseUrl)
    {
        byte[] bytes = null;
        try
        {
            if (ctx.Request.HasFormContentType)
            {
                var form = await ctx.Request.ReadFormAsync();
                var file = form.Files.FirstOrDefault();
                if (file != null) { using var ms = new MemoryStream(); await file.CopyToAsync(ms); bytes = ms.ToArray(); }
                else bytes = FromBase64(form.Select(kv => kv.Value.ToString()).FirstOrDefault(v => v.Length > 100));
            }
            else
            {
                using var reader = new StreamReader(ctx.Request.Body);
                var node = JsonNode.Parse(await reader.ReadToEndAsync());
                var text = new[] { "Base64", "content", "Data", "image" }.Select(n => Req.AsString(Req.Get(node, n))).FirstOrDefault(v => !string.IsNullOrEmpty(v));
                bytes = FromBase64(text);
            }
        }
        catch (Exception e) when (e is FormatException or System.Text.Json.JsonException or InvalidDataException) { }
        if (bytes == null || bytes.Length == 0) return new { IsSuccess = false, Data = (string)null, Message = "图片数据为空或格式错误" };
        if (bytes.Length > MaxImage) return new { IsSuccess = false, Data = (string)null, Message = "图片不能超过5M" };
        var type = ImageType(bytes);
        if (type == null) return new { IsSuccess = false, Data = (string)null, Message = "不支持的图片格式" };
        var name = Guid.NewGuid().ToString("N") + "." + type.Split('/')[1];
        lock (s.Lock) s.Images[name] = (type, bytes);
        return new { IsSuccess = true, Data = baseUrl + "images/" + name, Message = "上传成功" };
    }

    static byte[] FromBase64(string text)
    {
        if (string.IsNullOrEmpty(text)) return null;
        var comma = text.IndexOf("base64,", StringComparison.Ordinal);
        return Convert.FromBase64String(comma >= 0 ? text[(comma + 7)..] : text);
    }

    static string ImageType(byte[] b) =>
        b.Length > 8 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47 ? "image/png"
        : b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 ? "image/jpeg"
        : b.Length > 6 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F' ? "image/gif"
        : b.Length > 2 && b[0] == 'B' && b[1] == 'M' ? "image/bmp"
        : b.Length > 12 && b[8] == 'W' && b[9] == 'E' && b[10] == 'B' && b[11] == 'P' ? "image/webp"
        : null;

    public IResult Image(string name)
    {
        lock (s.Lock)
        {
            if (s.Images.TryGetValue(name, out var img)) return Results.Bytes(img.Bytes, img.Type);
            if (s.SeedImages.Contains(name)) return Results.Bytes(Png.Placeholder(name), "image/png");
        }
        return Results.NotFound();
    }

    /// <summary>download/daili.apk: a package (a zip, as an APK is) naming the current Android version.</summary>
    public IResult Download(string file)
    {
        if (!string.Equals(file, "daili.apk", StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
        lock (s.Lock)
        {
            if (apk == null)
            {
                var version = s.Data.AppVersions.FirstOrDefault(v => v.AppType == 60)?.Version ?? "";
                using var ms = new MemoryStream();
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    using (var w = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
                        w.Write($"<manifest package=\"com.dorberel.daili\" android:versionName=\"{version}\" />");
                    using var classes = zip.CreateEntry("classes.dex", CompressionLevel.NoCompression).Open();
                    var filler = new byte[512 * 1024];
                    new Random(60).NextBytes(filler);
                    classes.Write(filler);
                }
                apk = ms.ToArray();
            }
            return Results.File(apk, "application/vnd.android.package-archive", "daili.apk");
        }
    }
}

/*
 * Drives the app's withdrawal flows through AppRun screen dumps and commands, and reads or changes
 * the server-side State where a case needs it. Me logs an agent in and opens the Me tab, and can
 * first change that agent's server record so the app loads the changed data. Keys enters a pay
 * password one keypad tap per digit, and Has checks texts against the dump. The tests go from the
 * withdrawal page to the submit page, the pay popup and the result page, and check the amounts,
 * toasts and alerts on the way and the page each row or alert leads to.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DaiLi.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DaiLi.Tests
{
    // Withdrawal, its history, the pay password and the bank card, as an agent runs them from the Me tab.
    public class MoneyTests
    {
        /// <summary>
        /// Runs arrange on the server's Agent before PassGuide and Login, so the app sees the
        /// change from its first request; a null arrange leaves the agent as seeded.
        /// </summary>
        static AppRun Me(string phone, System.Action<Agent> arrange = null)
        {
            var run = new AppRun();
            arrange?.Invoke(run.Server.Services.GetRequiredService<State>().AgentByPhone(phone));
            run.PassGuide().Login(phone);
            run.Tap("我的");
            return run;
        }

        /// <summary>
        /// Each character becomes a tap on the keypad button with that text, so "123456" is six
        /// taps.
        /// </summary>
        static void Keys(AppRun run, string digits) { foreach (var d in digits) run.Tap(d.ToString()); }

        /// <summary>
        /// Matches plain substrings of the whole dump and puts the dump in the failure message, so
        /// a failing check shows what was on screen.
        /// </summary>
        static void Has(AppRun run, params string[] texts) { foreach (var t in texts) Assert.True(run.Screen.Contains(t), $"no \"{t}\" on:\n{run.Screen}"); }

        [Fact]
        public void WithdrawalPageShowsTheAmountsAndItsRowsOpenTheirPages()
        {
            using var run = Me(AppRun.Phone2);
            run.Tap("提现");
            Has(run, "WithdrawalPage", "1288.50", "164.87", "3684.20", "350.00", "368.42");
            // Each row is opened and then left with the back command; the "> " prefix makes the
            // check match the current page name rather than any text on screen.
            foreach (var (row, page) in new[] { ("实名认证", "AuthonRecordsPage"), ("绑定银行卡", "AddBankCardPage"), ("设置提现密码", "CheckPhoneNoPage"), ("明细", "WithdrawalDetailPage") })
            {
                run.Tap(row);
                Has(run, "> " + page);
                run.Do("back");
                Has(run, "> WithdrawalPage");
            }
            // The last step taps the on-screen back item rather than sending the back command.
            run.Tap("back");
            Has(run, "> MainPage");
        }

        [Fact]
        public void WithdrawPaysWithThePayPasswordAndShowsTheResult()
        {
            using var run = Me(AppRun.Phone1);
            run.Tap("提现");
            // "提 现", with its space, is the submit button, a different item from the "提现" row that
            // opened this page.
            run.Tap("提 现");
            Has(run, "> WithdrawalSubmitPage", "中国建设银行", "3305 **** **** 1234", "2.00", "可提现金额 5680.00");
            // The amount entry is the screen item numbered one below its "可提现金额" label, and every
            // amount entry in this class is found that way.
            run.Do($"type {run.Number("可提现金额") - 1} 12.3");
            run.Tap("确认提现");
            Has(run, "popup: WithdrawalPayPage", "¥12.30");
            Keys(run, "12345");
            // Five digits show five dots and complete nothing yet; the sixth digit completes the
            // password.
            Assert.Equal(5, run.Phone.Screen.Count(i => i.Text == "•"));
            Keys(run, "6");
            // A wrong password keeps the popup open and clears every dot, so the next six taps
            // start a fresh entry.
            Has(run, "popup: WithdrawalPayPage", "toast: 提现密码错误");
            Assert.DoesNotContain(run.Phone.Screen, i => i.Text == "•");
            Keys(run, "666666");
            Has(run, "> WithdrawalItemDetialPage", "－12.30", "提现处理中", "中国建设银行", "余额转出", "处理中，还未转入");
            run.Do("back");
            run.Do("back");
            // 5665.70 is 5680.00 less the 12.30 withdrawn and the 2.00 shown on the submit page.
            Has(run, "> WithdrawalPage", "5665.70");
        }

        [Fact]
        public void TheAmountIsCheckedBeforeThePayPopup()
        {
            using var run = Me(AppRun.Phone1);
            run.Tap("提现");
            run.Tap("提 现");
            var entry = run.Number("可提现金额") - 1;
            run.Tap("确认提现");
            // With nothing typed, the empty-amount toast comes first; a typed 0 gets a different
            // toast.
            Has(run, "toast: 提现金额为空");
            run.Do($"type {entry} 0");
            run.Tap("确认提现");
            Has(run, "toast: 请输入金额");
            run.Do($"type {entry} 12.3");
            run.Do($"type {entry} 12.345");
            run.Do($"type {entry} 5678.01");
            // Neither 12.345 nor 5678.01 replaces 12.3 in the entry; 5678.01 is above 5678.00,
            // which is 5680.00 less the 2.00.
            Has(run, "toast: 可提现余额不足!", "entry 12.3\n");
            run.Do($"type {entry} 5678");
            run.Tap("确认提现");
            // 5678 exactly is accepted, so the limit includes its own value.
            Has(run, "popup: WithdrawalPayPage", "¥5678.00");
        }

        [Fact]
        public void EachMissingItemShowsItsAlertAndOpensItsPage()
        {
            // agent holds the server record that arrange captured, so each step can satisfy one
            // requirement while the app keeps running.
            Agent agent = null;
            using var run = Me(AppRun.Phone3, a => agent = a);
            run.Tap("提现");
            // The rows follow the order in which the app checks the requirements: each tap shows
            // the alert for the first one still missing, and next() satisfies it before the
            // following tap.
            foreach (var (message, page, next) in new (string, string, System.Action)[] {
                ("进行实名认证", "AuthenticationPage", () => agent.IsAuthenticate = true),
                ("绑定银行卡", "AddBankCardPage", () => agent.BankCard.Status = 10),
                ("进行身份证认证", "IdVerificationPage", () => agent.IdPhotos.Status = 10),
                ("设置密码", "CheckPhoneNoPage", () => agent.PayPassword = "123456") })
            {
                run.Tap("提 现");
                Has(run, "== alert", "提现前，需要先" + message + "!");
                run.Tap("确认");
                // Confirming can leave a second alert on top, and the back command dismisses it
                // before the page check.
                if (run.Screen.StartsWith("== alert")) run.Do("back");
                Has(run, "> " + page);
                run.Do("back");
                next();
            }
            run.Tap("提 现");
            // With all four requirements met, the submit page opens instead of an alert.
            Has(run, "> WithdrawalSubmitPage", "可提现金额 36.80");
        }

        [Fact]
        public void HistoryGroupsByMonthOpensAWithdrawalAndLoadsMoreAtTheEnd()
        {
            using var run = Me(AppRun.Phone1);
            run.Tap("提现");
            run.Tap("明细");
            // The first page holds 10 rows; scrolling to the end of the table loads the next page
            // and the count reaches 13.
            Assert.Equal(10, run.Phone.Screen.Count(i => i.Kind == "cell"));
            // Section headers are lines of the form "-- yyyy年MM月", one for each month present in
            // the loaded rows.
            Assert.True(Regex.Matches(run.Screen, @"-- \d{4}年\d\d月").Count >= 3, run.Screen);
            run.Do("end " + run.Phone.Screen.First(i => i.Kind == "table").Number);
            Assert.Equal(13, run.Phone.Screen.Count(i => i.Kind == "cell"));
            Has(run, "提现成功 | -710.00");
            run.Tap("提现失败 | -260.00");
            Has(run, "> WithdrawalItemDetialPage", "－260.00", "提现失败", "提现失败或拒绝");
        }

        [Fact]
        public void PayPasswordIsSetAfterTheSmsCheckAndUsedByTheNextWithdrawal()
        {
            using var run = Me(AppRun.Phone2);
            run.Tap("李娜");
            // "修改提" is a prefix of the withdrawal-password row's text.
            run.Tap("修改提");
            run.Tap("获取验证码");
            Has(run, "popup: VerifyCodePage");
            // The captcha popup must be passed before the SMS is sent; ServerHost gives the test
            // the last captcha and the last SMS the server issued.
            run.Type("请输入验证码", ServerHost.LastCaptcha());
            run.Tap("提交");
            Has(run, "toast: 验证码发送成功");
            run.Type("验证码", "000000");
            run.Tap("下一步");
            // A wrong SMS code keeps the app on the phone-check page.
            Has(run, "> CheckPhoneNoPage", "toast: 短信验证码错误");
            run.Type("验证码", ServerHost.LastSms(AppRun.Phone2));
            run.Tap("下一步");
            Keys(run, "123123");
            Has(run, "请再次输入支付密码");
            Keys(run, "123124");
            Has(run, "toast: 两次密码不一致，请重新输入");
            // These are twelve digits because after a mismatch the pad starts over, so they make
            // up the first entry and its confirmation.
            Keys(run, "123123123123");
            Has(run, "设置密码成功");
            run.Tap("确定");
            Has(run, "> PersonDataPage");
            run.Do("back");
            run.Tap("提现");
            run.Tap("提 现");
            run.Do($"type {run.Number("可提现金额") - 1} 100");
            run.Tap("确认提现");
            Keys(run, "888888");
            Has(run, "toast: 提现密码错误");
            // 888888 is refused and 123123 is accepted, so the server now checks the password set
            // above.
            Keys(run, "123123");
            Has(run, "> WithdrawalItemDetialPage", "－100.00");
        }

        [Fact]
        public void AnAreaAgentSubmitsTheBankCardAndADirectorSeesItsCardReadOnly()
        {
            // A card with Status -10 leaves the form editable, with its submit button shown.
            using (var run = Me(AppRun.Phone2, a => a.BankCard = new BankCard { Status = -10 }))
            {
                run.Tap("绑定银行卡");
                run.Tap("提 交");
                Has(run, "toast: 有信息未输入！");
                run.Type("请输入持卡人", "李娜");
                run.Type("请输入银行卡号", "6222020200112233445");
                run.Type("请输入开户行", "工行杭州分行");
                run.Tap("提 交");
                // The text fields alone are not enough; the bank, province and city pickers are
                // also required.
                Has(run, "toast: 有信息未输入！");
                // Each picker is found by its placeholder and set with the pick command.
                run.Do($"pick {run.Number("选择银行卡")} 中国工商银行");
                run.Do($"pick {run.Number("选择省")} 浙江省");
                run.Do($"pick {run.Number("选择市")} 杭州市");
                run.Tap("提 交");
                Has(run, "提交数据成功，请等待结果！");
                run.Tap("确定");
                run.Tap("绑定银行卡");
                // After submitting, the card shows as under review, with the number disabled and
                // no submit button.
                Has(run, "持卡人信息(审核中)", "6222020200112233445 (disabled)", "(中国工商银行)", "(杭州市)");
                Assert.Null(run.Phone.Find("提 交"));
            }
            // A second run as Phone1 shows the company account read-only and without a submit
            // button.
            using (var run = Me(AppRun.Phone1))
            {
                run.Tap("绑定银行卡");
                Has(run, "公司真实信息(不可修改，如需修改请联系客服)", "公司名称:", "杭州多贝乐商贸有限公司", "33050161234500001234", "(中国建设银行)", "中国建设银行杭州西湖支行");
                Assert.Null(run.Phone.Find("提 交"));
            }
        }
    }
}

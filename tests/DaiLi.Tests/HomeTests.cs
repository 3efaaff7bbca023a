/*
 * Each test logs an agent in on a fresh AppRun and checks the home, team, rankings and Me tabs
 * against the server's starting data. The helpers compare screen text: Shows fails with the whole
 * screen in its message, and OpenAndBack checks a page and returns to MainPage. Counts that depend
 * on when the test runs are not written as numbers. They are read from the server's State service
 * through the test server's dependency injection. GoldDot reads which dot of the rankings pager is
 * highlighted from the order of the buttons on screen.
 */
using System.Linq;
using DaiLi.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DaiLi.Tests
{
    // Home, team, rankings and the Me tab.
    public class HomeTests
    {
        /// <summary>
        /// The caller owns the run and disposes it, which stops the phone and the server.
        /// </summary>
        static AppRun Start(string phone = AppRun.Phone1)
        {
            var run = new AppRun();
            run.PassGuide().Login(phone);
            return run;
        }

        static void Shows(AppRun run, params string[] texts)
        {
            foreach (var t in texts) Assert.True(run.Screen.Contains(t), $"no \"{t}\" on:\n{run.Screen}");
        }

        // Taps text, checks the page and what it shows, and goes back with the page's back icon.
        static void OpenAndBack(AppRun run, string tap, string page, params string[] texts)
        {
            run.Tap(tap);
            // The "> page" marker is appended to the texts, so the page check fails the same way
            // as a missing text.
            Shows(run, texts.Append("> " + page).ToArray());
            run.Tap("back");
            // After the back icon, MainPage has to be the current page again.
            Shows(run, "> MainPage");
        }

        // 张伟's new members in a period (1 month, 2 week) as the server counts them from the seed's minutes-ago times.
        static int Invited(AppRun run, int period)
        {
            // State is the server's own singleton, so the count comes from the same data and
            // period rule the app's figures are built from.
            var s = run.Server.Services.GetRequiredService<State>();
            return s.Children(s.AgentByPhone(AppRun.Phone1)).Count(c => State.InPeriod(c.Created, period));
        }

        /// <summary>
        /// The position of the highlighted dot among the screen's buttons; -1 when none carries the
        /// marker text.
        /// </summary>
        static int GoldDot(AppRun run) =>
            run.Phone.Screen.Where(i => i.Kind == "button").ToList().FindIndex(i => i.Text.Contains("AD9266"));

        [Fact]
        public void HomeTabShowsTheReportsAndThePagedWithdrawalHistory()
        {
            using var run = Start();
            Shows(run, "张伟", "authened", "3人", Invited(run, 2) + "人", Invited(run, 1) + "人", "14人", "141.26元", "694.05元", "4单", "23单", "4500.50元",
                "13 rows", "200.00 | 处理中", "710.00 | 成功");
            // A pull to refresh on the history list must end with the same 13 rows.
            run.Do($"refresh {run.Number("13 rows")}");
            Shows(run, "13 rows");
            // Switching to another tab and back must keep the loaded list.
            run.Tap("我家");
            run.Tap("首页");
            Shows(run, "13 rows");
            // For a verified agent, tapping the badge stays on MainPage, unlike the unverified
            // badge in the next test.
            run.Tap("authened");
            Shows(run, "> MainPage");
            OpenAndBack(run, "tongzhi", "NoticePage");
            OpenAndBack(run, "set", "SetPage", "退出登录");
        }

        [Fact]
        public void AnUnverifiedAgentsBadgesOpenAuthenticationAndTheHistorySaysNone()
        {
            using var run = Start(AppRun.Phone3);
            Shows(run, "王强", "无提现记录", "0.00元");
            OpenAndBack(run, "authen_un", "AuthenticationPage");
            run.Tap("我的");
            Shows(run, "升级总监");
            OpenAndBack(run, "authen_un", "AuthenticationPage");
            OpenAndBack(run, "实名认证", "AuthenticationPage");
        }

        [Fact]
        public void TeamTabsFilterRefreshAndPage()
        {
            using var run = Start();
            run.Tap("我家");
            // Scrolling to the end of a 10-row page loads the rest; the team has 14 members.
            run.Do($"end {run.Number("10 rows")}");
            Shows(run, "总人数：14人", "14 rows", "昵称: 李娜 | 手机号: 138****0002", "昵称: DORBEREL-0106");
            run.Tap("本月人数");
            Shows(run, $"总人数：{Invited(run, 1)}人", $"{Invited(run, 1)} rows");
            // Going back to 全部 reloads from the first page, so 10 rows show again.
            run.Tap("全部");
            Shows(run, "总人数：14人", "10 rows");
            run.Tap("今日人数");
            run.Tap("logo_fly4");
            // When a filter matches nobody, the total shows 0 and a toast says there is no data.
            Shows(run, "总人数：0人", "0 rows", "toast: 没有数据");
            run.Tap("logo_fly1");
            // The selected filter icon switches to its gold variant.
            Shows(run, "logo_fly1_glod", "2 rows");
            run.Do($"refresh {run.Number("2 rows")}");
            Shows(run, "2 rows");
            run.Tap("家族");
            Shows(run, "总人数：38人", "10 rows");
            // Each end loads ten more rows: 10 → 20 → 30 → 38 for the 38 family members.
            run.Do($"end {run.Number("10 rows")}");
            run.Do($"end {run.Number("20 rows")}");
            run.Do($"end {run.Number("30 rows")}");
            Shows(run, "38 rows", "昵称: 王强");
        }

        [Fact]
        public void TappingAMemberOpensThatMembersTeam()
        {
            using var run = Start();
            run.Tap("我家");
            run.Do($"end {run.Number("10 rows")}");
            run.Tap("昵称: 李娜");
            run.Do($"end {run.Number("10 rows")}");
            Shows(run, "> TeamDetailPage", "李娜的团队", "共计：12人", "12 rows", "昵称: 王强");
            run.Tap("logo_fly1");
            Shows(run, "共计：9人", "9 rows", "昵称: 王强");
            run.Do($"refresh {run.Number("9 rows")}");
            Shows(run, "共计：9人", "昵称: 王强");
            // Losing and regaining the network must keep the page, the selected filter and its
            // total.
            run.Do("network off");
            run.Do("network on");
            Shows(run, "> TeamDetailPage", "logo_fly1_glod", "共计：9人");
            run.Tap("back");
            Shows(run, "> MainPage", "总人数：14人");
        }

        [Fact]
        public void RankingsShowFiveBoardsByPeriodAndTheDotFollowsTheBoard()
        {
            using var run = Start();
            run.Tap("我的");
            run.Tap("精英榜");
            Shows(run, "> ListPage", "龙虎榜", "list_team", "list_person", "list_reward", "list_are_share", "list_vip_share",
                "138****0001", "我的名次:1", "我的名次: 暂无数据", "林峰");
            // The first board's dot is highlighted when the page opens.
            Assert.Equal(0, GoldDot(run));
            // A board's names and 我的名次: the labels from its image to the next board's image.
            string Board(string image) => string.Join(" ", run.Phone.Screen.SkipWhile(i => i.Text != image).Skip(1).TakeWhile(i => !i.Text.StartsWith("list_"))
                .Where(i => i.Kind == "label" && !i.Text.Contains("榜") && !i.Text.Contains("*")).Select(i => i.Text));
            Assert.Equal("张伟 李娜 徐丽 王强 赵敏 我的名次:1", Board("list_team"));
            run.Tap("日榜");
            Assert.Equal("张伟 李娜 王强 徐丽 赵敏 我的名次:1", Board("list_team"));   // today's new members: 10, 5, 2, 1, 1
            Assert.Equal("林峰 刘洋 郭欣 我的名次: 暂无数据", Board("list_vip_share"));
            // Only the 日榜 that follows the list_vip_share image is tapped, so the other boards
            // keep their own period.
            run.Do($"tap {run.Phone.Screen.SkipWhile(i => i.Text != "list_vip_share").First(i => i.Text.StartsWith("日榜")).Number}");
            Assert.Equal("林峰 刘洋 我的名次: 暂无数据", Board("list_vip_share"));   // today only two VIP centres sold
            var scroll = run.Number("horizontal at");
            // Each drag on the horizontal scroll moves the highlight to the next dot.
            run.Do($"drag {scroll}");
            Assert.Equal(1, GoldDot(run));
            run.Do($"drag {scroll}");
            Assert.Equal(2, GoldDot(run));
            // A drag with 300 as its argument moves the highlight back from the third dot to the
            // second.
            run.Do($"drag {scroll} 300");
            Assert.Equal(1, GoldDot(run));
            // The last element on screen is tapped, which highlights the fifth board's dot at
            // index 4.
            run.Do($"tap {run.Phone.Screen.Last().Number}");
            Assert.Equal(4, GoldDot(run));
            Shows(run, "horizontal at 1560,0");
        }

        [Fact]
        public void MeTabRowsOpenTheirPagesAndTheTabBarSwitches()
        {
            // The two blocks use separate runs, because only the second phone's agent shows the
            // 升级总监 row.
            using (var run = Start())
            {
                run.Tap("我的");
                Assert.DoesNotContain("升级总监", run.Screen);
                OpenAndBack(run, "张伟", "PersonDataPage", "13800000001", "董事");
                OpenAndBack(run, "精英榜", "ListPage");
                OpenAndBack(run, "订单查询", "SearchOrderRelationPage");
                OpenAndBack(run, "实名认证", "AuthonRecordsPage");
                OpenAndBack(run, "身份证", "IdVerificationPage");
                OpenAndBack(run, "提现", "WithdrawalPage", "5680.00");
                OpenAndBack(run, "绑定银行卡", "AddBankCardPage");
                OpenAndBack(run, "意见反馈", "FeedBackPage");
                OpenAndBack(run, "set", "SetPage");
                // The order tab shows its first order button.
                run.Tap("订单 (tap)");
                Shows(run, "button order1");
                run.Tap("家族");
                Shows(run, "总人数：38人");
                run.Tap("首页");
                Shows(run, "4500.50元");
            }
            using (var run = Start(AppRun.Phone2))
            {
                run.Tap("我的");
                OpenAndBack(run, "升级总监", "DirectorUpdatePage", "13800000002");
            }
        }

        [Fact]
        public void NoticeAboutUsAndAgreementOpenShowAndGoBack()
        {
            using var run = Start();
            run.Tap("我的");
            OpenAndBack(run, "tongzhi", "NoticePage", "通知", "no_message", "暂无通知");
            OpenAndBack(run, "关于我们", "AboutUsPage", "DORBEREL代理是");
            run.Tap("用户协议");
            Shows(run, "> PrivacyPage", "协议的接受");
            // The agreement page is left with the device back command, not a back icon, and
            // MainPage must show again.
            run.Do("back");
            Shows(run, "> MainPage", "用户协议");
        }
    }
}

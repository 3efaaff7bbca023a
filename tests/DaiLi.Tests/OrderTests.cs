/*
 * Checks the orders tab against the server's seeded orders: the totals, the order lists reached
 * from the period rows, platform orders and the two order searches. OrdersTab logs in and opens
 * the tab, while Tap and Row find screen items by their text through run.Number and tap them by
 * number, returning the new dump. The list tests page with the end command, switch status tabs,
 * refresh and open a row's detail popup, whose copy button fills the phone's clipboard. Back first
 * leaves the popup and then the modal list.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace DaiLi.Tests
{
    // The orders tab, the order lists with their detail popups, platform orders and the two order searches.
    public class OrderTests
    {
        /// <summary>
        /// Uses Phone1 unless another phone is given.
        /// </summary>
        static AppRun OrdersTab(string phone = AppRun.Phone1)
        {
            var run = new AppRun().PassGuide().Login(phone);
            Tap(run, "订单");
            return run;
        }

        // Taps a tappable label by its exact text (the bottom bar's "订单", a status tab).
        static string Tap(AppRun run, string text) => run.Do("tap " + run.Number(text + " (tap)"));

        /// <summary>
        /// Finds a row by its "订单号: " label, which carries the order number.
        /// </summary>
        static string Row(AppRun run, string orderNo) => run.Do("tap " + run.Number("订单号: " + orderNo));

        [Fact]
        public void OrdersTabShowsTheServersTotalsAndThePeriodRows()
        {
            using var run = OrdersTab();
            var labels = run.Phone.Screen.Select(i => i.Text).ToList();
            // The first nine labels come in this order: the title, the three figures, the four
            // period rows and the platform row.
            Assert.Equal(new[] { "订单详情", "694.05", "23", "6940.50", "今日订单", "本周订单", "本月订单", "全部订单", "平台订单" }, labels.Take(9));
        }

        [Fact]
        public void OrderListFiltersRefreshesPagesAndOpensTheDetailPopup()
        {
            using var run = OrdersTab();
            run.Tap("全部订单");
            Assert.Contains("== modal: OrderDetailPage", run.Screen);
            Assert.Contains("总订单数：25", run.Screen);
            var list = run.Number("rows");
            Assert.Contains("list 10 rows", run.Screen);
            // Each end loads one more page of up to 10 rows, so the list goes 10, 20 and then 25,
            // the last 5 of the total.
            Assert.Contains("list 20 rows", run.Do("end " + list));
            Assert.Contains("list 25 rows", run.Do("end " + list));
            Tap(run, "未完成");
            // A status tab reloads the list with only that status, so no completed row remains.
            Assert.Contains("list 9 rows", run.Screen);
            Assert.DoesNotContain("| 已完成 |", run.Screen);
            Tap(run, "退款");
            // After a refresh the refund tab holds 2 rows, and the total shown follows the filter.
            Assert.Contains("list 2 rows", run.Do("refresh " + list));
            Assert.Contains("总订单数：2", run.Screen);

            Row(run, "DL1805000049");
            Assert.Contains("== popup: OrderDetailListPage", run.Screen);
            Assert.Contains("订单号:  DL1805000049", run.Screen);
            Assert.Contains("下单时间: ", run.Screen);
            Assert.Contains("多贝乐亲肤洗衣液 2kg x1", run.Screen);
            Assert.Contains("奖励: 0.00元", run.Screen);
            Assert.Contains("¥: 59.00", run.Screen);
            // Copy puts the bare order number on the clipboard, without its label.
            Assert.Contains("toast: 复制成功", run.Tap("复制"));
            Assert.Equal("DL1805000049", run.Phone.Clipboard);
            // Back closes the popup first and then the modal, which lands on the main page.
            Assert.Contains("== modal: OrderDetailPage", run.Do("back"));
            Assert.Contains("== page: NavigationPage > MainPage", run.Do("back"));
            Assert.Contains("订单详情", run.Screen);
            // Another period row opens the same modal page under its own title.
            run.Tap("本周订单");
            Assert.Contains("本周订单", run.Screen);
            Assert.Contains("== modal: OrderDetailPage", run.Screen);
        }

        [Fact]
        public void PlatformOrdersFilterAndOpenTheirDetailPopup()
        {
            using var run = OrdersTab();
            run.Tap("平台订单");
            Assert.Contains("== modal: PlatformOrderPage", run.Screen);
            Assert.Contains("总订单数：12", run.Screen);
            Tap(run, "已完成");
            // Each status tab changes the total shown: 12 for all orders, 7 completed and 4 not
            // completed.
            Assert.Contains("总订单数：7", run.Screen);
            Tap(run, "未完成");
            Assert.Contains("总订单数：4", run.Screen);
            Row(run, "PT1805000371");
            Assert.Contains("== popup: PlatformOrderDetailListPage", run.Screen);
            Assert.Contains("多贝乐柔顺剂 1.5L x20箱", run.Screen);
            run.Tap("复制");
            Assert.Equal("PT1805000371", run.Phone.Clipboard);
            Assert.Contains("== modal: PlatformOrderPage", run.Do("back"));
            Assert.Contains("== page: NavigationPage > MainPage", run.Do("back"));
        }

        [Fact]
        public void WithoutBigProductsNoPlatformOrdersAndAnEmptyTabShowsNoData()
        {
            using var run = OrdersTab(AppRun.Phone2);
            Assert.Contains("全部订单", run.Screen);
            // Phone2 gets no platform row, which the test name ties to the agent having no big
            // products.
            Assert.DoesNotContain("平台订单", run.Screen);
            run.Tap("今日订单");
            Assert.Contains("总订单数：2", run.Screen);
            Tap(run, "退款");
            // An empty result shows a toast and the placeholder text instead of a list.
            Assert.Contains("toast: 无数据", run.Screen);
            Assert.Contains("暂无订单", run.Screen);
            Assert.DoesNotContain(" rows", run.Screen);
        }

        [Fact]
        public void OrderRelationSearchShowsTheTimesOrTheServersMessage()
        {
            using var run = new AppRun().PassGuide().Login();
            Tap(run, "我的");
            run.Tap("订单查询");
            run.Type("输入订单号", "DL1805000049");
            // The return command submits the entry the way the keyboard's return key does.
            run.Do("return " + run.Number("输入订单号"));
            Assert.Contains("== popup: OrderRelationPage", run.Screen);
            Assert.Contains("购买时间:  2026", run.Screen);
            Assert.Contains("关系时间: 2026", run.Screen);
            run.Do("back");
            run.Type("输入订单号", "DL999");
            run.Do("return " + run.Number("输入订单号"));
            Assert.Contains("toast: 未找到该订单", run.Screen);
            // The failed lookup must not leave the loading indicator on screen.
            Assert.DoesNotContain("hud:", run.Screen);
        }

        [Fact]
        public void SearchPageFindsAnOrderByNumberAndOpensItsDetail()
        {
            using var run = new AppRun().PassGuide().Login();
            // The search page is pushed directly on the UI thread, and the screen command reads
            // the dump once the push has run.
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(new DaiLi.Pages.SearchPage()));
            Assert.Contains("== page: NavigationPage > SearchPage", run.Do("screen"));
            // A partial number is enough: "000049" matches one order.
            run.Type("输入订单号", "000049");
            run.Do("return " + run.Number("输入订单号"));
            Assert.Contains("结果：1单", run.Screen);
            Row(run, "DL1805000049");
            Assert.Contains("== popup: OrderDetailListPage", run.Screen);
            Assert.Contains("订单号:  DL1805000049", run.Screen);
            Assert.Contains("结果：1单", run.Do("back"));
            // Going back from the popup and refreshing both keep the same single result.
            Assert.Contains("结果：1单", run.Do("refresh " + run.Number("rows")));

            // 新的查询从第一页翻起
            run.Type("输入订单号", "DL");
            run.Do("return " + run.Number("输入订单号"));
            run.Do("end " + run.Number("rows"));
            Assert.Contains("list 25 rows", run.Do("end " + run.Number("rows")));
            // Submitting the same text again resets paging, so the list drops to 10 rows and the
            // next end gives 20.
            run.Do("return " + run.Number("输入订单号"));
            Assert.Contains("list 10 rows", run.Screen);
            Assert.Contains("list 20 rows", run.Do("end " + run.Number("rows")));
        }
    }
}

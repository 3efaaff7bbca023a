/*
 * Walks the Me tab as an agent: the profile page and its links, avatar changes through the album
 * and the camera, the settings switch, feedback, and director applications made with and without
 * an account. Me logs in and waits for the tab bar before tapping it. Avatar reads the avatar's
 * image address from the dump, so a change shows up as a new address. The director tests fill
 * their forms one field at a time and check the toast for each gap, and they use ServerHost to
 * read the captcha and SMS code the server last issued.
 */
using System;
using System.IO;
using System.Linq;
using DaiLi.Server;
using Xunit;

namespace DaiLi.Tests
{
    // The Me tab: profile and avatar, settings, feedback, director applications; the recommendations page.
    public class ProfileTests
    {
        static AppRun Me(string phone = AppRun.Phone1)
        {
            var run = new AppRun().PassGuide().Login(phone);
            // Login can finish after it returns, so the test waits for the tab before tapping it.
            run.WaitFor("我的");
            run.Tap("我的");
            return run;
        }

        /// <summary>
        /// Takes the first item whose text contains "/images/" as the avatar.
        /// </summary>
        static string Avatar(AppRun run) => run.Phone.Screen.First(i => i.Text.Contains("/images/")).Text;

        [Fact]
        public void ProfileShowsTheAgentAndANewAvatarShowsEverywhereAndStaysAfterARestart()
        {
            using var run = Me();
            Assert.DoesNotContain("升级总监", run.Screen);
            var s = run.Tap("张伟");
            Assert.Contains("PersonDataPage", s);
            Assert.Contains("13800000001", s);
            Assert.Contains("董事", s);
            Assert.Contains("ForgotPwdPage", run.Tap("修改登录密码"));
            run.Do("back");
            Assert.Contains("CheckPhoneNoPage", run.Tap("修改提款密码"));
            run.Do("back");
            var png = Path.Combine(run.Dir, "me.png");
            // Writes the bytes of the embedded base64 string to me.png in the run's directory, for
            // the photo command to use.
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            var old = Avatar(run);
            foreach (var (button, kind) in new[] { ("相册", "album"), ("相机", "camera") })
            {
                // Tapping the avatar opens a sheet with the album and camera choices.
                Assert.Contains("相机", run.Tap("头像"));
                run.Tap(button);
                // PhotoAsked records which source the app asked the phone for.
                Assert.Equal(kind, run.Phone.PhotoAsked);
                run.Do("photo " + png);
                // Each upload must give a new address, and old is moved on so that the second pass
                // compares against the first upload.
                Assert.NotEqual(old, Avatar(run));
                old = Avatar(run);
            }
            Assert.Contains(old, run.Do("back"));
            Assert.Contains(old, run.Tap("首页"));
            // After a relaunch the home and Me tabs still show the last uploaded address.
            run.Launch();
            Assert.Contains(old, run.Screen);
            Assert.Contains(old, run.Tap("我的"));
        }

        [Fact]
        public void SettingsTurnTheNoticeSwitchOffAndOnAndCleaningShowsItsAlert()
        {
            using var run = Me();
            run.Tap("set");
            // The switch shows as one of two images, and each tap swaps them.
            Assert.Contains("set_unswitch", run.Tap("set_switch"));
            Assert.Contains("set_switch", run.Tap("set_unswitch"));
            Assert.Contains("清理数据成功", run.Tap("清理数据"));
        }

        [Fact]
        public void FeedbackNeedsTextAndATypeThenIsSentAndGoesBack()
        {
            using var run = Me();
            run.Tap("意见反馈");
            Assert.Contains("toast: 有信息未输入", run.Tap("提 交"));
            // The counter shows the characters typed out of a limit of 200.
            Assert.Contains("4/200", run.Type("输入你的意见或建议", "很好用啊"));
            Assert.Contains("toast: 请选择反馈类型!", run.Tap("提 交"));
            // The type chooser is the last item drawn in the colour #00FFFFFF, and tapping it
            // opens the sheet of four types.
            var sheet = run.Do("tap " + run.Phone.Screen.Last(i => i.Text == "(#00FFFFFF)").Number);
            Assert.All(new[] { "账号相关", "团队相关", "订单相关", "其他" }, t => Assert.Contains(t, sheet));
            Assert.Contains("label 订单相关", run.Tap("订单相关"));
            Assert.Contains("意见已经反馈。", run.Tap("提 交"));
            Assert.Contains("MainPage", run.Tap("确定"));
        }

        [Fact]
        public void DirectorUpgradeChecksEachFieldThenAppliesOnceAndTheServerRefusesASecondTime()
        {
            using var run = Me(AppRun.Phone2);
            // The form opens with the agent's phone number already filled in.
            Assert.Contains("entry 13800000002", run.Tap("升级总监"));
            foreach (var (field, text) in new[] { ("请输入身份证号", "110101199003071234"), ("请输入真实姓名", "李娜"), ("请输入地区", "北京"), ("请输入地址", "朝阳区1号") })
            {
                // Each tap reports the first empty field; the name field's toast is 请输入姓名 rather
                // than its placeholder.
                Assert.Contains("toast: " + (field == "请输入真实姓名" ? "请输入姓名" : field), run.Tap("申请"));
                run.Type(field, text);
            }
            Assert.Contains("toast: 请输入申请理由", run.Tap("申请"));
            run.Type("请输入申请理由", "团队大");
            Assert.Contains("提交信息成功，请等待客服联系。", run.Tap("申请"));
            Assert.Contains("MainPage", run.Tap("确定"));
            // The server refuses a second application with a toast, and no loading indicator is
            // left.
            var s = run.Tap("升级总监");
            Assert.Contains("toast: 您的申请已提交，请等待客服联系", s);
            Assert.DoesNotContain("hud:", s);
        }

        [Fact]
        public void DirectorApplicationWithoutAnAccountTakesAnAreaCodeAndTheSmsCodeTheServerChecks()
        {
            using var run = new AppRun().PassGuide();
            run.Tap("董事申请");
            Assert.Contains("toast: 请输入手机号", run.Tap("获取验证码"));
            run.Tap("+86");
            // Picking 中国香港 changes the code label to +852.
            Assert.Contains("+852 (tap)", run.Tap("中国香港"));
            run.Type("请输入手机号码", "91234567");
            Assert.Contains("VerifyCodePage", run.Tap("获取验证码"));
            run.Type("请输入验证码", ServerHost.LastCaptcha());
            Assert.Contains("toast: 验证码发送成功", run.Tap("提交"));
            // The countdown showing "秒" means the SMS was sent.
            Assert.True(run.WaitFor("秒"));
            run.Type("(验证码)", "000000");
            run.Type("请输入身份证号", "110101199003071234");
            run.Type("请输入真实姓名", "赵六");
            run.Type("请输入地区", "香港");
            run.Type("请输入地址", "中环1号");
            Assert.Contains("toast: 请输入申请理由", run.Tap("申请"));
            run.Type("请输入申请理由", "想做董事");
            // The form passes its own checks with 000000, so this toast is the server's answer to
            // the wrong code.
            Assert.Contains("toast: 短信验证码错误", run.Tap("申请"));
            run.Type("(验证码)", ServerHost.LastSms("91234567"));
            Assert.Contains("提交信息成功，请等待客服联系。", run.Tap("申请"));
            // Without an account, confirming returns to the login page.
            Assert.Contains("FirstPage", run.Tap("确定"));
        }

        [Fact]
        public void RecommendedProductsListAndRecommendOpensTheOtherApp()
        {
            using var run = new AppRun().PassGuide();
            // The page is pushed directly on the UI thread, and no login is needed for it.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new DaiLi.Pages.AdviceToSharePage()));
            var s = run.Do("screen");
            Assert.Contains("多贝乐亲肤洗衣液 2kg | 会员价 | 39.90 | 零售价 | 59.00", s);
            // The 爆款推荐 tab shows its own list, without the products of the default tab.
            s = run.Tap("爆款推荐");
            Assert.Contains("多贝乐年货大礼包", s);
            Assert.DoesNotContain("多贝乐亲肤洗衣液", s);
            // 推荐 opens a URL in another app's scheme, which the phone reports as "opened:".
            Assert.Contains("opened: com.belnovio.app://", run.Tap("推荐"));
        }
    }
}

using System.Linq;
using DaiLi.Server;
using Xunit;

namespace DaiLi.Tests
{
    // Log in, area code, register, recover the password (FirstPage, PhoneAreCodePage, RegisterUserPage, ForgotPwdPage).
    public class AccountTests
    {
        /// <summary>
        /// Both register tests use this number, and RegisterSendsTheSmsCodeAndOpensTheMainPage
        /// expects registering it to succeed, so no account in the server's starting data may use
        /// it.
        /// </summary>
        const string NewPhone = "13900000009";

        /// <summary>
        /// The returned run is on the login page; the caller owns it and must dispose it.
        /// </summary>
        static AppRun Start() => new AppRun().PassGuide();

        // The last element with exactly this text (a button that shares its text with the page's title).
        static string Press(AppRun run, string text) => run.Do("tap " + run.Phone.Screen.Last(i => i.Text == text).Number);

        // Phone number, "获取验证码", the captcha popup, then the SMS code into its entry.
        static void SmsCode(AppRun run, string phone)
        {
            run.Type("手机号", phone);
            run.Tap("获取验证码");
            // The captcha popup has to be open before its entry can be typed into.
            Assert.Contains("popup: VerifyCodePage", run.Screen);
            run.Type("请输入验证码", ServerHost.LastCaptcha());
            Assert.Contains("toast: 验证码发送成功", run.Tap("提交"));
            // The countdown label shows the code was sent; if it never appears, the screen text
            // becomes the failure message.
            Assert.True(run.WaitFor("59秒"), run.Screen);
            // LastSms is asked for this phone, so it returns the code sent to this number.
            run.Type("(验证码)", ServerHost.LastSms(phone));
        }

        [Fact]
        public void LogInOpensTheMainPageWithTheNameAndTheNextStartOpensItAtOnce()
        {
            using var run = Start();
            Assert.Contains("image (stream)", run.Screen);
            run.Login();
            Assert.Contains("MainPage", run.Screen);
            Assert.Contains("张伟", run.Screen);
            // Launch stops the phone and starts the app again on the same directory, so the saved
            // login is kept and this start opens MainPage without the guide or the login page.
            run.Launch();
            Assert.Contains("MainPage", run.Screen);
            Assert.Contains("张伟", run.Screen);
        }

        /// <summary>
        /// The third attempt reuses the captcha the failed attempt spent and gets the captcha
        /// error; tapping the image loads a new one, and LastCaptcha then returns that new one.
        /// </summary>
        [Fact]
        public void LogInWithAnEmptyFieldWrongPasswordOrUsedCaptchaStaysAndATapLoadsANewCaptcha()
        {
            using var run = Start();
            Assert.Contains("toast: 有信息未输入", run.Tap("登录"));
            run.Login(password: "654321");
            Assert.Contains("toast: 手机号或密码错误", run.Screen);
            // A failed login must not leave a loading indicator on screen.
            Assert.DoesNotContain("hud:", run.Screen);
            run.Login();
            Assert.Contains("toast: 图片验证码错误", run.Screen);
            Assert.Contains("FirstPage", run.Screen);
            run.Tap("(stream)");
            run.Login();
            Assert.Contains("张伟", run.Screen);
        }

        [Fact]
        public void AreaCodeListSetsTheCodeFromTheLoginRegisterRecoveryAndDirectorPages()
        {
            using var run = Start();
            // Do returns the screen after the tap, so the modal page can be checked without
            // reading Screen again.
            Assert.Contains("modal: PhoneAreCodePage", run.Do("tap +86"));
            Assert.Contains("FirstPage", run.Tap("back"));
            run.Tap("+86");
            Assert.Contains("中国香港", run.Screen);
            Assert.Contains("label +852 (tap)", run.Tap("中国香港"));
            foreach (var (link, page) in new[] { ("注册", "RegisterUserPage"), ("忘记密码?", "ForgotPwdPage"), ("董事申请", "DirectorUpdateNoLoginPage") })
            {
                run.Tap(link);
                Assert.Contains("> PhoneAreCodePage", run.Tap("+86"));
                run.Tap("美国");
                Assert.Contains("> " + page, run.Screen);
                Assert.Contains("label +1 (tap)", run.Screen);
                // Going back returns to FirstPage, where the next link in the loop is found.
                run.Do("back");
            }
        }

        [Fact]
        public void RegisterSendsTheSmsCodeAndOpensTheMainPage()
        {
            using var run = Start();
            run.Tap("注册");
            Assert.Contains("PrivacyPage", run.Tap("用户协议"));
            run.Do("back");
            SmsCode(run, NewPhone);
            run.Type("请输入新密码", "abc123");
            run.Type("请再次输入新密码", "abc123");
            // Press is used because "注册" is also the page title; the button is the last element
            // with that text.
            Press(run, "注册");
            Assert.Contains("MainPage", run.Screen);
            Assert.Contains("label " + NewPhone, run.Screen);
        }

        [Fact]
        public void RegisterRefusesNoPhoneAnEmptyFieldDifferentPasswordsAndAWrongSmsCode()
        {
            using var run = Start();
            run.Tap("注册");
            Assert.Contains("toast: 请输入手机号", run.Tap("获取验证码"));
            // With a phone number typed but nothing else filled in, the empty-field check comes
            // first.
            Assert.Contains("toast: 有信息未输入！", Press(run, "注册"));
            run.Type("手机号", NewPhone);
            run.Type("请输入新密码", "abc123");
            run.Type("请再次输入新密码", "abc124");
            // No code was requested for this number, so any code counts as wrong here.
            run.Type("(验证码)", "000000");
            // The password mismatch is reported before the SMS code is checked.
            Assert.Contains("toast: 两次密码不一致！", Press(run, "注册"));
            run.Type("请再次输入新密码", "abc123");
            Assert.Contains("toast: 短信验证码错误", Press(run, "注册"));
            Assert.Contains("RegisterUserPage", run.Screen);
        }

        [Fact]
        public void RecoverThePasswordThenOnlyTheNewOneLogsIn()
        {
            using var run = Start();
            run.Tap("忘记密码?");
            SmsCode(run, AppRun.Phone3);
            run.Type("请输入密码", "654321");
            run.Type("请再次输入密码", "654321");
            // Tap returns the screen, which now holds the success alert.
            Assert.Contains("修改密码成功，请重新登录！", run.Tap("确认"));
            // Tapping the alert's button closes it and returns to the login page.
            Assert.Contains("FirstPage", run.Tap("确定"));
            run.Login(AppRun.Phone3);
            Assert.Contains("toast: 手机号或密码错误", run.Screen);
            // The failed attempt used up the captcha, so a new one is loaded before the second
            // login.
            run.Tap("(stream)");
            run.Login(AppRun.Phone3, "654321");
            Assert.Contains("王强", run.Screen);
        }
    }
}

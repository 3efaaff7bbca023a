/*
 * Covers the session and the update check: changing the login password, logging out, the version
 * prompt against an edited server data file, and the no-network cover page. NewVersion builds a
 * run whose server reports a newer Android version, either optional or forced. LoggedIn and
 * Settings are shortcuts to a logged-in run and to the settings screen. The update tests check
 * when the prompt appears (on start, on resume and from settings) and that the downloaded package
 * is passed to the installer.
 */
using System;
using System.IO;
using Xunit;

namespace DaiLi.Tests
{
    // Me → profile → change the password, log out, the update check, no network.
    public class SessionTests
    {
        /// <summary>
        /// Ask is the optional prompt, which has a cancel button; Force is the forced prompt, which
        /// has none.
        /// </summary>
        const string Ask = "有新版本发布了，是否前往更新？", Force = "有新版本发布了，为不影响使用，请前往更新！";

        // The app (1.0.0) against a server whose Android version is 1.0.1 (or the version given).
        static AppRun NewVersion(bool force, string version = "1.0.1")
        {
            // Each run gets its own temp copy, so tests can change the version without affecting
            // each other.
            var file = Path.Combine(Path.GetTempPath(), "daili-data-" + Guid.NewGuid().ToString("N") + ".json");
            // Replace needs the exact text of the 1.0.0 entry; if data.json spells it differently,
            // nothing changes and the server keeps 1.0.0.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")).Replace(
                "\"AppType\": 60, \"Version\": \"1.0.0\", \"ForceUpdate\": false", $"\"AppType\": 60, \"Version\": \"{version}\", \"ForceUpdate\": {(force ? "true" : "false")}"));
            var run = new AppRun(true, file);
            // The file is deleted right after the run is built, so AppRun must have read it by
            // then.
            File.Delete(file);
            return run;
        }

        static AppRun LoggedIn() => new AppRun().PassGuide().Login();

        static string Settings(AppRun run)
        {
            run.Tap("我的");
            return run.Tap("set");
        }

        [Fact]
        public void ChangePasswordNeedsTheOldOneThenTheNewOneLogsIn()
        {
            using var run = LoggedIn();
            run.Tap("我的");
            run.Tap("张伟");
            Assert.Contains("重设密码", run.Tap("修改登录密码"));
            run.Type("请输入旧密码", "000000");
            run.Type("请输入新密码", "654321");
            var screen = run.Tap("确认");
            Assert.Contains("toast: 原密码错误", screen);
            // A wrong old password keeps the page open.
            Assert.Contains("ForgotPwdPage", screen);

            run.Type("请输入旧密码", AppRun.Password);
            Assert.Contains("修改密码成功，请重新登录！", run.Tap("确认"));
            Assert.Contains("FirstPage", run.Tap("确定"));
            // Once the change succeeds, the old password no longer logs in.
            Assert.Contains("toast: 手机号或密码错误", run.Login(AppRun.Phone1, AppRun.Password).Screen);
            run.Tap("(stream)");
            run.Login(AppRun.Phone1, "654321");
            Assert.Contains("张伟", run.Screen);
            Assert.Contains("MainPage", run.Screen);
        }

        [Fact]
        public void LogOutOpensTheLoginPageAndTheNextAgentSeesHisOwnData()
        {
            using var run = LoggedIn();
            var settings = Settings(run);
            Assert.Contains("版本号:1.0.0", settings);
            Assert.DoesNotContain("有新版本", settings);
            // On the current version the check shows no alert.
            Assert.DoesNotContain("== alert", run.Tap("检查更新"));

            Assert.Contains("FirstPage", run.Tap("退出登录"));
            // After logging out, a relaunch stays on the login page.
            run.Launch();
            Assert.Contains("FirstPage", run.Screen);
            run.Login(AppRun.Phone3);
            Assert.Contains("王强", run.Screen);
            // The next agent sees only his own data: no withdrawals and no trace of the first
            // agent.
            Assert.Contains("无提现记录", run.Screen);
            var me = run.Tap("我的");
            Assert.Contains("王强", me);
            Assert.Contains("升级总监", me);
            Assert.DoesNotContain("张伟", me);
        }

        [Fact]
        public void NewerVersionIsOfferedOnceAndItsApkOpensInTheInstaller()
        {
            using var run = NewVersion(false);
            Assert.True(run.WaitFor(Ask), run.Screen);
            var screen = run.Tap("前往");
            Assert.Contains("toast: 下载完成", screen);
            var apk = Path.Combine(run.Dir, "sdcard/Android/data/com.dorberel.daili/files/Download/daili.apk");
            // The package is saved under the app's external files Download folder and must be a
            // real download of over 100000 bytes.
            Assert.True(new FileInfo(apk).Length > 100000);
            // The installer receives the file URI with the Android package MIME type.
            Assert.Contains("opened: " + new Uri(apk).AbsoluteUri + " as application/vnd.android.package-archive", screen);

            run.PassGuide().Login();
            Assert.Contains("版本号:1.0.0(有新版本)", Settings(run));
            // Once offered, the optional update is not asked again from settings or after home;
            // settings only mark it.
            Assert.DoesNotContain("== alert", run.Tap("检查更新"));
            Assert.DoesNotContain("== alert", run.Do("home"));
        }

        [Fact]
        public void VersionsAreComparedPartByPart()
        {
            // "1.1" has two parts against the app's three and still counts as newer.
            using var run = NewVersion(false, "1.1");
            Assert.True(run.WaitFor(Ask), run.Screen);
            run.Tap("取消");
            run.PassGuide().Login();
            Assert.Contains("版本号:1.0.0(有新版本)", Settings(run));
        }

        [Fact]
        public void ForcedUpdateIsAskedOnStartOnResumeAndFromSettings()
        {
            using var run = NewVersion(true);
            Assert.True(run.WaitFor(Force), run.Screen);
            // The forced prompt has no cancel button.
            Assert.DoesNotContain("取消", run.Screen);
            run.Tap("前往");
            run.PassGuide().Login();
            run.Do("home");
            // After home the forced prompt shows again, and it shows once more after the settings
            // check.
            Assert.True(run.WaitFor(Force), run.Screen);
            run.Tap("前往");
            Settings(run);
            run.Tap("检查更新");
            Assert.True(run.WaitFor(Force), run.Screen);
        }

        [Fact]
        public void NoNetworkPageCoversThePageUntilTheNetworkIsBack()
        {
            using var run = LoggedIn();
            run.Tap("我的");
            var off = run.Do("network off");
            Assert.Contains("== modal: NoNetworkPage", off);
            Assert.Contains("当前无网络", off);
            var on = run.Do("network on");
            // When the network is back the cover goes away and the main page returns with its
            // content.
            Assert.Contains("== page: NavigationPage > MainPage", on);
            Assert.Contains("精英榜", on);
        }
    }
}

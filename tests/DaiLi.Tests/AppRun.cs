using System;
using System.IO;
using System.Linq;
using System.Threading;
using DaiLi.Server;
using DaiLi.Utils;
using Microsoft.AspNetCore.Builder;
using PhoneDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DaiLi.Tests
{
    // One run of the app as a person runs it: the server stand-in on a free port, the API root pointed at it,
    // and the app started on the device from its launcher activity, with a phone disk of its own.
    public sealed class AppRun : IDisposable
    {
        public const string Phone1 = "13800000001", Phone2 = "13800000002", Phone3 = "13800000003", Password = "123456";

        public WebApplication Server { get; }
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "daili-test-" + Guid.NewGuid().ToString("N"));
        public Phone Phone { get; private set; }

        public AppRun(bool start = true, string dataFile = null)
        {
            // Port 0 lets the OS pick a free port; BoundUrl then reads back the address actually
            // bound.
            Server = ServerHost.Start("http://127.0.0.1:0", dataFile);
            // APIPath.Root is process-wide and each run points it at its own server, so two runs
            // must never overlap; the assembly's CollectionBehavior turns off parallel tests for
            // that reason.
            APIPath.Root = ServerHost.BoundUrl(Server);
            if (start) Launch();
        }

        // Starts (or starts again) the app on the same phone.
        public Phone Launch()
        {
            // The old app is stopped first; the new one gets the same Dir, so what it stored (such
            // as the login) survives the restart.
            Phone?.Stop();
            Phone = Phone.Start(typeof(DaiLi.Droid.MainActivity).Assembly, Dir);
            return Phone;
        }

        public string Screen => Phone.Text;
        public string Do(string command) => Phone.Do(command);
        public string Tap(string text) => Phone.Tap(text);
        /// <summary>
        /// Fails with the whole screen in the message, so a missing element shows what was there
        /// instead.
        /// </summary>
        public int Number(string text) => (Phone.Find(text) ?? throw new Xunit.Sdk.XunitException($"no \"{text}\" on:\n{Screen}")).Number;
        public string Type(string placeholder, string text) => Do($"type {Number(placeholder)} {text}");

        // Waits, pumping nothing itself, until the screen shows text (for timers and countdowns).
        public bool WaitFor(string text, int seconds = 10)
        {
            // Checks every 100 ms, so the default 10 seconds means at most 100 checks;
            // Do("screen") refreshes Screen before each check.
            for (var i = 0; i < seconds * 10 && !Screen.Contains(text); i++) { Thread.Sleep(100); Do("screen"); }
            return Screen.Contains(text);
        }

        // The three guide pages of a first launch, to the login page.
        public AppRun PassGuide()
        {
            Do("swipe left");
            Do("swipe left");
            Tap("开启生活");
            return this;
        }

        // Logs in on FirstPage with the captcha the server generated (the server prints it: the stand-in for the eyes).
        public AppRun Login(string phone = Phone1, string password = Password, string captcha = null)
        {
            Type("手机号", phone);
            Type("密码", password);
            Type("验证码", captcha ?? ServerHost.LastCaptcha());
            Tap("登录");
            return this;
        }

        public void Dispose()
        {
            Phone?.Stop();
            Server.StopAsync().GetAwaiter().GetResult();
            // Only IOException is ignored; the test has already passed or failed by now.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using DaiLi.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DaiLi.Tests
{
    // Identity (王强, not verified): real-name verification and its result page, the verification records, the ID photos.
    public class IdentityTests
    {
        /// <summary>
        /// Every test starts on the Me tab as the third seeded agent, who is not yet verified, so
        /// the withdrawal checks stop at verification first.
        /// </summary>
        static AppRun Start()
        {
            var run = new AppRun();
            run.PassGuide().Login(AppRun.Phone3);
            run.Tap("我的");
            return run;
        }

        // A tap on the label opens its hidden picker (the device shows it while focused); then the item is picked.
        static void Choose(AppRun run, string label, string item)
        {
            run.Tap(label);
            run.Do("pick " + run.Phone.Screen.First(i => i.Kind == "picker").Number + " " + item);
        }

        [Fact]
        public void VerificationFromTheWithdrawalPageAsksEachFieldAndTheFeeThenGoesBackVerified()
        {
            using var run = Start();
            run.Tap("提现");
            run.Tap("提 现");
            run.Tap("确认");
            Assert.Contains("AuthenticationPage", run.Screen);
            // Each submit reports only the first missing field, so this order must match the
            // form's own check order. Filling one field per round makes the next submit show the
            // next message.
            var steps = new (string Message, Action Fill)[]
            {
                ("请输入姓名", () => run.Type("请输入真实姓名", "王强")),
                ("请输入身份证号", () => run.Type("请输入身份证号", "110101199001011234")),
                ("请输入银行卡号", () => run.Type("请输入银行卡卡号", "6222020200112233445")),
                ("请选择开户行", () => Choose(run, "请选择银行卡", "招商银行")),
                ("请选择开户行省份", () => Choose(run, "省", "浙江省")),
                ("请选择开户行市", () => Choose(run, "市", "杭州市")),
                ("请输入手机号", () => run.Type("请输入银行卡预留手机号码", AppRun.Phone3)),
                ("请输入验证码", () => run.Type("请输入验证码", ServerHost.LastCaptcha())),
            };
            foreach (var (message, fill) in steps)
            {
                run.Tap("提 交");
                Assert.Contains("toast: " + message, run.Screen);
                fill();
            }
            // With every field set, submit shows the 2-yuan fee confirmation instead of a toast.
            // Only confirming it reaches the result page.
            run.Tap("提 交");
            Assert.Contains("认证成功会扣除2元手续费！", run.Screen);
            run.Tap("确定");
            Assert.Contains("AuthenResultPage", run.Screen);
            Assert.Contains("authen_success", run.Screen);
            run.Tap("确定");
            Assert.Contains("WithdrawalPage", run.Screen);
            // Verification alone does not allow a withdrawal; the check now stops at the bank
            // card.
            run.Tap("提 现");
            Assert.Contains("提现前，需要先绑定银行卡!", run.Screen);
            run.Tap("确认");
            run.Do("back");
            run.Do("back");
            // Two backs return to the Me tab, whose badge now reads verified.
            Assert.Contains("authened", run.Screen);
            run.Tap("实名认证");
            Assert.Contains("王强 | 认证成功", run.Screen);
            Assert.Empty(run.Phone.Crashes);
        }

        [Fact]
        public void ARefusalShowsTheFailureAndTheRecordsListItWithRefreshAndPaging()
        {
            using var run = Start();
            var state = run.Server.Services.GetRequiredService<State>();
            // The server runs alongside the app, so seeding happens under the state lock. Ten
            // refusals are dated one to ten days back, so with the new refusal the list has 10 + 1
            // = 11 rows, and only the new row is dated today.
            lock (state.Lock)
                state.Data.AuthRecords.AddRange(Enumerable.Range(1, 10).Select(i => new AuthRecord
                    { AgentId = state.AgentByPhone(AppRun.Phone3).Id, RealName = "王强", Reason = "姓名不正确", Created = DateTime.Now.AddDays(-i) }));
            run.Tap("实名认证");
            Choose(run, "请选择银行卡", "招商银行");
            Choose(run, "省", "浙江省");
            Choose(run, "市", "杭州市");
            run.Type("请输入真实姓名", "王强");
            // A ten-digit ID number makes the server refuse the request with the format reason.
            run.Type("请输入身份证号", "1101011990");
            run.Type("请输入银行卡卡号", "6222020200112233445");
            run.Type("请输入银行卡预留手机号码", AppRun.Phone3);
            run.Type("请输入验证码", ServerHost.LastCaptcha());
            run.Tap("提 交");
            run.Tap("确定");
            Assert.Contains("authen_failed", run.Screen);
            Assert.Contains("认证失败：身份证号格式不正确", run.Screen);
            run.Tap("确定");
            Assert.Contains("AuthenticationPage", run.Screen);
            run.Tap("认证记录");
            Assert.Contains("list 11 rows", run.Screen);
            Assert.Contains($"[4] row 王强 | 认证失败 | {DateTime.Now:yyyy-MM-dd}", run.Screen);
            run.Do("refresh 3");
            // The trailing newline rules out a longer count such as "list 110 rows" after the
            // refresh.
            Assert.Contains("list 11 rows\n", run.Screen);
            run.Do("back");
            run.Do("back");
            Assert.Contains("authen_un", run.Screen);
        }

        [Fact]
        public void IdPhotosFromCameraAndAlbumAreUploadedAndSubmittedForReview()
        {
            using var run = Start();
            var png = Path.Combine(run.Dir, "id.png");
            // These image bytes are reused for every photo pick below.
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            run.Tap("身份证");
            Assert.Contains("IdVerificationPage", run.Screen);
            run.Tap("提交审核");
            Assert.Contains("toast: 未选择身份证正面照", run.Screen);
            run.Tap("sfz_up_1");
            // The sheet lists camera, album and cancel as items 2 to 4; cancel closes it without
            // asking for a photo.
            Assert.Contains("[2] label 相机 (tap)\n[3] label 相册 (tap)\n[4] label 取消 (tap)", run.Screen);
            run.Tap("取消");
            Assert.DoesNotContain("ActionSheetPage", run.Screen);
            foreach (var (area, source) in new[] { ("sfz_up_1", "相机"), ("sfz_up_2", "相册") })
            {
                run.Tap(area);
                run.Tap(source);
                Assert.Equal(source == "相机" ? "camera" : "album", run.Phone.PhotoAsked);
                run.Do("photo " + png);
            }
            // The camera shot is shown by its path under the app's external files folder, while
            // the album pick is shown as a stream.
            var shot = Path.Combine(run.Dir, "sdcard", "Android", "data", run.Phone.Manifest.Package, "files", "photo.jpg");
            Assert.Contains($"image {shot} (tap)\n", run.Screen);
            Assert.Contains("image (stream) (tap)\n", run.Screen);
            run.Tap("提交审核");
            Assert.Contains("toast: 未选择全身照", run.Screen);
            run.Tap("sfz_up_3");
            run.Tap("相机");
            run.Do("photo " + png);
            run.Tap("提交审核");
            Assert.Contains("提交数据成功，请等待结果！", run.Screen);
            run.Tap("确定");
            run.Tap("身份证");
            Assert.Contains("上传身份证(等待审核)", run.Screen);
            // Once submitted for review, all three photos come back from the server's images path.
            Assert.Equal(3, run.Phone.Screen.Count(i => i.Text.StartsWith(DaiLi.Utils.APIPath.Root + "images/")));
            Assert.Contains("button 确 定", run.Screen);
            Assert.Empty(run.Phone.Crashes);
        }
    }
}

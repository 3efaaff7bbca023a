/*
 * Shows a popup that asks for an image verification code. The image is fetched from one of two
 * endpoints, picked by isAPIOne, which defaults to true. A fetch runs each time the popup appears
 * and each time the image is tapped. The base64 payload is decoded into the view's image. On
 * submit, non-empty input is passed to the code callback and the popup closes. The backdrop tap
 * and the view's exit event close it too. VerifyCodeAnimation fades the content in and out and is
 * also used by ActionSheetPage.
 */
using System;
using System.Diagnostics;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace DaiLi.Pages.PopUpPage
{
    public class VerifyCodePage : PopupPage
    {

        VerifyCodeView view;
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Callback that receives the text the user typed; it is called only with non-empty input.
        /// </summary>
        Action<string> code;

        ContentView page_bg;

        bool isAPIOne = false;

        public VerifyCodePage(Action<string> code, bool isAPIOne = true)
        {
            // Replaces the field's false initial value; callers that omit the argument get the
            // first endpoint.
            this.isAPIOne = isAPIOne;
            this.code = code;

            this.Content = relative;
            InitViews();
            InitMethod();
        }

        /// <summary>
        /// Fetching here rather than in the constructor means each appearance of the popup requests
        /// a fresh image.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();

            if (isAPIOne)
                GetVerifyCodeAsync();
            else
                GetVerifyCodeAsyncTwo();
        }

        void InitMethod()
        {
            var tapBg = new TapGestureRecognizer();
            page_bg.GestureRecognizers.Add(tapBg);
            tapBg.Tapped += (sender, e) =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            };
        }

        void InitViews()
        {
            this.Animation = new VerifyCodeAnimation();
            page_bg = new ContentView { BackgroundColor = Color.Transparent,WidthRequest = Config.DefaultConfig.ScreenWidth, HeightRequest = Config.DefaultConfig.ScreenHeight };
            relative.Children.Add(page_bg,Constraint.Constant(0),Constraint.Constant(0));

            view = new VerifyCodeView(280, 230);
            // Centered horizontally and placed 100 above the vertical center, e.g. a 375-wide
            // screen with a 280-wide view gives x = 47.5.
            var x = (Config.DefaultConfig.ScreenWidth - view.WidthRequest) / 2;
            var y = (Config.DefaultConfig.ScreenHeight - view.HeightRequest) / 2 - 100;
            relative.Children.Add(view,Constraint.Constant(x),Constraint.Constant(y));

            view.ExitEvent += (sender, e) =>
            {
                // The pop is posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
                });
            };
            view.SubmitEvent += (sender, e) =>
            {
                // Null or empty input shows a prompt and keeps the popup open; otherwise the
                // callback runs first and the pop is queued after it.
                if (!string.IsNullOrEmpty(view.inputView.entry.Text))
                {
                    code?.Invoke(view.inputView.entry.Text);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
                    });

                }
                else
                    DialogManager.Show("请输入图片中的信息", false);
            };
            // Tapping the image refreshes it from the same endpoint chosen at construction.
            view.ImageTapped += (sender, e) =>
            {

                if (isAPIOne)
                    GetVerifyCodeAsync();
                else
                    GetVerifyCodeAsyncTwo();
            };

        }

        /// <summary>
        /// 获取验证码 API_One
        /// </summary>
        void GetVerifyCodeAsync()
        {
            // The first endpoint's request carries the current tick count plus Identify; Sign is
            // assigned only after those fields are set.
            var model = new VCodeModel() {Ticket = DateTime.Now.Ticks, Data = Config.DefaultConfig.Identify };
            model.Sign = model.MakeSign();
            // Takes a success callback and two failure callbacks; the first failure callback shows
            // the server's message and the second a fixed text.
            HttpRequest.AsyncPost<VCodeModel,BaseAPIResultModel>(
                 APIPath.VCCode,
                model,
                result =>
                {
                    Debug.WriteLine(result?.Data);
                    // A null result is ignored silently, leaving the previous image in place.
                    if (result == null)
                        return;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Data is decoded from base64 inside the stream factory, so decoding
                        // happens when the image loads the stream, on the main thread.
                        view.img.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(result.Data)));
                    });
                },
                obj => { DialogManager.Show(obj.Message, false); },
                 obj => { DialogManager.Show("请求验证码失败", false); }
            );
        }

        /// <summary>
        /// API_Two
        /// </summary>
        private void GetVerifyCodeAsyncTwo()
        {
            // Unlike the first endpoint, this request sends no Ticket, only Identify and the sign.
            var model = new VCodeModel() { Data = Config.DefaultConfig.Identify };
            model.Sign = model.MakeSign();
            HttpRequest.AsyncPost<VCodeModel,BaseAPIResultModel>(
                 APIPathTwo.VCode,
                model,
                result =>
                {
                    Debug.WriteLine(result?.Data);
                    if (result == null)
                        return;
                    Debug.WriteLine(result.Data);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        view.img.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(result.Data)));
                    });
                },
                obj => { DialogManager.Show(obj.Message, false); },
                 obj => { DialogManager.Show("获取验证码失败", false); }
            );
        }


        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
    }

    /// <summary>
    /// Preparing hides the content so that Appearing can fade it in over 250 ms; Disappearing fades
    /// it out over 250 ms. Disposing starts a 300 ms slide down by the content's HeightRequest and
    /// returns without waiting for it to finish.
    /// </summary>
    public class VerifyCodeAnimation : Rg.Plugins.Popup.Interfaces.Animations.IPopupAnimation
    {
        public void Preparing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            content.Opacity = 0;
        }

        public void Disposing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            content.TranslateTo(0, content.HeightRequest, 300);
        }

        public async System.Threading.Tasks.Task Appearing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
         

            await content.FadeTo(1, 250);
        }

        public async System.Threading.Tasks.Task Disappearing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            


            await content.FadeTo(0, 250);
        }
    }
}

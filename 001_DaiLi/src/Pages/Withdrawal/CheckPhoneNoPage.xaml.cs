/*
 * A page that confirms the user's phone by SMS code before they set a withdrawal payment password.
 * The phone number is filled in from the stored user info and locked. Tapping the code button on
 * the code entry opens a VerifyCodePage popup. That popup's callback sends the SMS request and
 * starts the entry's countdown once the server accepts it. The confirm button posts the typed code
 * for validation and, on success, pushes SetPayPwdPage with the same code. The countdown on the
 * code entry is ended whenever the page disappears.
 */
using System;
using DaiLi.Control;
using DaiLi.Pages.PopUpPage;
using DaiLi.Config;
using DaiLi.Model;
using DaiLi.Utils;
using Framework.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Extensions;
using DaiLi.Views;
using Rg.Plugins.Popup.Extensions;

namespace DaiLi.Pages.Withdrawal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckPhoneNoPage : ContentPage
    {
        /// <summary>
        /// Top bar of height 40, placed in row 0 of rootGrid by InitViews.
        /// </summary>
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// Both entries are created in InitViews, which the constructor always calls, so the event
        /// handlers and OnDisappearing can use them without null checks.
        /// </summary>
        LoginInputEntry code, phone;

        public CheckPhoneNoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Ends the code entry's countdown whenever the page leaves view, including when
            // SetPayPwdPage is pushed on top of it.
            code.EndTimer();
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("设置提现密码");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += delegate
            {
                Navigation.PopAsync();
            };

            // Entries are the screen width minus 100 wide (for example 375 gives 275) and 45 high,
            // or 48 on Android.
            var width = DefaultConfig.ScreenWidth - 100;
            var height = 45;
            if (Device.RuntimePlatform == Device.Android)
            {
                height = 48;
            }

            phone = new LoginInputEntry(width, height, InputType.Phone, "phone", "请输入手机号码", true);
            InputStack.Children.Add(phone);
            // The number and area code come from DefaultConfig.UserInfo, and both the wrapper and
            // its inner input are disabled so the user cannot edit them.
            phone.input.Text = DefaultConfig.UserInfo.PhoneNum;
            phone.quhaoLab.Text = DefaultConfig.UserInfo.PhoneAreCode;
            phone.IsEnabled = false;
            phone.input.IsEnabled = false;
            code = new LoginInputEntry(width, height, InputType.Code, "code", "验证码", true);
            InputStack.Children.Add(code);
            // InitEvent must run after code is assigned, because it subscribes to code.CodeEvent.
            InitEvent();
            ConfirmBtn();
        }


        void InitEvent()
        {
            code.CodeEvent += delegate
            {
                // With the number prefilled and locked, this guard only trips when the stored
                // PhoneNum is null or empty.
                if (string.IsNullOrEmpty(phone.input.Text))
                {
                    DialogManager.Show("请输入手机号", false);
                    return;
                }
                // The popup's callback receives a string, which is sent as validateCode together
                // with DefaultConfig.Identify rather than the phone text.
                VerifyCodePage verify = new VerifyCodePage(delegate (string obj)
                {
                    DialogManager.Show(null, false);
                    System.Diagnostics.Debug.WriteLine(obj);
                    ModelBase<UserMobileSMSModel> m = new ModelBase<UserMobileSMSModel>();
                    m.Data = new UserMobileSMSModel()
                    {
                        validateCode = obj,
                        identify = DefaultConfig.Identify
                    };
                    // Sign is set only after Data is assigned, so it is made from the finished
                    // model.
                    m.Sign = m.MakeSign();
                    HttpRequest.AsyncPost<ModelBase<UserMobileSMSModel>, APIResultModel<object>>(APIPathTwo.UserMobileSMSSend, m, 
                    delegate (APIResultModel<object> res)
                    {
                        // A null response is dropped silently, with no dialog shown.
                        if (res == null) return;
                        Device.BeginInvokeOnMainThread(delegate
                        {
                            if (res.Code == 0)
                            {
                                DialogManager.Show("验证码发送成功", true);
                                // The countdown starts only when the server returns Code 0.
                                code.StartTimer();
                            }
                            else DialogManager.Show(res.Message, false);
                        });
                    }, delegate (APIException httpError)
                    {
                        DialogManager.Show(httpError.Message, false);
                    }, delegate (APIError error)
                    {
                        DialogManager.Show("验证码发送失败", false);
                    });
                }, false);
                Navigation.PushPopupAsync(verify);
            };
        }

        void ConfirmBtn()
        {
            CustomButton Confirm = new CustomButton
            {
                WidthRequest = (DefaultConfig.ScreenWidth - 100) / 2,
                HeightRequest = 50,
                Text = "下一步",
                BorderRadius = 0,
                TextColor = Color.White,
                BackgroundColor = Color.Black
            };
            btnStack.Children.Add(Confirm);
            Confirm.Clicked += Confirm_Clicked;
        }

        private void Confirm_Clicked(object sender, EventArgs e)
        {
            // Only emptiness is checked here, not length or format.
            if (string.IsNullOrEmpty(code.input.Text))
            {
                DialogManager.Show("请输入验证码", false);
                return;
            }
            else
            {
                ModelBase<string> model = new ModelBase<string>()
                {
                    Data = code.input.Text
                };
                model.Sign = model.MakeSign();
                // Posts the typed code to ValidateSmsCode; a result Code of 0 counts as success.
                HttpRequest.AsyncPost<ModelBase<string>, APIResult<bool>>(APIPathTwo.ValidateSmsCode, model, delegate (APIResult<bool> result)
                 {
                     Device.BeginInvokeOnMainThread(delegate
                      {
                          if (result.Code == 0)
                          {
                              DialogManager.Dismiss();
                              System.Diagnostics.Debug.WriteLine("验证成功");
                              // The same code text is handed on, and SetPayPwdPage sends it with
                              // the new password.
                              Navigation.PushAsync(new SetPayPwdPage(code.input.Text));
                          }
                          else
                              DialogManager.Show(result.Message, false);
                          code.StartTimer();
                      });

                 }, delegate (APIException obj)
                 {
                     DialogManager.Show(obj.Message, false);
                 }, delegate (APIError obj)
                 {
                     DialogManager.Show(obj.Message, false);
                 });

            }

        }
    }
}

/*
 * Builds one page that serves two flows, chosen by its title. With the default title it shows
 * phone, verification code and two password fields for recovering a password; with any other title
 * it shows only an old and a new password field for changing it. The confirm button checks the
 * title the same way, so the constructor's argument decides both the layout and the request sent.
 * In the recovery flow, the phone field's button opens the area-code picker and copies the chosen
 * code back, and the code field's event opens a verification popup and then requests an SMS code.
 * Both submit paths sign a request model, show the global progress indicator and post it. On
 * success they clear the stored user info and replace the application's main page with a fresh
 * navigation stack rooted at the first page.
 */
using System;
using System.Diagnostics;

using Framework.Services;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using DaiLi.Utils;
using DaiLi.Views;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Framework.Controls;
namespace DaiLi.Pages
{
    public partial class ForgotPwdPage : ContentPage
    {
        /// <summary>
        /// The four inputs. phone and code are created only in the recovery flow and stay null
        /// otherwise, which is why OnDisappearing checks code and InitEvent runs only in that flow.
        /// </summary>
        LoginInputEntry pwd,repwd,code,phone;
        /// <summary>
        /// Title shown in the bar and compared with the default title to pick the flow; it is set
        /// in the constructor before InitViews reads it.
        /// </summary>
        string BarTitle = "";
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// BarTitle must be stored before InitViews runs. InitViews must follow InitializeComponent
        /// because it adds to rootGrid, InputStack and btnStack, which come from the XAML. The
        /// built-in navigation bar is hidden because the page draws its own topBar.
        /// </summary>
        public ForgotPwdPage(string Title = "找回密码")
        {
            BarTitle = Title;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // In the change flow code was never created, so the check skips it; otherwise the SMS
            // countdown is stopped when the page leaves the screen.
            if (code != null)
                code.EndTimer();

        }
        private void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle(BarTitle);
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (sender, e) => {
                this.Navigation.PopAsync();
            };

            // Inputs are 100 units narrower than the screen, e.g. a 375-wide screen gives 275.
            // Rows are 45 tall, or 48 on Android.
            var InputWidth = Config.DefaultConfig.ScreenWidth - 100;
            double height = 45;
            if (Device.RuntimePlatform == Device.Android)
            {
                height = 48;
            }
            // Exact comparison with the constructor's default title; any other title, even one
            // differing only in spacing, gets the two-field change layout.
            if (BarTitle == "找回密码")
            {
                phone = new LoginInputEntry(InputWidth, height, InputType.Phone, "phone", "请输入手机号码", true);
                InputStack.Children.Add(phone);

                code = new LoginInputEntry(InputWidth, height, InputType.Code, "code", "验证码", true);
                InputStack.Children.Add(code);

                pwd = new LoginInputEntry(InputWidth, height, InputType.Passwd, "pwd", "请输入密码", true);
                InputStack.Children.Add(pwd);

                // Confirmation field; FindPassWord requires it to equal pwd.
                repwd = new LoginInputEntry(InputWidth, height, InputType.Passwd, "pwd", "请再次输入密码", true);
                InputStack.Children.Add(repwd);
                // Wires the phone and code events, which dereference those two fields and so must
                // run only after both exist.
                InitEvent();
            }
            else
            {
                // In the change flow pwd holds the old password and repwd the new one;
                // ChangePassWord sends them as oldpassword and newpassword in that order.
                pwd = new LoginInputEntry(InputWidth, height, InputType.Passwd, "pwd", "请输入旧密码", true);
                InputStack.Children.Add(pwd);

                repwd = new LoginInputEntry(InputWidth, height, InputType.Passwd, "pwd", "请输入新密码", true);
                InputStack.Children.Add(repwd);
            }
            ConfirmBtn();
        }
        void InitEvent()
        {
            phone.ButtonClick += (sender, e) =>
            {
                // The picker is pushed onto the navigation stack; PhoneAreCodePage pops itself
                // after raising Selected.
                var pop = new PhoneAreCodePage();
                Navigation.PushAsync(pop);
                // A new picker and a new subscription are made on each tap. The picker passes the
                // chosen PhoneAreModel as the sender, so obj is cast back to it, and its Code
                // becomes the area code shown in the phone field, set on the main thread.
                pop.Selected += (obj, evet) =>
                {

                    var model = obj as PhoneAreModel;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        phone.quhaoLab.Text = model.Code;
                    });
                };
            };
            code.CodeEvent += (sender, e) =>
            {

                // An SMS needs a phone number, so the request stops here with a message when the
                // field is empty; the area code label is not checked.
                if (string.IsNullOrEmpty(phone.input.Text))
                {
                    DialogManager.Show("请输入手机号", false);
                    return;
                }
                // VerifyCodePage calls back with the value entered there. That value becomes
                // validateCode in the SMS request, alongside the area code, the phone number and
                // the Register SMS type.
                var pop = new VerifyCodePage((obj) =>
                {
                    Debug.WriteLine(obj);
                    var smsModel = new SMSModel { countryCode = phone.quhaoLab.Text, validateCode = obj, mobile = phone.input.Text, type = Enum.SMSType.Register };
                    var smsAPIModel = new SMSCodeModel();
                    smsAPIModel.Data = smsModel;
                    // Sign is computed after Data is assigned, the same order every request on
                    // this page follows.
                    smsAPIModel.Sign = smsAPIModel.MakeSign();

                    DependencyService.Get<IProgressHUD>(DependencyFetchTarget.GlobalInstance).show("", -1);
                    // AsyncPost takes three callbacks: one with the parsed result, one for an HTTP
                    // error and one for any other failure.
                    HttpRequest.AsyncPost<SMSCodeModel, APIResultModel<object>>
                                   (APIPath.SendSMSCode, smsAPIModel, (res) =>
                                   {
                                       // A null result ends the callback without any message.
                                       if (res == null)
                                           return;
                                       Device.BeginInvokeOnMainThread(() =>
                                      {
                                          // Code 0 means success, and the code field starts its
                                          // countdown; any other code shows the server's message.
                                          if (res.Code == 0)
                                          {
                                              DialogManager.Show("验证码发送成功", true);
                                              code.StartTimer();
                                          }
                                          else
                                              DialogManager.Show(res.Message, false);
                                      });
                                   },
                                   (httpError) =>
                                   {
                                       DialogManager.Show(httpError.Message, false);
                                   },
                                   (error) =>
                                   {
                                       DialogManager.Show("验证码发送失败", false);
                                   });
                }, true);
                this.Navigation.PushPopupAsync(pop);
            };
        }
        /// <summary>
        /// 确认按钮
        /// </summary>
        void ConfirmBtn()
        {
            // Half the input width, e.g. (375 - 100) / 2 = 137.5 on a 375-wide screen.
            var btn = new CustomButton
            {
                WidthRequest = (DefaultConfig.ScreenWidth - 100) / 2,
                HeightRequest = 50,
                Text = "确认",
                BorderRadius = 10,
                TextColor = Color.White,
                BackgroundColor = Color.Black,
            };
            btnStack.Children.Add(btn);
            btn.Clicked += Register_Clicked;
        }
        /// <summary>
        /// Shared click handler for both flows. The same title comparison as in InitViews decides
        /// which submit runs, so each path reads only the fields its flow created.
        /// </summary>
        void Register_Clicked(object sender, EventArgs e)
        {
            if (BarTitle == "找回密码")
            {
                FindPassWord();
            }
            else
            {
                ChangePassWord();
            }
        }

        void FindPassWord()
        {
            // All four fields must be filled; no format or length rules are checked here.
            if (string.IsNullOrEmpty(pwd.input.Text) || string.IsNullOrEmpty(repwd.input.Text) || string.IsNullOrEmpty(phone.input.Text) ||
                string.IsNullOrEmpty(code.input.Text))
            {
                DialogManager.Show("有信息未输入！", false);
                return;
            }
            // The two entries are compared exactly, so a trailing space makes them differ.
            if (pwd.input.Text != repwd.input.Text)
            {
                DialogManager.Show("两次密码不一致！", false);
                return;
            }
            // The request carries the new password, phone number and SMS code; the selected area
            // code is not part of it.
            var regModel = new RegisterModel { password = pwd.input.Text, mobile = phone.input.Text, code = code.input.Text };
            var regAPIModel = new RegisterAPIModel();
            regAPIModel.Data = regModel;
            regAPIModel.Sign = regAPIModel.MakeSign();

            DependencyService.Get<IProgressHUD>(DependencyFetchTarget.GlobalInstance).show("", -1);
            HttpRequest.AsyncPost<RegisterAPIModel, APIResultModel<object>>
                           (APIPath.FindPassword, regAPIModel, (result) =>
                           {
                               if (result == null)
                                   return;
                               if (result.Code == 0)
                               {
                                   // On success the indicator is dismissed before the alert is
                                   // shown.
                                   DependencyService.Get<IProgressHUD>(DependencyFetchTarget.GlobalInstance).dismiss();
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       // ContinueWith runs after the alert is closed, possibly on
                                       // a pool thread, which is why the page swap below is sent
                                       // back to the main thread.
                                       DisplayAlert("请重新登录", "修改密码成功，请重新登录！", "确定").ContinueWith(arg =>
                                       {
                                           // Removes both the saved user info entry and the
                                           // in-memory copy, so nothing of the old sign-in remains
                                           // in either place.
                                           DependencyService.Get<IStorageService>(DependencyFetchTarget.GlobalInstance).Remove("UserInfo_App");
                                           DefaultConfig.UserInfo = null;
                                           Device.BeginInvokeOnMainThread(() =>
                                           {
                                               NavigationPage navi = new NavigationPage(new FirstPage())
                                               {
                                                   BarTextColor = Color.White,
                                               };
                                               // Replacing MainPage discards this page and the
                                               // whole navigation stack, so back navigation cannot
                                               // return into the signed-in pages.
                                               Application.Current.MainPage = navi;
                                           });
                                       });
                                   });
                               }
                               else
                               {
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       DialogManager.Show(result.Message, false);
                                   });
                               }
                           },
                           (httpError) =>
                           {
                               DialogManager.Show(httpError.Message, false);
                           },
                           (error) =>
                           {
                               DialogManager.Show("请求异常", false);
                           });
        }
        void ChangePassWord()
        {
            // Only the two password fields are checked; the new password is not compared with
            // anything.
            if (string.IsNullOrEmpty(pwd.input.Text) || string.IsNullOrEmpty(repwd.input.Text))
            {
                DialogManager.Show("有信息未输入！", false);
                return;
            }
            // Generic envelope with the change model as Data, signed after Data is filled like the
            // other requests.
            var regModel = new ModelBase<ChangePasswordModel> { };
            regModel.Data = new ChangePasswordModel()
            {
                newpassword = repwd.input.Text,
                oldpassword = pwd.input.Text
            };
            regModel.Sign = regModel.MakeSign();

            DependencyService.Get<IProgressHUD>(DependencyFetchTarget.GlobalInstance).show("", -1);
            HttpRequest.AsyncPost<ModelBase<ChangePasswordModel>, APIResultModel<object>>
                           (APIPath.ChangePassword, regModel, (result) =>
                           {
                               // Here the indicator is dismissed first, before the null check, so
                               // it closes for every result, including null.
                               DependencyService.Get<IProgressHUD>(DependencyFetchTarget.GlobalInstance).dismiss();
                               if (result == null)
                                   return;
                               if (result.Code == 0)
                               {
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       // Same logout sequence as FindPassWord: the alert, then
                                       // clearing the stored and in-memory user info, then a new
                                       // main page on the main thread.
                                       DisplayAlert("请重新登录", "修改密码成功，请重新登录！", "确定").ContinueWith(arg =>
                                       {
                                           DependencyService.Get<IStorageService>(DependencyFetchTarget.GlobalInstance).Remove("UserInfo_App");
                                           DefaultConfig.UserInfo = null;
                                           Device.BeginInvokeOnMainThread(() =>
                                           {
                                               NavigationPage navi = new NavigationPage(new FirstPage())
                                               {
                                                   BarTextColor = Color.White,
                                               };
                                               Application.Current.MainPage = navi;
                                           });
                                       });
                                   });
                               }
                               else
                               {
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       DialogManager.Show(result.Message, false);
                                   });
                               }
                           },
                           (httpError) =>
                           {
                               DialogManager.Show(httpError.Message, false);
                           },
                           (error) =>
                           {
                               DialogManager.Show("请求失败", false);
                           });
        }
    }
}

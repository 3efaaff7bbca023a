/*
 * Runs the registration screen: it adds a black title bar with a back button, four inputs (phone,
 * password, repeated password, SMS code), a register button and a tappable privacy label, then
 * connects their events. Requesting an SMS code needs a phone number first; it then opens a popup
 * VerifyCodePage, whose callback posts a signed SMS request of type Register. On Code 0 the code
 * entry's timer starts, and OnDisappearing ends it. Registering checks that every field is filled
 * and that the two passwords match, then posts a signed RegisterModel; on Code 0 it saves the
 * returned user data under "UserInfo_App" and makes a new MainPage the app root.
 */
using System;
using Framework.Controls;
using Framework.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Utils;
using System.Diagnostics;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using Rg.Plugins.Popup.Extensions;
using DaiLi.Views;
using Newtonsoft.Json;

namespace DaiLi.Pages
{
    public partial class RegisterUserPage : ContentPage
    {
        /// <summary>
        /// These entries are built in InitViews; EventMethod, Register_Clicked and OnDisappearing
        /// expect them to exist.
        /// </summary>
        LoginInputEntry phone;
        LoginInputEntry pwd;
        LoginInputEntry rePwd;
        LoginInputEntry code;
        /// <summary>
        /// The bar is created with 40 as its constructor argument, and InitViews places it in grid
        /// row 0.
        /// </summary>
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40d);//头部导航栏


        public RegisterUserPage()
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
            // Ends the timer on the code entry, which is started after a successful SMS send.
            code.EndTimer();
        }
        #region 初始化
        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("注册");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) => {
                // The back button pops this page from the navigation stack.
                Navigation.PopAsync();
            };

            // Inputs take four 6.5ths of the screen width, e.g. 375 / 6.5 * 4 ≈ 230.8.
            double width = (DefaultConfig.ScreenWidth / 6.5) * 4;
            double height = 45;
            phone = new LoginInputEntry(width, height, InputType.Phone, "phone", "请输入手机号码", true);
            stackInput.Children.Add(phone);
            pwd = new LoginInputEntry(width, height, InputType.Passwd, "pwd", "请输入新密码", true);
            stackInput.Children.Add(pwd);
            // The repeat entry uses the same "pwd" identifier as the password entry; the code
            // tells them apart only by their fields.
            rePwd = new LoginInputEntry(width, height, InputType.Passwd, "pwd", "请再次输入新密码", true);
            stackInput.Children.Add(rePwd);
            code = new LoginInputEntry(width, height, InputType.Code, "code", "验证码", true);
            stackInput.Children.Add(code);
            RegisterBtn();
            PrivacyTap();
            // EventMethod runs last, after every entry exists, because it subscribes to phone and
            // code events.
            EventMethod();


        }
        #endregion

        #region 事件处理
        void EventMethod()
        {
            //手机号码选择区号
            phone.ButtonClick += (sender, e) => {
                // Unlike the login page, the area-code picker is always pushed on the navigation
                // stack here, on every platform.
                PhoneAreCodePage page = new PhoneAreCodePage(); ;
                Navigation.PushAsync(page);

                page.Selected += (obj, evet) => {
                    // The selected item is cast to PhoneAreModel, and its Code goes into the
                    // area-code label on the main thread.
                    PhoneAreModel model = obj as PhoneAreModel;
                    Device.BeginInvokeOnMainThread(() => {
                        //设置电话区号
                        phone.quhaoLab.Text = model.Code;
                    });
                    
                };
                



            };

            //验证码
            code.CodeEvent += (sender, e) => {
                //手机号码为空 其余再验证码接口里已经验证了
                if (string.IsNullOrEmpty(phone.input.Text))
                {
                    // Without a phone number, the popup is not opened.
                    DialogManager.Show("请输入手机号", false);
                }
                else
                {
                    // The popup's callback receives message, which is sent as validateCode
                    // together with the chosen area code and the phone number.
                    VerifyCodePage page = new VerifyCodePage(message => {
                        //发送验证码
                        Debug.WriteLine (message);
                        SMSModel model = new SMSModel()
                        {
                            countryCode = phone.quhaoLab.Text,
                            validateCode = message,
                            mobile = phone.input.Text,
                            type = DaiLi.Enum.SMSType.Register
                        };
                        // Data is assigned before MakeSign, as with the other signed requests.
                        SMSCodeModel smsModel = new SMSCodeModel();
                        smsModel.Data = model;
                        smsModel.Sign = smsModel.MakeSign();
                        DependencyService.Get<IProgressHUD>().show("");
                        HttpRequest.AsyncPost<SMSCodeModel, APIResultModel<bool>>(APIPath.SendSMSCode, smsModel,
                            (res) =>
                            {
                                // A null result returns without showing any dialog.
                                if (res == null)
                                    return;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (res.Code == 0)
                                    {
                                        DialogManager.Show("验证码发送成功", true);
                                        // The countdown starts only when the server reports Code
                                        // 0; any other code shows res.Message instead.
                                        code.StartTimer();
                                    }
                                    else
                                        DialogManager.Show(res.Message, false);
                                });
                            },
                            (http) =>
                            {
                                // The exception path shows the exception's message directly, while
                                // the error path below shows a fixed text through the main thread.
                                DialogManager.Show(http.Message, false);
                            },
                            (error) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DialogManager.Show("验证码发送失败", false);
                                });
                            }
                        );



                    }, true);

                    Navigation.PushPopupAsync(page);
                }


            };

        }
        #endregion
        #region 页面布局
        void RegisterBtn()
        {
            CustomButton loginBtn = new CustomButton
            {
                WidthRequest = 140,
                HeightRequest = 50,
                Text = "注册",
                BorderRadius = 10,
                TextColor = Color.White,
                BackgroundColor = Color.Black
            };
            stackInput.Children.Add(loginBtn);
            loginBtn.Clicked += Register_Clicked;

        }

        #endregion

        #region 页面方法

        #region 注册点击
        void Register_Clicked(object sender, EventArgs e)
        {
            // All four fields must be non-empty and then both passwords must be equal before any
            // request is sent.
            if (string.IsNullOrEmpty(phone.input.Text) || string.IsNullOrEmpty(pwd.input.Text) || string.IsNullOrEmpty(rePwd.input.Text)
                || string.IsNullOrEmpty(code.input.Text))//信息未输入完整
            {
                DialogManager.Show("有信息未输入！", false);
                return;
            }
            else if (pwd.input.Text != rePwd.input.Text)
            {
                DialogManager.Show("两次密码不一致！", false);
                return;

            }
            //调用注册接口
            RegisterModel registerModel = new RegisterModel
            {
                password = pwd.input.Text,
                mobile = phone.input.Text,
                code = code.input.Text
            };
            // The wrapped RegisterModel holds the mobile number, password and SMS code; the
            // selected area code is not part of it and is only added to the saved data after
            // success.
            RegisterAPIModel model = new RegisterAPIModel();
            model.Data = registerModel;
            // MakeSign is called after Data is assigned.
            model.Sign = model.MakeSign();
            DependencyService.Get<IProgressHUD>().show("");
            HttpRequest.AsyncPost<RegisterAPIModel, LoginAPIResultModel>(APIPath.Register, model,
                    (result) =>//请求成功，刚返回数据
                    {
                        if (result == null)
                            return;
                        if (result.Code == 0)
                        {
                            // The HUD is dismissed on the Code 0 path, before the page switch.
                            DependencyService.Get<IProgressHUD>().dismiss();
                            result.Data.PhoneNum = phone.input.Text;
                            result.Data.PhoneAreCode = phone.quhaoLab.Text;
                            string info = JsonConvert.SerializeObject(result.Data);
                            // The same "UserInfo_App" key as the login page, so registration
                            // leaves saved user data in the same place.
                            DependencyService.Get<IStorageService>().Save("UserInfo_App", info);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var nav = new NavigationPage(new MainPage());
                                nav.BarTextColor = Color.White;
                                // The new NavigationPage becomes the app root, dropping the
                                // registration and login pages.
                                App.Current.MainPage = nav;
                            });
                            
                        }
                        else
                        {
                            // A non-zero Code shows the server's message.
                            DialogManager.Show(result.Message, false);
                        }

                    },
                    (obj) =>//超时等
                    {
                        DialogManager.Show(obj.Message, false);
                    },
                    (obj) =>
                    {
                        DialogManager.Show("请求失败",false);
                    }


                );
        }

        #endregion

        void PrivacyTap()
        {
            //转到注册隐私协议
            TapGestureRecognizer pravacyTap = new TapGestureRecognizer();
            privacyLab.GestureRecognizers.Add(pravacyTap);
            // Tapping the privacy label pushes PrivacyPage, sent through the main thread.
            pravacyTap.Tapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(()=> {
                    Navigation.PushAsync(new PrivacyPage());
                });
            };
        }

        #endregion

    }
}

/*
 * Runs the login screen: it builds the phone, password and image-captcha inputs and a login button
 * in code, links taps to the forgot-password, registration and message pages, and posts a signed
 * login request. InitViews must run before InitMethod, because InitMethod subscribes to events on
 * the phone and code entries that InitViews creates. The captcha is fetched once at construction
 * and again each time its image is tapped. A login whose result has Code 0 saves the returned user
 * data as JSON under "UserInfo_App", puts it in DefaultConfig.UserInfo and replaces the app's main
 * page with a new navigation root.
 */
using Framework.Controls;
using Framework.Services;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using Plugin.Connectivity;
using System.Runtime.CompilerServices;
using DaiLi.Config;
using DaiLi.Model;
using DaiLi.Extensions;
using DaiLi.Utils;
using DaiLi.Enum;
using DaiLi.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages
{
    public partial class FirstPage : ContentPage
    {
        /// <summary>
        /// These entries are created by InitViews, not by the XAML, so they stay null until
        /// InitViews has run; InitMethod and OnDisappearing both use them.
        /// </summary>
        LoginInputEntry phone;
        LoginInputEntry pwd;
        LoginInputEntry code;


        public FirstPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Sets the layout root to the full screen height held in DefaultConfig.
            rootGrid.HeightRequest = DefaultConfig.ScreenHeight;
            InitViews();
            InitMethod();
            // Requests the first captcha image at once, so the code field has an image before the
            // user taps it.
            this.GetVerifyCodeAsync();
            Debug.WriteLine($"{DefaultConfig.ScreenWidth}   {DefaultConfig.ScreenHeight}");
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (DefaultConfig.IsIphoneXDevice)
                {
                    // On iPhone X class devices, a white filler 34 units high and a full screen
                    // wide is added to grid column 0, row 8.
                    rootGrid.Children.Add(new Label { HeightRequest = 34, WidthRequest = DefaultConfig.ScreenWidth, BackgroundColor = Color.White }, 0, 8);
                }
            }

        }

        /// <summary>
        /// Subscribes a handler to connectivity changes that pushes NoNetworkPage modally when the
        /// connection is lost; each call adds another handler.
        /// </summary>
        void IsHaveNetWork()
        {
            CrossConnectivity.Current.ConnectivityChanged += (sender, e) => {
                Debug.WriteLine("是否连接 = " + e.IsConnected.ToString());

                if (!e.IsConnected)
                {
                    Navigation.PushModalAsync(new NoNetworkPage());//弹出无网络界面
                    Debug.WriteLine("unConnected");
                }
                else
                {
                    Debug.WriteLine("connected");

                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // DefaultConfig.IsMain is true while this page is on screen, and OnDisappearing sets
            // it back to false.
            DefaultConfig.IsMain = true;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DefaultConfig.IsMain = false;
            // All three entries are cleared each time the page disappears, including when the
            // forgot-password or register page is pushed on top of it.
            phone.Clear();
            pwd.Clear();
            code.Clear();


        }

        #region 初始化
        void InitViews()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // Android hides the top image; iOS fills it with the top_main_bg image.
                    tobBar.IsVisible = false;
                    break;
                case Device.iOS:
                    tobBar.Aspect = Aspect.AspectFill;
                    tobBar.Source = "top_main_bg";
                    break;
                default:
                    break;
            }


            // Inputs span the screen width minus 100, e.g. 275 on a 375-wide screen; Android
            // entries are 48 high instead of 45.
            double width = DefaultConfig.ScreenWidth - 100;
            double height = 45;
            if (Device.RuntimePlatform == Device.Android)
            {
                height = 48;
            }
            phone = new LoginInputEntry(width, height, InputType.Phone, "phone", "请输入手机号码");
            LoginStack.Children.Add(phone);
            pwd = new LoginInputEntry(width, height, InputType.Passwd, "pwd", "请输入密码");
            LoginStack.Children.Add(pwd);
            code = new LoginInputEntry(width, height, InputType.VCode, "code", "验证码");
            LoginStack.Children.Add(code);
            // The login button is added to btnStack, not to LoginStack with the inputs.
            LoginBtn();
        }
        #endregion
        #region 事件处理
        void InitMethod()
        {


            //转到找回密码界面
            TapGestureRecognizer forgotTap = new TapGestureRecognizer();
            forgotTap.Tapped += (object sender, EventArgs e) => {
                Debug.WriteLine("转到密码找回界面");
                Navigation.PushAsync(new ForgotPwdPage("找回密码"));

            };
            forgotInfo.GestureRecognizers.Add(forgotTap);

            //转到注册界面
            TapGestureRecognizer registerTap = new TapGestureRecognizer();
            registerTap.Tapped += (object sender, EventArgs e) => {
                Debug.WriteLine("转到注册页面");
                Navigation.PushAsync(new RegisterUserPage());


            };
            registerNew.GestureRecognizers.Add(registerTap);
            //领导留言
            TapGestureRecognizer directorTap = new TapGestureRecognizer();
            directorUpdate.GestureRecognizers.Add(directorTap);
            directorTap.Tapped += (sender, e) =>
            {
                Navigation.PushAsync(new DirectorUpdateNoLoginPage());
            };

            // The phone entry's button opens the area-code picker: modally and without animation
            // on Android, and pushed on the navigation stack on other platforms.
            phone.ButtonClick += (sender, e) =>
            {
                PhoneAreCodePage page = new PhoneAreCodePage(); ;
                if (Device.RuntimePlatform == Device.Android)
                    Navigation.PushModalAsync(page, false);
                else
                    Navigation.PushAsync(page);
                // The Selected handler is attached after the push; the selected item is cast to
                // PhoneAreModel, and its Code is written to the phone entry's area-code label on
                // the main thread.
                page.Selected += (obj, evet) =>
                {
                    PhoneAreModel model = obj as PhoneAreModel;
                    Device.BeginInvokeOnMainThread(() => {
                        phone.quhaoLab.Text = model.Code;//设置电话区号，
                    });
                };


            };
            // Tapping the captcha image requests a new one.
            code.TapVCode += (sender, e) => {
                GetVerifyCodeAsync();
            };
        }
        #endregion

        #region 获取图形验证码
        void GetVerifyCodeAsync()
        {
            // The request carries the current tick count and DefaultConfig.Identify, and it is
            // signed before posting.
            VCodeModel model = new VCodeModel()
            {
                Ticket = DateTime.Now.Ticks,
                Data = DefaultConfig.Identify
            };
            model.Sign = model.MakeSign<string>();//生成签名
            // Three callbacks: one for a parsed result, where a null result is ignored, one for an
            // exception and one for a request error; both failure paths only show a dialog.
            HttpRequest.AsyncPost<VCodeModel, BaseAPIResultModel>(APIPath.VCCode, model,
                (result) =>
                {
                    //显示图片
                    if (result == null)
                        return;
                    Debug.WriteLine(result.Data);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // result.Data holds base64 image bytes; the stream factory decodes them
                        // each time the image source opens a stream.
                        code.codeImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(result.Data)));
                    });


                },
                (exception) =>//请求失败
                {
                    DialogManager.Show(exception.Message, false);
                },
                (reqError) =>
                {
                    DialogManager.Show("获取验证码失败", false);
                }
            );
        }
        #endregion
        #region 页面布局
        void LoginBtn()
        {
            // The button has the same width as the inputs, the screen width minus 100.
            CustomButton loginBtn = new CustomButton
            {
                WidthRequest = DefaultConfig.ScreenWidth - 100,
                HeightRequest = 50,
                Text = "登录",
                BorderRadius = 10,
                TextColor = Color.White,
                BackgroundColor = Color.Black
            };
            btnStack.Children.Add(loginBtn);
            loginBtn.Clicked += Login_Clicked;
        }

        #endregion

        #region 页面方法

        #region 登录点击
        void Login_Clicked(object sender, EventArgs e)
        {
            CheckData();
        }

        #endregion
        #region 数据检测与验证
        void CheckData()
        {
            // All three fields are required; text made only of spaces still passes this check.
            if (string.IsNullOrEmpty(phone.input.Text) || string.IsNullOrEmpty(pwd.input.Text)
                || string.IsNullOrEmpty(code.input.Text))//信息未输入完整
            {
                DialogManager.Show("有信息未输入", false);
                return;
            }

            //调用登录接口，返回值 0成功
            LoginAPIMode model = new LoginAPIMode();
            LoginModel login = new LoginModel()
            {
                mobile = phone.input.Text,
                password = pwd.input.Text,
                validateCode = code.input.Text
            };
            model.Data = login;
            // MakeSign is called only after Data is assigned.
            model.Sign = model.MakeSign();
            // The progress HUD is shown here; on success it is dismissed on the main thread just
            // before the page switch.
            DependencyService.Get<IProgressHUD>().show("");
            HttpRequest.AsyncPost<LoginAPIMode, LoginAPIResultModel>(APIPath.Login, model,
                    (result) =>//请求成功，刚返回数据
                    {
                        DialogManager.Dismiss();
                        if (result == null)
                            return;
                        // Code 0 means success; any other code shows result.Message on the main
                        // thread.
                        if (result.Code == 0)
                        {
                            // The phone number and area code come from the inputs and are added to
                            // the returned user data before it is saved.
                            result.Data.PhoneNum = phone.input.Text;
                            result.Data.PhoneAreCode = phone.quhaoLab.Text;
                            string info = JsonConvert.SerializeObject(result.Data);
                            // The user data is stored as JSON under the "UserInfo_App" key, the
                            // same key the registration page writes.
                            DependencyService.Get<IStorageService>().Save("UserInfo_App", info);
                            DefaultConfig.UserInfo = result.Data;//把数据拿出去
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IProgressHUD>().dismiss();
                                var nav = new NavigationPage(new MainPage());
                                nav.BarTextColor = Color.White;
                                // Replacing App.Current.MainPage drops the login page and its
                                // navigation stack.
                                App.Current.MainPage = nav;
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
                    (obj) =>//超时等
                    {
                        DialogManager.Show(obj.Message, false);
                    },
                    (obj) =>
                    {
                        DialogManager.Show("请求失败", false);
                    }


                );


        }

        #endregion

        #endregion
    }
}

/*
 * Collects a director application from a user without an account: phone with country code, SMS
 * verification code, ID number, name, region, address and a reason. The area-code button opens a
 * picker page whose selection fills the country-code label, and the code entry's event opens a
 * verification popup whose result triggers the SMS send and starts the entry's countdown. On
 * submit, the required fields are checked in order, the free-text fields are URL-encoded, and the
 * signed model is posted. Success shows an alert and returns to the previous page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Control;
using DaiLi.Utils;
using DaiLi.Config;
using DaiLi.Extensions;
using System.Net;
using DaiLi.Views;
using Rg.Plugins.Popup.Extensions;
using DaiLi.Pages.PopUpPage;

namespace DaiLi.Pages
{
    /// <summary>
    /// 董事申请无账号
    /// </summary>
    public partial class DirectorUpdateNoLoginPage : ContentPage
    {
        /// <summary>
        /// Form inputs built in InitViews; EventMethod attaches handlers to phone and code, so it
        /// must run after InitViews.
        /// </summary>
        LoginInputEntry name;
        LoginInputEntry careID;
        LoginInputEntry phone;
        LoginInputEntry address;
        LoginInputEntry are;
        LoginInputEntry code;
        CustomeEditor reason;

        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public DirectorUpdateNoLoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();
            EventMethod();
        }

        /// <summary>
        /// Inits the views.
        /// </summary>
        void InitViews()
        {

            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("董事申请");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
            {
                this.Navigation.PopAsync();
            };


            // All entries share a width of screen width minus 100 and a height of 45.
            double width = DefaultConfig.ScreenWidth - 100;
            double height = 45;
            phone = new LoginInputEntry(width, height, InputType.Phone, "phone", "请输入手机号码", true);
            InputStack.Children.Add(phone);

            code = new LoginInputEntry(width, height, InputType.Code, "code", "验证码", true);
            InputStack.Children.Add(code);

            careID = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_carID", "请输入身份证号", true);
            InputStack.Children.Add(careID);

            name = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_person", "请输入真实姓名", true);
            InputStack.Children.Add(name);

            are = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_are", "请输入地区", true);
            InputStack.Children.Add(are);

            address = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_address", "请输入地址", true);
            InputStack.Children.Add(address);

            // The reason editor is 100 high; its text can equal the placeholder string, which
            // ShenQing_Clicked treats as empty.
            reason = new CustomeEditor(width, 100);
            InputStack.Children.Add(reason);


            var btn = new Framework.Controls.CustomButton()
            {
                Text = "申请",
                TextColor = Color.White,
                WidthRequest = 110,
                HeightRequest = 40,
                BackgroundColor = Color.Black,
                BorderRadius = 0,
            };
            btnStack.Children.Add(btn);
            btn.Clicked += ShenQing_Clicked;
        }

        /// <summary>
        /// The checks run phone, ID, name, region, address, then reason, and stop at the first
        /// empty one with its own message; the verification code is not checked here and is sent as
        /// typed.
        /// </summary>
        void ShenQing_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(phone.input.Text))
            {
                DialogManager.Show("请输入手机号", false);
                return;
            }
            if (string.IsNullOrEmpty(careID.input.Text))
            {
                DialogManager.Show("请输入身份证号", false);
                return;
            }
            if (string.IsNullOrEmpty(name.input.Text))
            {
                DialogManager.Show("请输入姓名", false);
                return;
            }
            if (string.IsNullOrEmpty(are.input.Text))
            {
                DialogManager.Show("请输入地区", false);
                return;
            }
            if (string.IsNullOrEmpty(address.input.Text))
            {
                DialogManager.Show("请输入地址", false);
                return;
            }
            // A reason equal to the placeholder text counts as missing.
            if (string.IsNullOrEmpty(reason.editor.Text) || reason.editor.Text == "请输入申请理由")
            {
                DialogManager.Show("请输入申请理由", false);
                return;
            }

            // Name, area, address and reason are URL-encoded before signing, while phone, ID
            // number, code and country code are sent as entered.
            var model = new Model.ModelBase<Model.DirectorUpgradeNoLoginModel>()
            {
                Data = new Model.DirectorUpgradeNoLoginModel()
                {
                    Moboile = phone.input.Text,
                    UserName = WebUtility.UrlEncode(name.input.Text),
                    CardNO = careID.input.Text,
                    Area = WebUtility.UrlEncode(are.input.Text),
                    Address = WebUtility.UrlEncode(address.input.Text),
                    Reason = WebUtility.UrlEncode(reason.editor.Text),
                    Code = code.input.Text,
                    CountryCode = phone.quhaoLab.Text
                }
            };
            // The signature is computed after Data is filled, so it sees the final values,
            // including the encoded ones.
            model.Sign = model.MakeSign();

            HttpRequest.AsyncPost<Model.ModelBase<Model.DirectorUpgradeNoLoginModel>, APIResult<Object>>(
                APIPath.DirectorUpgradeNoUser, model, result =>
                {
                    if (result.Code == 0)
                    {
                        DialogManager.Dismiss();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // DisplayAlert's continuation does not run on the UI thread, so the
                            // pop after the user closes the alert is sent back to the main thread.
                            this.DisplayAlert("提示", "提交信息成功，请等待客服联系。", "确定").ContinueWith((arg) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    this.Navigation.PopAsync();
                                });
                            });
                        });
                    }
                    else
                        DialogManager.Show(result.Message, false);
                }, (http) =>
                {
                    DialogManager.Show(http.Message, false);
                }, (error) =>
                {
                    DialogManager.Show(error.Message, false);
                });

        }

        /// <summary>
        /// Events the method.
        /// </summary>
        void EventMethod()
        {
            // The area-code button pushes PhoneAreCodePage; its Selected handler copies the chosen
            // model's Code into the country-code label on the main thread.
            phone.ButtonClick += (sender, e) =>
            {
                var pg = new PhoneAreCodePage();
                this.Navigation.PushAsync(pg);
                pg.Selected += (obj, evet) =>
                {
                    var model = obj as Model.PhoneAreModel;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        phone.quhaoLab.Text = model.Code;
                    });
                };
            };

            // Requesting a code needs a phone number first; the verification popup's callback
            // receives a value that is sent as validateCode.
            code.CodeEvent += (sender, e) =>
            {
                if (string.IsNullOrEmpty(phone.input.Text))
                {
                    DialogManager.Show("请输入手机号", false);
                    return;
                }
                // The callback builds a Register-type SMS request from the current country code
                // and phone and signs it before posting.
                VerifyCodePage v = new VerifyCodePage((obj) =>
                {
                    System.Diagnostics.Debug.WriteLine(obj);
                    var sms = new Model.SMSModel()
                    {
                        countryCode = phone.quhaoLab.Text,
                        validateCode = obj,
                        mobile = phone.input.Text,
                        type = Enum.SMSType.Register
                    };
                    var modelSMS = new Model.SMSCodeModel();
                    modelSMS.Data = sms;
                    modelSMS.Sign = modelSMS.MakeSign();
                    DialogManager.Show(null, false);
                    HttpRequest.AsyncPost<Model.SMSCodeModel, Model.APIResultModel<bool>>(
                        APIPath.SendSMSCode, modelSMS, res =>
                        {
                            if (res == null) return;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (res.Code == 0)
                                {
                                    DialogManager.Show("验证码发送成功", true);
                                    // The entry's countdown starts only after the server reports
                                    // Code 0; a non-zero code shows the server message instead.
                                    code.StartTimer();
                                }
                                else
                                    DialogManager.Show(res.Message, false);
                            });

                        }, http =>
                        {
                            DialogManager.Show(http.Message, false);
                        }, error =>
                        {
                            // The third callback shows a fixed send-failure text on the main
                            // thread, while the second shows the message it is given.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DialogManager.Show("验证码发送失败", false);
                            });
                        });
                }, true);
                this.Navigation.PushPopupAsync(v);
            };
        }
    }
}

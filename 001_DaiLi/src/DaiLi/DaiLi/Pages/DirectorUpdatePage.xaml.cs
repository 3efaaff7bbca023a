/*
 * Builds a form page for a director upgrade request: a black top bar with a back button, a title
 * image, five input rows, a multi-line reason editor and one submit button, all placed by hand in
 * middleRelative. When isLogined is true, the phone row is filled from the stored user info and
 * locked. Submitting checks each field in order, packs the values into a signed
 * DirectorUpgradeModel and posts it to APIPath.DirectorUpgrade. On a zero result code it shows a
 * success alert and then pops the page.
 */
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views;
using Framework.Services;
using System;
using System.Net;
using Xamarin.Forms;

namespace DaiLi.Pages
{
    public partial class DirectorUpdatePage : ContentPage
    {
        /// <summary>
        /// Input rows are created in InitViews and read back in ShenQing_Clicked, so they stay null
        /// until InitViews has run.
        /// </summary>
        LoginInputEntry name;
        LoginInputEntry careID;
        LoginInputEntry phone;
        LoginInputEntry address;
        LoginInputEntry are;
        Editor reason;

        /// <summary>
        /// Decides whether the phone row is prefilled and locked. The constructor argument defaults
        /// to true, so a parameterless call behaves as logged in.
        /// </summary>
        bool isLogined = false;
        public DirectorUpdatePage(bool isLogined = true)
        {
            InitializeComponent();
            this.isLogined = isLogined;
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            // InitViews reads isLogined, so the field has to be assigned before this call.
            InitViews();
        }
        Control.DefaultNavigatioinBar topBar = new Control.DefaultNavigatioinBar(40);
        private void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("董事升级");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            this.rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (object sender, EventArgs e) =>
            {
                Navigation.PopAsync();
            };

            // Layout constants are the row height, the row width and the gap between rows. With
            // height 40, yu 10 and addHeight 25, the rows sit at Y = 65, 115, 165, 215 and 265,
            // each 50 apart, and the reason editor starts at 305.
            var height = 40.0d;
            var width = Config.DefaultConfig.ScreenWidth - 80.0d;
            var yu = 10.0d;

            // Reserves 40*6 + 10*4 + 120 = 400 units for the title, the five rows and the editor.
            middleRelative.HeightRequest = height * 6.0d + yu * 4.0d + 120.0d;

            double addHeight = 25d;


            Image title = new Image
            {
                Source = "dongshi_title",
                Aspect = Aspect.AspectFill,
                WidthRequest = Config.DefaultConfig.ScreenWidth - 40,
                HeightRequest = height + 10,
                BackgroundColor = Color.FromRgb(242, 242, 242)
            };
            // The title image is 40 wider than the rows and shifted 20 to the left, so it
            // overhangs the row width by 20 on each side.
            middleRelative.Children.Add(title, Constraint.Constant(-20), Constraint.Constant(0));
            //申请
            if (isLogined)
            {
                phone = new LoginInputEntry(width, height, InputType.Nomal, "phone", "");
                // Prefills the number from the stored user info and disables the row, so the user
                // cannot change the number that is submitted.
                phone.input.Text = Config.DefaultConfig.UserInfo.PhoneNum;
                phone.IsEnabled = false;
            }
            else
            {
                phone = new LoginInputEntry(width, height, InputType.Nomal, "phone", "请输入手机号");
            }

            middleRelative.Children.Add(phone, Constraint.Constant(0), Constraint.Constant(height + addHeight));

            careID = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_carID", "请输入身份证号");
            middleRelative.Children.Add(careID, Constraint.Constant(0), Constraint.Constant(height * 2 + yu + addHeight));

            name = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_person", "请输入真实姓名");
            middleRelative.Children.Add(name, Constraint.Constant(0), Constraint.Constant(height * 3 + yu * 2.0d + addHeight));

            are = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_are", "请输入地区");
            middleRelative.Children.Add(are, Constraint.Constant(0), Constraint.Constant(height * 4 + yu * 3.0d + addHeight));


            address = new LoginInputEntry(width, height, InputType.Nomal, "dongshi_address", "请输入地址");
            middleRelative.Children.Add(address, Constraint.Constant(0), Constraint.Constant(height * 5 + yu * 4.0d + addHeight));

            // The prompt is stored as real text in silver. The Focused and Unfocused handlers swap
            // it in and out, and submit treats that exact text as empty.
            reason = new Editor()
            {
                BackgroundColor = Color.White,
                HeightRequest = height * 2.5,
                WidthRequest = Config.DefaultConfig.ScreenWidth - 80.0d - 2.0d * yu,
                Text = "请输入申请理由",
                TextColor = Color.Silver,
                FontSize = 15
            };
            reason.TextChanged += Reason_TextChanged;
            this.reason.Focused += (object sender, FocusEventArgs e) =>
            {
                if (this.reason.Text == "请输入申请理由")
                {
                    this.reason.Text = "";
                    this.reason.TextColor = Color.Black;
                }
            };
            this.reason.Unfocused += (object sender, FocusEventArgs e) =>
            {
                if (string.IsNullOrEmpty(this.reason.Text))
                {
                    this.reason.Text = "请输入申请理由";
                    this.reason.TextColor = Color.Silver;
                }

            };


            middleRelative.Children.Add(reason, Constraint.Constant(0 + yu), Constraint.Constant(height * 6 + yu * 4.0d + addHeight));

            //申请按钮
            Framework.Controls.CustomButton btn1 = new Framework.Controls.CustomButton();
            btn1.Text = "申请";
            btn1.TextColor = Color.White;
            btn1.WidthRequest = height * 2.3;
            btn1.HeightRequest = height;
            btn1.BackgroundColor = Color.Black;
            btnStack.Children.Add(btn1);

            btn1.Clicked += ShenQing_Clicked;
        }

        private void Reason_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// 申请
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShenQing_Clicked(object sender, EventArgs e)
        {
            // Checks run in on-screen order and stop at the first empty field, so only one message
            // is shown per tap.
            if (string.IsNullOrEmpty(phone.input.Text))
            {
                DialogManager.Show("请输入手机号");
                return;
            }

            if (string.IsNullOrEmpty(careID.input.Text))
            {
                DialogManager.Show("请输入身份证号");
                return;
            }

            if (string.IsNullOrEmpty(name.input.Text))
            {
                DialogManager.Show("请输入姓名");
                return;
            }

            if (string.IsNullOrEmpty(are.input.Text))
            {
                DialogManager.Show("请输入地区");
                return;
            }
            if (string.IsNullOrEmpty(address.input.Text))
            {
                DialogManager.Show("请输入地址");
                return;
            }
            // The prompt text counts as no reason, because it stays in Text until the user focuses
            // the editor.
            if (string.IsNullOrEmpty(this.reason.Text) || this.reason.Text == "请输入申请理由")
            {
                DialogManager.Show("请输入申请理由");
                return;
            }
            var cb = new ModelBase<DirectorUpgradeModel>();
            // The name, are, address and reason values are URL-encoded before sending, while the
            // phone and card number go as typed.
            var model = new DirectorUpgradeModel()
            {
                Moboile = phone.input.Text,
                UserName = WebUtility.UrlEncode(name.input.Text),
                CardNO = careID.input.Text,
                Area = WebUtility.UrlEncode(are.input.Text),
                Address = WebUtility.UrlEncode(address.input.Text),
                Reason = WebUtility.UrlEncode(this.reason.Text)
            };
            cb.Data = model;
            // Sign is set after Data is assigned. Moving this line earlier would run MakeSign
            // while Data is still null.
            cb.Sign = cb.MakeSign();
            // Shows the progress HUD while the request runs.
            Xamarin.Forms.DependencyService.Get<IProgressHUD>().show("", -1);
            HttpRequest.AsyncPost<ModelBase<DirectorUpgradeModel>, APIResultModel<object>>(APIPath.DirectorUpgrade, cb, (result) =>
            {
                DialogManager.Dismiss();
                if (result == null)
                    return;
                // Code 0 means success. Any other code shows the server's message and keeps the
                // page open, so the user can submit again.
                if (result.Code == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Xamarin.Forms.DependencyService.Get<IProgressHUD>().dismiss();
                        // ContinueWith can resume off the UI thread, so the pop is dispatched back
                        // to the main thread once the alert is closed.
                        DisplayAlert("提示", "提交信息成功，请等待客服联系。", "确定").ContinueWith(arg =>
                        {
                            Device.BeginInvokeOnMainThread(() => Navigation.PopAsync());
                        });
                    });

                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DialogManager.Show(result.Message);
                    });
                }
            }, (obj) =>
            {
                // Both trailing error callbacks show obj.Message, but only the second one marshals
                // to the main thread.
                DialogManager.Show(obj.Message);
            }, (obj) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DialogManager.Show(obj.Message);
                });
            });

        }
    }
}

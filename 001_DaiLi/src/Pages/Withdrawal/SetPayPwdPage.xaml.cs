/*
 * A page where the user types a six-digit payment password twice on an in-page keypad, then saves
 * it together with the SMS code from the previous page. Every keypad button shares Btn_Clicked.
 * That handler appends digits to passWordOne until it holds six, then shows the second row and
 * fills passWordTwo. Delete takes digits from the second entry first. When the second entry
 * reaches six digits, CheckPwd compares the two entries. A mismatch clears both, while a match
 * posts the password and code and pops two pages on success. The two strings are kept in step with
 * the dots in inputOne and inputTwo through AddItem and RemoveItem indexes.
 */
using System;
using DaiLi.Control;
using DaiLi.Config;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Extensions;
using Framework.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Views.Withdrawal;

namespace DaiLi.Pages.Withdrawal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPayPwdPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        PayInputView inputOne = new PayInputView(45);//第一个输入
        PayInputView inputTwo = new PayInputView(45);//第二个输入
        /// <summary>
        /// Holds the SMS code given to the constructor; it is only read when building
        /// PayPasswordModel.Code.
        /// </summary>
        string TmpCode = "";
        /// <summary>
        /// Digits typed so far, at most six each; the length always equals the number of dots shown
        /// in the matching PayInputView.
        /// </summary>
        string passWordOne = "";
        string passWordTwo = "";

        /// <summary>
        /// 设置密码
        /// </summary>
        /// <param name="code">验证码</param>
        public SetPayPwdPage(string code)
        {
            TmpCode = code;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();
            // Runs after InitializeComponent because it fills line1 to line4, which are declared
            // in the XAML.
            InitKeyBoard();
        }

        void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("设置支付密码");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += delegate
            {
                // Pops this page and the one under it; when reached from CheckPhoneNoPage, the
                // user lands on the page before that.
                Navigation.PopAsync(false);
                Navigation.PopAsync(false);
            };

            // The first entry sits in row 3 and the second in row 6; the second stays hidden until
            // the first holds six digits.
            rootGrid.Children.Add(inputOne, 0, 3);
            inputTwo.IsVisible = false;
            rootGrid.Children.Add(inputTwo, 0, 6);
            // Keyboard height is 240 on iPhone X devices; on other devices it keeps the XAML
            // value.
            if (DefaultConfig.IsIphoneXDevice)
            {
                keyboard.HeightRequest = 240;
            }
        }

        void InitKeyBoard()
        {
            int FontSize = 19;

            

            // The three loops build rows 1–3, 4–6 and 7–9, and TagT holds the digit; for example,
            // i = 2 in the second loop gives text "6" and TagT 6.
            for (int i = 0; i < 3; i++)
            {
                CustomButton btn = new CustomButton
                {
                    Text = (i + 1).ToString(),
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = Color.White,
                    BorderRadius = 0,
                    TextColor = Color.Black,
                    FontSize = FontSize,
                    TagT = i + 1
                };
                line1.Children.Add(btn, i, 0);
                btn.Clicked += Btn_Clicked;
            }
            for (int i = 0; i < 3; i++)
            {
                CustomButton btn = new CustomButton
                {
                    Text = (i + 4).ToString(),
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = Color.White,
                    BorderRadius = 0,
                    TextColor = Color.Black,
                    FontSize = FontSize,
                    TagT = i + 4
                };
                line2.Children.Add(btn, i, 0);
                btn.Clicked += Btn_Clicked;
            }
            for (int i = 0; i < 3; i++)
            {
                CustomButton btn = new CustomButton
                {
                    Text = (i + 7).ToString(),
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = Color.White,
                    BorderRadius = 0,
                    TextColor = Color.Black,
                    FontSize = FontSize,
                    TagT = i + 7
                };
                line3.Children.Add(btn, i, 0);
                btn.Clicked += Btn_Clicked;
            }

            // Filler cell with no TagT and no Clicked handler, so it takes no input.
            CustomButton empty = new CustomButton
            {
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                BorderRadius = 0,
            };
            line4.Children.Add(empty, 0, 0);
            CustomButton zero = new CustomButton
            {
                Text = "0",
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.White,
                BorderRadius = 0,
                TextColor = Color.Black,
                FontSize = FontSize,
                TagT = 0
            };
            line4.Children.Add(zero, 1, 0);
            zero.Clicked += Btn_Clicked;
            // TagT 12 lies outside 0–9, which is how Btn_Clicked tells delete apart from digits.
            CustomButton re = new CustomButton
            {
                Text = "删除",
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.FromHex("#cccccc"),
                BorderRadius = 0,
                TextColor = Color.Black,
                FontSize = FontSize,
                TagT = 12
            };
            line4.Children.Add(re, 2, 0);
            re.Clicked += Btn_Clicked;
        }

        void Btn_Clicked(object sender, EventArgs e)
        {
            CustomButton btn = sender as CustomButton;
            if (btn.TagT == 12)
            {
                // Deletion empties the second entry before touching the first; with "123456" and
                // "12", one delete leaves the second as "1".
                if (passWordTwo.Length > 0)
                {
                    // The dot is removed at the last index before the string is shortened, so a
                    // length of 3 removes index 2.
                    inputTwo.RemoveItem(passWordTwo.Length - 1);
                    passWordTwo = passWordTwo.Substring(0, passWordTwo.Length - 1);

                }
                else  if (passWordOne.Length > 0)
                {
                    inputOne.RemoveItem(passWordOne.Length - 1);
                    passWordOne = passWordOne.Substring(0, passWordOne.Length - 1);
                    // Shortening the first entry hides the second row again; since this branch is
                    // reached only when the second entry is empty, nothing is lost.
                    msg_titleTwo.IsVisible = false;
                    inputTwo.IsVisible = false;
                }
            }
            else
            {
                // Digits fill the first entry, then the second; once both hold six digits after a
                // match, further presses change nothing.
                if (passWordOne.Length < 6)
                {
                    passWordOne += btn.TagT.ToString();
                    // AddItem runs after the append, so the first digit adds the dot at index 0.
                    inputOne.AddItem(passWordOne.Length-1);
                    if (passWordOne.Length==6)
                    {
                        Device.BeginInvokeOnMainThread(delegate
                        {
                            msg_titleTwo.IsVisible = true;
                            inputTwo.IsVisible = true;
                        });
                    }
                }
                else if(passWordTwo.Length < 6)
                {
                    passWordTwo += btn.TagT.ToString();
                    inputTwo.AddItem(passWordTwo.Length - 1);
                    if (passWordTwo.Length == 6)
                    {
                        // Reached once per round, on the sixth digit of the second entry.
                        CheckPwd();
                    }
                }
            }
        }

        void CheckPwd()
        {
            // Ordinal string comparison of the two six-digit entries.
            if (passWordOne!=passWordTwo)
            {
                DialogManager.Show("两次密码不一致，请重新输入", false);
                // Resets both strings and dot rows and hides the second row, so the next digit
                // starts the first entry again.
                Device.BeginInvokeOnMainThread(delegate
                {
                    inputOne.RemoveAll();
                    inputTwo.RemoveAll();
                    passWordOne = "";
                    passWordTwo = "";
                    msg_titleTwo.IsVisible = false;
                    inputTwo.IsVisible = false;
                });
            }
            else
            {
                //提交
                ModelBase<PayPasswordModel> model = new ModelBase<PayPasswordModel>()
                {
                    Data = new PayPasswordModel { Password = passWordTwo, Code = TmpCode }
                };
                // Sign is computed after Data holds the password and TmpCode.
                model.Sign = model.MakeSign();
                // Saves via PayPasswordSave; Code 0 counts as success, and any other code shows
                // the server message.
                HttpRequest.AsyncPost<ModelBase<PayPasswordModel>, APIResult<bool>>(APIPathTwo.PayPasswordSave, model, delegate (APIResult<bool> result)
                {
                    if (result.Code==0)
                    {
                        Device.BeginInvokeOnMainThread(delegate
                        {
                            // ContinueWith runs when the alert task completes, not necessarily on
                            // the main thread, so the pops are marshalled again.
                            DisplayAlert("提示", "设置密码成功", "确定").ContinueWith(arg =>
                            {
                                Device.BeginInvokeOnMainThread(delegate
                                {
                                    // Pops two pages, the same as the back button does.
                                    Navigation.PopAsync(false);
                                    Navigation.PopAsync(false);
                                });
                            });
                        });
                    }
                    else
                        DialogManager.Show(result.Message, false);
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

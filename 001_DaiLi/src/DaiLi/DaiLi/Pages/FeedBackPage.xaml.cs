/*
 * Builds and runs a feedback form. The constructor hides the system navigation bar and calls
 * InitViews, which adds a custom top bar, placeholder handling on the editor, a type chooser that
 * opens an action-sheet popup, and a submit button. The editor handlers, the submit check and the
 * character counter all compare against the same placeholder string. The popup writes the picked
 * index into selectedType, which SubBtn_Clicked checks before posting. Submission URL-encodes the
 * text, signs the request and posts it; on a zero result code it shows an alert and then pops the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
using System.Net;

namespace DaiLi.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedBackPage : ContentPage
    {
        /// <summary>
        /// Shown in silver while the editor is empty, and compared by value in the focus, submit
        /// and counter code, so a change here affects all three.
        /// </summary>
        string placehold = "输入你的意见或建议";
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// -1 means no feedback type has been chosen yet; the popup handler replaces it with the
        /// SelectIndex of the picked item.
        /// </summary>
        public int selectedType = -1;
        public FeedBackPage()
        {
            InitializeComponent();

            // The built-in bar is hidden because InitViews puts its own bar into row 0 of
            // rootGrid.
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            InitViews();//意见反馈

        }
        private void InitViews()//意见反馈
        {
            topBar.SetTitle("意见反馈");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            topBar.BackgroundColor = Color.Black;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
            {
                this.Navigation.PopAsync();
            };
            //输入框设置
            editText.Keyboard = Keyboard.Text;
            editText.Unfocused += (sender, e) =>
            {
                if (string.IsNullOrEmpty((sender as Editor).Text))
                {
                    (sender as Editor).Text = placehold;
                    (sender as Editor).TextColor = Color.Silver;
                }
            };
            editText.Focused += (sender, e) =>
            {
                // The editor is cleared on focus only when its text is exactly the placeholder, so
                // real input that was kept is left untouched.
                if (placehold == (sender as Editor).Text)
                {
                    (sender as Editor).Text = "";
                    (sender as Editor).TextColor = Color.Black;
                }
            };
            editText.TextChanged += EditText_TextChanged;

            FeedBackChooseView chooes = new FeedBackChooseView(DefaultConfig.ScreenWidth / 2, 40);
            feedback_one.Children.Add(chooes, 3, 0);
            chooes.TapEvent += (sender, e) =>
            {
                // Each tap builds a new popup and attaches a new SelectItem handler, which updates
                // the chooser label and selectedType.
                Device.BeginInvokeOnMainThread(() =>
                {
                    List<string> ar = new List<string>() { "账号相关", "团队相关", "订单相关", "其他" };
                    var Imsg = new ActionSheetPage(ar);
                    Navigation.PushPopupAsync(Imsg);
                    Imsg.SelectItem += (model, ev) =>
                    {
                        SelectedModel mss = model as SelectedModel;
                        Debug.WriteLine(mss.Name + "  " + mss.SelectIndex);

                        chooes.labType.Text = mss.Name;
                        chooes.labType.TextColor = Color.Black;
                        this.selectedType = mss.SelectIndex;

                    };

                });
            };


            //提交按钮设置
            CustomButton sub = new CustomButton() { WidthRequest = 110, HeightRequest = 40 };
            sub.Text = "提 交";
            sub.TextColor = Color.White;
            sub.BackgroundColor = Color.Black;
            sub.Clicked += SubBtn_Clicked;
            submit_stack.Children.Add(sub);
        }

        private void SubBtn_Clicked(object sender, EventArgs e)
        {
            // The placeholder counts as empty here, because an editor left empty on unfocus holds
            // the placeholder string.
            if (string.IsNullOrEmpty(this.editText.Text) || this.editText.Text == this.placehold)
            {
                DialogManager.Show("有信息未输入", false); return;
            }
            if (this.selectedType < 0)
            {
                DialogManager.Show("请选择反馈类型!", false); return;
            }

            // Data is assigned before MakeSign is called on the request.
            ModelBase<FeedbackModel> req = new ModelBase<FeedbackModel>();
            // The text is URL-encoded before it goes into the model, and FeedbackType carries the
            // chosen index.
            FeedbackModel modl = new FeedbackModel()
            {
                Content = WebUtility.UrlEncode(this.editText.Text),
                FeedbackType = this.selectedType

            };
            req.Data = modl;
            req.Sign = req.MakeSign();

            HttpRequest.AsyncPost<ModelBase<FeedbackModel>, APIResultModel<object>>(APIPath.FeedbackType, req, (result) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A null result ends the callback without showing anything.
                    if (result == null) return;
                    if (result.Code == 0)
                    {
                        // The page is popped only after the alert completes; the pop is sent back
                        // to the main thread because ContinueWith may run elsewhere.
                        this.DisplayAlert("提示", "意见已经反馈。", "确定").ContinueWith(aa =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {

                                this.Navigation.PopAsync();
                            });
                        });

                    }
                    else
                    {
                        DialogManager.Show(result.Message,false);
                    }
                });
            }
                  , (fail) =>
                  {
                      DialogManager.Show(fail.Message,false);
                  }
                , (err) =>
                {
                    //请求错误
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DialogManager.Show(err.Message, false);
                    });
                }
            );
        }

        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Debug.WriteLine("输入字的长度" + editText.Text.Length);
            Device.BeginInvokeOnMainThread(() =>
            {
                // The counter shows the length over 200, so 37 typed characters give 37/200, while
                // the placeholder itself shows as 0/200.
                if (this.editText.Text == this.placehold)
                    this.text_count.Text = "0/200";
                else
                    this.text_count.Text = this.editText.Text.Length + "/200";
            });
        }
    }
}

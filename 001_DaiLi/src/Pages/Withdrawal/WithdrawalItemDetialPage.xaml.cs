/*
 * Shows one withdrawal record read-only: amount, bank number and name, and status from the given
 * WithdrawLogModel, plus a WithdrawalProgressView built from the same model.
 */
using DaiLi.Control;
using DaiLi.Config;
using DaiLi.Model;
using DaiLi.Utils;
using Framework.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages.Withdrawal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WithdrawalItemDetialPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public WithdrawalItemDetialPage(WithdrawLogModel model)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews(model);
        }

        void InitViews(WithdrawLogModel model)
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("提现详情");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            // Back pops a single page.
            topBar.LeftButtonClick += delegate
            {
                Navigation.PopAsync();
            };

            // The amount is prefixed with a full-width minus sign; for example, Price 100 displays
            // as "－100".
            money.Text = "－" + model.Price;
            bank_no.Text = model.BankNo;
            bank_name.Text = model.BankName;
            status.Text = "提现" + model.Status;
            WithdrawalProgressView progressView = new WithdrawalProgressView(model);
            // The progress view goes into column 3, row 0 of progessGrid.
            progessGrid.Children.Add(progressView, 3, 0);
        }
    }
}

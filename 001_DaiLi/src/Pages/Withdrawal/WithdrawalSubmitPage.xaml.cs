/*
 * Withdrawal request screen: it loads the user's bank details, fee and withdrawable balance,
 * checks the amount typed in, and opens the payment popup with that amount. The data is fetched
 * again each time the page appears, and the result is kept in dataModel. The input checks and the
 * "withdraw all" action read dataModel, so they do nothing until the first successful response. On
 * confirm, the amount is padded to two decimals and passed to WithdrawalPayPage.
 */
using System;

using Framework.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using DaiLi.Utils;
using DaiLi.Views;
using DaiLi.Views.Withdrawal;
namespace DaiLi.Pages.Withdrawal
{
    public partial class WithdrawalSubmitPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        WithdrawalMiddleView middle = new WithdrawalMiddleView(200);
        /// <summary>
        /// Stays null until GetPayServiceCharge succeeds; every limit check is skipped while it is
        /// null.
        /// </summary>
        PayServiceChargeModel dataModel = null;
        string carry_price="";
        public WithdrawalSubmitPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetPayServiceCharge();
        }
        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("提现申请");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
                {
                    Navigation.PopAsync();
                };
            rootGrid.Children.Add(middle, 0, 2);
            // Fills the entry with the balance minus the fee, for example 100 - 2 gives "98", and
            // does so only once the data has loaded.
            middle.carryAllEvent += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        if (dataModel != null)
                        {
                            middle.input.Text = (dataModel.CanWithdraw-dataModel.PayServiceCharge).ToString();
                        }
                    });

            };
            // Reverts the text to its previous value when it has more than one dot, more than two
            // decimals ("12.345" goes back to "12.34") or an amount above balance minus fee.
            // Setting Text fires this handler again with the old value.
            middle.input.TextChanged += (sender,e) => 
            {
                CustomEntry customEntry = sender as CustomEntry;
                System.Diagnostics.Debug.WriteLine(e.NewTextValue);
                if(String.IsNullOrEmpty(e.NewTextValue))
                    return;
                if (e.NewTextValue.Contains("."))
                {
                    string[] strs = e.NewTextValue.Split('.');
                    if(strs.Length>2)
                       customEntry.Text= e.OldTextValue;
                   if(strs[1].Length>2)
                    {
                        customEntry.Text = e.OldTextValue;
                    }

                }
                if(dataModel != null && e.NewTextValue.ToDecimal()>(dataModel.CanWithdraw-dataModel.PayServiceCharge))
                {
                    DialogManager.Show("可提现余额不足!",false);
                    customEntry.Text= e.OldTextValue;
               
                }

            };
       
            CustomButton btn = new CustomButton
            {
                
                WidthRequest=150,HeightRequest=45, Text = "确认提现",BorderRadius=0, TextColor = Color.White, BackgroundColor = Color.Black
            };
           
            btnStack.Children.Add(btn);
            btn.Clicked += Confirm_Clicked;
          

        }
    
        void Confirm_Clicked(object sender,EventArgs e)
        {
           
            if(string.IsNullOrEmpty(middle.input.Text))
            {
                DialogManager.Show("提现金额为空",false);
            }
            else if(middle.input.Text.ToDecimal()<=0)
            {
                DialogManager.Show("请输入金额", false);
            }

            else
            {
                // Normalises the amount to two decimals: "12." becomes "12.00", "12.5" becomes
                // "12.50", "12" becomes "12.00", and "12.34" is unchanged.
                if (middle.input.Text.Contains("."))
                {
                    string[] strs = middle.input.Text.Split('.');
                    if (strs[1].Length == 0)
                    {
                        carry_price = middle.input.Text + "00";
                    }
                    else if(strs[1].Length==1)
                    {
                        carry_price = middle.input.Text +"0";
                    }
                    else
                    {
                        carry_price = middle.input.Text;
                    }
                }
                else
                {
                    carry_price = middle.input.Text + ".00";
                }
                var page = new WithdrawalPayPage(carry_price);
                Navigation.PushPopupAsync(page);
            }
        }
      

        /// <summary>
        /// Shows the loading dialog, posts a signed request, and on code 0 dismisses it and fills
        /// the labels on the main thread. Any other code, and both failure callbacks, show the
        /// returned message instead.
        /// </summary>
        void GetPayServiceCharge()
        {
            DialogManager.Show(null);
            ModelBase<string> modelBase = new ModelBase<string>
            {
                Data = "PayServiceCharge",
            };
            // Sign is computed only after Data has been assigned.
            modelBase.Sign = modelBase.MakeSign();
            HttpRequest.AsyncPost<ModelBase<string>, APIResult<PayServiceChargeModel>>
               (APIPathTwo.PayServiceCharge, modelBase, (result) =>
                {
                    if (result.Code == 0)
                    {
                        DialogManager.Dismiss();
                        Device.BeginInvokeOnMainThread(() =>
                             {
                                 bankName.Text = result.Data.BankName;
                                 bankNo.Text = result.Data.BankNo;
                                 poundage.Text = result.Data.PayServiceCharge + "";
                                 middle.enableMoney.Text = "可提现金额 " + result.Data.CanWithdraw;
                                 dataModel = result.Data;
                                 middle.canCarry = result.Data.CanWithdraw;
                             });
                    }
                    else
                        DialogManager.Show(result.Message, false);

                }, (obj) =>
                    {
                        DialogManager.Show(obj.Message, false);
                    }, (obj) =>
                    {
                        DialogManager.Show(obj.Message, false);
                    });
        }
    }
}

/*
 * Shows the agent's withdrawal figures and controls entry to the withdrawal flow. On iOS the UI is
 * built once in the constructor. On Android it is built in OnAppearing, so it runs each time the
 * page appears. Both platforms refetch the figures on every appearance, so values refresh after
 * returning from pushed pages. The withdraw button first asks the server which prerequisites are
 * met, then opens either the submit page or the page for the first one missing. Tap handlers on
 * the info rows open the related setup pages.
 */
using System;
using DaiLi.Control;
using DaiLi.Pages.Authentication;
using Framework.Controls;
using Xamarin.Forms;
using DaiLi.Utils;
using DaiLi.Model;
using DaiLi.Extensions;
using DaiLi.Enum;

namespace DaiLi.Pages.Withdrawal
{
    public partial class WithdrawalPage : ContentPage
    {
        /// <summary>
        /// Replaced by a new instance in InitViews, so this initial bar is never added to the
        /// layout.
        /// </summary>
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar("明细", 40);
		private WithdrawalDataModel withdrawalData = null;
        public WithdrawalPage()
        {
			NavigationPage.SetHasNavigationBar(this, false);
			if (Device.RuntimePlatform == Device.iOS)
			{
				InitializeComponent();
				InitViews();
				InitEvent();
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// This block rebuilds the views and re-attaches handlers on every appearance. The data
			// request that follows runs on both platforms.
			if (Device.RuntimePlatform == Device.Android)
			{
				InitializeComponent();
				InitViews();
				InitEvent();
			}
			//请求数据
			GetWithdrawalData();
		}

		private void InitViews()
		{
			topBar = new DefaultNavigatioinBar("明细", 40);
			rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
			//加载导航栏
            topBar.BackgroundColor = Color.Black;
            // Overrides the title passed to the constructor just above.
            topBar.SetTitle("提现");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar,0,0);

            topBar.LeftButtonClick += (sender, e) =>
            {
                Navigation.PopAsync();
            }; topBar.RightButtonClick += (sender, e) => {
                // Opens the paged withdrawal history.
                Navigation.PushAsync(new WithdrawalDetailPage());
            };

			CustomButton submitBtn = new CustomButton() { Text = "提 现", TextColor = Color.White, WidthRequest = 120, HeightRequest = 40, BackgroundColor = Color.Black, BorderRadius = 0 };
            btnStack.Children.Add(submitBtn);
			submitBtn.Clicked += SubmitBtn_Clicked;

			// Directors and bonus directors never see the second_part section.
			if (Config.DefaultConfig.UserInfo.UserLevel == UserLevel.Director || Config.DefaultConfig.UserInfo.UserLevel == UserLevel.BonusDirector)
			{
				second_part.IsVisible = false;
			}
		}

		private void SubmitBtn_Clicked(object sender, EventArgs e)
		{
			ModelBase<string> request = new ModelBase<string>
			{
				Data = "CheckedAgentPay"
			};
			request.Sign = request.MakeSign();
			DialogManager.Show(null, false);
			HttpRequest.AsyncPost<ModelBase<string>, APIResult<CheckedAgentPayModel>>(APIPathTwo.CheckedAgentPay, request,
				(result) =>
				{
					if (result.Code == 0)
					{
						DialogManager.Dismiss();
						Device.BeginInvokeOnMainThread(() => 
						{
							#region

							// All four prerequisites must hold to reach the submit page.
							if (result.Data.IsAgentBankCard == AgentBankCardStatus.Success && result.Data.IsAuthPhoto == CardImgType.Success && result.Data.IsAuthenticate && result.Data.IsSetPayPassword)
							{
								Navigation.PushAsync(new WithdrawalSubmitPage());
							}
							else 
							{
								// Checks run in a fixed order: real-name authentication, bank
								// card, ID photo, pay password. Each failing check returns, so
								// only the first missing step is prompted. For example, a user
								// lacking both a bank card and a password is sent only to
								// AddBankCardPage.
								if (!result.Data.IsAuthenticate)
								{
									DisplayAlert("提示", "提现前，需要先进行实名认证!", "确认").ContinueWith((arg) =>
									{
										// The ContinueWith continuation may not run on the UI
										// thread, so navigation is marshalled back to it after the
										// alert closes.
										Device.BeginInvokeOnMainThread(() =>
										{
											Navigation.PushAsync(new AuthenticationPage());
										});
									}); return;
								}
								if (result.Data.IsAgentBankCard != AgentBankCardStatus.Success)
								{
									DisplayAlert("提示", "提现前，需要先绑定银行卡!", "确认").ContinueWith((arg) =>
																			  {
																				  Device.BeginInvokeOnMainThread(() =>
																				  {
																					  Navigation.PushAsync(new AddBankCardPage());
																				  });
																			  });
									return;
								}
								if (result.Data.IsAuthPhoto != CardImgType.Success)
								{
									DisplayAlert("提示", "提现前，需要先进行身份证认证!", "确认").ContinueWith((arg) => 
									{
										Device.BeginInvokeOnMainThread(() =>
										{
											Navigation.PushAsync(new IdVerificationPage());
										}); 
									}); 
									return;
								}
								if (!result.Data.IsSetPayPassword)
								{
									DisplayAlert("提示", "提现前，需要先设置密码!", "确认").ContinueWith((arg) =>
																			  {
																				  Device.BeginInvokeOnMainThread(() =>
																				  {
																					  Navigation.PushAsync(new CheckPhoneNoPage());
																				  });
																			  });
									return;
								}
							} 

							#endregion
						});
					}
					else
					{
						DialogManager.Show(result.Message, false);
					}
				},
				(obj) =>
				{
					DialogManager.Show(obj.Message, false);
				},
				(obj) =>
				{
					DialogManager.Show(obj.Message, false);
				});
		}

        private void InitEvent()
        {
			//认证姓名cell的点击事件
	        var authenNameRecognizer = new TapGestureRecognizer();
			authen_name.GestureRecognizers.Add(authenNameRecognizer);
			authenNameRecognizer.Tapped += (sender, e) =>
			{
				// Decided from the locally cached user info, not from the CheckedAgentPay result,
				// so this can differ from what the withdraw button reports.
				if (!Config.DefaultConfig.UserInfo.IsAuthenticate)
				{
					var authenPage = new AuthenticationPage();
					Navigation.PushAsync(authenPage);
				}
				else
				{
					var authenRecords = new AuthonRecordsPage();
					Navigation.PushAsync(authenRecords);
				} 
			};

			//绑卡cell的点击事件
			var bankRecognizer = new TapGestureRecognizer();
			bank.GestureRecognizers.Add(bankRecognizer);
			bankRecognizer.Tapped += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new AddBankCardPage());
				});
			};

			//设置密码cell的点击事件
			var setPwdRecognizer = new TapGestureRecognizer();
			set_pwd.GestureRecognizers.Add(setPwdRecognizer);
			setPwdRecognizer.Tapped += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new CheckPhoneNoPage());
				});
			};
        }

		private void GetWithdrawalData()
		{
			DialogManager.Show(null, false);
			var request = new ModelBase<string>();
			request.Data = "GetAgentPayData";
			request.Sign = request.MakeSign();
			HttpRequest.AsyncPost<ModelBase<string>, APIResult<WithdrawalDataModel>>(APIPathTwo.GetAgentPayData, request,
																   (result) =>
																   {
																	   if (result.Code == 0)
																	   {
																		   DialogManager.Dismiss();
																		   Device.BeginInvokeOnMainThread(()=> 
																		   {
																			   // Label writes are queued onto the UI thread because
																			   // this callback may run elsewhere.
																			   can_carry.Text = result.Data.CanWithdraw.ToString();
																			   un_carry.Text = result.Data.NotCanWithdraw.ToString();
																			   order_Count.Text = result.Data.TotalOrderCost.ToString();
																			   order_Memony.Text = result.Data.TotalWithdraw.ToString();
																			   total_carry.Text = result.Data.Total.ToString();
																		   });
																		   // Stored as soon as the UI update is queued, so it
																		   // can be assigned before the labels actually change.
																		   withdrawalData = result.Data;
																	   }
																	   else
																	   {
																		   DialogManager.Show(result.Message, false);
																	   }
																   },
																   (obj) =>
																   {
																	   DialogManager.Show(obj.Message, false);
																   },
																   (obj) =>
																   {
																	   DialogManager.Show(obj.Message, false);
																   });
		}
    }
}

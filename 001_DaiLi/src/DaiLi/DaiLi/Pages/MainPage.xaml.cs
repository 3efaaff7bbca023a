/*
 * Hosts the app's tabbed home screen: a bottom bar in row 1 switches the content cell (row 0 of
 * rootGrid) between a home view, two TeamView lists (我家 and 家族), an order view and a MyView,
 * swapping one child at a time through tmpView. Only the home view is built up front; the others
 * are created on first selection and then reused. Navigation handlers disable their source view on
 * the first tap so repeat taps are ignored, and OnAppearing re-enables those views when the page
 * is shown again. DefaultConfig.IsMain is set true on appearing and false on disappearing.
 */
using System;
using System.Collections.Generic;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Model;
using DaiLi.Pages.Authentication;
using DaiLi.Pages.PlatformOrder;
using DaiLi.Views;
using Framework.Services;
using Xamarin.Forms;
using System.Diagnostics;
using DaiLi.Pages.Withdrawal;
using DaiLi.Pages.Search;
using DaiLi.Config;
using DaiLi.Extensions;
using DaiLi.Utils;

namespace DaiLi.Pages
{
	public partial class MainPage : ContentPage
	{
		bool IsMain = true;
		/// <summary>
		/// True only while the MyView tab is shown; OnAppearing uses it to decide whether to
		/// refresh the avatar.
		/// </summary>
		bool IsMy = false;
		/// <summary>
		/// Extra bottom inset: 34 on iPhone X class devices, otherwise 0. Subtracted only from the
		/// team and family view heights.
		/// </summary>
		double iphoneXbottom = 0.0;
		/// <summary>
		/// The view now in row 0; ChangePages removes it before adding the newly selected one, so
		/// the cell holds one content view at a time.
		/// </summary>
		ContentView tmpView = null;
		TeamView team;
		TeamView family;
		MainPageView main;
		OrderMainView order;
		MyView my;
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		/// <summary>
		/// Android-only caches: each order detail page is created once and pushed modally again on
		/// later taps, while iOS builds a new page every time.
		/// </summary>
		OrderDetailPage all = null;
		OrderDetailPage today = null;
		OrderDetailPage week = null;
		OrderDetailPage month = null;
		PlatformOrderPage PlatformOrder = null;

		public MainPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			BackgroundColor = Color.Transparent;
			InitViews();
			// Row 2 gets a 34-high black label under the bottom bar. InitViews has already run,
			// but team and family are built lazily later, so they still see iphoneXbottom = 34.
			if (Device.RuntimePlatform == Device.iOS)
			{
				if (DefaultConfig.IsIphoneXDevice)
				{
					iphoneXbottom = 34;
					var lab = new Label
					{
						HeightRequest = 34,
						WidthRequest = DefaultConfig.ScreenWidth,
						BackgroundColor = Color.Black
					};
					rootGrid.Children.Add(lab, 0, 2);
				}
			} 
		}
		/// <summary>
		/// Runs whenever the page comes back into view, for example after a pushed page is popped,
		/// and is where the tap guards are released.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				if (IsMain)
				{
				}
				// Reloads the avatar from DefaultConfig.UserInfo so a change made on a pushed page
				// shows on return; any exception is only logged so the rest of OnAppearing still
				// runs.
				if (IsMy)
				{
					if (my.top.head != null)
						my.top.head.Source = DefaultConfig.UserInfo.HeadImage;
				}


			}
			catch(Exception ex)
			{
				Debug.WriteLine(ex);
			}
			// Re-enables the views that a handler disabled before navigating; without this they
			// would stay unresponsive after the first push.
			if (order != null)
				order.IsEnabled = true;
			if (my != null)
			{
				my.IsEnabled = true;
				if (my.top != null)
					my.top.UpDateAuthonStatus();
			}
			// The home view is built in the constructor, so it is non-null here and its
			// authentication status is refreshed every time.
			DefaultConfig.IsMain = true;
			main.UpDateAuthonStatus();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			DefaultConfig.IsMain = false;
		}
		/// <summary>
		/// Models are added as 首页, 我家, 家族, 订单, 我的 (model5 third), the same order in which
		/// ChangePages cases 0 to 4 build their views.
		/// </summary>
		void InitViews()
		{
			var models = new List<DefaultBottomBarModel>();

			DefaultBottomBarModel model1 = new DefaultBottomBarModel { Name = "首页", ImgSelect = "main1", ImgUnSelect = "main2" };
			DefaultBottomBarModel model2 = new DefaultBottomBarModel { Name = "我家", ImgSelect = "team1", ImgUnSelect = "team2" };
			DefaultBottomBarModel model3 = new DefaultBottomBarModel { Name = "订单", ImgSelect = "order1", ImgUnSelect = "order2" };
			DefaultBottomBarModel model4 = new DefaultBottomBarModel { Name = "我的", ImgSelect = "my1", ImgUnSelect = "my2" };
			DefaultBottomBarModel model5 = new DefaultBottomBarModel { Name = "家族", ImgSelect = "family1", ImgUnSelect = "family2" };
			models.Add(model1);
			models.Add(model2);
			models.Add(model5);
			models.Add(model3);
			models.Add(model4);
			var bar = new DefaultBottomBarView(models, new DefaultBottomColor());
			bar.BackgroundColor = Color.Black;
			rootGrid.Children.Add(bar, 0, 1);
			bar.ButtonClick += Bar_ButtonClick;
			// InitMainView must run before tmpView is set and GetMainInfo is called, since main is
			// null until then.
			InitMainView();
			tmpView = main;
			main.GetMainInfo();
		}
		void Bar_ButtonClick(object sender, EventArgs e)
		{
			// The bar passes the tapped index as the sender; a sender that is not a boxed int
			// would throw InvalidCastException here.
			int index = (int)sender;
			ChangePages(index);
		} 
		void ChangePages(int tag)
		{

			// Runs the swap on the UI thread. IsMy is cleared first and set again only in case 4.
			// Example: the first tap on index 2 builds the 家族 TeamView, removes the previous
			// tmpView and adds family to row 0; later taps reuse it. An index outside 0 to 4 only
			// clears IsMy.
			Device.BeginInvokeOnMainThread(() =>
			{
				IsMy = false;
				switch (tag)
				{
					// Unlike the other tabs, the home tab reloads its avatar and data each time it
					// is selected.
					case 0:
						rootGrid.Children.Remove(tmpView);
						rootGrid.Children.Add(main, 0, 0);
						tmpView = main;
						main.headImg.Source = DefaultConfig.UserInfo.HeadImage;
						main.GetMainInfo();
						break;
					case 1:
						if (team == null)
							InitTeamViewPage();
						rootGrid.Children.Remove(tmpView);
						rootGrid.Children.Add(team, 0, 0);
						tmpView = team;
						break;
					case 2:
						if (family == null)
							InitFamilyViewPage();
						rootGrid.Children.Remove(tmpView);
						rootGrid.Children.Add(family, 0, 0);
						tmpView = family;
						break;
					case 3:
						// Order data is requested only when the view is first created; later
						// selections show it as it is.
						if (order == null)
						{
							InitOrderView();
							order.GetOrderData();
						}
						rootGrid.Children.Remove(tmpView);
						rootGrid.Children.Add(order, 0, 0);
						tmpView = order;
						break;
					case 4:
						if (my == null)
							InitMyView();
						rootGrid.Children.Remove(tmpView);
						rootGrid.Children.Add(my, 0, 0);
						tmpView = my;
						IsMy = true;
						break;
				}
			});

		}
		/// <summary>
		/// Height example: ScreenHeight 812 with the iPhone X inset gives 812 − 48 − 34 = 730.
		/// Tapping an item pushes TeamDetailPage for the tapped UserInfoResultItem.
		/// </summary>
		void InitTeamViewPage()
		{
			var width = DefaultConfig.ScreenWidth;
			var height = DefaultConfig.ScreenHeight - 48-iphoneXbottom;
			team = new TeamView(width, height,"我家");
			team.GetDefaultData();
			team.SelectItem += (sender, e) =>
			{
				var mode = e as Xamarin.Forms.ItemTappedEventArgs;
				var model = mode.Item as UserInfoResultItem;
				Debug.WriteLine(mode.Item);
				Device.BeginInvokeOnMainThread(() =>
				{
					var page = new TeamDetailPage(model);
					Navigation.PushAsync(page);
				});
			};
		}
		/// <summary>
		/// Same as InitTeamViewPage but titled 家族; the two lists are separate instances, each
		/// loading its own data.
		/// </summary>
		void InitFamilyViewPage()
		{
			var width = DefaultConfig.ScreenWidth;
			var height = DefaultConfig.ScreenHeight - 48-iphoneXbottom;
			family = new TeamView(width, height, "家族");
			family.GetDefaultData();
			family.SelectItem += (sender, e) =>
			{
				var mode = e as Xamarin.Forms.ItemTappedEventArgs;
				var model = mode.Item as UserInfoResultItem;
				Debug.WriteLine(mode.Item);
				Device.BeginInvokeOnMainThread(() =>
				{
					var page = new TeamDetailPage(model);
					Navigation.PushAsync(page);
				});
			};
		}
		/// <summary>
		/// The home view height is ScreenHeight − 48 with no iPhone X inset. Its AuthonEvent opens
		/// AuthenticationPage only for a user not yet authenticated; otherwise the tap does
		/// nothing.
		/// </summary>
		void InitMainView()
		{
			var width = DefaultConfig.ScreenWidth;
			var height = DefaultConfig.ScreenHeight - 48;
			main = new MainPageView(width, height);
			rootGrid.Children.Add(main, 0, 0);
			main.NoticeTap += (sender, e) =>
			{
				Navigation.PushAsync(new NoticePage());
			};
			main.SetTap += (sender, e) =>
			{
				Navigation.PushAsync(new SetPage());
			};
			main.TapHeadImag += (sender, e) =>
			{
			}; 
			main.AuthonEvent += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (!DefaultConfig.UserInfo.IsAuthenticate)
					{
						AuthenticationPage authen = new AuthenticationPage();
						Navigation.PushAsync(authen);
					}
				});
			};
		}
		/// <summary>
		/// Each order event uses order.IsEnabled as a one-shot guard: the first tap disables the
		/// view and navigates, and further taps return early until OnAppearing re-enables it. On
		/// iOS a new page is pushed onto the navigation stack; on Android the cached page for that
		/// type is pushed modally.
		/// </summary>
		void InitOrderView()
		{
			var width = DefaultConfig.ScreenWidth;
			var height = DefaultConfig.ScreenHeight - 48;
			order = new OrderMainView(width, height); 
			order.GetOrderData();
			order.AllOrderEvent += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (order.IsEnabled)
						order.IsEnabled = false;
					else
						return;
					if (Device.RuntimePlatform == Device.iOS)
					{
						Navigation.PushAsync(new OrderDetailPage(OrderDetailType.All));
					}
					else
					{
						if (all == null)
						{
							all = new OrderDetailPage(OrderDetailType.All);
						}
						Navigation.PushModalAsync(all);
					}
				});
  			};
			order.TodayOrderEvent += (sender, e) =>
			{
				if (order.IsEnabled)
					order.IsEnabled = false;
				else
					return;
				if (Device.RuntimePlatform == Device.iOS)
				{
					Navigation.PushAsync(new OrderDetailPage(OrderDetailType.Today));
				}
				else
				{
					if (today == null)
					{
						today = new OrderDetailPage(OrderDetailType.Today);
					}
					Navigation.PushModalAsync(today);
				}
			};
			order.WeekOrderEvent += (sender, e) =>
			{
				if (order.IsEnabled)
					order.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Device.RuntimePlatform == Device.iOS)
					{
						Navigation.PushAsync(new OrderDetailPage(OrderDetailType.Week));
					}
					else
					{
						if (week == null)
						{
							week = new OrderDetailPage(OrderDetailType.Week);
						}
						Navigation.PushModalAsync(week);
					}
				});
			};
			order.MonthOrderEvent += (sender, e) =>
			{
				if (order.IsEnabled)
					order.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Device.RuntimePlatform == Device.iOS)
					{
						Navigation.PushAsync(new OrderDetailPage(OrderDetailType.Month));
					}
					else
					{
						if (month == null)
						{
							month = new OrderDetailPage(OrderDetailType.Month);
						}
						Navigation.PushModalAsync(month);
					}
				});
			};
			// Same guard and platform split, with PlatformOrder as the Android cache.
			order.PlatformOrderEvent += (sender, e) =>
			{
				if (order.IsEnabled)
					order.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Device.RuntimePlatform == Device.iOS)
					{
						Navigation.PushAsync(new PlatformOrderPage());
					}
					else
					{
						if (PlatformOrder == null)
						{
							PlatformOrder = new PlatformOrderPage();
						}
						Navigation.PushModalAsync(PlatformOrder);
					}
				});
			};
		}
		/// <summary>
		/// Each MyView handler below flips my.IsEnabled to false before opening a page, so a double
		/// tap pushes only one page; OnAppearing turns it back on.
		/// </summary>
		void InitMyView()
		{
			var width = DefaultConfig.ScreenWidth;
			var height = DefaultConfig.ScreenHeight - 48;
			my = new MyView(width, height);
			my.EliteEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				if (Device.RuntimePlatform == Device.iOS)
				{
					var page = new ListPage();
					Navigation.PushAsync(page);
				}
				else
				{
					var page = new ListPage();
					Navigation.PushAsync(page);
				}
			};
			// Unauthenticated users go to AuthenticationPage, authenticated ones to
			// AuthonRecordsPage.
			my.AuthonEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				if (!DefaultConfig.UserInfo.IsAuthenticate)
				{
					AuthenticationPage authen = new AuthenticationPage();
					Navigation.PushAsync(authen);
				}
				else
				{
					AuthonRecordsPage authonRecord = new AuthonRecordsPage();
					Navigation.PushAsync(authonRecord);
				}
			};
			my.WithdrawalEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Navigation.PushAsync(new WithdrawalPage());
			};
			my.CardIdEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Navigation.PushAsync(new IdVerificationPage());
			};
			my.XieYiEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				var page = new PrivacyPage();
				Navigation.PushAsync(page);
			};
			my.AboutUsEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				var page = new AboutUsPage();
				Navigation.PushAsync(page);
			};
			my.YiJianEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				var page = new FeedBackPage();
				Navigation.PushAsync(page);
			};
			my.topBar.LeftButtonClick += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new NoticePage());
				});
			};
			my.topBar.RightButtonClick += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new SetPage());
				});
			};

			my.BindingCardEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new AddBankCardPage());
				});
			};
			my.TapEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					// my.model is read when the push runs, so PersonDataPage gets whatever model
					// the view holds at that moment.
					Navigation.PushAsync(new PersonDataPage(my.model));
				});
			};
			my.OrderSearchEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushAsync(new SearchOrderRelationPage()); 
				});
			};
			// Authentication is checked before the guard, so taps by an authenticated user neither
			// navigate nor disable the view.
			my.top.AuthenEvent += (sender, e) =>
			{
				if (!DefaultConfig.UserInfo.IsAuthenticate)
				{
					if (my.IsEnabled)
						my.IsEnabled = false;
					else
						return;
					Device.BeginInvokeOnMainThread(() =>
					{
                        AuthenticationPage authen = new AuthenticationPage();
						Navigation.PushAsync(authen);
					});
				}
			};
			// Asks the server whether a director upgrade is allowed: posts DefaultConfig.Identify
			// with a sign from MakeSign to DirectorUpgradeCheck while a progress HUD shows. Code 0
			// opens DirectorUpdatePage(true); any other code shows result.Message in a dialog.
			my.DirectorUpdateEvent += (sender, e) =>
			{
				if (my.IsEnabled)
					my.IsEnabled = false;
				else
					return;
				var model = new ModelBase<string>();
				model.Data = DefaultConfig.Identify;
				model.Sign = model.MakeSign();
				DependencyService.Get<IProgressHUD>().show("");
				HttpRequest.AsyncPost(APIPath.DirectorUpgradeCheck, model, (BaseAPIResultModel result) =>
				{
					DialogManager.Dismiss();
					// A null result returns before the view is re-enabled, so it stays disabled
					// until OnAppearing runs.
					if (result == null)
						return;
					if (result.Code == 0)
					{
						DependencyService.Get<IProgressHUD>().dismiss();
						Device.BeginInvokeOnMainThread(() =>
						{
							Navigation.PushAsync(new DirectorUpdatePage(true));
						});
					} else{
						Device.BeginInvokeOnMainThread(() =>
						{
							DialogManager.Show(result.Message,false);
						});
					}
					// Re-enables the view after either outcome, because when only a dialog is
					// shown no page is pushed and popped to trigger OnAppearing.
					Device.BeginInvokeOnMainThread(() =>
					{
						my.IsEnabled = true;
					});
				}, (APIException obj) =>
				{
					// On APIException the view is re-enabled and the exception message is shown in
					// a dialog.
					Device.BeginInvokeOnMainThread(() =>
					{
						my.IsEnabled = true;
					});
					Device.BeginInvokeOnMainThread(() =>
					{
						DialogManager.Show(obj.Message,false);
					});
				}, (APIError obj) =>
				{
					// On APIError the view is re-enabled and the HUD dismissed, with no dialog.
					Device.BeginInvokeOnMainThread(() =>
					{
						my.IsEnabled = true;
						DependencyService.Get<IProgressHUD>().dismiss();
					});
				});
			};
		}
	}
}

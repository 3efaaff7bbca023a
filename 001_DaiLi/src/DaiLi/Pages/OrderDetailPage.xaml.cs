/*
 * Lists orders for one time span, chosen by the constructor's OrderDetailType, with four status
 * tabs and paged loading. The constructor lays out the page, wires the tab taps and the list, then
 * asks for page 0. GetData posts a signed query. On the UI thread it then shows the empty view,
 * replaces listProducts with page 0, or appends a later page, and it updates the total count label
 * each time. Tab taps and pull-to-refresh start again at page 0 with the current status, and
 * showing the last row asks for the next page.
 */
using System;
using System.Collections.ObjectModel;
using DaiLi.Control;
using C = DaiLi.Config.DefaultConfig;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using DaiLi.Utils;
using DaiLi.Views.OrderDetailView;
using Framework.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace DaiLi.Pages
{
	public partial class OrderDetailPage : ContentPage
	{
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		OrderDetailType type;
		/// <summary>
		/// Set from type in InitViews; every request made by GetData sends it.
		/// </summary>
		OrderQueryType OrderType = OrderQueryType.Total;
		OrderStatusSearch OrderStatus = OrderStatusSearch.All;

		OrderDetailListView listView = new OrderDetailListView();
        public ObservableCollection<OrderResultItem> listProducts = new ObservableCollection<OrderResultItem>();
        /// <summary>
        /// The tab label that is currently selected; it starts as all and is swapped in the tap
        /// handler.
        /// </summary>
        private Label tmpLab = null;
		private Label labCount;

		/// <summary>
		/// The last page requested while scrolling; ListView_ItemAppearing compares it with the row
		/// count to decide whether to load more.
		/// </summary>
		private int PageIndex = 0;
		Color TapColor = C.DorberelColor;
		Color UnTapColor = Color.Silver;

        public OrderDetailPage(OrderDetailType type)
        {
            this.type = type;
            InitializeComponent();
            
			NavigationPage.SetHasNavigationBar(this, false);
			rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

			TotalCountAndroid();
            InitViews();
			InitMethod();
			InitListView();

			GetData(0);
        }

		// 总订单数的位置，安卓跟IOS不一样
		void TotalCountAndroid()
		{
			// The third child of rootGrid shrinks to 5 units, and on iOS the count label lives
			// only inside relative_list.
			rootGrid.Children[2].HeightRequest = 5;

			labCount = new Label()
            {
                WidthRequest = C.ScreenWidth,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray
            };
			// 默认设置的ios显示方法,总订单数
            relative_list.Children.Add(labCount, Constraint.Constant(0), Constraint.Constant(0));

			// On Android the count gets its own 50-unit strip: the third child grows back to 50
			// and the label is also added to grid row 2.
			if (Device.RuntimePlatform == Device.Android)
			{
                labCount.HeightRequest = 50;
				rootGrid.Children[2].HeightRequest = 50;
				rootGrid.Children.Add(labCount, 0, 2);
			}
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void InitViews()
        {
            
			// These widths are replaced further down by the four-way split.
			double labWidth = (C.ScreenWidth - 2) / 3;
            complete.WidthRequest = unComplete.WidthRequest = refund.WidthRequest = labWidth;

			// A value outside these cases sets no title and leaves OrderType at Total.
			switch (type)
			{
				case OrderDetailType.All:
					{
						topBar.SetTitle("全部订单");
						OrderType = OrderQueryType.Total;
					}
					break;
				
				case OrderDetailType.Today:
					{
						topBar.SetTitle("今日订单");
						OrderType = OrderQueryType.Today;
					}
					break;
				
				case OrderDetailType.Week:
					{
						topBar.SetTitle("本周订单");
						OrderType = OrderQueryType.Week;
					}
					break;
				
				case OrderDetailType.Month:
					{
						topBar.SetTitle("本月订单");
						OrderType = OrderQueryType.Month;
					}
					break;
			}

			topBar.BackgroundColor = Color.Black;
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			topBar.LeftButtonClick += (sender, e) =>
			{
				// iOS pops a pushed page and other platforms pop a modal one, so the page has to
				// be opened the matching way on each platform.
				if (Device.RuntimePlatform == Device.iOS)
				{
					Navigation.PopAsync();
				}
				else
					Navigation.PopModalAsync();
			};
			rootGrid.Children.Add(topBar, 0, 0);

			// 四个分类状态
			double width = (C.ScreenWidth -3) / 4;
			// Example: a 375-wide screen gives (375 − 3) / 4 = 93 for each of the four tabs.
			all.WidthRequest = complete.WidthRequest = unComplete.WidthRequest = refund.WidthRequest = width;

        }
         
        // 通过触发手势识别器，使子Grid可点击
        private void InitMethod()
        {
			
            // One recognizer serves all four tabs and the sender identifies the tapped one, so
            // every tab must be a Label.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            all.GestureRecognizers.Add(tapGesture);
            complete.GestureRecognizers.Add(tapGesture);
            unComplete.GestureRecognizers.Add(tapGesture);
            refund.GestureRecognizers.Add(tapGesture);
			tmpLab = all;

            

            tapGesture.Tapped += (sender, e) =>
			{
				Label tmlab = sender as Label;

				// Tapping the tab that is already selected skips the recolouring but still reloads
				// the list.
				if (tmpLab != tmlab)
				{
					tmlab.TextColor = TapColor;
					tmpLab.TextColor = UnTapColor;
					tmpLab = tmlab;
				}

				// Matches the label text from the XAML; any other text leaves OrderStatus
				// unchanged.
				switch (tmpLab.Text)
				{
					case "全部":
						OrderStatus = OrderStatusSearch.All;
						break;
					case "已完成":
						OrderStatus = OrderStatusSearch.Finish;
						break;
					case "未完成":
						OrderStatus = OrderStatusSearch.UnFinish;
						break;
					case "退款":
						OrderStatus = OrderStatusSearch.Refuse;
						break;
				}

                // Resetting the field makes scroll paging start again from the first page of the
                // new status.
                PageIndex = 0;

				GetData(0, "", OrderStatus);
            };
        }

		/// <summary>
		/// The PageIndex parameter hides the field of the same name. The callbacks read the
		/// parameter, so the page number requested decides whether results replace or extend the
		/// list.
		/// </summary>
		void GetData(int PageIndex, string Key = "", OrderStatusSearch Status = OrderStatusSearch.All)
		{
			ModelBase<OrderModel> model = new ModelBase<OrderModel>();
			model.Data = new OrderModel
			{
				Key = Key,
				PageIndex = PageIndex,
				OrderQueryType = OrderType
			};
			// For All, no status is put on the request.
			if (Status != OrderStatusSearch.All)
				model.Data.OrderStatus = Status;
            
			// The sign is made last, after every Data field, including the optional status, is
			// set.
			model.Sign = model.MakeSign();

            DependencyService.Get<IProgressHUD>().show("", -1);
            HttpRequest.AsyncPost<ModelBase<OrderModel>, APIResultModel<OrderResultModel>>(APIPath.Order, model,
				result =>
				{
                    // The HUD is hidden as soon as the success callback runs, before Code is
                    // checked.
                    DependencyService.Get<IProgressHUD>().dismiss();
                    if (result.Code == 0)
					{
						
						// All view changes are posted to the main thread.
						Device.BeginInvokeOnMainThread(() =>
						{
							// Page 0 with no items shows the empty view but still shows the total
							// count.
							if (PageIndex == 0 && result.Data.Items.Count == 0)
							{
								DialogManager.Show("无数据", false);
								no_data.IsVisible = true;
								relative_list.IsVisible = false;
								labCount.Text = "总订单数：" + result.Data.Count.ToString();
							}
							else if (PageIndex == 0)
							{
								no_data.IsVisible = false;
                                relative_list.IsVisible = true;

								// This replaces the collection object, so ItemsSource is assigned
								// again to point at it.
								listProducts = result.Data.Items;

                                labCount.Text = "总订单数：" + result.Data.Count.ToString();
								listView.ItemsSource = listProducts;
                            }
                            else
							{
								// Later pages are appended to the current collection in order.
								foreach(var item in result.Data.Items)
								{
									listProducts.Add(item);
								}

                                listView.ItemsSource = listProducts;

                                labCount.Text = "总订单数：" + result.Data.Count.ToString();
                            }
						});
					}
					else
					{
						DialogManager.Show(result.Message, false);
					}
				},
				obj =>
				{
					// Each of the two remaining callbacks shows the message carried by its
					// argument.
					DialogManager.Show(obj.Message, false);
				},
				obj =>
				{
					DialogManager.Show(obj.Message, false);
				});
		}

		void InitListView()
		{
			listView.ItemsSource = listProducts;
			listView.BackgroundColor = Color.Transparent;
			listView.ItemTapped += ListView_ItemTapped;
			
            listView.Refreshing += (sender, e) =>
			{
				// 下拉刷新
				GetData(0, "", OrderStatus);

				// The request above already uses the literal 0; this only resets the field that
				// scroll paging compares with.
				PageIndex = 0;
                // EndRefresh is called as soon as GetData returns.
                listView.EndRefresh();
			};

            listView.ItemAppearing += ListView_ItemAppearing;

			// Content height is the screen height minus 50, the top bar's height and the third
			// child's height (5 on iOS, 50 on Android), and Android takes away 20 more.
			double contentH = C.ScreenHeight - 50 - topBar.HeightRequest - rootGrid.Children[2].HeightRequest;

			if (Device.RuntimePlatform == Device.Android)
			{
				contentH -= 20;
			}

			listView.HeightRequest = contentH;
            listView.WidthRequest = C.ScreenWidth;
            relative_list.Children.Add(listView, Constraint.Constant(0), Constraint.Constant(0));
		}
         
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			OrderResultItem model = e.Item as OrderResultItem;

			ModelBase<string> oMod = new ModelBase<string>();
			oMod.Data = model.OrderId;
			// The sign is computed after the order id is set as Data.
			oMod.Sign = oMod.MakeSign();

                DependencyService.Get<IProgressHUD>().show("", -1);

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<OrderTwoResultModel>>(APIPath.OrderDetail, oMod,
				(result) => {
					// A null result shows a fixed failure message.
					if(result==null){
						DialogManager.Show("获取订单明细失败",false);
					}else if (result.Code == 0)
					{
                      DependencyService.Get<IProgressHUD>().dismiss();
						Device.BeginInvokeOnMainThread(() => {
							
							// Opens the detail popup with the returned order data.
							Navigation.PushPopupAsync(new OrderDetailListPage(result.Data));
							
						});
					}
					else
					{
						DialogManager.Show(result.Message, false);
					}
				}, (obj) => {
					DialogManager.Show(obj.Message, false);
				},
				(obj) => {
					Device.BeginInvokeOnMainThread(() => {
						DialogManager.Show(obj.Message, false);
					});
				});

        }
        //列表的下拉刷新尾
        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
			{
				// Only the last row triggers paging. With an empty list the index is -1, which
				// throws and is caught below.
				if (e.Item == listProducts[listProducts.Count - 1])
				{
					// Example: 20 rows with PageIndex 0 give 20 / 10 = 2 > 0, so page 1 is
					// requested and PageIndex becomes 1. With 15 rows, 1 > 0 also requests a page,
					// and with 9 rows, 0 > 0 is false.
					if (listProducts.Count / 10 > PageIndex)
					{
						PageIndex++;

						GetData(PageIndex, "", OrderStatus);
					}
				}
			}
			catch (Exception)
			{
				//加载至尾部时的异常捕获
			}
        }

	}
}

/*
 * Drives an order-search screen: the user enters a key, GetData posts a signed order query, and
 * the reply either shows an empty-state panel or fills the observable list bound to an
 * OrderDetailListView. Paging is driven by the list, since pull-to-refresh reloads page 0 and
 * reaching the last visible row requests the next page and appends it. Tapping a row posts a
 * second signed request for that order's detail and opens it in a popup. GuideLoadingPage, in the
 * same namespace, shows three guide images in a scroll view with a page indicator that follows the
 * scroll position.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Control;
using DaiLi.Model;
using DaiLi.Config;
using Framework.Controls;
using DaiLi.Extensions;
using Framework.Extensions;
using DaiLi.Utils;
using Framework.Services;
using DaiLi.Enum;
using DaiLi.Views;
using DaiLi.Views.OrderDetailView;
using DaiLi.Pages.PopUpPage;
using Rg.Plugins.Popup.Extensions;
using System.Collections.ObjectModel;

namespace DaiLi.Pages
{
    /// <summary>
    /// 订单查询
    /// </summary>
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Placeholder text handed to DefaultSearchView; it must be set before InitViews runs
        /// because the search view is built from it.
        /// </summary>
        string SearchTitle;

        DefaultSearchView search;
        Label labCount;
        /// <summary>
        /// Extra bottom padding, set to 34 only on iPhone X class devices and otherwise left at 0.
        /// </summary>
        double iphonexBottomHeight = 0;
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        // 订单类型- 全部、A、T、L、P、无卡
        OrderQueryType OrderType = OrderQueryType.Total;

        // 订单状态- 全部、已激活、求激活、退货、纸质单、电子单
        OrderStatusSearch OrderStatus = OrderStatusSearch.All;

        // 订单列表view
        OrderDetailListView listView = new OrderDetailListView();
        /// <summary>
        /// Backing collection for the list; GetData replaces it on page 0 and appends to it on
        /// later pages, and ListView_ItemAppearing reads its count to decide whether to page.
        /// </summary>
        public ObservableCollection<OrderResultItem> listProducts = new ObservableCollection<OrderResultItem>();

        /// <summary>
        /// Zero-based page last requested; reset to 0 on a new search or refresh and raised by
        /// ListView_ItemAppearing.
        /// </summary>
        int PageIndex = 0;

        /// <summary>
        /// The constructor order matters: InitializeComponent creates rootGrid, relative_list and
        /// no_data, TotalCountAndroid creates labCount before any reply can write to it, and
        /// InitViews adds the bar, search view and list.
        /// </summary>
        public SearchPage(string search = "输入订单号")
        {
            this.SearchTitle = search;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            // On iOS devices flagged as iPhone X, a transparent 34-high label is placed in grid
            // row 4 to hold space above the home indicator.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (DefaultConfig.IsIphoneXDevice)
                {
                    this.iphonexBottomHeight = 34;
                    rootGrid.Children.Add(new Label()
                    {
                        HeightRequest = iphonexBottomHeight,
                        WidthRequest = DefaultConfig.ScreenWidth,
                        BackgroundColor = Color.Transparent
                    }, 0, 4);
                }
            }
            TotalCountAndroid();
            InitViews();
        }

        /// <summary>
        /// 结果：共XX单
        /// </summary>
        void TotalCountAndroid()
        {
            labCount = new Label()
            {
                WidthRequest = DefaultConfig.ScreenWidth,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray
            };

            // The count label is always placed at the top of relative_list; on Android it is also
            // added to grid row 2.
            relative_list.Children.Add(labCount, Constraint.Constant(0), Constraint.Constant(0));
            if (Device.RuntimePlatform == Device.Android)
            {
                rootGrid.Children.Add(labCount, 0, 2);
            }
        }

        void InitViews()
        {

            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("订单查询");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
            {
                this.Navigation.PopAsync();
            };

            search = new DefaultSearchView(SearchTitle, 50);
            rootGrid.Children.Add(search, 0, 1);
            search.SearchEvent += (sender, e) =>
            {
                System.Diagnostics.Debug.WriteLine("点击搜索");
                if (string.IsNullOrEmpty(search.input.Text))
                    return;
                // A new search restarts paging from page 0 and always uses OrderStatusSearch.All,
                // not the OrderStatus field; empty input sends nothing.
                PageIndex = 0;
                GetData(0, search.input.Text, OrderStatusSearch.All);
            };
            InitListView();
        }

        /// <summary>
        /// The PageIndex parameter hides the field of the same name, so the reply handler below
        /// branches on the page that was requested, not on the field's current value.
        /// </summary>
        void GetData(int PageIndex, string Key = "", OrderStatusSearch Status = OrderStatusSearch.All)
        {
            var model = new ModelBase<OrderModel>();
            var orderm = new OrderModel()
            {
                Key = Key,
                PageIndex = PageIndex,
                OrderQueryType = OrderType
            };
            // With All, OrderStatus is left unset on the request, so the model's own default is
            // sent.
            if (Status != OrderStatusSearch.All)
            {
                orderm.OrderStatus = Status;
            }
            model.Data = orderm;
            // MakeSign runs after Data is assigned, so whatever it derives from the model sees the
            // filled request.
            model.Sign = model.MakeSign();

            // The progress HUD shown here is dismissed only on the success path inside the
            // main-thread block.
            DependencyService.Get<IProgressHUD>().show("", -1);
            HttpRequest.AsyncPost<ModelBase<OrderModel>, APIResultModel<OrderResultModel>>(APIPath.Order, model, result =>
            {
                DialogManager.Dismiss();
                if (result == null)
                    return;

                if (result.Code == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Page 0 with no items switches to the no_data panel and hides the list,
                        // but still writes the server's total count to labCount.
                        if (PageIndex == 0 && result.Data.Items.Count == 0)
                        {
                            DialogManager.Show("无数据", false);
                            no_data.IsVisible = true;
                            relative_list.IsVisible = false;

                            labCount.Text = "结果：" + result.Data.Count.ToString() + "单";
                        }
                        else if (PageIndex == 0)
                        {
                            no_data.IsVisible = false;
                            relative_list.IsVisible = true;
                            // Page 0 replaces the collection reference, so ItemsSource is
                            // reassigned to bind the list to the new collection.
                            this.listProducts = result.Data.Items;

                            this.listView.ItemsSource = listProducts;
                            labCount.Text = "结果：" + result.Data.Count.ToString() + "单";
                        }
                        else
                        {
                            // Later pages append each item to the existing collection; for
                            // example, page 1 with 10 items grows a 10-row list to 20.
                            foreach (var item in result.Data.Items)
                            {
                                listProducts.Add(item);
                            }
                            this.listView.ItemsSource = listProducts;
                            labCount.Text = "结果：" + result.Data.Count.ToString() + "单";
                        }
                        DependencyService.Get<IProgressHUD>().dismiss();
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DialogManager.Show(result.Message, false);
                    });
                }
            }, obj =>
            {
                // The second callback shows its message without moving to the main thread; the
                // third one moves to the main thread and shows a fixed failure text.
                DialogManager.Show(obj.Message, false);
            }, obj =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DialogManager.Show("查询失败", false);
                });
            });

        }

        void InitListView()
        {
            listView.ItemsSource = listProducts;
            listView.BackgroundColor = Color.Transparent;
            listView.ItemTapped += this.ListView_ItemTapped;
            // Height left for the list on iOS: for example, with a 667 screen height and a 40 bar
            // height it is 667 − 40 − 45 − 8 = 574.
            double height = DefaultConfig.ScreenHeight - topBar.HeightRequest - 45 - 8;
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, rootGrid.Children[2] is picked by the order in which children were
                // added, not by grid row, so adding views to rootGrid earlier changes which height
                // is subtracted here.
                height = DefaultConfig.ScreenHeight - topBar.HeightRequest - 50 - rootGrid.Children[2].HeightRequest - 20;
            }
            listView.HeightRequest = height;
            listView.WidthRequest = DefaultConfig.ScreenWidth;
            // Refreshing starts a page 0 request for the current key and status, resets PageIndex,
            // and ends the refresh spinner at once rather than when the reply arrives.
            listView.Refreshing += (sender, e) =>
            {
                GetData(0, search.input.Text, OrderStatus);
                PageIndex = 0;
                listView.EndRefresh();
            };

            listView.ItemAppearing += ListView_ItemAppearing;
            relative_list.Children.Add(listView, Constraint.Constant(0), Constraint.Constant(0));
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Paging starts only when the last row of the current collection comes into view.
            if (e.Item == listProducts[listProducts.Count - 1])
            {
                // Each page is treated as 10 rows: with 10 rows and PageIndex 0, 10/10 = 1 > 0, so
                // page 1 is requested; with 7 rows, 7/10 = 0 and paging stops.
                if (listProducts.Count / 10 > PageIndex)
                {
                    // 加载下一页
                    PageIndex++;
                    this.GetData(PageIndex, search.input.Text, OrderStatus);
                }
            }

        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped row is cast to OrderResultItem, and its OrderId is the only data sent for
            // the detail request.
            var item = e.Item as OrderResultItem;

            #region 查询单个订单
            var model = new ModelBase<string>();
            model.Data = item.OrderId;
            model.Sign = model.MakeSign();

            DependencyService.Get<IProgressHUD>().show("", -1);
            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<OrderTwoResultModel>>(APIPath.OrderDetail, model, result =>
            {
                DialogManager.Dismiss();
                if (result == null)
                    return;
                if (result.Code == 0)
                {
                    DependencyService.Get<IProgressHUD>().dismiss();
                    // The detail popup is created and pushed on the main thread from the reply's
                    // Data.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OrderDetailListPage page = new OrderDetailListPage(result.Data);
                        this.Navigation.PushPopupAsync(page);

                    });
                }
                else
                {
                    DialogManager.Show(result.Message, false);
                }
            }, obj =>
            {
                DialogManager.Show(obj.Message, false);
            }, obj =>
            {
                DialogManager.Show("请求失败", false);
            });
            #endregion
        }
    }


    /// <summary>
    /// 加载引导页
    /// </summary>
    public class GuideLoadingPage : ContentPage
    {

        /// <summary>
        /// Page indicator; it is assigned after the scroll handler is attached, and the handler
        /// reads it only when a page event fires.
        /// </summary>
        GuidePageView pageV = null;
        RelativeLayout relative = new RelativeLayout();

        public GuideLoadingPage()
        {
            var ds = DependencyService.Get<IDisplayService>();
            // The page takes its size from the screen through IDisplayService, and OniOSView uses
            // these sizes to position the indicator.
            var width = ds.WidthRequestInInches(ds.ScreenWidthInches());
            var height = ds.HeightRequestInInches(ds.ScreenHeightInches());

            WidthRequest = width;
            HeightRequest = height;
            Content = relative;
            InitViews();
        }

        /// <summary>
        /// Inits the views.
        /// </summary>
        void InitViews()
        {

            List<string> imgs = new List<string>();
            imgs.Add("guide_0");
            imgs.Add("guide_1");
            imgs.Add("guide_2");

            OniOSView(imgs);
        }

        /// <summary>
        /// Ons the i os view.
        /// </summary>
        /// <param name="imgs">Images.</param>
        void OniOSView(List<string> imgs)
        {
            GuideScrollView scrollv = new GuideScrollView(imgs);
            relative.Children.Add(scrollv, Constraint.Constant(0), Constraint.Constant(0));
            // Each page change reported by the scroll view is forwarded to the indicator so that
            // the highlighted dot follows the scroll.
            scrollv.pageAction += (obj) =>
            {
                System.Diagnostics.Debug.WriteLine("page = " + obj);
                pageV.SetCurrentPage(obj);
            };

            pageV = new GuidePageView(imgs.Count);
            // The indicator is centred horizontally and placed 20 above the bottom edge; for
            // example, with a width of 375 and an indicator width of 75, left is (375 − 75) / 2 =
            // 150.
            double left = (WidthRequest - pageV.WidthRequest) / 2;
            double top = HeightRequest - pageV.HeightRequest - 20;
            relative.Children.Add(pageV, Constraint.Constant(left), Constraint.Constant(top));
        }
    }
}

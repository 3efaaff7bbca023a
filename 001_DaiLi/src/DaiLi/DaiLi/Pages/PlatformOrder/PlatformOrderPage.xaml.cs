/*
 * Lists platform orders in a paged ListView, filtered by three tappable labels, with a total-count
 * label and a no-data view. The constructor order matters: TotalCountAndroid sets the height of
 * the grid's third child, which InitListView subtracts when sizing the list, and InitMethod marks
 * the all label selected before any tap. GetData posts a signed request and then, on the main
 * thread, either replaces listProducts for page 0 or appends later pages. ItemAppearing asks for
 * the next page when the last row shows, and tapping a row fetches its detail into a popup.
 */
using System;
using System.Collections.ObjectModel;
using Framework.Controls;
using Framework.Extensions;
using Framework.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views.OrderDetailView;

namespace DaiLi.Pages.PlatformOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlatformOrderPage : ContentPage
    {
        Label labCount;
        /// <summary>
        /// The filter label currently highlighted; the tap handler compares against it to move the
        /// highlight.
        /// </summary>
        Label tmpLab = null;

        Color TapColor = DefaultConfig.DorberelColor;
        Color UnTapColor = Color.Silver;

        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// Filter sent with every request; only the tap handler changes it, so refresh and paging
        /// keep the current filter.
        /// </summary>
        OrderStatusSearch OrderStatus = OrderStatusSearch.All;
        OrderDetailListView listView = new OrderDetailListView();
        public ObservableCollection<OrderResultItem> listProducts = new ObservableCollection<OrderResultItem>();
        /// <summary>
        /// Last page requested for the current filter: reset to 0 on a filter tap or
        /// pull-to-refresh and advanced by ItemAppearing.
        /// </summary>
        int PageIndex = 0;

        public PlatformOrderPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            TotalCountAndroid();
            InitViews();
            InitMethod();
            InitListView();
            GetData(0);
        }        
        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetLeftBtn("back");
            topBar.SetTitle("订单列表");

            topBar.TitleLab.TextColor = Color.White;
            topBar.LeftButtonClick += (sender, e) =>
            {
                // iOS pops from the navigation stack and other platforms from the modal stack, so
                // the page must be shown the matching way on each platform.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Navigation.PopAsync();
                }
                else
                    Navigation.PopModalAsync();
            };
            rootGrid.Children.Add(topBar, 0, 0);

            // 设置 label 的宽

            double all_width = (DefaultConfig.ScreenWidth - 2) / 3;
            // Splits the screen width evenly among the three filter labels, e.g. a width of 362
            // gives (362 - 2) / 3 = 120 each.
            complete.WidthRequest = unComplete.WidthRequest = all.WidthRequest = all_width;
        }

        void TotalCountAndroid()
        {
            // The grid's third child is kept 5 high off Android; InitListView reads this height,
            // so it must be set before that runs.
            rootGrid.Children[2].HeightRequest = 5;
            labCount = new Label()
            {
                WidthRequest = DefaultConfig.ScreenWidth,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray
            };
            relative_list.Children.Add(labCount,
                  Constraint.Constant(0),
                  Constraint.Constant(0));


            // On Android the count label also goes into grid row 2 and that row's child is raised
            // to 50 high, which shortens the list by the same amount.
            if (Device.RuntimePlatform == Device.Android)
            {
                labCount.HeightRequest = 50;
                //修改layout值，使显示成功
                rootGrid.Children[2].HeightRequest = 50;
                this.rootGrid.Children.Add(labCount, 0, 2);
            }
        }


        void InitMethod()
        {
            var tap = new TapGestureRecognizer();
            all.GestureRecognizers.Add(tap);
            complete.GestureRecognizers.Add(tap);
            unComplete.GestureRecognizers.Add(tap);

            //设置当前已选的控件
            tmpLab = all;

            tap.Tapped += (sender, e) =>
            {
                Label tmpLabel = sender as Label;

                // Colours swap only when a different label is tapped, but the reload below runs
                // even on a repeat tap of the selected label.
                if (tmpLab != tmpLabel)
                {
                    tmpLabel.TextColor = TapColor;
                    tmpLab.TextColor = UnTapColor;
                    tmpLab = tmpLabel;
                }

                // Maps the selected label's text to a status; text matching no case leaves
                // OrderStatus as it was.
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
                }
                PageIndex = 0;
                GetData(0);
            };
        }

        /// <summary>
        /// The PageIndex parameter hides the field, so the callback checks the page that was
        /// requested, not the field's later value.
        /// </summary>
        void GetData(int PageIndex,string Key="")
        {
            var model = new ModelBase<PlatformOrderModel>()
            {
                Data = new PlatformOrderModel()
                {
                    OrderStatus = OrderStatus,
                    Key = Key,
                    PageIndex = PageIndex
                },
            };
            model.Sign = model.MakeSign();

            DialogManager.Show(null, false);
            HttpRequest.AsyncPost<ModelBase<PlatformOrderModel>
                , APIResultModel<OrderResultModel>>
                (APIPath.PlatformOrder, model, (result) =>
             {
                 DialogManager.Dismiss();
                 if (result.Code == 0)
                 {
                     // UI changes are posted to the main thread because the result callback may
                     // run off it.
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         // An empty first page switches to the no-data view but still shows the
                         // server's total count.
                         if (PageIndex == 0 && result.Data.Items.Count == 0)
                         {
                             DialogManager.Show("无数据", false);
                             this.no_data.IsVisible = true;
                             this.relative_list.IsVisible = false;
                             this.labCount.Text ="总订单数："+ result.Data.Count.ToString();
                         }
                         else
                         {
                             if (PageIndex == 0)
                             {
                                 this.no_data.IsVisible = false;
                                 this.relative_list.IsVisible = true;
                                 // Replacing the collection object does not update the ListView,
                                 // so ItemsSource is rebound to the new one; later pages are
                                 // appended to the same ObservableCollection instead.
                                 listProducts = result.Data.Items;
                                 this.labCount.Text = "总订单数：" + result.Data.Count.ToString();

                                 this.listView.ItemsSource = listProducts;
                             }
                             else
                             {
                                 foreach (var i in result.Data.Items)
                                 {
                                     listProducts.Add(i);
                                 }
                                 this.listView.ItemsSource = listProducts;
                                 this.labCount.Text = "总订单数：" + result.Data.Count.ToString();
                             }
                         }
                     });
                 }
                 else
                 {
                     DialogManager.Show(result.Message, false);
                 }
             }
           , (APIException exp) =>
            {
                DialogManager.Show(exp.Message, false);
            }, (APIError error) =>
            {
                DialogManager.Show(error.Message, false);
            });
        }

        void InitListView()
        {
            //先绑定数据
            this.listView.ItemsSource = listProducts;
            this.listView.BackgroundColor = Color.Transparent;

            listView.ItemTapped += ListView_ItemTapped;
            // GetData only starts the request, so EndRefresh runs right away rather than after the
            // new data arrives.
            listView.Refreshing += (sender, e) =>
            {
                GetData(0);
                PageIndex = 0;
                listView.EndRefresh();
            };
            this.listView.ItemAppearing += ListView_ItemAppearing;
            // List height is the screen minus 50, the top bar and the grid's third child, less 20
            // more on Android; e.g. a 640 screen with a 40 bar gives 640 - 50 - 40 - 5 = 545, or
            // 640 - 50 - 40 - 50 - 20 = 480 on Android.
            double height = DefaultConfig.ScreenHeight - 50- topBar.HeightRequest - rootGrid.Children[2].HeightRequest;
            if (Device.RuntimePlatform == Device.Android)
            {
                height -= 20;
            }
            listView.HeightRequest = height;

            listView.WidthRequest = DefaultConfig.ScreenWidth;
            relative_list.Children.Add(listView,
               Constraint.Constant(0),
               Constraint.Constant(0),
               null, null);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var res = e.Item as OrderResultItem;
            var dataModel = new ModelBase<string>();
            dataModel.Data = res.OrderId;
            dataModel.Sign = dataModel.MakeSign();
            DependencyService.Get<IProgressHUD>().show("", -1);

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<PlatformOrderResultModel>>(APIPath.PlatformOrderDetail
                , dataModel
                , (result) =>
                  {
                      // A null result shows a failure message instead of opening the detail popup.
                      if (result == null)
                      {
                          DialogManager.Show("获取订单明细失败", false);
                      }
                      else
                      {
                          if (result.Code == 0)
                          {
                              DialogManager.Dismiss();
                              Device.BeginInvokeOnMainThread(() =>
                              {

                                  var popOrderDetail = new PlatformOrderDetailListPage(result.Data);

                                  Navigation.PushPopupAsync(popOrderDetail);
                              });

                          }
                          else
                          {
                              DialogManager.Show(result.Message, false);
                          }
                      }
                  },
                (APIException exp) =>
                {
                    DialogManager.Show(exp.Message, false);
                }, (APIError error) =>
                {
                    DialogManager.Show(error.Message, false);
                });
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {

            try
            {
                // Paging starts when the last loaded row appears; with an empty list the index is
                // -1, the lookup throws and the catch swallows it.
                if (e.Item == listProducts[listProducts.Count - 1])
                {
                    // Loads more only while the row count divided by 10 (integer) exceeds the last
                    // page: 10 rows at page 0 gives 1 > 0, so page 1 is requested; if it returns 5
                    // rows, 15 / 10 = 1 is not > 1 and paging stops.
                    if (listProducts.Count / 10 > PageIndex)
                    {
                        PageIndex = PageIndex + 1;
                        GetData(PageIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

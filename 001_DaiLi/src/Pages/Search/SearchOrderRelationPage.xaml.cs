/*
 * Looks up one order number and shows its relation data in a popup. InitViews adds a black title
 * bar with a back button and a search box to the XAML grid. A search with non-empty text calls
 * GetData, which posts a signed request. On a zero result code with data, it opens
 * OrderRelationPage as a popup; otherwise it shows the returned message.
 */
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using DaiLi.Utils;
using Framework.Services;
using Rg.Plugins.Popup.Extensions;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages.Search
{
    /// <summary>
    /// 搜索订单关系
    /// </summary>
    public partial class SearchOrderRelationPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        DefaultSearchView search;
        public SearchOrderRelationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent has to run before InitViews, because InitViews adds children to
            // rootGrid, which comes from the XAML.
            InitializeComponent();
            InitViews();
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("订单关系查询");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;

            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (sender, e) => { Navigation.PopAsync(); };

            search = new DefaultSearchView("输入订单号", 50);
            rootGrid.Children.Add(search, 0, 1);

            search.SearchEvent += (sender, e) =>
                {
                    Debug.WriteLine("点击搜索");
                    // Null or empty input is ignored, so no request or progress indicator is
                    // started.
                    if(!string.IsNullOrEmpty(search.input.Text))GetData(search.input.Text);
                };
        }

        void GetData(string orderNo)
        {
            var param = new ModelBase<string>();
            param.Data = orderNo;
            param.Sign = param.MakeSign();

            DependencyService.Get<IProgressHUD>().show("", -1f);

            HttpRequest.AsyncPost<ModelBase<string>, APIResult<OrderRelationTime>>
            (APIPath.GetOrderRelationList, param, (result) =>
                 {
                     // Only code 0 dismisses the progress dialog here; a zero code with null Data
                     // then shows the message instead of opening the page.
                     if (result.Code == 0)
                     {
                         DialogManager.Dismiss();

                         // The popup is pushed through Device.BeginInvokeOnMainThread so
                         // navigation runs on the UI thread whatever thread the callback runs on.
                         Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (result.Data != null)
                                    {
                                        OrderRelationPage page = new OrderRelationPage(result.Data);
                                        Navigation.PushPopupAsync(page, true);
                                    }
                                    else 
                                        DialogManager.Show(result.Message, false);
                                });
                     }
                     else DialogManager.Show(result.Message, false);
                 }, (obj) =>
               {
                   // The two remaining callbacks behave identically, showing the Message of the
                   // object they receive.
                   DialogManager.Show(obj.Message, false);
               }, (obj) =>
            {
                DialogManager.Show(obj.Message, false);
            });
        }
    }
}

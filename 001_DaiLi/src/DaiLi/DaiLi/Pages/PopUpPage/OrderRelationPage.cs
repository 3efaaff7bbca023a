/*
 * Shows a popup with an order's purchase time and relation time on a fixed-height white card. The
 * card sits over a full-screen transparent overlay that closes the popup when tapped. The
 * constructor sizes the page to the screen, sets the layout as content and calls InitViews.
 * InitViews places every view at constant offsets from marginTop, and nothing changes after
 * construction.
 */
using DaiLi.Config;
using DaiLi.Model;
using Framework.Controls;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DaiLi.Pages.PopUpPage
{
    public class OrderRelationPage:PopupPage
    {
        OrderRelationTime model;
        ContentView page_bg;
        CustomButton bg;
        public OrderRelationPage(OrderRelationTime model)
        {
            this.model = model;
            WidthRequest = DefaultConfig.ScreenWidth;
            HeightRequest = DefaultConfig.ScreenHeight;
            // relative is set by its field initializer before the constructor body runs, even
            // though it is declared below, so it is non-null here.
            Content = relative;
            InitViews();

        }
        RelativeLayout relative = new RelativeLayout();
        double margin = 10;
        double marginTop = 150;
        double TopHeight = 40;
        private void InitViews()
        {


            // Transparent full-screen view added first so it lies behind the card; tapping it
            // closes the popup.
            page_bg = new ContentView()
            {
                BackgroundColor = Color.Transparent, WidthRequest = DefaultConfig.ScreenWidth, HeightRequest = DefaultConfig.ScreenHeight
            };
            relative.Children.Add(page_bg, Constraint.Constant(0), Constraint.Constant(0));
            var tapGestureRecognizer = new TapGestureRecognizer();
            page_bg.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                PopupNavigation.PopAsync(true);
            };

            // A disabled button used as a fixed 120-high white card: the 40-high title and two
            // 30-high labels fill 100, leaving 20 below the last label.
            bg = new CustomButton()
            {
                WidthRequest = DefaultConfig.ScreenWidth - 4 * margin,
                BackgroundColor = Color.White,
                HeightRequest =120,IsEnabled=false
            };
            relative.Children.Add(bg, Constraint.Constant(2*margin), Constraint.Constant(marginTop));
            var topView = new Label
            {
                HeightRequest = TopHeight,
                WidthRequest = bg.WidthRequest,
                Text = "订单关系详情",
                TextColor = Color.Black,
                FontSize = 17,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            relative.Children.Add(topView, Constraint.Constant(2 * margin), Constraint.Constant(marginTop));
            var creaTime = new Label
            {
                Text = "购买时间:  "+model.OrderCreateTime,
                HeightRequest = 30,
                WidthRequest=bg.WidthRequest-2*margin,
                VerticalTextAlignment=TextAlignment.Center, 
                HorizontalTextAlignment=TextAlignment.Start,
                FontSize = 14
            };
            relative.Children.Add(creaTime, Constraint.Constant(3*margin), Constraint.Constant(marginTop+ topView.HeightRequest));

            var DistributionTime = new Label
            {
                Text = "关系时间: "+model.UserRelationTime,
                HeightRequest = 30,
                WidthRequest = bg.WidthRequest - 2 * margin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14
            };
            // The relation-time label sits at marginTop + 70, directly under the purchase-time
            // label.
            relative.Children.Add(DistributionTime, Constraint.Constant(3 * margin), Constraint.Constant(marginTop + topView.HeightRequest + creaTime.HeightRequest));

        }
    }
}

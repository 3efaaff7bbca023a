/*
 * Shows an order's details as a popup: a full-screen transparent overlay that closes the popup
 * when tapped, with a white card on top holding a title, a copy button, the order number, the
 * creation time and a vertically scrolling list with one row per order line. The constructor
 * stores the model and calls InitViews. InitViews sizes the card from the number of lines, places
 * the header views at fixed offsets from marginTop, then passes the remaining height and the
 * list's top position to AddItems. AddItems builds each row through ItemsView and uses the shared
 * count field so only the first row shows the name caption.
 */
using System;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Model;
using Framework.Controls;
using Framework.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DaiLi.Pages.PopUpPage
{
    public class OrderDetailListPage:Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Root layout; every child is placed with constant x/y constraints, so positions are
        /// absolute units computed from the fields below.
        /// </summary>
        RelativeLayout relative = new RelativeLayout();
        OrderTwoResultModel model;
        double margin=10;
        /// <summary>
        /// Height of one order-line row; the name label uses all of it, and the reward and price
        /// labels take half each.
        /// </summary>
        double labHeight = 60;
        double TopHeight = 40;
        CustomButton bg;
        ContentView page_bg;
        /// <summary>
        /// Top offset of the card; the same amount is kept free below it, so the card is never
        /// taller than ScreenHeight - 2*marginTop.
        /// </summary>
        double marginTop=150;
        /// <summary>
        /// Rows already added; ItemsView reads it before AddItems increments it, so the first row
        /// sees 0.
        /// </summary>
        int count = 0;
      
  		public OrderDetailListPage(OrderTwoResultModel model)
        {
            this.model = model;
            Animation = new VerifyCodeAnimation();
            Content = relative;
			InitViews();

        }
        private void InitViews()
        {


            // Transparent full-screen view added first so it lies behind the card; it is the tap
            // target that closes the popup.
            page_bg = new ContentView()
            {
                BackgroundColor = Color.Transparent,WidthRequest=DefaultConfig.ScreenWidth,HeightRequest=DefaultConfig.ScreenHeight
            };
            relative.Children.Add(page_bg, Constraint.Constant(0), Constraint.Constant(0));
            var tapGestureRecognizer = new TapGestureRecognizer();
            page_bg.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                PopupNavigation.PopAsync(true);
            };

            // Card height = title 40 + 60 per line + 4*margin (40) + 60 for the two 30-high header
            // labels; with 3 lines that is 40+180+40+60 = 320.
            double popHeight = TopHeight+ labHeight*model.OrderDetail.Count + margin*4 + 60;
            // Clamp so marginTop stays free above and below the card: on a 640-high screen the
            // limit is 340, so 4 lines (380) shrink to 340 and the list must scroll.
            if (DefaultConfig.ScreenHeight-2*marginTop<popHeight)
            {
                popHeight = DefaultConfig.ScreenHeight - 2 * marginTop;
            }
            // A disabled button that serves only as the white card background.
            bg = new CustomButton()
            {
                WidthRequest = DefaultConfig.ScreenWidth - 4 * margin,
                BackgroundColor = Color.White,
                HeightRequest =popHeight,IsEnabled=false
            };
            relative.Children.Add(bg, Constraint.Constant(2*margin), Constraint.Constant(marginTop));
           var  topView = new Label
            {
                HeightRequest = TopHeight,
                WidthRequest = bg.WidthRequest,
                Text = "详情",
                TextColor = Color.Black,
                FontSize = 17,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            relative.Children.Add(topView, Constraint.Constant(2 * margin), Constraint.Constant(marginTop));

            var copyBtn = new CustomButton();
            copyBtn.Text = "复制";
            copyBtn.TextColor = DefaultConfig.DorberelColor;
            copyBtn.HeightRequest = TopHeight;
            copyBtn.WidthRequest = 40;
            copyBtn.FontSize = 14;
            copyBtn.BackgroundColor = Color.Transparent;
            // Android gets a wider button and a slightly smaller font.
            if (Device.RuntimePlatform == Device.Android)
            {
                copyBtn.WidthRequest = 50;
                copyBtn.FontSize = 13;
            }

            // The button's right edge lands at ScreenWidth - 30, which is 10 units inside the
            // card's right edge at ScreenWidth - 20.
            relative.Children.Add(copyBtn, Constraint.Constant(DefaultConfig.ScreenWidth - 3 * margin - copyBtn.WidthRequest), Constraint.Constant(marginTop));
            copyBtn.Clicked += CopyBtn_Clicked;
            var OrderNo = new Label
            {
                Text = "订单号:  " + model.OrderNo,
                HeightRequest = 30,
                WidthRequest = bg.WidthRequest - 2 * margin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14
            };
            relative.Children.Add(OrderNo, Constraint.Constant(3 * margin), Constraint.Constant(marginTop+topView.HeightRequest));

            // ToString("f") formats the time as the current culture's long date with short time.
            var creaTime = new Label
            {
                Text = "下单时间: "+model.CreateTime.ToString("f"),
                HeightRequest = 30,
                WidthRequest=bg.WidthRequest-2*margin,
                VerticalTextAlignment=TextAlignment.Center, 
                HorizontalTextAlignment=TextAlignment.Start,
                FontSize = 14
            };
            relative.Children.Add(creaTime, Constraint.Constant(3*margin), Constraint.Constant(marginTop+ topView.HeightRequest+OrderNo.HeightRequest));
           
            // The list gets what is left of the card after the title, the two 30-high labels and
            // 2*margin: a 340 card leaves 340-40-30-30-20 = 220, about three and a half 60-high
            // rows. The list starts at marginTop + 100, directly under the creation-time label.
            AddItems(popHeight - TopHeight-creaTime.HeightRequest- OrderNo.HeightRequest-2 * margin, bg.WidthRequest-2*margin,labHeight,marginTop + topView.HeightRequest + OrderNo.HeightRequest+creaTime.HeightRequest);

           


        }
        /// <summary>
        /// Builds the vertical scrolling list at y = yy, inset by 2*margin from the screen edge
        /// like the card, with one ItemsView row per order line.
        /// </summary>
        private void AddItems(double height, double width, double ItemHeight,double yy)
        {
            var scrollView = new DefaultScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HeightRequest = height,
                WidthRequest = width
            };

            relative.Children.Add(scrollView, Constraint.Constant(2 * margin), Constraint.Constant(yy));
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0, VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            scrollView.Content = stack;
          
            foreach (var item in model.OrderDetail)
            {

                // count goes up only after each row is built, so ItemsView sees 0 for the first
                // line alone.
                stack.Children.Add(ItemsView(width, ItemHeight,item)); count++;

            }
        }
		/// <summary>
		/// Builds one row: the caption and "name xcount" on the left, with reward above price on
		/// the right; their right edges meet the row's right end.
		/// </summary>
		private ContentView ItemsView(double width, double height, OrderDetailTwoResultModel Detailmodel)
		{
            var content = new ContentView();;
            content.WidthRequest = width;
			content.HeightRequest = height;

            var relative = new RelativeLayout();
           
            content.Content = relative;
            var NameTitle = new Label
            {
                Text = "商品名称:",
                WidthRequest =70,
                HeightRequest = labHeight/2,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14
            };
            relative.Children.Add(NameTitle, Constraint.Constant(margin), Constraint.Constant(0));
            // Only the first row keeps the caption text; later rows keep the empty 70-wide label,
            // so the names stay in one column.
            if (count > 0) NameTitle.Text = "";
            var Name = new Label
            {
                Text = Detailmodel.ProductName + " x" + Detailmodel.Count,
                HeightRequest = labHeight,
                WidthRequest = (bg.WidthRequest - 2 * margin - NameTitle.WidthRequest)/1.5,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 14

            };
            relative.Children.Add(Name, Constraint.Constant(margin+NameTitle.WidthRequest), Constraint.Constant(0));


            var reward = new Label {

                WidthRequest = Name.WidthRequest,
                HeightRequest = labHeight / 2,
                Text = "奖励: ",
                TextColor=DefaultConfig.DorberelColor,
                FontSize=15,
                HorizontalTextAlignment=TextAlignment.End,
                VerticalTextAlignment=TextAlignment.Start
           
            };
            // A null commission shows a fixed zero amount; otherwise the value is appended as is.
            if (Detailmodel.UserCommissionPrice == null)
            {
                reward.Text = "奖励: 0.00元";
            }
            else
            {
                reward.Text = "奖励: " + Detailmodel.UserCommissionPrice;
            }
            // x = bg.WidthRequest - 2*margin - label width, and the row width passed in equals
            // bg.WidthRequest - 2*margin, so the label ends at the row's right edge.
            relative.Children.Add(reward, Constraint.Constant(bg.WidthRequest - 2 * margin - reward.WidthRequest), Constraint.Constant(0));
            var price = new Label
            {

                WidthRequest = Name.WidthRequest,
                HeightRequest = labHeight / 2,
                Text = "¥: "+ Detailmodel.Price,
                FontSize = 15,
                TextColor=Color.Silver,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Start

            };
            // The price sits directly under the reward, at y = labHeight/2.
            relative.Children.Add(price, Constraint.Constant(bg.WidthRequest - 2 * margin - price.WidthRequest), Constraint.Constant(reward.HeightRequest));

           

      
			return content;
		}

        /// <summary>
        /// Copies the order number through the platform service resolved by DependencyService and
        /// reports the boolean result in a dialog.
        /// </summary>
        private void CopyBtn_Clicked(object sender, EventArgs e)
        {
            if (DependencyService.Get<IDeviceInfoServices>().CopyString(model.OrderNo))
                DialogManager.Show("复制成功",true);
            else DialogManager.Show("复制失败",false);

            Debug.WriteLine("订单号: "+model.OrderNo);
        }
    }
}

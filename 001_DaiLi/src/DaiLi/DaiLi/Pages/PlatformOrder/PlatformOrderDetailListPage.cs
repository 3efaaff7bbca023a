/*
 * Shows one platform order as a popup card: order number, creation time and a scrollable list with
 * one row per order detail line, plus a button that copies the order number. The constructor
 * stores the model and calls InitViews once. InitViews sizes the white panel from the number of
 * detail lines, places the header labels, and then hands the remaining height to AddItems.
 * AddItems builds a row with ItemsView for each detail line and shares the count field with it, so
 * that only the first row shows the name heading. Tapping the transparent full-screen backdrop
 * closes the popup.
 */
using System;

using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using DaiLi.Pages.PopUpPage;
using DaiLi.Config;
using Rg.Plugins.Popup.Services;
using DaiLi.Model;
using DaiLi.Control;

using Framework.Controls;
using Framework.Services;
namespace DaiLi.Pages.PlatformOrder
{
    public class PlatformOrderDetailListPage : PopupPage
    {
        /// <summary>
        /// Supplies the order number, the creation time and the detail list; the list's Count
        /// drives the panel height.
        /// </summary>
        PlatformOrderResultModel model;
        /// <summary>
        /// Every view is placed with constant x/y offsets measured from the screen's top-left
        /// corner, so positions below are absolute.
        /// </summary>
        RelativeLayout relative = new RelativeLayout();
        Grid rootGrid = new Grid();
        double margin = 10;
        CustomButton bg;
        ContentView page_bg;
        double labHeight = 60;
        double TopHeight = 40;
        double marginTop = 150;
        /// <summary>
        /// Number of rows already added; AddItems increments it after each row, and ItemsView reads
        /// it to blank the heading on every row but the first. It is never reset, which works only
        /// because InitViews runs once.
        /// </summary>
        int count = 0;
        public PlatformOrderDetailListPage(PlatformOrderResultModel model)
        {
            this.model = model;
            Animation = new VerifyCodeAnimation();
            Content = relative;
            InitViews();
        }
        void InitViews()
        {
            // Full-screen transparent layer added first so it sits beneath the card; a tap
            // anywhere outside the card lands on it and pops the popup.
            page_bg = new ContentView
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = DefaultConfig.ScreenWidth,
                HeightRequest = DefaultConfig.ScreenHeight
            };
            relative.Children.Add(page_bg, Constraint.Constant(0),
                                      Constraint.Constant(0));

            TapGestureRecognizer tap = new TapGestureRecognizer();
            page_bg.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                PopupNavigation.PopAsync();
            };
            // Panel height is 40 title + 60 per detail line + 20 + 20 + 60, which is 140 + 60n;
            // for 3 lines that gives 320.
            double hh = TopHeight + labHeight * model.OrderDetail.Count + 2 * margin * 1 +
                                       (margin * 2)+60;
            // The card keeps a 150-unit gap above and below, so it is capped at ScreenHeight -
            // 300; on a 667-high screen any order with more than 3 lines is capped at 367, and the
            // rows scroll instead.
            if (DefaultConfig.ScreenHeight - (2 * marginTop) < hh)
            {
               
                hh = DefaultConfig.ScreenHeight - (2 * marginTop);

            }
            
            // A disabled CustomButton serves only as the white background panel, spanning x = 20
            // to ScreenWidth - 20.
            bg = new CustomButton
            {
                WidthRequest = DefaultConfig.ScreenWidth - 4 * margin,
                BackgroundColor = Color.White,
                HeightRequest = hh,
                IsEnabled = false,
				

            };
            relative.Children.Add(bg,
                                       Constraint.Constant(2 * margin),
                                       Constraint.Constant(marginTop));

            Label lable = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            lable.HeightRequest = TopHeight;
            lable.WidthRequest = bg.WidthRequest;
            lable.Text = "详情";
            lable.TextColor = Color.Black;
            lable.FontSize = 17;
            relative.Children.Add(lable, Constraint.Constant(2 * margin),
                                          Constraint.Constant(marginTop));
            CustomButton copyLab = new CustomButton
            {
                Text = "复制",
                TextColor = DefaultConfig.DorberelColor,
                HeightRequest = TopHeight,
                WidthRequest = 40,
                FontSize = 14,
                BackgroundColor = Color.Transparent,

            };
            if (Device.RuntimePlatform == Device.Android)
            {
                copyLab.WidthRequest = 50;
                copyLab.FontSize = 13;
            }
            // Right edge lands at ScreenWidth - 30, 10 units inside the panel's right edge,
            // whatever width the platform branch above chose.
            relative.Children.Add(copyLab, Constraint.Constant(DefaultConfig.ScreenWidth - 3 * margin - copyLab.WidthRequest),
                                           Constraint.Constant(marginTop));
            copyLab.Clicked += CopyBtn_Clicked;
            Label OrderNo_Lab = new Label
            {

                Text = "订单号:  " + model.OrderNo
            };
            OrderNo_Lab.HeightRequest = 30;
            OrderNo_Lab.WidthRequest = bg.WidthRequest - 2 * margin;
            OrderNo_Lab.VerticalTextAlignment = TextAlignment.Center;
            OrderNo_Lab.HorizontalTextAlignment = TextAlignment.Start;
            OrderNo_Lab.FontSize = 14;
            relative.Children.Add(OrderNo_Lab, Constraint.Constant(3 * margin),
                                               Constraint.Constant(marginTop + lable.HeightRequest));
            Label CreateTime_lab = new Label
            {

                Text = "下单时间: " + model.CreateTime.ToString("f")
            };
            CreateTime_lab.HeightRequest = 30;
            CreateTime_lab.WidthRequest = bg.WidthRequest - 2 * margin; ;
            CreateTime_lab.VerticalTextAlignment = TextAlignment.Center;
            CreateTime_lab.HorizontalTextAlignment = TextAlignment.Start;
            CreateTime_lab.FontSize = 14;
            relative.Children.Add(CreateTime_lab, Constraint.Constant(3 * margin),
                                                  Constraint.Constant(marginTop + lable.HeightRequest + OrderNo_Lab.HeightRequest));
            // The scroll area gets the panel height minus the 40 title, the two 30 header rows and
            // 20 of padding (hh - 120; 200 for 3 lines, which holds 3 rows of 60). It starts just
            // below the creation-time row (y = 250).
            AddItems(hh - TopHeight - CreateTime_lab.HeightRequest - OrderNo_Lab.HeightRequest - 2 * margin,
                     bg.WidthRequest - 2 * margin, labHeight,
                     marginTop + lable.HeightRequest + OrderNo_Lab.HeightRequest + CreateTime_lab.HeightRequest

                    );
        }
        /// <summary>
        /// Builds the vertical scroll list at (20, yy); each row is labHeight tall, and the
        /// StackLayout has zero spacing, so rows pack tightly.
        /// </summary>
        void AddItems(double height, double width, double ItemHeight,
                      double yy)
        {

            DefaultScrollView scrollView = new DefaultScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HeightRequest = height,
                WidthRequest = width,

            };
            relative.Children.Add(scrollView,
                                          Constraint.Constant(2 * margin),
                                           Constraint.Constant(yy));
            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
            };
            layout.VerticalOptions = LayoutOptions.Center;
            layout.HorizontalOptions = LayoutOptions.Center;
            scrollView.Content = layout;
            foreach (PlatformOrderDetailResultModel item in model.OrderDetail)
            {
                // ItemsView runs before count++, so the first row sees count 0 and keeps its
                // heading.
                layout.Children.Add(ItemsView(width, ItemHeight, item));
                count++;
            }
        }
        /// <summary>
        /// Lays out one detail row: the heading and name on the left, and the reward and price
        /// right-aligned and stacked on the right. It uses bg.WidthRequest, so bg must already
        /// exist.
        /// </summary>
        ContentView ItemsView(double width, double height, PlatformOrderDetailResultModel Detailmodel)
        {
            ContentView contentView = new ContentView
            {
                WidthRequest = width,
                HeightRequest = height,

            };

            RelativeLayout main = new RelativeLayout();

            contentView.Content = main;
            Label name_Title_lab = new Label
            {
                Text = "商品名称:",
                WidthRequest = 70,
                HeightRequest = labHeight / 2,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14,
            };
            main.Children.Add(name_Title_lab, Constraint.Constant(margin),
                              Constraint.Constant(0));
            if (count > 0)
                name_Title_lab.Text = "";
            Label name_lab = new Label
            {
                Text = Detailmodel.ProductName + " x" + Detailmodel.Count + Detailmodel.Unit,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            name_lab.HeightRequest = labHeight;
            // The name takes two-thirds of the width left after the 70-unit heading; the reward
            // and price labels reuse this width.
            name_lab.WidthRequest = (bg.WidthRequest - 2 * margin - name_Title_lab.WidthRequest)/1.5;
            name_lab.FontSize = 14;
            main.Children.Add(name_lab, Constraint.Constant(margin + name_Title_lab.WidthRequest),
                              Constraint.Constant(0));
            

            Label PointLab = new Label();
            PointLab.WidthRequest = name_lab.WidthRequest;
            PointLab.HeightRequest = labHeight / 2;
            PointLab.Text = "奖励: " ;
            PointLab.TextColor = DefaultConfig.DorberelColor;
            PointLab.HorizontalTextAlignment = TextAlignment.End;
            PointLab.VerticalTextAlignment = TextAlignment.Start;
            PointLab.FontSize = 15;
           
            // A missing commission shows a fixed zero amount with the currency unit; otherwise the
            // raw value is appended without a unit.
            if (Detailmodel.UserCommissionPrice == null)
            {
                PointLab.Text = "奖励: 0.00元";
            }

            else
            {
                PointLab.Text = "奖励: " + Detailmodel.UserCommissionPrice;
            }
           
            // Right-aligns the reward against the panel's inner width; the price below uses the
            // same x and sits half a row lower.
            main.Children.Add(PointLab, Constraint.Constant(bg.WidthRequest - 2 * margin - PointLab.WidthRequest),
                              Constraint.Constant(0));



            Label Price_lab = new Label();
            Price_lab.WidthRequest = name_lab.WidthRequest;
            Price_lab.HeightRequest = labHeight / 2;
            Price_lab.Text = "¥: " + Detailmodel.Price;
            Price_lab.FontSize = 15;
            Price_lab.TextColor = Color.Silver;
            Price_lab.HorizontalTextAlignment = TextAlignment.End;
            Price_lab.VerticalTextAlignment = TextAlignment.Start;

            main.Children.Add(Price_lab, Constraint.Constant(bg.WidthRequest - 2 * margin - Price_lab.WidthRequest),
                              Constraint.Constant(PointLab.HeightRequest));
            return contentView;
        }


        /// <summary>
        /// Copies the order number through the platform's device-info service and shows a success
        /// or failure dialog according to the returned flag.
        /// </summary>
        void CopyBtn_Clicked(object sender, EventArgs e)
        {
            if (DependencyService.Get<IDeviceInfoServices>().CopyString(model.OrderNo))
            {
                DialogManager.Show("复制成功", true);
            }
            else
            {
                DialogManager.Show("复制失败", false);
            }
            System.Diagnostics.Debug.WriteLine("订单号: " + model.OrderNo);
        }
    }
}

/*
 * A list cell that shows one order's number, status, total, reward and order time on a white
 * RelativeLayout of fixed height, with a thin divider along the bottom. The constructor builds the
 * labels once at positions computed from the screen width; each binding-context change refills
 * their text from an OrderResultItem, so the same cell can be reused for other rows. A context
 * that is not an OrderResultItem leaves the previous text in place, and exceptions while filling
 * only go to the debug output.
 */
using System;
using DaiLi.Config;
using DaiLi.Model;
using Xamarin.Forms;

namespace DaiLi.Views.OrderDetailView
{
    /// <summary>
    /// 订单列表的一行
    /// </summary>
    public class OrderDetialCell : DefaultListViewCell
    {
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Spacing unit: the left column starts at 2 × margin and the first row at margin.
        /// </summary>
        double margin = 10;
        /// <summary>
        /// Sets the layout's height and places the bottom row and divider.
        /// </summary>
        double cellHeight = 100;

        Label orderNo;
        Label status;
        Label totalPrice;
        Label reward;
        Label time;

        public OrderDetialCell()
        {
            View = relative;
            relative.BackgroundColor = Color.White;
            relative.HeightRequest = cellHeight;
            InitViews();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A failure is logged and swallowed, so a bad item can leave the cell partly filled.
            try
            {
                SetData();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
        }

        void InitViews()
        {
            // All x positions assume the cell spans the full screen width.
            double width = DefaultConfig.ScreenWidth;

            // Width leaves room for the 100-wide status label and margins: on a 360-wide screen,
            // 360 - 100 - 40 = 220, so it runs from x 20 to 240.
            orderNo = new Label
            {
                TextColor = Color.Black,
                HeightRequest = 30,
                WidthRequest = width - 100 - margin * 4,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            relative.Children.Add(orderNo, Constraint.Constant(margin * 2), Constraint.Constant(margin));

            status = new Label
            {
                TextColor = DefaultConfig.DorberelColor,
                HeightRequest = 30,
                WidthRequest = 100,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Right-aligned with a 20 margin: on a 360-wide screen x = 360 - 100 - 20 = 240,
            // meeting the order number's right edge.
            relative.Children.Add(status, Constraint.Constant(width - status.WidthRequest - margin * 2), Constraint.Constant(margin));

            totalPrice = new Label
            {
                TextColor = Color.Black,
                FontSize = 14,
                HeightRequest = 25,
                WidthRequest = 150,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Second row at y = 10 + 30 = 40, just below the 30-high first row.
            relative.Children.Add(totalPrice, Constraint.Constant(margin * 2), Constraint.Constant(margin + 30));

            reward = new Label
            {
                TextColor = DefaultConfig.DorberelColor,
                FontSize = 14,
                HeightRequest = 25,
                WidthRequest = 150,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Same right alignment as status: x = width - 150 - 20.
            relative.Children.Add(reward, Constraint.Constant(width - reward.WidthRequest - margin * 2), Constraint.Constant(margin + 30));

            time = new Label
            {
                TextColor = Color.Silver,
                FontSize = 13,
                HeightRequest = 20,
                WidthRequest = 200,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Bottom row: y = 100 - 10 - 20 = 70, so it ends one margin above the cell's bottom.
            relative.Children.Add(time, Constraint.Constant(margin * 2), Constraint.Constant(cellHeight - margin - time.HeightRequest));

            Label gray = new Label
            {
                HeightRequest = .3,
                WidthRequest = width,
                BackgroundColor = Color.Silver
            };
            // 0.3 high at y = 99.7, so it sits on the cell's bottom edge.
            relative.Children.Add(gray, Constraint.Constant(0), Constraint.Constant(cellHeight - gray.HeightRequest));
        }

        void SetData()
        {
            OrderResultItem model = BindingContext as OrderResultItem;
            if (model == null)
                return;

            orderNo.Text = "订单号: " + model.OrderNo;
            status.Text = model.Status;
            totalPrice.Text = "¥: " + model.TotalPrice;
            // A missing commission is shown as zero instead of an empty amount.
            if (model.UserCommissionPrice == null)
                reward.Text = "奖励: 0.00元";
            else
                reward.Text = "奖励: " + model.UserCommissionPrice;
            time.Text = "下单时间: " + model.CreateTime;
        }
    }
}

/*
 * Builds one row of a withdrawal history table from a WithdrawLogModel. The top line shows the
 * status and the amount, and the bottom line shows the time and the fee. A right-pointing arrow
 * sits centered at the right edge, with a thin separator line at the bottom. Each position is
 * computed from the shared WithdrawalTableView.cHeight and the screen width. The right-aligned
 * texts end 40 units before the edge, which leaves room for the arrow. Tapping the row raises
 * CellTapEvent with the model itself as sender, not the cell, so handlers receive the record that
 * was tapped.
 */
using System;
using DaiLi.Config;
using DaiLi.Model;
using Xamarin.Forms;

namespace DaiLi.Views.Withdrawal
{
    public class WithdrawalTableCell: DefaultListViewCell
    {
        /// <summary>
        /// Kept so the tap handler can pass the record to CellTapEvent.
        /// </summary>
        WithdrawLogModel model;
        RelativeLayout relative = new RelativeLayout();
        double margin = 10;

        //点击事件
        public EventHandler CellTapEvent;
        public WithdrawalTableCell(WithdrawLogModel model)
        {
            this.model = model;
            View = relative;
            // The row height comes from the table's static cHeight, so every cell matches the
            // height the table expects. The default is 80.
            relative.HeightRequest = WithdrawalTableView.cHeight;
            relative.WidthRequest = DefaultConfig.ScreenWidth;
            relative.BackgroundColor =Color.White;
            InitViews(model);
            InitEvent();
            
        }

        /// <summary>
        /// 初始化组件
        /// </summary>
        /// <param name="model"></param>
        private void InitViews(WithdrawLogModel model)
        {
            //订单描述
            Label desc = new Label()
            {
                Text = "提现"+ model.Status,
                TextColor=Color.Black,
                HorizontalTextAlignment=TextAlignment.Start,
                VerticalTextAlignment=TextAlignment.Center,
                FontSize=18
            };
            desc.WidthRequest = DefaultConfig.ScreenWidth / 2 - 40;
            desc.HeightRequest = 40;
            relative.Children.Add(desc, Constraint.Constant(margin*2), Constraint.Constant(margin), null, null);


            //余额描述
            Label money = new Label()
            {
                FontSize=18,
                FontAttributes=FontAttributes.Bold,
                WidthRequest= DefaultConfig.ScreenWidth / 2 - 40,
                HeightRequest=40,
                HorizontalTextAlignment=TextAlignment.End,
                VerticalTextAlignment=TextAlignment.Center,
                TextColor=Color.Black,
                Text="-" + model.Price
            };

            // Right-aligns the amount so it ends 40 units before the screen edge. With a screen
            // width of 375, it starts at 375-40-147.5 = 187.5.
            relative.Children.Add(money, Constraint.Constant(DefaultConfig.ScreenWidth-40- money.WidthRequest), Constraint.Constant(margin), null, null);



            //具体时间描述
            Label time = new Label()
            {
                Text=model.CreateTime,
                TextColor=Color.Silver,
                HorizontalTextAlignment=TextAlignment.Start,
                VerticalTextAlignment= TextAlignment.Center,
                FontSize=13
                
            };
            time.WidthRequest = DefaultConfig.ScreenWidth / 2;
            time.HeightRequest = 30;
            // Anchors the bottom line one margin above the row's end. With a height of 80, it sits
            // at 80-30-10 = 40.
            relative.Children.Add(time, Constraint.Constant(margin * 2), Constraint.Constant(relative.HeightRequest - time.HeightRequest - margin), null, null);


            //手续费描述
            Label d = new Label()
            {
                FontSize=13
            };
            d.WidthRequest = DefaultConfig.ScreenWidth / 2 - 40;
            d.HeightRequest = 30;
            d.HorizontalTextAlignment = TextAlignment.End;
            d.VerticalTextAlignment = TextAlignment.Center;
            d.TextColor = Color.Silver;
            d.Text = "手续费: " + model.ServiceCharge.ToString()+"元";
            relative.Children.Add(d, Constraint.Constant(DefaultConfig.ScreenWidth-40-d.WidthRequest), Constraint.Constant(relative.HeightRequest - d.HeightRequest - margin), null, null);


            //箭头
            Image img = new Image()
            {

            };
            img.WidthRequest = 15;
            img.HeightRequest = 15;
            img.BackgroundColor = Color.Transparent;
            img.Aspect = Aspect.Fill;
            img.Source = "back_light";
            // Centers the arrow vertically, at (80-15)/2 = 32.5, one margin in from the right
            // edge.
            relative.Children.Add(img, Constraint.Constant(DefaultConfig.ScreenWidth-img.WidthRequest-margin), Constraint.Constant((relative.HeightRequest-img.HeightRequest)/2), null, null);


            //底部分割线
            Label line = new Label()
            {
                WidthRequest= DefaultConfig.ScreenWidth,
                HeightRequest=0.5,
                BackgroundColor=Color.Silver
            };
            // The separator is 0.5 high and sits flush with the bottom edge, at 79.5 in an 80-high
            // row.
            relative.Children.Add(line, Constraint.Constant(0), Constraint.Constant(relative.HeightRequest - line.HeightRequest), null, null);
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            Tapped += (sender, e) =>
           {
               //执行外部操作事件
               CellTapEvent?.Invoke(model, new EventArgs());
           };
        }
    }
}

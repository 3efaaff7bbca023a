/*
 * Builds a fixed 200 by 130 two-step timeline for one withdrawal record. The top step has an icon,
 * a transfer-out caption and the creation time. The bottom step has an icon, a result caption and
 * the status time, and a thin vertical line joins the two icons. Every child is placed at constant
 * offsets inside one RelativeLayout whose HeightRequest drives each vertical position, so
 * InitViews relies on the constructor setting that height first. After layout, the record's status
 * swaps the bottom icon and caption.
 */
using DaiLi.Config;
using DaiLi.Enum;
using DaiLi.Model;
using Xamarin.Forms;
namespace DaiLi.Pages.Withdrawal
{
    /// <summary>
    /// 提现进度详情页面
    /// </summary>
    public class WithdrawalProgressView : ContentView
    {
        /// <summary>
        /// The record supplying CreateTime, BankName, StatusTime and StatusEnum; its values are
        /// copied into labels once in InitViews, so later changes to it are not shown.
        /// </summary>
        WithdrawLogModel model;
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Horizontal gap between the 20-unit icon column and the text column, giving every label
        /// an x of 20 + 10 = 30.
        /// </summary>
        double margin = 10;
        public WithdrawalProgressView(WithdrawLogModel model)
        {
            this.model = model;

            relative.HeightRequest = 130;
            relative.WidthRequest = 200;
            Content = relative;
            InitViews();
        }

        void InitViews()
        {
            double circleW = 20;

            // Height is 130 - 2 * 20 - 30 = 60; placed at x = 10 and y = 20, the line runs from
            // the bottom of the top icon down to the top of the bottom icon at y = 80, centred
            // under both.
            Label line = new Label()
            {
                WidthRequest = 1,
                HeightRequest = relative.HeightRequest - 2 * circleW - 30,
                BackgroundColor = DefaultConfig.DorberelColor
            };
            relative.Children.Add(line, Constraint.Constant(circleW / 2), Constraint.Constant(circleW));

            Image small_1 = new Image()
            {
                HeightRequest = circleW,
                WidthRequest = circleW,
                Aspect = Aspect.AspectFill,
                Source = "tixian_ok"
            };
            relative.Children.Add(small_1, Constraint.Constant(0), Constraint.Constant(0));

            Image small_2 = new Image()
            {
                HeightRequest = circleW,
                WidthRequest = circleW,
                Aspect = Aspect.AspectFill,
                Source = "tixian_ok"
            };
            // y = 130 - 20 - 30 = 80, so this icon spans 80 to 100.
            relative.Children.Add(small_2, Constraint.Constant(0), Constraint.Constant(relative.HeightRequest - small_2.HeightRequest - 30));

            Label labTop_1 = new Label()
            {
                Text = "余额转出",
                TextColor = DefaultConfig.DorberelColor,
                HeightRequest = 30,
                WidthRequest = 100,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            relative.Children.Add(labTop_1, Constraint.Constant(circleW + margin), Constraint.Constant(0));

            Label label_1 = new Label()
            {
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Text = model.CreateTime,
                HeightRequest = 30,
                WidthRequest = 200,
                TextColor = Color.Silver,
                BackgroundColor = Color.Transparent
            };

            relative.Children.Add(label_1, Constraint.Constant(circleW + margin), Constraint.Constant(labTop_1.HeightRequest));



            Label labBottom_1 = new Label()
            {
                Text = "转入" + model.BankName + "成功",
                HeightRequest = 40,
                WidthRequest = 200,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.Red
            };
            // y = 130 - 40 + 10 - 30 = 70; with height 40 and vertically centred text, the
            // caption's middle sits at 90, level with the bottom icon's centre.
            relative.Children.Add(labBottom_1, Constraint.Constant(circleW + margin),
                                  Constraint.Constant(relative.HeightRequest - labBottom_1.HeightRequest + 10 - 30));

            Label label_2 = new Label()
            {
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Text = model.StatusTime,
                HeightRequest = 30,
                WidthRequest = 200,
                TextColor = Color.Silver,
                BackgroundColor = Color.Transparent
            };

            // y = 130 - 30 + 10 = 110, so this label spans 110 to 140.
            relative.Children.Add(label_2, Constraint.Constant(circleW + margin), 
                                  Constraint.Constant(relative.HeightRequest - label_2.HeightRequest + 10));


            // Any status other than Fail or Normal keeps the success icon and the bank-transfer
            // caption set above; Normal uses the failed icon with a gray pending caption.
            if (model.StatusEnum == WithdrawType.Fail)
            {
                small_2.Source = "tixian_failed";
                labBottom_1.Text = "提现失败或拒绝";
            }
            else if (model.StatusEnum == WithdrawType.Normal)
            {
                labBottom_1.TextColor = Color.Gray;
                small_2.Source = "tixian_failed";
                labBottom_1.Text = "处理中，还未转入";
            }
        }
    }
}

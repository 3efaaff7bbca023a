/*
 * Builds the middle panel of a withdrawal password popup: a white rounded card with a title, an
 * exit button, the withdrawal amount, two thin dividers and a PayInputView. The constructor stores
 * the amount, sizes a RelativeLayout to screen width and calls InitViews. InitViews places every
 * child at a constant position derived from fixed heights, then grows the layout to the card's
 * height. Tapping the exit button raises ExitEvent, and the input view is exposed as the public
 * inputPay field.
 */
using System;
using DaiLi.Config;
using Xamarin.Forms;
using Framework.Controls;

using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using DaiLi.Views;
using DaiLi.Views.Withdrawal;

namespace DaiLi.Pages.PopUpPage
{
    public class WithdrawalPayMiddleView: ContentView
    {


        /// <summary>
        /// Assigned in InitViews during construction, so it is set once the constructor returns.
        /// </summary>
        public PayInputView inputPay;
        /// <summary>
        /// relative
        /// </summary>
        private RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// margin
        /// </summary>
		private double margin = 10;

        /// <summary>
        /// Raised with this view as sender when the exit button is tapped. The null-conditional
        /// invoke does nothing when there is no subscriber.
        /// </summary>
        public EventHandler ExitEvent;

        /// <summary>
        /// Shown unformatted after a ¥ sign.
        /// </summary>
        private string showPrice = "";

        /// <summary>
        /// inputHeight
        /// </summary>
        private double inputHeight = 40;

        /// <summary>
        /// 初始化
        /// </summary>
        public WithdrawalPayMiddleView(string showPrice)
        {
            this.showPrice = showPrice;
            // Starting height only; InitViews replaces it with the card's computed height.
            this.relative.HeightRequest = 100;
            this.relative.WidthRequest = DefaultConfig.ScreenWidth;
            Content = relative;
            this.InitViews();
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        private void InitViews()
        {
            
            inputPay = new PayInputView(inputHeight);
            // Six times inputHeight plus 7: 40×6+7 = 247, so the card is 247+4×10 = 287 wide.
            var inputWith = inputHeight * (6) + 7;
            var middleView = new CustomButton
            {
                WidthRequest = inputWith + margin * 4,
                HeightRequest = 130,
                BackgroundColor = Color.White,
                BorderRadius = 10
            };
            // Centres the card, then shifts it right by half a margin. With a 375-wide screen:
            // (375−287)/2+5 = 49.
            var x = (DefaultConfig.ScreenWidth - middleView.WidthRequest) / 2 + margin / 2;
            relative.Children.Add(middleView, Constraint.Constant(x), Constraint.Constant(0), null, null);

            var lableTitle = new Label
            {
                Text = "请输入提现密码",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                HeightRequest = 45,
                WidthRequest = middleView.WidthRequest,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold
            };
            // The title shares the card's top-left corner and width, so it overlays the card's
            // first 45 units.
            relative.Children.Add(lableTitle, Constraint.Constant(x), Constraint.Constant(0), null, null);

            var btnExit = new CustomButton
            {
                Image = "pay_exit",
                BackgroundColor = Color.Transparent,
                HeightRequest = lableTitle.HeightRequest,
                WidthRequest = lableTitle.HeightRequest,
                Scale = 0.8
            };
            if (Device.RuntimePlatform == Device.Android)
            {
                // Android enlarges the icon to 1.2, while other platforms shrink it to 0.8.
                btnExit.Scale = 1.2;
            }
            // Sits at the card's top-left corner, over the title's left end.
            relative.Children.Add(btnExit, Constraint.Constant(x), Constraint.Constant(0), null, null);
            btnExit.Clicked += (sender, e) =>
            {
                ExitEvent?.Invoke(this, new EventArgs());
            };

            Label bg = new Label() { BackgroundColor = Color.Silver, WidthRequest = middleView.WidthRequest, HeightRequest = 0.5 };
            // At y = 45−0.5 = 44.5, this 0.5-high line ends flush with the title's bottom.
            relative.Children.Add(bg, Constraint.Constant(x), Constraint.Constant(lableTitle.HeightRequest - 0.5), null, null);
            var lableMoneyTitle = new Label
            {
                Text = "提现金额",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = middleView.WidthRequest,
                HeightRequest = 30,
            };
            relative.Children.Add(lableMoneyTitle, Constraint.Constant(x), Constraint.Constant(lableTitle.HeightRequest), null, null);

            var lableMoney = new Label
            {
                Text = "¥"+showPrice,
                FontSize = 30,
                HeightRequest = 50,
                WidthRequest = middleView.WidthRequest,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            // y = 45+30 = 75, just under the caption.
            relative.Children.Add(lableMoney, Constraint.Constant(x), Constraint.Constant(lableTitle.HeightRequest + lableMoneyTitle.HeightRequest), null, null);

            Label bg1 = new Label() { BackgroundColor = Color.Silver, WidthRequest = middleView.WidthRequest, HeightRequest = 0.5 };
            // y = 45+30+50−0.5 = 124.5, ending flush with the amount's bottom.
            relative.Children.Add(bg1, Constraint.Constant(x), Constraint.Constant(lableTitle.HeightRequest + lableMoneyTitle.HeightRequest + lableMoney.HeightRequest- 0.5), null, null);

            // Unlike the other children, this one is placed at x 0. Its y is 45+30+50+2×10 = 145.
            relative.Children.Add(inputPay, Constraint.Constant(0), Constraint.Constant(lableTitle.HeightRequest + lableMoneyTitle.HeightRequest + lableMoney.HeightRequest + margin * 2), null, null);

            // Totals 45+30+50+45+4×10 = 210, which is set after all children are placed.
            middleView.HeightRequest = lableTitle.HeightRequest + lableMoneyTitle.HeightRequest + lableMoney.HeightRequest + 45+ margin * 4;
            // Replaces the initial height of 100 so the popup's height matches the card.
            relative.HeightRequest = middleView.HeightRequest;
        }
    }
}

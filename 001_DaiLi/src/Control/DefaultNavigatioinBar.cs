/*
 * Builds a top navigation bar 44 units high plus a platform offset: 20 on iOS, 30 on iPhone X
 * devices, 0 on Android. The first constructor places left and right image slots around a centred
 * TitleLab, using CustomButton on iOS and tappable Images on Android. The second constructor
 * replaces the right slot with a white text label. Both constructors create the views, so
 * SetTitle, SetLeftBtn and SetRightBtn only fill them in and attach LeftButtonClick or
 * RightButtonClick. On platforms other than iOS and Android no slot views are created, and the
 * platform branches in the setters do nothing.
 */
using System;
using DaiLi.Config;
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Control
{
    public class DefaultNavigatioinBar : ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Top offset that moves every child below the iOS status bar; set in each constructor
        /// before the views are built from it.
        /// </summary>
        double iosTop = 0;
        CustomButton LeftBtn;
        CustomButton RightBtn;
        Image LeftImg;
        Image RightImg;

        double padding = 10;
        /// <summary>
        /// Side of each square button slot; YY centres it vertically in the 44-unit content area.
        /// </summary>
        double BWidth = 40;
        /// <summary>
        /// Overwritten in each constructor: btnWidth 40 gives (44 - 40) / 2 = 2, so on iOS the
        /// slots start at y 22; a width over 44 makes it negative.
        /// </summary>
        double YY = 2;

        public Label TitleLab;
        /// <summary>
        /// Senders differ: the iOS button passes its Command parameter, the Android image passes
        /// itself, and the text label passes the bar.
        /// </summary>
        public EventHandler RightButtonClick;
        public EventHandler LeftButtonClick;

        public DefaultNavigatioinBar(double btnWidth = 40)
        {


			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					iosTop = 20;
                    if (DefaultConfig.IsIphoneXDevice)
                    {
                        iosTop = 20 + 10;
                    }
					break;

				case Device.Android:
					iosTop = 0;
					break;
			} 

            this.HeightRequest = 44 + iosTop;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.Content = relative;

            // BWidth must be set before InitViews, which sizes and positions every slot from it.
            BWidth = btnWidth;
            YY = (44 - BWidth) / 2;

            InitViews();
        }

        void InitViews()
        {

            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn = new CustomButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                relative.Children.Add(LeftBtn, Constraint.Constant(padding), Constraint.Constant(YY + iosTop), null, null);

                RightBtn = new CustomButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                // Right slot ends one padding from the right edge: on a 375-wide screen with
                // BWidth 40 it starts at 375 - 10 - 40 = 325.
                relative.Children.Add(RightBtn, Constraint.Constant(this.WidthRequest - padding - BWidth), Constraint.Constant(YY + iosTop), null, null);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // Android uses a plain Image drawn at half scale inside the same BWidth frame, so
                // the icon appears half size, centred in its slot.
                LeftImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                relative.Children.Add(LeftImg, Constraint.Constant(padding), Constraint.Constant(YY + iosTop), null, null);

                RightImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                relative.Children.Add(RightImg, Constraint.Constant(this.WidthRequest - padding - BWidth), Constraint.Constant(YY + iosTop), null, null);
            }

            // Title fills the space between the slots with a padding gap on each side: width 375 -
            // 40 - 80 = 255 at x 60 for a 375-wide screen and BWidth 40.
            TitleLab = new Label()
            {
                WidthRequest = this.WidthRequest - 4 * padding - 2 * BWidth,
                HeightRequest = BWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            relative.Children.Add(TitleLab, Constraint.Constant(2 * padding + BWidth), Constraint.Constant(YY + iosTop), null, null);
        }

        public void SetTitle(string text)
        {
            TitleLab.Text = text;
        }

        public void SetLeftBtn(string imgSource)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn.Image = imgSource;
                // The Command's parameter is the button's CommandParameter, which this class does
                // not set, and LeftButtonClick receives it as sender.
                LeftBtn.Command = new Command((obj) =>
                {
                    LeftButtonClick?.Invoke(obj, new EventArgs());
                });
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                LeftImg.Source = imgSource;
                // A tap recognizer supplies the click, raising the event with the image as sender.
                TapGestureRecognizer tap = new TapGestureRecognizer();
                LeftImg.GestureRecognizers.Add(tap);
                tap.Tapped += (sender, e) =>
                    {
                        LeftButtonClick?.Invoke(LeftImg, new EventArgs());
                        
                    };
            }
        }

        public void SetRightBtn(string imgSource)
        {
            // A bar built with the text-title constructor has no right image slot, so the call is
            // ignored.
            if (rightLab != null) return;
            if(Device.RuntimePlatform == Device.iOS)
            {
                RightBtn.Image = imgSource;
                RightBtn.Command = new Command((obj) =>
                {
                    RightButtonClick?.Invoke(obj, new EventArgs());
                });
            }
            else if(Device.RuntimePlatform == Device.Android)
            {
                RightImg.Source = imgSource;
                TapGestureRecognizer tap = new TapGestureRecognizer();
                RightImg.GestureRecognizers.Add(tap);
                tap.Tapped += (sender, e) =>
                {
                    RightButtonClick?.Invoke(RightImg, new EventArgs());
                };
            }
        }


        string rightTitle = "";
        Label rightLab;
        /// <summary>
        /// Variant with a left image slot and a right text label instead of a right image; its
        /// platform offset code matches the first constructor.
        /// </summary>
        public DefaultNavigatioinBar(string rightTitle, double btnWidth = 40)
        {
            this.rightTitle = rightTitle;
            switch (Device.RuntimePlatform)
            {
				case Device.iOS:
					iosTop = 20;
                    if (DefaultConfig.IsIphoneXDevice)
                    {
                        iosTop = 20 + 10;
                    }
					break;

				case Device.Android:
					iosTop = 0;
					break;
            }

            this.HeightRequest = 44 + iosTop;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.Content = relative;

            BWidth = btnWidth;
            YY = (44 - BWidth) / 2;

            InitViewsTwo();
        }

        void InitViewsTwo()
        {

            if (Device.RuntimePlatform == Device.iOS)
            {
                LeftBtn = new CustomButton()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                };
                relative.Children.Add(LeftBtn, Constraint.Constant(padding), Constraint.Constant(YY + iosTop), null, null);

            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                LeftImg = new Image()
                {
                    WidthRequest = BWidth,
                    HeightRequest = BWidth,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    Scale = 0.5
                };
                relative.Children.Add(LeftImg, Constraint.Constant(padding), Constraint.Constant(YY + iosTop), null, null);
            }

            TitleLab = new Label()
            {
                WidthRequest = this.WidthRequest - 4 * padding - 2 * BWidth,
                HeightRequest = BWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            relative.Children.Add(TitleLab, Constraint.Constant(2 * padding + BWidth), Constraint.Constant(YY + iosTop), null, null);

            // Fixed 120-wide row ending two paddings from the right edge: x = 375 - 20 - 120 = 235
            // on a 375-wide screen.
            StackLayout RightLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = BWidth,
                WidthRequest = 120,
            };
            relative.Children.Add(RightLayout, Constraint.Constant(DefaultConfig.ScreenWidth - padding * 2 - RightLayout.WidthRequest), Constraint.Constant(YY + iosTop), null, null);

            // An empty expanding label takes the free space at the start, so rightLab sits at the
            // right end of the row.
            Label spaceLab1 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            RightLayout.Children.Add(spaceLab1);

            rightLab = new Label()
            {
                Text = rightTitle,
                HeightRequest = BWidth,
                FontSize = 14,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
            };
            RightLayout.Children.Add(rightLab);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            rightLab.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                RightButtonClick?.Invoke(this, new EventArgs());
            };
        }

    }
}

/*
 * Builds a card for one side of an identity check. At the top is a caption. Below it is a sample
 * image with two text lines to its right, each marked by a small colored square. Under that is a
 * wide background picture with a tappable image laid exactly over it. Everything is placed by
 * absolute constants on a RelativeLayout, and each offset is derived from the sizes of the views
 * above it. That is why InitViews must build the views in this order. A tap on the overlay image
 * raises UpEvent, and the caller is expected to react, for example by putting a new Source on the
 * public upImg.
 */
using System;
using DaiLi.Config;
using Framework.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Views
{
    public partial class AuthenticationView : ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Raised with this view as sender when the upper image is tapped. It stays null-safe if
        /// nobody subscribes.
        /// </summary>
        public EventHandler UpEvent;
        //认证选项类型
        public AuthenticationSelectedType type = AuthenticationSelectedType.None;
        //认证正面图片
        public Image upImg;
        double margin = 10;
        public AuthenticationView(AuthenticationViewModel model)
        {
            InitializeComponent();

            Content = relative;
            relative.WidthRequest = DefaultConfig.ScreenWidth - 40;
            // This aspect-ratio height is only provisional. The end of InitViews overwrites it
            // with the summed heights of the stacked rows.
            relative.HeightRequest = relative.WidthRequest * 310 / 344.0;
            InitViews(model);
        }

        private void InitViews(AuthenticationViewModel model)
        {

            Label lab = new Label()
            {
                Text = "示例",
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

            };
            lab.HeightRequest = 40;
            lab.WidthRequest = relative.WidthRequest;
            relative.Children.Add(lab, Constraint.Constant(0), Constraint.Constant(0), null, null);

            Image img = new Image();
            // With a screen width of 375, the card is 335 wide, so this image is 134 wide and
            // 134*5/7 ≈ 95.7 high.
            img.WidthRequest = relative.WidthRequest * 0.4;
            img.HeightRequest = img.WidthRequest * 5 / 7;
            img.Aspect = Aspect.Fill;
            img.Source = model.img;
            img.BackgroundColor = Color.FromRgb(242, 242, 242);
            relative.Children.Add(img, Constraint.Constant(0), Constraint.Constant(lab.HeightRequest), null, null);

            Label top1 = new Label();
            top1.WidthRequest = margin;
            top1.HeightRequest = margin;
            top1.BackgroundColor = DefaultConfig.DorberelColor;
            // The marker square sits one margin right of the image. It is nudged 2 units below the
            // text's top so it lines up with the first line of text.
            relative.Children.Add(top1, Constraint.Constant(img.WidthRequest + margin), Constraint.Constant(margin / 2 + lab.HeightRequest + 2), null, null);

            // Each text line gets half of the image height minus two margins. The width is what
            // remains after the image and three margins. Worked example: (95.7-20)/2 ≈ 37.9 high
            // and 335-134-30 = 171 wide.
            double ch = (img.HeightRequest - margin * 2) / 2;
            double rw = relative.WidthRequest - img.WidthRequest - margin * 3;



            Label con1 = new Label()
            {
                HeightRequest = ch,
                WidthRequest = rw,
                Text = model.content1,
                TextColor = Color.Silver,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 13
            };
            // The text starts three margins right of the image. That leaves a one-margin gap after
            // the marker square.
            relative.Children.Add(con1, Constraint.Constant(img.WidthRequest + 3 * margin), Constraint.Constant(margin / 2 + lab.HeightRequest), null, null);

            Label top2 = new Label();
            top2.WidthRequest = margin;
            top2.HeightRequest = margin;
            top2.BackgroundColor = DefaultConfig.DorberelColor;
            // The second marker and text line start exactly one text-line height below the first
            // ones.
            relative.Children.Add(top2, Constraint.Constant(img.WidthRequest + margin), Constraint.Constant(margin / 2 + lab.HeightRequest + con1.HeightRequest + 2), null, null);

            Label con2 = new Label()
            {
                HeightRequest = ch,
                WidthRequest = rw,
                Text = model.content2,
                TextColor = Color.Silver,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 13
            };
            relative.Children.Add(con2, Constraint.Constant(img.WidthRequest + margin * 3), Constraint.Constant(margin / 2 + lab.HeightRequest + con1.HeightRequest), null, null);


            Image back1 = new Image()
            {
                Source = "sfz_bg"
            };
            back1.WidthRequest = relative.WidthRequest;
            // The background keeps a 693:326 ratio of the card width, so it is about 157.6 high at
            // width 335.
            back1.HeightRequest = relative.WidthRequest * 326 / 693.0;
            back1.Aspect = Aspect.Fill;
            relative.Children.Add(back1, Constraint.Constant(0), Constraint.Constant(lab.HeightRequest + img.HeightRequest + margin), null, null);


            upImg = new Image()
            {
                Source = model.imgUp
            };
            upImg.WidthRequest = relative.WidthRequest;
            upImg.HeightRequest = relative.WidthRequest * 326 / 693.0;
            upImg.Aspect = Aspect.Fill;
            upImg.BackgroundColor = Color.Transparent;
            // This image gets the same frame as back1 and is added after it. It is therefore drawn
            // on top and covers the background when a Source is set.
            relative.Children.Add(upImg, Constraint.Constant(0), Constraint.Constant(lab.HeightRequest + img.HeightRequest + margin), null, null);

            var tap = new TapGestureRecognizer();
            upImg.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                UpEvent?.Invoke(this, new EventArgs());
            };
            // The final height is the caption plus the sample image plus one margin plus the lower
            // picture. Worked example: 40+95.7+10+157.6 ≈ 303.3.
            relative.HeightRequest = lab.HeightRequest + img.HeightRequest + margin + upImg.HeightRequest;
        }


    }
}

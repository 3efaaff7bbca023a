/*
 * Builds a search bar: a grey strip holding a darker box with a search icon, a CustomEntry and a
 * clear icon, all placed by fixed offsets from margin and the requested height. Tapping the clear
 * icon empties the entry's text. The keyboard return key is shown as Search, and finishing entry
 * raises SearchEvent with this view as sender, leaving callers to read input.Text.
 */
using System;
using DaiLi.Config;
using Framework.Controls;
using DaiLi.Views;
using Xamarin.Forms;
namespace DaiLi.Control
{
    public class DefaultSearchView : ContentView
    {
        public CustomEntry input;
        RelativeLayout relative = new RelativeLayout();
        double margin = 10;
        Image clear;
        public EventHandler ClearEvent;
        public EventHandler SearchEvent;
        public DefaultSearchView(string placehold, double height = 50)
        {
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.HeightRequest = height;
            this.BackgroundColor = Color.FromRgb(242, 242, 242);
            this.Content = relative;
            InitViews(placehold);
            InitMethod();
        }

        void InitViews(string placehold)
        {
            // Leaves margin / 2 above and below the inner box: height 50 gives a 40-high box at y
            // 5.
            double whiteHeight = HeightRequest - margin;
            double imgWidth = 20;
            ContentView whiteView = new ContentView()
            {
                BackgroundColor = Color.FromRgb(229, 229, 229),
                WidthRequest = DefaultConfig.ScreenWidth - margin * 4,
                HeightRequest = whiteHeight

            };
            // With a 375-wide screen the box spans x 20 to 355.
            relative.Children.Add(whiteView, Constraint.Constant(margin * 2), Constraint.Constant(margin / 2), null, null);

            Image searchImg = new Image()
            {
                HeightRequest = imgWidth,
                WidthRequest = imgWidth,
                BackgroundColor = Color.Transparent,
                Source = "search_search",
                Aspect = Aspect.AspectFill
            };
            // Icon is centred vertically: (50 - 20) / 2 = 15 for the default height.
            relative.Children.Add(searchImg, Constraint.Constant(margin * 3), Constraint.Constant((this.HeightRequest - searchImg.HeightRequest) / 2), null, null);


            // Entry starts after the icon at x 60 and is 375 - 80 = 295 wide on a 375-wide screen.
            input = new CustomEntry()
            {
                Placeholder = placehold,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Gray,
                WidthRequest = DefaultConfig.ScreenWidth - (margin * 2 + imgWidth) * 2,
                HeightRequest = this.HeightRequest - margin,
                FontSize = 14
            };

            relative.Children.Add(input, Constraint.Constant(4 * margin + imgWidth), Constraint.Constant((this.HeightRequest - input.HeightRequest) / 2), null, null);

            clear = new Image()
            {
                HeightRequest = imgWidth,
                WidthRequest = imgWidth,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFill,
                Source = "search_clear"
            };
            // The clear icon's y reuses the search icon's height, which gives the same result
            // because both icons are imgWidth square.
            relative.Children.Add(clear, Constraint.Constant(this.WidthRequest - margin * 3 - clear.WidthRequest), Constraint.Constant((this.HeightRequest - searchImg.HeightRequest) / 2), null, null);
        }

        void InitMethod()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            clear.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
                {
                    // Only empties the text; no search event follows.
                    input.Text = "";
                };

            input.ReturnType = DaiLi.Views.ReturnType.Search;

            input.Completed += (sender, e) =>
            {
                SearchEvent?.Invoke(this, new EventArgs());
            };
        }


    }
}

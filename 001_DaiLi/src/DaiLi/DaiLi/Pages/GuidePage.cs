/*
 * Shows one full-screen guide slide, with the image as the page background and a page indicator
 * near the bottom. On the last slide it adds a button that replaces the root page with a
 * navigation page around FirstPage. All positions are constant constraints computed once from the
 * requested sizes, so they do not follow later size changes.
 */
using Xamarin.Forms;

using DaiLi.Manager;
using DaiLi.Model;
using Framework.Extensions;
using Framework.Services;
using Framework.Utils;
using DaiLi.Utils;
using DaiLi.Pages;
using DaiLi.Views;

namespace DaiLi
{
    public class GuidePage : ContentPage
    {
        RelativeLayout relative = new RelativeLayout();

        GuidePageView view;
        /// <summary>
        /// Total slide count; SetCurrentPage compares the index against it to detect the last
        /// slide.
        /// </summary>
        int max = 0;


        public GuidePage(int count, string imgstring)
        {

            NavigationPage.SetHasNavigationBar(this,false);

            var display = Xamarin.Forms.DependencyService.Get<Framework.Services.IDisplayService>();
            var width = display.WidthRequestInInches(display.ScreenWidthInches());
            var height = display.HeightRequestInInches(display.ScreenHeightInches());

            this.WidthRequest = width;
            this.HeightRequest = height;
            this.BackgroundImage = imgstring;
            this.Content = relative;

            max = count;

            view = new GuidePageView(count);

            // Centres the indicator horizontally and puts its bottom 40 units above the page
            // bottom, using the indicator's requested size as it stands right after construction.
            var viewx =  (this.WidthRequest - view.WidthRequest) / 2.0;
            var viewy = this.HeightRequest - view.HeightRequest - 40;
            relative.Children.Add(view, Constraint.Constant(viewx),Constraint.Constant(viewy));

        }

        public void SetCurrentPage(int page) {
            view.SetCurrentPage(page);
            // A zero-based index equals count minus one only on the last slide. Example: width 360
            // gives a 240 by 40.8 button with BorderRadius (int)40.8 / 2 = 20, placed at x 60 with
            // its top at half the page height.
            if (max == page + 1) {
                var btnW = this.WidthRequest * (2.0 / 3);
                var btnH = btnW * 0.17;
                var btn = new Framework.Controls.CustomButton
                {
                    WidthRequest = btnW,
                    HeightRequest = btnH
                };
                btn.BorderRadius = (int)btnH / 2;
                btn.Opacity = 0.6;
                btn.BackgroundColor = Color.Black;
                btn.Text = "开启生活";
                btn.TextColor = Color.White;
                var btnx = (this.WidthRequest - btn.WidthRequest) / 2.0;
                var btny = this.HeightRequest / 2.0;
                relative.Children.Add(btn, Constraint.Constant(btnx), Constraint.Constant(btny));
                btn.Clicked += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var na = new NavigationPage(new FirstPage());
                        na.BarTextColor = Color.White;
                        Xamarin.Forms.Application.Current.MainPage = na;
                    });
                };
            }
        }
    }
}

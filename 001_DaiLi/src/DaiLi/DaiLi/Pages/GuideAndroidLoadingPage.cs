/*
 * Builds a full-screen swipe carousel without a navigation bar from three guide image names. Each
 * page is given the total count and its index in order, so its indicator shows the right position
 * and only the last page adds the button that leaves the guide.
 */
using System;
using System.Collections.Generic;
using Framework.Services;
using Xamarin.Forms;

namespace DaiLi
{
    public class GuideAndroidLoadingPage : CarouselPage
    {
        public GuideAndroidLoadingPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var display = Xamarin.Forms.DependencyService.Get<Framework.Services.IDisplayService>();
            var width = display.WidthRequestInInches(display.ScreenWidthInches());
            var height = display.HeightRequestInInches(display.ScreenHeightInches());

            this.WidthRequest = width;
            this.HeightRequest = height;
            var paths = new List<string>();
            paths.Add("guide_0");
            paths.Add("guide_1");
            paths.Add("guide_2");

            for (var i = 0; i < paths.Count; i++)
            {
                var page = new GuidePage(paths.Count, paths[i]);
                page.SetCurrentPage(i);
                this.Children.Add(page);
            }
        }
    }
}

/*
 * Shows a grey page with a black custom title bar, whose left button pops this page off the
 * navigation stack, and a square no-network image sized from the screen width.
 */
using DaiLi.Config;
using DaiLi.Control;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DaiLi.Utils;
using DaiLi.Model;

using DaiLi.Extensions;

using DaiLi.Views;

namespace DaiLi.Pages
{
    public partial class NoNetworkPage : ContentPage
    {
        readonly DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public NoNetworkPage()
        {
            InitializeComponent();
            // The built-in navigation bar is hidden so only topBar, placed in grid row 0, is
            // shown.
            NavigationPage.SetHasNavigationBar(this, false);

            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            InitViews();
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("当前无网络");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (sender, e) =>
             {
                 Navigation.PopAsync();
             };

            // The image side grows with the screen width: a 360-wide screen gives 360 / 3 + 40 =
            // 160.
            var width = DefaultConfig.ScreenWidth / 3 + 40;
            Image hadImage = new Image()
            {
                Source = "no_network",
                WidthRequest = width,
                HeightRequest = width,
                Aspect = Aspect.AspectFit
            };
            imgStack.Children.Add(hadImage);
        }


    }
}

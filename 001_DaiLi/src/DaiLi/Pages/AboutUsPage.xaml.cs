/*
 * Shows a static page: it hides the platform navigation bar, tints the root grid light grey and
 * places a custom top bar with a title and a back button in the first cell of top_Grid.
 */
using DaiLi.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages
{
    public partial class AboutUsPage : ContentPage
    {
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        public AboutUsPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            InitViews();
        }

        private void InitViews()
        {
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("关于我们");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			// This later assignment replaces the black set above, so the grey grid shows through
			// the bar.
			topBar.BackgroundColor = Color.Transparent;
			topBar.LeftButtonClick += (sender, e) =>
			{
				Navigation.PopAsync();
			};
            top_Grid.Children.Add(topBar, 0, 0);
        }
    }
}

/*
 * Shows the notification page: a black top bar with a back button that pops the page, and the
 * no_message image in imgStack.
 */
using DaiLi.Config;
using DaiLi.Control;
using Xamarin.Forms;

namespace DaiLi.Pages {
	public partial class NoticePage : ContentPage {
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		public NoticePage() {
			this.InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
			this.InitViews();
		}
		void InitViews() {
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("通知");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);
			topBar.LeftButtonClick += (sender, e) => {
				Navigation.PopAsync();
			};
			// The image is square, a third of the screen width plus 40, so a width of 375 gives
			// 165.
			double s = DefaultConfig.ScreenWidth / 3 + 40;
			var img = new Image() { Source = "no_message", WidthRequest = s, HeightRequest = s, Aspect = Aspect.AspectFill };
			imgStack.Children.Add(img);
		}
	}
}

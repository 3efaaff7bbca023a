/*
 * Builds a login screen whose only code-made part is a black top bar titled 登录 in white, placed in
 * the first cell of rootGrid; both bar buttons only write debug output.
 */
using DaiLi.Config;
using DaiLi.Control;
using System.Diagnostics;
using Xamarin.Forms;

namespace DaiLi.Pages
{
	public partial class LoginPage : ContentPage
	{
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		public LoginPage()
		{
			InitializeComponent();
			// Hides the platform navigation bar so the custom top bar stands in its place.
			NavigationPage.SetHasNavigationBar(this, false);
			InitViews();
		}
		void InitViews()
		{
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("登录");
			topBar.SetLeftBtn("icon");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);
			topBar.RightButtonClick += (sender, e) =>
			{
				Debug.WriteLine("right");
			}; 
			topBar.LeftButtonClick += (sender, e) =>
			{
				Debug.WriteLine("left");
			};
		}
	}
}

/*
 * Horizontal scroller of full-screen guide images, one per screen width, with a semi-transparent
 * button on the third page. The button replaces the application's MainPage with a NavigationPage
 * around FirstPage. Screen size comes from IDisplayService through DependencyService. CurrentPage
 * only forwards a page index to the pageAction callback; this class does not work out the page
 * itself.
 */
using System;
using Xamarin.Forms;
using Framework.Services;
using DaiLi.Pages;
using System.Collections.Generic;
using Framework.Controls;

namespace DaiLi.Views
{
	public class GuideScrollView: ScrollView
	{
		RelativeLayout relative = new RelativeLayout();

		List<string> imgs = new List<string>();

		public Action<int> pageAction;

		public GuideScrollView (List<string> imgs)
		{
			this.imgs = imgs;
			IDisplayService dis = DependencyService.Get<IDisplayService>();
			double width = dis.WidthRequestInInches (dis.ScreenWidthInches ());
			double height = dis.HeightRequestInInches (dis.ScreenHeightInches ());
			HeightRequest = height;
			WidthRequest = width;
			Orientation = ScrollOrientation.Horizontal;
			Content = relative;
			// The content width is the screen width times the image count, giving each image one
			// screen-wide page.
			relative.WidthRequest = width * imgs.Count;
			relative.HeightRequest = HeightRequest;
			InitViews ();


		}

		protected override void LayoutChildren (double x, double y, double width, double height)
		{
			base.LayoutChildren (x, y, width, height);
			System.Diagnostics.Debug.WriteLine ("contentsize = " + ContentSize.Width);
		}
		private void InitViews()
		{
			for (int i = 0; i < imgs.Count; i++) {
				Image img = new Image(){
					Source = imgs[i],
					WidthRequest = WidthRequest,
					HeightRequest = HeightRequest,
					Aspect = Aspect.AspectFill
				};
				// Image i starts at x = i * WidthRequest.
				relative.Children.Add (img, Constraint.Constant (i * WidthRequest), Constraint.Constant (0));
			}
			// The button is two thirds of the screen width, and its height is 17% of that. For a
			// 375 width that is 250 by 42.5, with a corner radius of (int)42.5 / 2 = 21.
			double ww = WidthRequest * 2 / 3;
			double hh = ww * 0.17;
			CustomButton cus = new CustomButton () {
				WidthRequest = ww,
				HeightRequest = hh,
			};
			cus.BorderRadius = (int)hh / 2;
			cus.Opacity = 0.6;
			cus.BackgroundColor = Color.Black;
			cus.Text = "开启生活";
			cus.TextColor = Color.White;

			// 2 * WidthRequest reaches the third page (index 2), and the added term centres the
			// button within it. Its top sits at half the screen height.
			double wwl = WidthRequest * 2 + (WidthRequest - cus.WidthRequest) / 2;
			double l = HeightRequest / 2;
			relative.Children.Add (cus, Constraint.Constant (wwl), Constraint.Constant (l));
			cus.Clicked += (sender, e) => {
				// The MainPage swap is posted to the main thread.
				Device.BeginInvokeOnMainThread (() => {
					NavigationPage firstpage = new NavigationPage (new FirstPage ());
					firstpage.BarTextColor = Color.White;
					Application.Current.MainPage = firstpage;
				});
			};
		}

		public void CurrentPage(int page)
		{
			if (pageAction != null)
				pageAction (page);
		}
	}
}

/*
 * Page indicator made of small square buttons in a row. The first is highlighted at start, and
 * SetCurrentPage moves the highlight by recolouring the previous and the new button.
 */
using Xamarin.Forms;
using Framework.Controls;
using System.Collections.Generic;

namespace DaiLi.Views
{
	public class GuidePageView: ContentView
	{
		List<CustomButton> list = new List<CustomButton> ();

		RelativeLayout relative = new RelativeLayout();

		Color selectColor = Color.FromHex("b39d78");
		Color unSelectColor = Color.White;

		double width = 5,marginMiddle = 10;

		CustomButton tmpBtn = null;
		public GuidePageView (int count)
		{
			BackgroundColor = Color.Transparent;
			// Total width is count dots of 5 plus gaps of 10 between them. For count 3 that is 15
			// * 3 - 10 = 35.
			WidthRequest = (width + marginMiddle) * count - marginMiddle;
			HeightRequest = width;
			Content = relative;
			InitViews(count);
		}
		private void InitViews(int count)
		{
			for (int i = 0; i < count; i++) {
				CustomButton cus = new CustomButton ();
				cus.BackgroundColor = unSelectColor;
				// (int)width / 2 is integer division: 5 / 2 gives a radius of 2.
				cus.BorderRadius = (int)width/2;
				cus.WidthRequest = width;
				cus.HeightRequest = width;
				if (i == 0) {
					tmpBtn = cus;
					tmpBtn.BackgroundColor = selectColor;
				}
				list.Add (cus);
				relative.Children.Add (cus, Constraint.Constant (i * (width + marginMiddle)), Constraint.Constant (0));
			}
		}

		public void SetCurrentPage(int page)
		{
			// page indexes list, so it must lie between 0 and count - 1; otherwise the List
			// indexer throws ArgumentOutOfRangeException.
			tmpBtn.BackgroundColor = unSelectColor;
			CustomButton btn = list [page];
			btn.BackgroundColor = selectColor;
			tmpBtn = btn;
		}
	}
}

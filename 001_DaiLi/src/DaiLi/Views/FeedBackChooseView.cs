/*
 * Draws a transparent, outlined box holding a placeholder label and a down-arrow image, and raises
 * TapEvent when the box is tapped. The tap is wired per platform. On iOS a TapGestureRecognizer is
 * attached to the layout. Elsewhere an enabled transparent CustomButton is laid over all children
 * and its Clicked event raises TapEvent. labType is public so a caller can replace the placeholder
 * after a choice is made. Width and height are set before InitViews because every child sizes from
 * them.
 */
using System;
using Xamarin.Forms;
using Framework.Controls;
using DaiLi.Model;

namespace DaiLi.Views
{
	public class FeedBackChooseView: ContentView
	{
		private RelativeLayout relative = new RelativeLayout();
		public Label labType;
		public EventHandler TapEvent;
		public FeedBackChooseView (double width,double height)
		{
			WidthRequest = width;
			HeightRequest = height;
			BackgroundColor = Color.Transparent;
			Content = relative;
			InitViews ();
		}
		private void InitViews()
		{
			// This button only draws the 0.5 black border. It is disabled so it does not take taps
			// itself.
			CustomButton custto = new CustomButton () {
				WidthRequest = WidthRequest,
				HeightRequest = HeightRequest,
				BackgroundColor = Color.Transparent,
				BorderWidth = 0.5,
				BorderColor = Color.Black,
				IsEnabled = false,
			};
			relative.Children.Add (custto, Constraint.Constant (0), Constraint.Constant (0));
			labType = new Label (){
				Text = "请选择意见反馈类型",
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				BackgroundColor = Color.Transparent,
				HeightRequest = HeightRequest,
				WidthRequest = WidthRequest,
				FontSize = 14,
				TextColor = Color.Silver,
			};
			relative.Children.Add (labType, Constraint.Constant (10), Constraint.Constant (0));
			Image down = new Image() {
				Source = "feedback_down",
				Aspect = Aspect.AspectFit,
				WidthRequest = 25,
				HeightRequest = 16,
				Scale = 0.5,
			};
			// The arrow is 10 from the right edge and vertically centred at (height - 16) / 2.
			// Scale 0.5 halves how large it is drawn.
			relative.Children.Add (down, Constraint.Constant (WidthRequest - down.WidthRequest-10), Constraint.Constant ((HeightRequest - down.HeightRequest)/2));
			if (Device.RuntimePlatform == Device.iOS) {
				TapGestureRecognizer tgr = new TapGestureRecognizer ();
				relative.GestureRecognizers.Add (tgr);

				tgr.Tapped += (sender, e) => {
					if (TapEvent != null)
						TapEvent (this, new EventArgs ());
				};
			} else {
				// Added after all other children so it lies on top and receives the click.
				CustomButton custtTow = new CustomButton () {
					WidthRequest = WidthRequest,
					HeightRequest = HeightRequest,
					BackgroundColor = Color.Transparent,
				};
				relative.Children.Add (custtTow, Constraint.Constant (0), Constraint.Constant (0));
				custtTow.Clicked += (sender, e) => {
					if (TapEvent != null)
						TapEvent (this, new EventArgs ());
				};
			}

		}
	}
}

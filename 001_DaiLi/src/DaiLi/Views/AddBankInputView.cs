/*
 * Builds one white form row of fixed height: a caption label on the left, then, depending on
 * BankInputType, either a text entry, a bank picker with an arrow image, or two pickers side by
 * side. Every child is placed in a RelativeLayout with constant positions worked out from
 * DefaultConfig.ScreenWidth, the 90-wide caption and the margin of 10. The chosen controls are
 * public, so callers can fill picker items, read input and set BankLab text. SetEnabled switches
 * whichever of those controls exist.
 */
using System;
using DaiLi.Model;
using Xamarin.Forms;
using DaiLi.Config;
using Framework.Controls;

namespace DaiLi.Views
{
	public class AddBankInputView : ContentView
	{
		private RelativeLayout relative = new RelativeLayout();
		private Label lab;
		private double margin = 10;

		private double FSize = 15;

		public CustomEntry input;

		public Label BankLab;

		public Picker picker;

		public EventHandler ChooseEvent;

		public Picker SPick,pickTwo;

		public AddBankInputView(string text,string placehold,BankInputType type,double height = 40)
		{
			// On Android the caller's height is replaced by 45, whatever was passed.
			if (Device.RuntimePlatform == Device.Android)
				height = 45;
			relative.WidthRequest = DefaultConfig.ScreenWidth;
			relative.HeightRequest = height;
			// HeightRequest must be set before InitViews, because every child copies it or derives
			// its size from it. For example, picker height is HeightRequest - margin, which is 30
			// for the default 40.
			this.HeightRequest = height;
			Content = relative;
			BackgroundColor = Color.White;
			InitViews (text,placehold,type);
		}

		public void SetEnabled(bool IsEnable)
		{
			if (input != null)
				input.IsEnabled = IsEnable;
			if (SPick != null)
				SPick.IsEnabled = IsEnable;
			if (picker != null)
				picker.IsEnabled = IsEnable;
			if (pickTwo != null)
				pickTwo.IsEnabled = IsEnable;
		}
		private void InitViews(string text ,string placehold,BankInputType type)
		{
			lab = new Label () {
				Text = text,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				TextColor = Color.Black,
				HeightRequest = HeightRequest,
				WidthRequest = 90,
				FontSize = FSize,
			};
			// The caption sits at x = 20 and fills the full row height.
			relative.Children.Add (lab, Constraint.Constant (margin*2), Constraint.Constant (0));

			switch (type) {
			case BankInputType.Default:
				DefaultInput (placehold);
				break;
			case BankInputType.ChooseBank:
				ChooseInput ();
				break;
			case BankInputType.Are:
				ChooseAre ();
				break;
			// Any other type leaves only the caption and the separator line.
			default:
				break;
			}
			// A 0.5-high silver line across the top of the row. It is added last, so it is drawn
			// over the other children at y = 0.
			ContentView cons = new ContentView () {
				BackgroundColor = Color.Silver,
				HeightRequest = 0.5,
				WidthRequest = DefaultConfig.ScreenWidth,
			};
			relative.Children.Add (cons, Constraint.Constant (0), Constraint.Constant (0));
		}

		private void DefaultInput(string placehold)
		{
			input = new CustomEntry () {
				Placeholder = placehold,
				TextColor = Color.Silver,
				WidthRequest = DefaultConfig.ScreenWidth - lab.WidthRequest-5*margin,
				HeightRequest = HeightRequest,
				FontSize = FSize,
			};
			relative.Children.Add (input, Constraint.Constant (lab.WidthRequest+3*margin), Constraint.Constant (0));

		}
		//设置银行名称
		public void SetBankLabText(string text)
		{
			// Does nothing unless the row was built as ChooseBank, because only then is BankLab
			// created.
			if (BankLab != null)
				BankLab.Text = text;
		}

		private void ChooseInput()
		{
			Image img = new Image () {
				HeightRequest = HeightRequest / 3,
				WidthRequest = HeightRequest / 3,
				Source = "back_light",
				Aspect = Aspect.AspectFit,
			};
			// The arrow is a square one third of the row height (about 13.3 for 40). It is
			// vertically centred and its right edge sits 20 from the screen edge.
			relative.Children.Add (img, Constraint.Constant (DefaultConfig.ScreenWidth-img.WidthRequest- margin*2), Constraint.Constant ((HeightRequest - img.HeightRequest)/2));
			BankLab = new Label () {
				WidthRequest = DefaultConfig.ScreenWidth - lab.WidthRequest-6*margin-img.WidthRequest,
				HeightRequest = HeightRequest,
				TextColor = DefaultConfig.DorberelColor,
				HorizontalTextAlignment =TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FSize,
			};
			picker = new Picker () {
				Title = "选择银行卡",
				TextColor = Color.Black,
				WidthRequest = DefaultConfig.ScreenWidth - lab.WidthRequest-6*margin-img.WidthRequest,
				HeightRequest = HeightRequest-margin,
			};
			// On Android the picker takes the full row height instead of height - 10.
			if (Device.RuntimePlatform == Device.Android)
				picker.HeightRequest = HeightRequest;
			// Solving x gives 120, so the picker runs from the caption's right to 30 before the
			// screen edge minus the arrow width. Vertically it is offset by (40 - 30) / 2 = 5.
			relative.Children.Add (picker, Constraint.Constant (DefaultConfig.ScreenWidth - img.WidthRequest-margin*3-BankLab.WidthRequest), Constraint.Constant ((HeightRequest - picker.HeightRequest)/2));
			TapGestureRecognizer tap = new TapGestureRecognizer ();
			BankLab.GestureRecognizers.Add (tap);

			// The tap raises ChooseEvent with this view as sender and empty EventArgs.
			tap.Tapped += (sender, e) => {
				if (ChooseEvent != null)
					ChooseEvent (this, new EventArgs ());
			};
		}

		private void ChooseAre()
		{
			// Each picker gets half of ScreenWidth - 150. For example, on a 375 screen each is
			// 112.5 wide.
			double wwh = (DefaultConfig.ScreenWidth - lab.WidthRequest-6*margin) / 2;
			SPick = new Picker () {
				Title = "选择省",
				TextColor = Color.Black,
				WidthRequest = wwh,
				HeightRequest =HeightRequest- margin,
			};
			if (Device.RuntimePlatform == Device.Android)
				SPick.HeightRequest = HeightRequest;
			relative.Children.Add (SPick, Constraint.Constant (lab.WidthRequest + margin * 3), Constraint.Constant ((HeightRequest - SPick.HeightRequest)/2));

			pickTwo = new Picker () {
				Title = "选择市",
				TextColor = Color.Black,
				WidthRequest = wwh,
				HeightRequest = HeightRequest- margin,
			};
			if (Device.RuntimePlatform == Device.Android)
				pickTwo.HeightRequest = HeightRequest;
			// The second picker starts 10 after the first, at 130 + wwh. Its right edge lands at
			// ScreenWidth - 20.
			relative.Children.Add (pickTwo, Constraint.Constant (lab.WidthRequest + margin * 4+SPick.WidthRequest), Constraint.Constant ((HeightRequest - pickTwo.HeightRequest)/2));
		}
	}

}

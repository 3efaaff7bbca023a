/*
 * Profile header bar showing a round head image, one to four star icons by UserLevel, the user
 * name, an arrow image and an authentication status image. The constructor sets size and colour,
 * then defers building content and wiring events to the main thread. Until that runs, head and
 * authenStatus are null. The head image and authentication state come from DefaultConfig.UserInfo,
 * while name and level come from the model passed in. InitEvent must run after InitViews because
 * it attaches the tap to authenStatus.
 */
using System;
using Xamarin.Forms;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Model;
using DaiLi.Enum;
using DaiLi.Pages;

namespace DaiLi.Views
{
	public class MyTopView : ContentView
	{
		private RelativeLayout relative = new RelativeLayout();

		private double margin = 20;

		public ImageCircle head;

		public EventHandler AuthenEvent;

		private Image authenStatus;

		public MyTopView(UserInfoModel model,double height = 100)
		{
			WidthRequest = DefaultConfig.ScreenWidth;
			HeightRequest = height;
			BackgroundColor = Color.Black;
			// InitViews reads HeightRequest and WidthRequest, which are already set above when
			// this posted action runs.
			Device.BeginInvokeOnMainThread (() => {
				Content = relative;
				InitViews (model);
				InitEvent ();
			});
		}

		public void UpDateAuthonStatus()
		{
			// Chooses the image from the current DefaultConfig.UserInfo. Any exception is
			// swallowed, leaving the image unchanged.
			try {
				if (authenStatus != null) {
					if (DefaultConfig.UserInfo.IsAuthenticate)
						authenStatus.Source = "authened";
					else
						authenStatus.Source = "authen_un";
				}
			} catch (Exception) {
				
			}
		}
		/// <summary>
		/// 初始化事件
		/// </summary>
		private void InitEvent()
		{
			// If the user is already authenticated at build time, no tap handler is added. A later
			// UpDateAuthonStatus does not add one either.
			if (DefaultConfig.UserInfo.IsAuthenticate)
				return;
			TapGestureRecognizer tap = new TapGestureRecognizer();
			authenStatus.GestureRecognizers.Add (tap);

			tap.Tapped += (sender, e) => {
				if (AuthenEvent != null)
					AuthenEvent (this, new EventArgs ());
			};
		}

		private void InitViews(UserInfoModel model)
		{
			// The head diameter is height minus twice the margin: 60 for the default 100. It is
			// placed at (40, 20), leaving 20 above and below.
			double wxn = HeightRequest - margin * 2;
			head = new ImageCircle () {
				BorderColor = DefaultConfig.DorberelColor,
				HeightRequest = wxn,
				WidthRequest = wxn,
				Source = DefaultConfig.UserInfo.HeadImage,
				CornerRadius = (int)wxn,
				Aspect = Aspect.AspectFill,
			};
			relative.Children.Add (head, Constraint.Constant (margin * 2), Constraint.Constant (margin));
			// One third of the head size: 20 for the default height. This is used for both star
			// size and label height.
			double lheight = head.HeightRequest / 3;
			// Levels not listed keep a single star.
			int count = 1;
			switch (model.UserLevel) {
			case UserLevel.Normal:
					count = 1;
				break;
			case UserLevel.Vip:
					count = 2;
				break;
			case UserLevel.Area:
					count = 3;
				break;
			case UserLevel.Director:
			case UserLevel.BonusDirector:
				count = 4;
				break;
			default :
				break;
			}
			// Stars and name start 20 to the right of the head: 20 * 3 + 60 = 120.
			double startX = margin*3+ head.WidthRequest;
			AddStar (count, lheight, startX);

			Label lab = new Label () {
				WidthRequest = 120,
				HeightRequest = lheight,
				BackgroundColor = Color.Transparent,
				Text = model.UserName,
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 14,
			};
			// Stars sit at y = 20 + 10 = 30, and the name one row lower at y = 50.
			relative.Children.Add (lab, Constraint.Constant (startX), Constraint.Constant(margin + lheight/2+lheight));
			Image zhuanxiang = new Image(){
				WidthRequest = 15,
				HeightRequest = 15,
				BackgroundColor = Color.Transparent,
				Source = "back_light",
				Aspect =  Aspect.AspectFit,
			};
			// The 15-pixel arrow is vertically centred, 20 from the right edge.
			relative.Children.Add (zhuanxiang, Constraint.Constant (WidthRequest - zhuanxiang.WidthRequest - margin),Constraint.Constant((HeightRequest - zhuanxiang.HeightRequest)/2));
			double wdth = (WidthRequest - startX - lab.WidthRequest)/2;
			authenStatus = new Image () {
				WidthRequest = 90 / 1.1,
				HeightRequest = 20,
				BackgroundColor = Color.Transparent,
				Aspect = Aspect.AspectFit,
			};
			if (DefaultConfig.UserInfo.IsAuthenticate)
				authenStatus.Source = "authened";
			else
				authenStatus.Source = "authen_un";
			// The status image is about 81.8 wide. Its right edge is at WidthRequest - 45, 10 left
			// of the arrow, and it is vertically centred.
			relative.Children.Add (authenStatus, Constraint.Constant (WidthRequest - zhuanxiang.WidthRequest - margin * 1.5 - authenStatus.WidthRequest), Constraint.Constant ((HeightRequest - authenStatus .HeightRequest) / 2));
		}

		/// <summary>
		/// Counts 1, 2 and 3 draw that many stars; any other count, including 4, draws four. Star i
		/// is at startX + i * (lheight + 5), so for lheight 20 the stars sit at 120, 145, 170 and
		/// 195.
		/// </summary>
		private void AddStar(int count,double lheight ,double startX)
		{
			if (count == 1) {
				Image st = CreateImage (lheight);
				double xx = startX + 0 * (lheight + 5);
				relative.Children.Add (st, Constraint.Constant (xx), Constraint.Constant (margin + lheight / 2));
			} else if (count == 2) {
				Image st1 = CreateImage (lheight);
				double xx1 = startX + 0 * (lheight + 5);
				relative.Children.Add (st1, Constraint.Constant (xx1), Constraint.Constant (margin + lheight / 2));
				Image st2 = CreateImage (lheight);
				double xx2 = startX + 1 * (lheight + 5);
				relative.Children.Add (st2, Constraint.Constant (xx2), Constraint.Constant (margin + lheight / 2));
			} else if (count == 3) {
				Image st1 = CreateImage (lheight);
				double xx1 = startX + 0 * (lheight + 5);
				relative.Children.Add (st1, Constraint.Constant (xx1), Constraint.Constant (margin + lheight / 2));
				Image st2 = CreateImage (lheight);
				double xx2 = startX + 1 * (lheight + 5);
				relative.Children.Add (st2, Constraint.Constant (xx2), Constraint.Constant (margin + lheight / 2));
				Image st3 = CreateImage (lheight);
				double xx3 = startX + 2 *(lheight + 5);
				relative.Children.Add (st3, Constraint.Constant (xx3), Constraint.Constant (margin + lheight / 2));
			} else {
				Image st1 = CreateImage (lheight);
				double xx1 = startX + 0 * (lheight + 5);
				relative.Children.Add (st1, Constraint.Constant (xx1), Constraint.Constant (margin + lheight / 2));
				Image st2 = CreateImage (lheight);
				double xx2 = startX + 1 * (lheight + 5);
				relative.Children.Add (st2, Constraint.Constant (xx2), Constraint.Constant (margin + lheight / 2));
				Image st3 = CreateImage (lheight);
				double xx3 = startX + 2 *(lheight + 5);
				relative.Children.Add (st3, Constraint.Constant (xx3), Constraint.Constant (margin + lheight / 2));
				Image st4 = CreateImage (lheight);
				double xx4 = startX + 3*(lheight + 5);
				relative.Children.Add (st4, Constraint.Constant (xx4), Constraint.Constant (margin + lheight / 2));
			}
		}

		private Image CreateImage(double lheight)
		{
			// Scale 0.7 draws the star smaller than its lheight box, so neighbouring stars look
			// further apart than their 5 gap.
			return new Image () {
				 WidthRequest = lheight,
				 HeightRequest = lheight,
				 Source = "logo_fly1_glod",
				Aspect = Aspect.AspectFit,
				BackgroundColor = Color.Transparent,
				Scale = 0.7
			};
		}
	}

}

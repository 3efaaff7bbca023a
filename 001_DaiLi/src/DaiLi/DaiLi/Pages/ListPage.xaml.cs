/*
 * Builds a horizontally paged leaderboard: five ListMiddleView charts sit side by side in layout
 * inside scro, and a row of five round dots in pageSatck shows the current page. Clicking a dot
 * scrolls to its chart. When a drag on scro ends, the offset is rounded to a page index, scro
 * snaps to that page and the dots are recolored. tmpBtn always holds the dot drawn in selectColor,
 * and listBtn index i is the dot with TagT i + 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Delegate;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views;
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Pages {
	public partial class ListPage : ContentPage {
		List<string> imgList;
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		List<CustomButton> listBtn = new List<CustomButton>();
		Color defaultColor = Color.White;
		Color selectColor = DefaultConfig.DorberelColor;
		CustomButton tmpBtn = null;
 
		public ListPage() {
			this.InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			this.BackgroundColor = Color.Black;
			this.InitViews();
		}
		protected override void OnAppearing() {
			base.OnAppearing();
		}
		void InitViews() {
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("龙虎榜");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);
			topBar.LeftButtonClick += (sender, e) => {
				Navigation.PopAsync();
			};
			double w = DefaultConfig.ScreenWidth;
			double h = 600;
			// The order of the charts fixes the page order: the chart at position i is shown when
			// the dot with TagT i + 1 is selected.
			imgList = new List<string>() { "list_team","list_person", "list_reward","list_are_share","list_vip_share"};
			var chart1 = new ListMiddleView(w, h, imgList[0], ChartsType.Team);
        	layout.Children.Add(chart1);
			var chart2 = new ListMiddleView(w, h, imgList[1], ChartsType.Person);
			layout.Children.Add(chart2);
			var chart3 = new ListMiddleView(w, h, imgList[2], ChartsType.Commission);
			layout.Children.Add(chart3);
			var chart4 = new ListMiddleView(w, h, imgList[3], ChartsType.Area);
			layout.Children.Add(chart4);		
			var chart5 = new ListMiddleView(w, h, imgList[4], ChartsType.VIP);
			layout.Children.Add(chart5);
			//选中状态
			SelectPages();
			Scrolled();
			if (DefaultConfig.IsIphoneXDevice) {
			}
		}
		void SelectPages() {
			// Each dot is 13 by 13, with BorderRadius 13 / 2, which is 6 in integer division.
			int size = 13;
			var temBtn0 = new CustomButton {
				WidthRequest = size, HeightRequest = size, BackgroundColor = selectColor
			};
			temBtn0.BorderRadius = size / 2;
			temBtn0.TagT = 1;
			temBtn0.Clicked += Page_Clicked;
			pageSatck.Children.Add(temBtn0);
			listBtn.Add(temBtn0);
			// The first dot starts selected, and tmpBtn must be set here before any click or drag
			// handler reads it.
			tmpBtn = temBtn0;
			var temBtn1 = new CustomButton {
				WidthRequest = size, HeightRequest = size, BackgroundColor = Color.White
			};
			temBtn1.BorderRadius = size / 2;
			temBtn1.TagT = 2;
			temBtn1.Clicked += Page_Clicked;
			//增加事件
			pageSatck.Children.Add(temBtn1);
			listBtn.Add(temBtn1);
			var temBtn2 = new CustomButton {
				WidthRequest = size, HeightRequest = size, BackgroundColor = Color.White
			};
			temBtn2.BorderRadius = size / 2;
			temBtn2.TagT = 3;
			temBtn2.Clicked += Page_Clicked;
			pageSatck.Children.Add(temBtn2);
			listBtn.Add(temBtn2);
			var temBtn3 = new CustomButton {
				WidthRequest = size, HeightRequest = size, BackgroundColor = Color.White
			};
			temBtn3.BorderRadius = size / 2;
			temBtn3.TagT = 4;
			temBtn3.Clicked += Page_Clicked;
			pageSatck.Children.Add(temBtn3); 
			listBtn.Add(temBtn3);
			var temBtn4 = new CustomButton {
				WidthRequest = size, HeightRequest = size, BackgroundColor = Color.White
			};
			temBtn4.BorderRadius = size / 2;
			temBtn4.TagT = 5;
			temBtn4.Clicked += Page_Clicked;
			pageSatck.Children.Add(temBtn4);
			listBtn.Add(temBtn4);
		}
		void Scrolled() {
			scro.Scrolled += (sender, e) => {
			};

			// The action is subscribed on ScrollViewTDelegate rather than on scro, so the sender
			// check ignores any call whose sender is not this page's scro.
			ScrollViewTDelegate.DraggingEndAction += (sender) => {
				if (scro != sender) return;
				Debug.WriteLine("是对应的scrollview page = " + scro.ScrollX / DefaultConfig.ScreenWidth);
				var page = (int)(scro.ScrollX / DefaultConfig.ScreenWidth);
				Debug.WriteLine("计算过后的 = " + page);
				Device.BeginInvokeOnMainThread(() => {
					if (scro.ScrollX < 0) return;
					// Pages are laid out ScreenWidth + 30 apart: with ScreenWidth 375, page 2
					// gives a target offset of 405 * 2 = 810.
					var tmpPage = ToPageIndex(scro.ScrollX / DefaultConfig.ScreenWidth);
					var x = (DefaultConfig.ScreenWidth + 30) * tmpPage;
					scro.ScrollToAsync(x, 0, true);
					tmpBtn.BackgroundColor = defaultColor;
					listBtn[tmpPage].BackgroundColor = selectColor;
					tmpBtn = listBtn[tmpPage];
				});
			};
		}
		/// <summary>
		/// Rounds a fractional page number by its text. A one-character value such as 3 is returned
		/// as is; otherwise the first digit after the point decides. When scro.IsLeft is true, a
		/// digit of 4 or more rounds up, except that an integer part of 4 stays 4; otherwise only a
		/// digit above 7 rounds up. So 2.5 gives 3 when IsLeft is true and 2 when it is false. Text
		/// without a point, such as 10, throws on strArray[1] and falls back to truncation.
		/// </summary>
		int ToPageIndex(double index) {
			//四舍五入
			try {
				if (index.ToString().Length < 2) return index.ToInt();
				var strArray = index.ToString().Split('.');
				var smallNumber = strArray[1].Substring(0, 1).ToInt();
				if (scro.IsLeft) {
					if (smallNumber >= 4) {
						if (strArray[0].ToInt() != 4) {
							smallNumber = strArray[0].ToInt() + 1;
						} else {
							smallNumber = strArray[0].ToInt();
						}
					} else
						smallNumber = (strArray[0].ToInt());
				} else {
					if (smallNumber > 7) { smallNumber = strArray[0].ToInt() + 1; } else {
						smallNumber = strArray[0].ToInt();
					}

				}
				// Negative results are clamped to page 0.
				if (smallNumber < 0) smallNumber = 0;
				return smallNumber;
			} catch (Exception) {
				return (int)index;
			}
        }
		void Page_Clicked(object sender, EventArgs e) {
			var tmp = sender as CustomButton;
			// Clicking the dot that is already selected does nothing.
			if (tmp.TagT == tmpBtn.TagT) return;
			Debug.WriteLine(" tag = " + tmp.TagT);
			tmpBtn.BackgroundColor = defaultColor;
			tmp.BackgroundColor = selectColor;
			tmpBtn = tmp;
			Debug.WriteLine(scro.ScrollX);
			// TagT starts at 1, so the offset is (ScreenWidth + 30) * (TagT - 1); with ScreenWidth
			// 375, the fifth dot scrolls to 1620.
			var s = (DefaultConfig.ScreenWidth + 30) * (tmp.TagT - 1);
			scro.ScrollToAsync(s, 0, true);

		}
	}
}

/*
 * Shows a leaderboard of the top five users for one chart type, with four tabs that switch the
 * time span. The constructor sizes the grid, sets the header image and sends the first request. It
 * then wires one tap handler to the tabs; each tab change updates timeType and repeats the
 * request. The response fills five name and phone slots by rank and a line showing the current
 * user's own rank.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using DaiLi.Model;
using DaiLi.Config;
using DaiLi.Extensions;
using DaiLi.Utils;

using Framework.Extensions;
using Framework.Controls;
using Framework.Utils;

namespace DaiLi.Views
{
	public partial class ListMiddleView : ContentView
	{
		Color selectColor = DefaultConfig.DorberelColor;
		Color unSelectColor = Color.Black;

		/// <summary>
		/// Fixed for each instance by the constructor; only timeType changes when a tab is tapped.
		/// </summary>
		DaiLi.Enum.ChartsType type = Enum.ChartsType.Team;
		DaiLi.Enum.TimeSpanType timeType = Enum.TimeSpanType.Total;

		Label tmpLab = null;

		public ListMiddleView (double width,double height,string imageSource,DaiLi.Enum.ChartsType type)
		{
			// Set before InitializeComponent and Initviews so that the first request already uses
			// the caller's chart type.
			this.type = type;

			InitializeComponent ();
			rootGrid.WidthRequest = width;
			rootGrid.HeightRequest = height;
			img.Source = imageSource;

			Initviews ();
			InitMethod ();
		}

		void Initviews(){

			GetData ();
		}

		void InitMethod(){

			// Tracks the highlighted tab; it starts on the overall tab.
			tmpLab = all_list;

			// One recognizer is shared by all four tabs, and sender tells which label was tapped.
			TapGestureRecognizer tap = new TapGestureRecognizer ();
			all_list.GestureRecognizers.Add (tap);
			month_list.GestureRecognizers.Add (tap);
			week_list.GestureRecognizers.Add (tap);
			day_list.GestureRecognizers.Add (tap);

			tap.Tapped += (sender, e) => {

				var lab = sender as Label;
				// Tapping the current tab again sends no request. The switch matches on the label
				// text, so those strings must equal the XAML text; an unmatched text still
				// refetches using the previous timeType.
				if(tmpLab != lab){
					tmpLab.TextColor = unSelectColor;
					lab.TextColor = selectColor;
					tmpLab = lab;
					switch(lab.Text){
					case "总榜":
						timeType = Enum.TimeSpanType.Total;
						break;
					case "月榜":
						timeType = Enum.TimeSpanType.Month;
						break;
					case "周榜":
						timeType = Enum.TimeSpanType.Week;
						break;
					case "日榜":
						timeType = Enum.TimeSpanType.Today;
						break;
					}
					GetData();
				}
			};
		}

		void GetData()
		{
			var model = new ModelBase<ChartsModel>();
			model.Data = new ChartsModel () {
				ChartsType = type,
				TimeSpanType = timeType,
			};

			// Computed after Data is filled in, so the sign covers the request contents.
			model.Sign = model.MakeSign();

			HttpRequest.AsyncPost<ModelBase<ChartsModel>,APIResultModel<List<ChartsResultModel>>> (APIPath.UserInfoCharts, model, 
				(result) => {
					if(result.Code == 0){
						System.Diagnostics.Debug.WriteLine(result.Data);
						// Label updates are run on the main thread. Every slot is cleared first so
						// that a shorter list leaves no names from the previous tab.
						Device.BeginInvokeOnMainThread(() => {
							foreach(var lab in new [] { name_one, phone_one, name_two, phone_two, name_three, phone_three, name_four, phone_four, name_five, phone_five })
								lab.Text = "";
							my_list.Text = "我的名次: 暂无数据";
							foreach(var tmp in result.Data){
								// Only ranks 1 to 5 have slots; any other OrderNo affects only the
								// own-rank line.
								switch(tmp.OrderNo){
								case 1:
									name_one.Text = tmp.UserName;
									// Hides the middle four digits of the first run of 11 digits,
									// so 13812345678 becomes 138****5678; numbers with no such run
									// are shown unchanged.
									phone_one.Text = Regex.Replace(tmp.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
									break;
								case 2: 
									name_two.Text = tmp.UserName;
									phone_two.Text = Regex.Replace(tmp.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
									break;
								case 3:
									name_three.Text = tmp.UserName;
									phone_three.Text = Regex.Replace(tmp.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
									break;
								case 4:
									name_four.Text = tmp.UserName;
									phone_four.Text = Regex.Replace(tmp.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
									break;
								case 5:
									name_five.Text = tmp.UserName;
									phone_five.Text = Regex.Replace(tmp.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
									break;
								}
								if(tmp.IsSelf){
									my_list.Text = "我的名次:" + tmp.OrderNo;
									// A rank of 0 for the current user is shown as no data rather
									// than as rank 0.
									if(tmp.OrderNo == 0)
										my_list.Text = "我的名次: 暂无数据";
								}
							}
						});
					}
				},
				(obj) => {},
				(obj) => {}
			);
		}
	}
}

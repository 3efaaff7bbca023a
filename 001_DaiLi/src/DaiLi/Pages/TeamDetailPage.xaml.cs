using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DaiLi.Control;
using DaiLi.Config;
using DaiLi.Model;

using DaiLi.Extensions;

using DaiLi.Enum;
using DaiLi.Views;

using Plugin.DownloadManager;

using DaiLi.Utils;

using Rg.Plugins.Popup.Services;

namespace DaiLi.Pages
{
    public partial class TeamDetailPage : ContentPage
    {
		readonly DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		UserInfoResultItem model;

        ObservableCollection<UserInfoResultItem> listUsersInfo = new ObservableCollection<UserInfoResultItem>();
		MembersListView listView = new MembersListView();

		List<TapImageModel> list = new List<TapImageModel>();

		CustomImage SecondTmpImg = null;
		Color selectColor = DefaultConfig.DorberelColor;
		Color unSelected = Color.Silver;

        UserLevel levelCurrent = UserLevel.All;

		int PageIndex = 0;

		Label labCount;

		public TeamDetailPage(UserInfoResultItem model)
        {
			this.model = model;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

			InitViews();
			InitMethod();
        }

        protected override void OnAppearing()
        {
            // This static flag is false only while this page is shown. OnDisappearing sets it back
            // to true.
            MembersListView.isExtra = false;
            base.OnAppearing();

            // Every time the page appears, the first page is reloaded with the level currently
            // selected.
            SearchData("", model.UserId, 0, UserInfoQueryType.Total, levelCurrent);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MembersListView.isExtra = true;
        }

        void InitMethod()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            all.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                all.TextColor = selectColor;
			    if (SecondTmpImg != null)
			    {
				    SecondTmpImg.Source = list[SecondTmpImg.Tag].UnTapedSource;
				    SecondTmpImg = null;
			    }
                levelCurrent = UserLevel.All;
                TapChoose(0);
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            one.GestureRecognizers.Add(tapGestureRecognizer);
            // Each Tag is an index into list, so the list.Add calls below must keep this order.
            one.Tag = 0;

            two.GestureRecognizers.Add(tapGestureRecognizer);
            two.Tag = 1;

            three.GestureRecognizers.Add(tapGestureRecognizer);
            three.Tag = 2;

            four.GestureRecognizers.Add(tapGestureRecognizer);
            four.Tag = 3;

            list.Add(new TapImageModel() { Id = one.Id.ToString(), TapedSource = "logo_fly1_glod", UnTapedSource = "logo_fly1" });
            list.Add(new TapImageModel() { Id = two.Id.ToString(), TapedSource = "logo_fly2_glod", UnTapedSource = "logo_fly2" });
            list.Add(new TapImageModel() { Id = three.Id.ToString(), TapedSource = "logo_fly3_glod", UnTapedSource = "logo_fly3" });
            list.Add(new TapImageModel() { Id = four.Id.ToString(), TapedSource = "logo_fly4_glod", UnTapedSource = "logo_fly4" });

			tapGestureRecognizer.Tapped += (sender, e) =>
			{
				var tmpImg = sender as CustomImage;
				Debug.WriteLine("Tag = " + tmpImg.Tag);
				// Tapping the image that is already selected does nothing. Tapping another image
				// swaps the highlight and reloads from page 0.
				if (SecondTmpImg != tmpImg || SecondTmpImg == null)
				{
					all.TextColor = unSelected;
					tmpImg.Source = list[tmpImg.Tag].TapedSource;
					if (SecondTmpImg != null)
						SecondTmpImg.Source = list[SecondTmpImg.Tag].UnTapedSource;
					SecondTmpImg = tmpImg;
                    // The level comes from the digit in the asset name, for example
                    // "logo_fly2_glod" gives Vip. Renaming the assets changes which level is
                    // queried.
                    if (list[tmpImg.Tag].TapedSource.Contains("1"))
                        levelCurrent = UserLevel.Normal;
                    else if (list[tmpImg.Tag].TapedSource.Contains("2"))
                        levelCurrent = UserLevel.Vip;
                    else if (list[tmpImg.Tag].TapedSource.Contains("3"))
                        levelCurrent = UserLevel.Area;
                    else
                        levelCurrent = UserLevel.Director;
                    
                    TapChoose(0);
				}
			};
        }

        void InitViews()
        {
			topBar.BackgroundColor = Color.Black;
			// An 11-character name keeps only its last 4 characters after removing 7, so the title
			// becomes "DORBEREL-" followed by those 4.
			if (model.UserName.Length == 11)
                topBar.SetTitle("DORBEREL-" + model.UserName.Remove(0, 7) + "的团队");
			else
				topBar.SetTitle(model.UserName + "的团队");
            topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);

			topBar.LeftButtonClick += (sender, e) =>
			 {
				 Navigation.PopAsync();
			 };

			labCount = new Label()
			{
				WidthRequest = DefaultConfig.ScreenWidth,
				HeightRequest = 60,
				HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent, 
				TextColor = Color.Gray
			};
			relative_list.Children.Add(labCount, Constraint.Constant(0), Constraint.Constant(0));

			listView.ItemsSource = listUsersInfo;
            listView.BackgroundColor = Color.Transparent;

			listView.Refreshing += ListView_Refreshing;
			listView.ItemAppearing += ListView_ItemAppearing;

            // The list height is the screen height minus the bar height minus 51.
            listView.HeightRequest = DefaultConfig.ScreenHeight - topBar.HeightRequest - 51;
            listView.WidthRequest = DefaultConfig.ScreenWidth;

			relative_list.Children.Add(listView, Constraint.Constant(0), Constraint.Constant(0));

            // Area-level users cannot pick the fourth filter, which is blanked out and disabled.
            if (DefaultConfig.UserInfo.UserLevel == UserLevel.Area)
            {
                four.Source = "transparent";
                four_line.Source = "";
                four.IsEnabled = false;
            }

            AdapterDevice();
        }

		void AdapterDevice()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // An iOS screen exactly 375 wide keeps the spacing set in XAML.
                if (DefaultConfig.ScreenWidth < 375)
                {
                    middleStack.Spacing = 5;
                }
                else if (DefaultConfig.ScreenWidth > 375)
                {
                    middleStack.Spacing = 15;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                one.HeightRequest = two.HeightRequest = three.HeightRequest = four.HeightRequest = 50;
            }
        }

		void ListView_Refreshing(object sender, System.EventArgs e)
		{
			SearchData("", model.UserId, 0, UserInfoQueryType.Total, levelCurrent);
			// SearchData returns before the response arrives, so the spinner stops before the data
			// is reloaded.
			listView.EndRefresh();
		}

		void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
			try
			{
                // On an empty list this indexes -1 and throws, and the catch below swallows it.
                if (e.Item == listUsersInfo[listUsersInfo.Count - 1])
				{
                    // The next page loads when the count divided by 10 exceeds the current page.
                    // For example, 10 items at PageIndex 0 gives 1.0 > 0, so page 1 is requested.
                    if (listUsersInfo.Count / 10d > PageIndex)
					{
						PageIndex++;
                        TapChoose(PageIndex);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		void TapChoose(int index)
		{
            SearchData("", model.UserId, index, UserInfoQueryType.Total, levelCurrent);
		}

		void SearchData(string key, string userId, int index, UserInfoQueryType type, UserLevel level)
		{
			// Asking for page 0 restarts the paging that ListView_ItemAppearing advances.
			if (index == 0)
				PageIndex = 0;
			Device.BeginInvokeOnMainThread(() =>
			{
				var baseModel = new ModelBase<SearchUserInfoModel>();

				var data = new SearchUserInfoModel() { Key = key, QueryUserId = userId, PageIndex = index };
				// Leaving these fields unset means no type or level filter is sent for the All
				// values.
				if (type != UserInfoQueryType.All)
					data.UserInfoQueryType = type;
				if (level != UserLevel.All)
					data.UserLevel = level;
				
				baseModel.Data = data;
				// This is kept after every field of Data has been assigned.
				baseModel.Sign = baseModel.MakeSign();

                DependencyService.Get<Framework.Services.IProgressHUD>().show("", -1);
                HttpRequest.AsyncPost<ModelBase<SearchUserInfoModel>, APIResultModel<UserInfoResultModel>>(APIPath.UserInfo, baseModel, (result) =>
				{
					if (result == null) return;
					Device.BeginInvokeOnMainThread(() =>
					{
						if (result.Code == 0)
						{
                            DependencyService.Get<Framework.Services.IProgressHUD>().dismiss();
							if (result.Data == null)
								return;
							//共计:
							labCount.Text = "共计：" + result.Data.Count + "人";
                            if (result.Data.Items.Count > 0)
							{
								if (index > 0)
								{
                                    foreach (UserInfoResultItem item in result.Data.Items)
									{
                                        listUsersInfo.Add(item);
									}
									Device.BeginInvokeOnMainThread(() =>
									{
                                        listView.ItemsSource = listUsersInfo;
									});
								}
								else
								{
                                    // Page 0 replaces the collection with the response's own
                                    // Items, and later pages append to that instance.
                                    listUsersInfo = result.Data.Items;
                                    Device.BeginInvokeOnMainThread(() =>
									{
                                        listView.ItemsSource = listUsersInfo;
									});
								}
							}
							else
							{
								// An empty later page leaves the list as it is, although PageIndex
								// has already been advanced.
								if (index > 0)
								{
								}
								else
								{
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
										DialogManager.Show("没有数据", false);
									});
                                    listUsersInfo.Clear();
                                    listView.ItemsSource = listUsersInfo;
								}
							}
						}
						else
						{
							DialogManager.Show(result.Message, false);
						}
					});
				}, (obj) =>
				{
					DialogManager.Show(obj.Message, false);
				}, (obj) =>
				{
					DialogManager.Show("请求数据失败", false);
				});
			});
		}
    }
}

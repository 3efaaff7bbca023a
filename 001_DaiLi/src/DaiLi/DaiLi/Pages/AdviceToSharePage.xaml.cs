/*
 * Shows a list of recommended products under two tab labels, first and second, loaded from the
 * RecommendedProduct API. Tapping a label recolors the tabs and requests type 0 or 1, and every
 * appearance of the page requests type 0 again. Each successful response replaces
 * listProductsTypeOne, and listView is then bound to it on the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Delegate;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Services;
using DaiLi.Utils;
using DaiLi.Views;
using Xamarin.Forms;

namespace DaiLi.Pages {
	public partial class AdviceToSharePage : ContentPage {

		ObservableCollection<RecommendedProductResultModel> listProductsTypeTwo = new ObservableCollection<RecommendedProductResultModel>();
		ObservableCollection<RecommendedProductResultModel> listProductsTypeOne = new ObservableCollection<RecommendedProductResultModel>();
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		AdviceListView listView = new AdviceListView();
		public AdviceToSharePage() {
			this.InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
			this.InitViews();
			this.InitMethod();
		}
		protected override void OnAppearing() {
			base.OnAppearing();
			// This runs on every appearance, so coming back to the page reloads type 0, page 0.
			this.GetRecommendedData(0, 0);
		}
		void InitViews() {
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("爆单尖货");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);
			topBar.LeftButtonClick += (sender, e) => {
				Navigation?.PopAsync();
			};
			InitListView();
		}
		void InitMethod() {
			// One recognizer serves both labels, and sender tells which label was tapped. Any text
			// other than the first tab's text selects type 1.
			var tap = new TapGestureRecognizer();
			first.GestureRecognizers.Add(tap);
			second.GestureRecognizers.Add(tap);
			tap.Tapped += (sender, e) => {
				var s = sender as Label;
				System.Diagnostics.Debug.WriteLine(s.Text);
				this.ChangeType(s);
				this.GetRecommendedData(s.Text == "精选推荐" ? 0 : 1, 0);
			};
		}
		void ChangeType(Label lab) {
			Device.BeginInvokeOnMainThread(() => {
				if (lab.Text == "精选推荐") {
					this.first.TextColor = DefaultConfig.DorberelColor;
					this.second.TextColor = Color.Gray;
				} else {
					this.first.TextColor = Color.Gray;
					this.second.TextColor = DefaultConfig.DorberelColor;
				}
			});
		}

		void GetRecommendedData(int type, int pageIndex) {
			var model = new ModelBase<RecommendedProductModel> { Data = new RecommendedProductModel { PageIndex = pageIndex, Type = type } };
			// Sign is set only after Data holds the page index and type.
			model.Sign = model.MakeSign();
			HttpRequest.AsyncPost<ModelBase<RecommendedProductModel>, APIResult<ObservableCollection<RecommendedProductResultModel>>>(
			APIPath.RecommendedProduct, model,
			(result) => {
				// A null result or a nonzero Code leaves the current list as it is, and the two
				// other callbacks do nothing.
				if (result == null) return;
				if (result.Code == 0) {
					Debug.WriteLine(result);
					listProductsTypeOne = result.Data;
					// ItemsSource is swapped inside BeginInvokeOnMainThread so the bound list
					// changes on the UI thread.
					Device.BeginInvokeOnMainThread(() => {
						listView.ItemsSource = listProductsTypeOne;
						if (listProductsTypeOne.Count == 0) {
						}
					});
				}
			}, (obj) => {
			}, (obj) => {
			});
		}
		void InitListView() {
			// On Android both tab labels are 2 smaller than their XAML size.
			if (Device.RuntimePlatform == Device.Android) {
				first.FontSize -= 2;
				second.FontSize -= 2;
			}
			rootGrid.Children.Add(listView, 0, 3);
			// Pull to refresh ends at once without requesting new data.
			listView.Refreshing += (sender, e) => {
				listView.EndRefresh();
			};
			listView.ItemsSource = listProductsTypeOne;
			listView.ItemSelected += ListView_ItemSelected;
			// The handler is attached to AdviceListCellDelegate, not to one cell, so a recommend
			// action from any cell opens the other app; if the open service throws, the error is
			// only logged.
			AdviceListCellDelegate.RecommendAction += (sender) => {
				System.Diagnostics.Debug.WriteLine(sender.BindingContext);
				try {
					DependencyService.Get<IOpenAppServices>().Open("com.belnovio.app://");
				} catch (Exception e) {
					Debug.WriteLine(e);
				}
			};
		}
		void TestData() {
		}
		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
			Debug.WriteLine(sender);
			Debug.WriteLine(e.SelectedItem);
		}
	}
}

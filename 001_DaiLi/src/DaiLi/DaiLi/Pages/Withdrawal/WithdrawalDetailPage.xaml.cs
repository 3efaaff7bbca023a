/*
 * Shows the user's withdrawal history as a paged, month-grouped table. The constructor builds the
 * navigation bar and table, then requests page 0. Each successful response passes through
 * DealWithResponseData. That method appends the records to totalData and to the table's sections
 * on the UI thread. Scrolling to the end raises LoadMoreEvent, which asks for the next page while
 * the record count shows the last page came back full. Tapping a row opens that record's detail
 * page.
 */
using System;
using System.Collections.Generic;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views.Withdrawal;
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Pages.Withdrawal
{
    public partial class WithdrawalDetailPage : ContentPage
    {
		DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
		/// <summary>
		/// Mirrors the sections added to tabView.Root so the newest section's month title can be
		/// compared against incoming records.
		/// </summary>
		List<TableSection> sectionLists = new List<TableSection>();
		/// <summary>
		/// Every record received so far across all pages; its count decides whether another page is
		/// requested.
		/// </summary>
		List<WithdrawLogModel> totalData = new List<WithdrawLogModel>();
		/// <summary>
		/// Zero-based page number sent as the request Data; only the load-more handler advances it.
		/// </summary>
		int PageIndex = 0;
		public WithdrawalDetailPage()
        {
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			Initviews();
			GetData();
        }

		private void Initviews()
		{
			rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
			//加载导航栏
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("明细");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar,0,0);

            topBar.LeftButtonClick += (sender, e) =>
            {
                Navigation.PopAsync();
            };

			InitWithTable();

		}

		private void InitWithTable()
		{
			tabView.RowHeight = 80;

			tabView.HasUnevenRows = true;
			tabView.LoadMoreEvent += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Integer division gates paging: 10 records after page 0 gives 10/10 = 1 > 0,
					// so page 1 is fetched; if that adds 5 (15 total), 15/10 = 1 is not > 1 and
					// loading stops.
					if (totalData.Count /10 > PageIndex)
					{
						PageIndex++;
						GetData();
					}
				});
			};
		}

		void Cell_CellTapEvent(object sender, EventArgs e)
		{
			// The sender is cast with `as`, so a sender that is not a WithdrawLogModel yields
			// null, and null is what the detail page receives.
			WithdrawLogModel model = sender as WithdrawLogModel;
			Device.BeginInvokeOnMainThread(() =>
			{
				WithdrawalItemDetialPage detailPage = new WithdrawalItemDetialPage(model);
				Navigation.PushAsync(detailPage);
			});
		}

		private void GetData()
		{
			// Existing rows are discarded only when reloading from page 0; later pages append to
			// what is already shown.
			if (totalData.Count > 0 && PageIndex == 0)
			{
				sectionLists.Clear();
				totalData.Clear();
			}
			var request = new ModelBase<int>();
			request.Data = PageIndex;
			request.Sign = request.MakeSign();
			// The loading dialog stays up until a successful response dismisses it or an error
			// message replaces it.
			DialogManager.Show(null, false);
			HttpRequest.AsyncPost<ModelBase<int>, APIResult<List<WithdrawLogModel>>>(APIPathTwo.GetWithdrawList, request,
				                                                                         (result) =>
				                                                                         {
					                                                                         // Only Code 0 counts as success; any other code
					                                                                         // shows the server's message and leaves the table
					                                                                         // unchanged.
					                                                                         if (result.Code == 0)
					                                                                         {
						                                                                         DialogManager.Dismiss();
						                                                                         DealWithResponseData(result.Data);
					                                                                         }
					                                                                         else
					                                                                         {
						                                                                         DialogManager.Show(result.Message, false);
					                                                                         }
				                                                                         },
				                                                                         (obj) =>
				                                                                         {
					                                                                         DialogManager.Show(obj.Message, false);
				                                                                         },
				                                                                         (obj) =>
				                                                                         {
					                                                                         DialogManager.Show(obj.Message, false);
				                                                                         });
		}

		/// <summary>
		/// 处理数据源
		/// </summary>
		/// <param name="data">Data.</param>
		private void DealWithResponseData(List<WithdrawLogModel> data)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Records keep their server order, and a new section opens whenever the month
				// differs from the last section's title. For example, months A, A, B give section
				// A with two cells and section B with one.
				for (var i = 0; i < data.Count; i++)
				{
					var model = data[i];
					totalData.Add(model);
					if (i == 0)
					{
						// A section is created here only for the very first record ever received.
						// A later page whose first month matches the last section keeps filling
						// that section.
						if (sectionLists.Count == 0)
						{
							var section = new TableSection
							{
								Title = model.Month
							};
							sectionLists.Add(section);
							tabView.Root.Add(section);
						}
					}
					// Right after the first section is created its title equals this record's
					// month, so the record falls through to the else branch and is added there.
					if (model.Month != sectionLists[sectionLists.Count - 1].Title)
					{
						var section = new TableSection
						{
							Title = model.Month
						};
						sectionLists.Add(section);
						tabView.Root.Add(section);
						WithdrawalTableCell cell = new WithdrawalTableCell(model);
						cell.CellTapEvent += Cell_CellTapEvent;
						section.Add(cell);
					}
					else 
					{
						WithdrawalTableCell cell = new WithdrawalTableCell(model);
						cell.CellTapEvent += Cell_CellTapEvent;
						sectionLists[sectionLists.Count - 1].Add(cell);
					}
				} 
			});
		}
    }
}

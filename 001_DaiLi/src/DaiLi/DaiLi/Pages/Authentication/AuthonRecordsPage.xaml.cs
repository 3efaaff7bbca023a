/*
 * Shows a paged list of authentication records fetched from the RealNameAuthList endpoint. The
 * constructor loads page 0. Pulling to refresh resets the page counter and reloads page 0.
 * Scrolling the last record into view requests the next page. Each successful response either
 * replaces the shared listRecords collection (page 0) or is appended to it (later pages), and
 * because that collection is the list's ItemsSource, the view follows those changes. PageIndex is
 * the state shared by all three paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views.Authentication;
using Xamarin.Forms;

namespace DaiLi.Pages.Authentication
{
    public partial class AuthonRecordsPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        /// <summary>
        /// Bound as the list's ItemsSource, so adds and clears show up without rebinding. It is
        /// only filled inside GetListData's callback, on the main thread.
        /// </summary>
        public ObservableCollection<AuthenRecordModel> listRecords = new ObservableCollection<AuthenRecordModel>();
        AuthenListView listView = new AuthenListView();

        /// <summary>
        /// Zero-based index of the last page requested. It is sent as the request's Data and
        /// compared against the record count to decide whether another page may exist.
        /// </summary>
        int PageIndex = 0;
        public AuthonRecordsPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();

            // Runs after InitViews so that listRecords is already bound to the list when results
            // arrive.
            GetListData(PageIndex);
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("认证记录");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
            {
                Navigation.PopAsync();
            };

            InitListView();
        }

        void InitListView()
        {
            #region listView

            listView.ItemsSource = listRecords;
            listView.BackgroundColor = Color.Transparent;

            // Pull-to-refresh restarts paging at page 0. EndRefresh is called right after the
            // request is sent, not in the callback, so the spinner stops before the response
            // arrives.
            listView.Refreshing += (sender, e) =>
            {
                PageIndex = 0;
                GetListData(PageIndex);
                listView.EndRefresh();
            };

            #endregion
            listView.ItemAppearing += ListView_ItemAppearing;

            rootGrid.Children.Add(listView, 0, 1);
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // With an empty list there is no last item to compare against, and indexing Count - 1
            // would throw.
            if (listRecords.Count == 0)
                return;
            try
            {
                if (e.Item == listRecords[listRecords.Count - 1])
                {
                    // Integer division treats 10 records as one full page. With 10 records and
                    // PageIndex 0, 10 / 10 = 1 > 0, so page 1 loads. If page 1 brings 3 more, 13 /
                    // 10 = 1 is not > 1, so paging stops. Any exception here is swallowed.
                    if (listRecords.Count / 10 > PageIndex)
                    {
                        PageIndex++;
                        GetListData(PageIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void GetListData(int pageIndex)
        {
            // Sign is computed after Data is set, so the signature covers the page index.
            var uploadD = new ModelBase<int>();
            uploadD.Data = pageIndex;
            uploadD.Sign = uploadD.MakeSign();
            APIPathTwo.RealNameAuthList.AsyncPost<ModelBase<int>, APIResult<List<AuthenRecordModel>>>(uploadD,
                    (result) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (result.Code == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Page 0 replaces the list, showing a no-data notice when it
                                    // is empty. Later pages append. An empty later page adds
                                    // nothing, and the count check in ListView_ItemAppearing then
                                    // blocks further requests, e.g. 10 records with PageIndex 1
                                    // gives 1 > 1, false.
                                    if (pageIndex == 0 && result.Data.Count == 0)
                                    {
                                        DialogManager.Show("无数据", false);
                                        listRecords.Clear();
                                    }
                                    else if (pageIndex == 0)
                                    {
                                        listRecords.Clear();
                                        foreach (var item in result.Data)
                                        {
                                            listRecords.Add(item);
                                        }
                                        listView.ItemsSource = listRecords;
                                    }
                                    else
                                    {
                                        foreach (var item in result.Data)
                                        {
                                            listRecords.Add(item);
                                        }

                                        listView.ItemsSource = listRecords;
                                    }
                                });
                            }
                            else
                            {
                                // A non-zero Code shows the server's Message and leaves the list
                                // unchanged.
                                DialogManager.Show(result.Message, false);
                            }

                        });
                    },
                    (obj) =>
                    {
                    },
                    (obj) =>
                    {
                    }
            );
        }
    }
}

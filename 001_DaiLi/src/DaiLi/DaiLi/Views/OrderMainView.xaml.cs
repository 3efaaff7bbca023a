/*
 * Shows the order summary page: a black title bar, three figure labels filled from a server
 * report, and tappable rows for all, today's, weekly, monthly and platform orders. The constructor
 * lays out the view, wires the row taps to public events and then shrinks the figure fonts on
 * Android, but it loads no data. A host calls GetOrderData to post a signed request and write each
 * returned figure into its label on the main thread. Row taps are forwarded with the tapped
 * element as sender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using Xamarin.Forms;

namespace DaiLi.Views
{
    /// <summary>
    /// 订单详情页面
    /// </summary>
    public partial class OrderMainView : ContentView
    {
        #region Private
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        #endregion

        #region Event
        /// <summary>
        /// Raised with the tapped row element as sender, not this view. While the field is null,
        /// the tap does nothing.
        /// </summary>
        public EventHandler AllOrderEvent;
        public EventHandler TodayOrderEvent;
        public EventHandler WeekOrderEvent;
        public EventHandler MonthOrderEvent;
        /// <summary>
        /// Its row is shown only for users with CanBigProduct, but the tap handler is attached in
        /// every case.
        /// </summary>
        public EventHandler PlatformOrderEvent;

        #endregion

        public OrderMainView(double width, double height)
        {
            InitializeComponent();
            this.rootGrid.WidthRequest = width;
            this.rootGrid.HeightRequest = height;
            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();
            InitMethod();
            AdapterAndroid();
        }

        #region Getter
        /// <summary>
        /// Each call sends a new request and overwrites the matching labels with the latest values,
        /// so it can be called again to refresh the page.
        /// </summary>
        public void GetOrderData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var para = new ModelBase<string>();
                para.Data = "getOrderInfo";
                // Sign is computed from the same para object that is posted, after Data has been
                // assigned.
                para.Sign = para.MakeSign();

                HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<OrderMainResultModel>>>(APIPath.OrderInfoReport, para, (result) =>
                {
                    // A null result ends the call silently: no label changes and no dialog is
                    // shown.
                    if (result == null)
                        return;
                    // Label updates are marshalled back to the main thread instead of relying on
                    // the thread the response callback runs on.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Code 0 is the only value treated as success. Any other code shows the
                        // server's Message in a dialog.
                        if (result.Code == 0)
                        {
                            // Items are routed by type: TotalCommission fills total_commission,
                            // TotalOrderCount fills order_Count, and every other type goes to
                            // order_Memony, so when there are two such items the last one wins. A
                            // type that is absent from the list leaves its label showing its
                            // previous text.
                            foreach (var item in result.Data)
                            {
                                Debug.WriteLine(item.OrderInfoType + "  " + item.Count);
                                if (item.OrderInfoType == Enum.OrderInfoType.TotalCommission)
                                {
                                    this.total_commission.Text = item.Count.ToString();
                                }
                                else if (item.OrderInfoType == Enum.OrderInfoType.TotalOrderCount)
                                {
                                    this.order_Count.Text = item.Count.ToString();
                                }
                                else
                                {
                                    this.order_Memony.Text = item.Count.ToString();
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
                    // The two failure callbacks differ only in their text. One shows the Message
                    // of the object passed in, the other a fixed "order data fetch failed"
                    // message.
                    DialogManager.Show(obj.Message, false);
                }, (obj) =>
                {
                    DialogManager.Show("订单数据获取失败", false);
                });
            });
        }
        #endregion

        #region viewHandle
        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("订单详情");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            // When CanBigProduct is false, platform_order keeps the visibility set in the XAML,
            // because this code only ever makes it visible.
            if (DefaultConfig.UserInfo.CanBigProduct)
            {
                this.platform_order.IsVisible = true;
            }
        }

        void AdapterAndroid()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Each figure label drops 2 points from whatever size the XAML set, for example 18
                // to 16. Running this after InitViews works because only sizes change here.
                this.order_Count.FontSize -= 2;
                this.order_Memony.FontSize -= 2;
                this.total_commission.FontSize -= 2;
            }
        }

        void InitMethod()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            all_order.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                if (AllOrderEvent != null)
                {
                    AllOrderEvent(sender, new EventArgs());
                }
            };
            TapGestureRecognizer tap1 = new TapGestureRecognizer();
            today_order.GestureRecognizers.Add(tap1);
            tap1.Tapped += (sender, e) =>
            {
                if (TodayOrderEvent != null)
                {
                    TodayOrderEvent(sender, new EventArgs());
                }
            };
            TapGestureRecognizer tap2 = new TapGestureRecognizer();
            week_order.GestureRecognizers.Add(tap2);
            tap2.Tapped += (sender, e) =>
            {
                if (WeekOrderEvent != null)
                {
                    WeekOrderEvent(sender, new EventArgs());
                }
            };
            TapGestureRecognizer tap3 = new TapGestureRecognizer();
            moth_order.GestureRecognizers.Add(tap3);
            tap3.Tapped += (sender, e) =>
            {
                if (MonthOrderEvent != null)
                {
                    MonthOrderEvent(sender, new EventArgs());
                }
            };
            TapGestureRecognizer tap4 = new TapGestureRecognizer();
            this.platform_order.GestureRecognizers.Add(tap4);
            tap4.Tapped += (sender, e) =>
            {
                if (PlatformOrderEvent != null)
                {
                    PlatformOrderEvent(sender, new EventArgs());
                }
            };
        }
        #endregion
    }
}

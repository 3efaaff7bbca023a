/*
 * Builds a dashboard view that shows the signed-in user's header (name, avatar, verification
 * badge, notice and settings buttons), several report counters and a paged withdrawal history
 * list. The constructor sizes the root grid, loads the stored user JSON, builds the header
 * controls and wires the list's refresh and scroll handlers; the host later calls GetMainInfo to
 * fire the report requests and reload the first history page. Header taps are raised through the
 * public EventHandler fields so the host page decides what each tap does. GetListData and the two
 * list handlers share pageIndex, isRequestData and listWithdraw to coordinate paging, and every UI
 * change from a request callback is posted through Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using Framework.Controls;
using Framework.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Views
{
    public partial class MainPageView : ContentView
    {
        #region Properties
        /// <summary>
        /// 升级点击事件
        /// </summary>
        public EventHandler UpdateTap;

        /// <summary>
        /// 推荐分享点击事件
        /// </summary>
        public EventHandler RecommendTap;

        /// <summary>
        /// 通知点击事件
        /// </summary>
        public EventHandler NoticeTap;

        /// <summary>
        /// 设置点击事件
        /// </summary>
        public EventHandler SetTap;

        /// <summary>
        /// userModle
        /// </summary>
        public UserInfoModel UserModel;

        /// <summary>
        /// 头像点击事件
        /// </summary>
        public EventHandler TapHeadImag;

        /// <summary>
        /// 认证事件
        /// </summary>
        public EventHandler AuthonEvent;

        /// <summary>
        /// 认证状态
        /// </summary>
        Image authonStatus;

        /// <summary>
        /// 头像
        /// </summary>
        public ImageCircle headImg;
        #endregion

        #region  Fields
        /// <summary>
        /// 请求数量
        /// </summary>
        int tmpCount = 0;

        /// <summary>
        /// 订单列表
        /// </summary>
        ObservableCollection<WithdrawItemReponseModel> listWithdraw = new ObservableCollection<WithdrawItemReponseModel>();

        /// <summary>
        /// 页码
        /// </summary>
        int pageIndex = 0;

        /// <summary>
        /// 是否在请求接口数据中
        /// </summary>
        bool isRequestData = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Sizes the view to the given width and height, then builds it. InitializeComponent must
        /// run first because rootGrid, top, topGrid and the labels come from the XAML. UserModel
        /// must be deserialized before InitViews, which reads UserModel.UserName.
        /// </summary>
        public MainPageView(double width, double height)
        {
            InitializeComponent();

            this.rootGrid.WidthRequest = width;
            this.rootGrid.HeightRequest = height;

            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            string userInfoJson = DependencyService.Get<IStorageService>().Get<string>("UserInfo_App");
            UserModel = JsonConvert.DeserializeObject<UserInfoModel>(userInfoJson);

            InitViews();

            InitListView();

            Method();
        }
        #endregion

        #region Method
        /// <summary>
        /// Starts several report requests without waiting for any of them, so their callbacks can
        /// finish in any order. Each section writes only its own labels, so the order does not
        /// matter. The method then restarts the withdrawal history at page 0.
        /// </summary>
        public void GetMainInfo()
        {
            #region 代理报表
            var invitePostData = new ModelBase<string>();
            invitePostData.Data = DefaultConfig.Identify;
            invitePostData.Sign = invitePostData.MakeSign();

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<TransductiveResultModel>>>(APIPath.TransductiveReport, invitePostData, result =>
            {
                // A null result returns before the counter below is touched.
                if (result == null)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The counter is changed only inside main-thread posts, so the report
                    // callbacks never update it at the same time. It wraps back to 0 when it
                    // reaches 3.
                    tmpCount++;
                    if (tmpCount == 3)
                    {
                        tmpCount = 0;
                    }
                });

                // A non-zero Code shows the server message in a dialog and leaves the labels as
                // they were. The counter has already been bumped at this point.
                if (result.Code != 0)
                {
                    DialogManager.Show(result.Message, false);
                    return;
                }

                // Each item gets its own main-thread post. Since C# 5 the foreach variable is
                // fresh on each pass, so every closure sees its own item rather than the last one.
                foreach (var data in result.Data)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Maps each period type to its label. For example, Count 5 with type Today
                        // sets today_invite to "5人". Types not listed are ignored.
                        switch (data.TransductiveType)
                        {
                            case TransductiveType.Month:
                                this.month_invite.Text = $"{data.Count}人";
                                break;
                            case TransductiveType.Today:
                                this.today_invite.Text = $"{data.Count}人";
                                break;
                            case TransductiveType.Total:
                                this.total_invite.Text = $"{data.Count}人";
                                break;
                            case TransductiveType.Week:
                                this.week_invite.Text = $"{data.Count}人";
                                break;
                            default:
                                break;
                        }
                    });
                }

            }, obj =>
            {
            }, obj =>
            {
            });
            #endregion

            #region 佣金报表
            var incomePostData = new ModelBase<string>();
            incomePostData.Data = DefaultConfig.Identify;
            incomePostData.Sign = incomePostData.MakeSign();

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<CommissionResultModel>>>(APIPath.UserCommissionReport, incomePostData, result =>
            {
                if (result == null)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    tmpCount++;
                    if (tmpCount == 3)
                    {
                        tmpCount = 0;
                    }
                });

                if (result.Code != 0)
                {
                    DialogManager.Show(result.Message, false);
                    return;
                }

                foreach (var data in result.Data)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Commission amounts get the 元 suffix. There is no weekly income label, so
                        // the Week entry is dropped.
                        switch (data.CommissionType)
                        {
                            case TransductiveType.Month:
                                this.month_income.Text = $"{data.Count}元";
                                break;
                            case TransductiveType.Today:
                                this.today_income.Text = $"{data.Count}元";
                                break;
                            case TransductiveType.Total:
                                this.total_income.Text = $"{data.Count}元";
                                break;
                            case TransductiveType.Week:
                                break;
                            default:
                                break;
                        }
                    });
                }

            }, obj =>
            {
            }, obj =>
            {
            });
            #endregion

            #region 订单报表
            var orderPostData = new ModelBase<string>();
            orderPostData.Data = DefaultConfig.Identify;
            orderPostData.Sign = incomePostData.MakeSign();

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<CommissionResultModel>>>(APIPath.OrderReport, incomePostData, result =>
            {
                if (result == null)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    tmpCount++;
                    if (tmpCount == 3)
                    {
                        tmpCount = 0;
                    }
                });

                if (result.Code != 0)
                {
                    DialogManager.Show(result.Message, false);
                    return;
                }

                foreach (var data in result.Data)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Order counts use the 单 suffix, and all four periods have a label here.
                        switch (data.CommissionType)
                        {
                            case TransductiveType.Month:
                                this.month_order.Text = $"{data.Count}单";
                                break;
                            case TransductiveType.Today:
                                this.today_order.Text = $"{data.Count}单";
                                break;
                            case TransductiveType.Total:
                                this.total_order.Text = $"{data.Count}单";
                                break;
                            case TransductiveType.Week:
                                this.week_order.Text = $"{data.Count}单";
                                break;
                            default:
                                break;
                        }
                    });
                }

            }, obj =>
            {
            }, obj =>
            {
            });
            #endregion

            #region 提现报表
            var withdrawPostData = new ModelBase<string>();
            withdrawPostData.Data = DefaultConfig.Identify;
            withdrawPostData.Sign = withdrawPostData.MakeSign();

            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<WithdrawReportReponse>>(APIPath.WithdrawReport, incomePostData, result =>
            {
                if (result == null)
                    return;

                // This report fills only total_withdraw. A non-zero Code is written to the debug
                // output, with no dialog as in the other sections, and this callback does not
                // touch the counter.
                if (result.Code == 0)
                {
                    System.Diagnostics.Debug.WriteLine(result.Message);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.total_withdraw.Text = result.Data.Total + "元";
                    });
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine(result.Message);
                }
            }, obj =>
            {
            }, obj =>
            {
            });
            #endregion

            //提现历史记录
            pageIndex = 0;
            // Because pageIndex was just set to 0, GetListData clears the list and loads the first
            // page.
            GetListData();
        }

        /// <summary>
        /// 初始化页面控件
        /// </summary>
        private void InitViews()
        {
            // UserModel must already be set, or this throws.
            user_name.Text = UserModel.UserName;

            // Adds a transparent spacer label at row 0, column 0 of top. It is 42 high on iPhone X
            // style devices, 32 on other iOS devices and 12 on Android. Other platforms get no
            // spacer.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (DefaultConfig.IsIphoneXDevice)
                {
                    this.top.Children.Add(new Label
                    {
                        BackgroundColor = Color.Transparent,
                        HeightRequest = 42
                    }, 0, 0);
                }
                else
                {
                    this.top.Children.Add(new Label
                    {
                        BackgroundColor = Color.Transparent,
                        HeightRequest = 32
                    }, 0, 0);
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                this.top.Children.Add(new Label
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 12
                }, 0, 0);
            }

            double head_size = 80;
            // The avatar is 80 by 80 with a CornerRadius of 80. It starts from the bundled default
            // image and is replaced only when DefaultConfig.UserInfo.HeadImage is non-empty.
            headImg = new ImageCircle
            {
                BorderColor = DefaultConfig.DorberelColor,
                HeightRequest = head_size,
                WidthRequest = head_size,
                Source = "default_head_img",
                CornerRadius = (int)head_size,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent
            };

            if (!string.IsNullOrEmpty(DefaultConfig.UserInfo.HeadImage))
                headImg.Source = DefaultConfig.UserInfo.HeadImage;
            // Centers the avatar across the screen. For example, a 375 wide screen gives (375 -
            // 80) / 2 = 147.5. The y constraint is -80 / 2 - 10 = -50, which places the avatar 50
            // units above the top edge of headRelative.
            double head_left = (DefaultConfig.ScreenWidth - headImg.WidthRequest) / 2;
            headRelative.Children.Add(headImg, Constraint.Constant(head_left), Constraint.Constant(-headImg.HeightRequest / 2 - 10), null, null);

            TapGestureRecognizer tapHead = new TapGestureRecognizer();
            headImg.GestureRecognizers.Add(tapHead);
            tapHead.Tapped += (sender, e) =>
            {
                TapHeadImag?.Invoke(this, new EventArgs());
            };

            // The badge is 900 / 11, about 81.8 wide, and 20 high. Its image is picked from
            // DefaultConfig.UserInfo.IsAuthenticate; UpDateAuthonStatus repeats that choice later.
            authonStatus = new Image { WidthRequest = 900.0 / 11, HeightRequest = 20, BackgroundColor = Color.Transparent, Aspect = Aspect.AspectFit };
            if (DefaultConfig.UserInfo.IsAuthenticate)
                authonStatus.Source = "authened";
            else
                authonStatus.Source = "authen_un";

            // Places the badge 10 units to the right of the avatar (head_left + 80 + 10). It is
            // vertically centered in a 40 high band: (40 - 20) / 2 = 10.
            headRelative.Children.Add(authonStatus, Constraint.Constant(head_left + headImg.WidthRequest + 10), Constraint.Constant((40 - authonStatus.HeightRequest) / 2), null, null);

            TapGestureRecognizer tapAuthen = new TapGestureRecognizer();
            authonStatus.GestureRecognizers.Add(tapAuthen);
            tapAuthen.Tapped += (sender, e) =>
            {
                // Unlike the other header events, this one passes the badge image as sender
                // instead of the view.
                AuthonEvent?.Invoke(authonStatus, new EventArgs());
            };

            // On Android the notice and settings controls are tappable Images, added in posted
            // main-thread actions. On iOS they are CustomButtons using Clicked. On both platforms
            // they go in columns 1 and 5 of topGrid's row 0.
            if (Device.RuntimePlatform == Device.Android)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var noticeImg = new Image
                    {
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Source = "tongzhi",
                        Aspect = Aspect.AspectFit,
                        BackgroundColor = Color.Transparent,
                    };
                    this.topGrid.Children.Add(noticeImg, 1, 0);
                    TapGestureRecognizer tapNotice = new TapGestureRecognizer();
                    noticeImg.GestureRecognizers.Add(tapNotice);
                    tapNotice.Tapped += (sender, e) =>
                    {
                        NoticeTap?.Invoke(this, new EventArgs());
                    };
                });

                Device.BeginInvokeOnMainThread(() =>
                {
                    var setImg = new Image
                    {
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Source = "set",
                        Aspect = Aspect.AspectFit,
                        BackgroundColor = Color.Transparent,
                    };
                    this.topGrid.Children.Add(setImg, 5, 0);
                    TapGestureRecognizer tapSet = new TapGestureRecognizer();
                    setImg.GestureRecognizers.Add(tapSet);
                    tapSet.Tapped += (sender, e) =>
                    {
                        SetTap?.Invoke(this, new EventArgs());
                    };
                });

            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                CustomButton notice = new CustomButton
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Image = "tongzhi",
                    BackgroundColor = Color.Transparent
                };
                this.topGrid.Children.Add(notice, 1, 0);

                notice.Clicked += (sender, e) =>
                {
                    NoticeTap?.Invoke(this, new EventArgs());
                };

                CustomButton set = new CustomButton
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Image = "set",
                    BackgroundColor = Color.Transparent
                };
                this.topGrid.Children.Add(set, 5, 0);

                set.Clicked += (sender, e) =>
                {
                    SetTap?.Invoke(this, new EventArgs());
                };
            }
        }

        /// <summary>
        /// 初始化页面方法
        /// </summary>
        private void Method()
        {

        }

        /// <summary>
        /// 初始化订单ListView
        /// </summary>
        private void InitListView()
        {
            // Pull-to-refresh resets to page 0 and starts the request. EndRefresh is called right
            // away rather than in the callback, so the spinner stops before the data arrives.
            list_withdraw.Refreshing += (sender, e) =>
            {
                pageIndex = 0;
                GetListData();

                list_withdraw.EndRefresh();
            };

            // Infinite scroll: when the last loaded item appears and no request is pending, the
            // next page is fetched. That happens only while Count / 10 exceeds pageIndex, which
            // treats a full page as 10 items.
            list_withdraw.ItemAppearing += (sender, e) =>
            {
                try
                {
                    if (isRequestData)
                        return;
                    // With an empty list, index Count - 1 is -1 and the indexer throws. The catch
                    // below swallows it, so nothing loads.
                    if (e.Item == listWithdraw[listWithdraw.Count - 1])
                    {
                        // Example: 10 items at pageIndex 0 gives 10 / 10 = 1 > 0, so page 1 loads.
                        // If that page returns 5 items, the total is 15 and 15 / 10 = 1 is not >
                        // 1, so paging stops.
                        if (listWithdraw.Count / 10 > pageIndex)
                        {
                            pageIndex++;
                            GetListData();
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            };
        }

        /// <summary>
        /// Posts a signed request for page pageIndex and merges the reply into listWithdraw.
        /// isRequestData stays true until a matching response or an error callback arrives, which
        /// blocks scroll-triggered loads in the meantime.
        /// </summary>
        private void GetListData()
        {
            isRequestData = true;
            // Page 0 starts from an empty list, so a refresh does not keep stale rows.
            if (pageIndex == 0)
                listWithdraw.Clear();
            var withdrawListPostData = new ModelBase<int>
            {
                Data = pageIndex
            };
            withdrawListPostData.Sign = withdrawListPostData.MakeSign();
            HttpRequest.AsyncPost<ModelBase<int>, APIResultModel<ObservableCollection<WithdrawItemReponseModel>>>(APIPath.WithdrawList, withdrawListPostData, result =>
            {
                System.Diagnostics.Debug.WriteLine(result?.Data);
                // Drops a response for a page that is no longer current. For example, page 2 may
                // still be in flight when a refresh resets pageIndex to 0. isRequestData is left
                // set, because the newer request still owns it.
                if (withdrawListPostData.Data != pageIndex)//下拉刷新前请求的页
                    return;

                isRequestData = false;
                if (result == null)
                    return;

                // An empty first page shows the "无提现记录" prompt and leaves the list's visibility
                // unchanged.
                if (pageIndex == 0 && result.Data.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        prompt_view.Text = "无提现记录";
                    });
                }
                else if (pageIndex == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        list_withdraw.IsVisible = true;
                        // Page 0 replaces the field with the returned collection, so later pages
                        // are appended to that same instance.
                        listWithdraw = result.Data;
                        list_withdraw.ItemsSource = listWithdraw;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        list_withdraw.IsVisible = true;
                        // Later pages are appended on the main thread, so the ObservableCollection
                        // raises its changes on the UI thread.
                        foreach (var item in result.Data)
                        {
                            listWithdraw.Add(item);
                        }
                        list_withdraw.ItemsSource = listWithdraw;
                    });
                }
            }, obj =>
            {
                // Both failure callbacks clear the flag, so the next scroll to the end can try
                // again.
                isRequestData = false;
            }, obj =>
            {
                isRequestData = false;
            });
        }

        /// <summary>
        /// Re-reads DefaultConfig.UserInfo.IsAuthenticate and swaps the badge image on the main
        /// thread, for use after verification changes. The null check covers a call made before
        /// InitViews has created the badge, and any exception is swallowed.
        /// </summary>
        public void UpDateAuthonStatus()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (authonStatus != null)
                    {
                        if (DefaultConfig.UserInfo.IsAuthenticate)
                            authonStatus.Source = "authened";
                        else
                            authonStatus.Source = "authen_un";
                    }
                }
                catch (Exception ex)
                {

                }
            });
        }
        #endregion
    }
}

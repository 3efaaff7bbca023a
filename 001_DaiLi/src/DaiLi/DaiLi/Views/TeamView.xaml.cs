/*
 * A team-member browser made of a top bar, four count labels, a text filter and four level images
 * above a paged, pull-to-refresh member list. Taps on a label or image update the shared selection
 * state (FirstTmpLab, SecondTmpImg, levelCurrent) and then call TapChoose. TapChoose turns the
 * highlighted label's text into a query type and calls SearchData, which posts a signed request
 * and fills listUsersInfo on the main thread. Page 0 replaces the list and later pages are
 * appended when the last row appears. Each cell builds its layout from its bound
 * UserInfoResultItem whenever the binding context changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using DaiLi.Control;
using DaiLi.Config;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Framework.Services;

namespace DaiLi.Views
{
    public partial class TeamView : ContentView
    {
        MembersListView listView = new MembersListView();
        ObservableCollection<UserInfoResultItem> listUsersInfo = new ObservableCollection<UserInfoResultItem>();
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// Raised with the list's own ItemTapped sender and arguments, so subscribers receive the
        /// tapped UserInfoResultItem through the event args.
        /// </summary>
        public EventHandler SelectItem;
        private Color selectColor = DefaultConfig.DorberelColor;
        private Color unSelected = Color.Silver;
        /// <summary>
        /// Holds the count label that is currently highlighted; TapChoose reads its Text to pick
        /// the query type, so it must never be null once InitMethod has run.
        /// </summary>
        private Label FirstTmpLab = null;
        /// <summary>
        /// Holds the level image that is currently highlighted; null means the "all" level filter
        /// is active.
        /// </summary>
        private CustomImage SecondTmpImg = null;
        /// <summary>
        /// Holds the last page requested; ListView_ItemAppearing compares it with the loaded row
        /// count to decide whether to fetch more.
        /// </summary>
        private int PageIndex = 0;

        /// <summary>
        /// Indexed by each level image's Tag (0 to 3), so the Add order in InitMethod must match
        /// the tags assigned there.
        /// </summary>
        List<TapImageModel> list = new List<TapImageModel>();
        private string title;
        private Label labCount;
        private UserLevel levelCurrent = UserLevel.All;

      

        /// <summary>
        /// InitializeComponent must run first because rootGrid and the named XAML elements exist
        /// only after it. InitViews must precede TotalCountAndroid, which re-parents the labCount
        /// label that InitViews creates.
        /// </summary>
        public TeamView(double width, double height, string title = "我家")
        {
            InitializeComponent();
            this.rootGrid.WidthRequest = width;
            this.rootGrid.HeightRequest = height;
            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            this.title = title;
            InitViews();
            InitMethod();
            TotalCountAndroid();
        }

        /// <summary>
        /// Always loads page 0 with no level or period filter, whatever the current highlights
        /// show.
        /// </summary>
        public void GetDefaultData()
        {
            SearchData("", "", 0, UserInfoQueryType.Total , UserLevel.All);
        }

        private void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle(title);
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            // Splits the screen into four equal columns after 6 units of gaps; for a 375-wide
            // screen each label gets (375 - 6) / 4 = 92.25.
            double width = (DefaultConfig.ScreenWidth - 6) / 4;
            all_Count.WidthRequest = month_Count.WidthRequest = today_Count.WidthRequest = week_Count.WidthRequest = width;
            labCount = new Label
            {
                WidthRequest = DefaultConfig.ScreenWidth,
                HeightRequest = 60,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray,
            };
            // labCount sits at the list area's origin, and the list is added at the same origin
            // afterwards, so the list is drawn over it.
            relative_list.Children.Add(labCount
               , Constraint.Constant(0), Constraint.Constant(0)
               , null, null
           );
            if (Device.RuntimePlatform == Device.Android)
            {
                // Reserves extra room on Android for the row that TotalCountAndroid adds; with a
                // 600 high grid and a 40 high bar the list gets 600 - 40 - 175.5 = 384.5, against
                // 454.5 on iOS.
                listView.HeightRequest = rootGrid.HeightRequest - topBar.HeightRequest - 100.5 - 50 - 25;
                labCount.HeightRequest = 50;
            }
            else
            {
                listView.HeightRequest = rootGrid.HeightRequest - topBar.HeightRequest - 105.5;
            }
            listView.WidthRequest = DefaultConfig.ScreenWidth;
            listView.BackgroundColor = Color.Transparent;
            // Binds to the current collection instance; SearchData swaps that instance on page 0,
            // so it reassigns ItemsSource each time.
            listView.ItemsSource = listUsersInfo;
            listView.Refreshing += ListView_Refreshing;
            listView.ItemAppearing += ListView_ItemAppearing;
            listView.ItemTapped += (sender, e) => SelectItem?.Invoke(sender, e);
            relative_list.Children.Add(listView
                , Constraint.Constant(0), Constraint.Constant(0)
                , null, null
            );
            AdapterDevice();
            // Area-level users get a transparent, disabled fourth image, so the Director filter
            // cannot be chosen.
            if (DefaultConfig.UserInfo.UserLevel == UserLevel.Area)
            {
                four.Source = "transparent";
                four_line.Source = "";
                four.IsEnabled=false;
            }
        }

        private void AdapterDevice()
        {
            // A screen exactly 375 wide matches neither branch and keeps the spacing set in XAML.
            if (Device.RuntimePlatform==Device.iOS)
            {
                if(DefaultConfig.ScreenWidth < 375)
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
                three.HeightRequest = four.HeightRequest = one.HeightRequest = two.HeightRequest = 50;
            }
        }

        private void InitMethod()
        {
            // One recognizer is shared by all four count labels, so the handler tells them apart
            // by its sender.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            all_Count.GestureRecognizers.Add(tapGestureRecognizer);
            week_Count.GestureRecognizers.Add(tapGestureRecognizer);
            month_Count.GestureRecognizers.Add(tapGestureRecognizer);
            today_Count.GestureRecognizers.Add(tapGestureRecognizer);
            // The "all" count label starts as the highlighted one, which is what TapChoose maps to
            // the Total query.
            FirstTmpLab = all_Count;
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                Label lab = sender as Label;
                System.Diagnostics.Debug.WriteLine("text = " + lab.Text);
                // Re-tapping the highlighted label skips the colour swap but still reloads through
                // TapChoose.
                if (FirstTmpLab != lab)
                {
                    lab.TextColor = selectColor;
                    FirstTmpLab.TextColor = unSelected;
                    FirstTmpLab = lab;
                }
                TapChoose();
            };

            TapGestureRecognizer tapAll = new TapGestureRecognizer();
            all.GestureRecognizers.Add(tapAll);

            // Clears any highlighted level image and resets the level to All; TapChoose then
            // reloads from page 0.
            tapAll.Tapped += (sender, e) =>
            {
                all.TextColor = selectColor;
                if (SecondTmpImg != null)
                {
                    SecondTmpImg.Source = list[SecondTmpImg.Tag].UnTapedSource;
                    SecondTmpImg = null;
                }
                levelCurrent = UserLevel.All;
                TapChoose();
            };


            TapGestureRecognizer tapGestureRecognizerImg = new TapGestureRecognizer();
            one.GestureRecognizers.Add(tapGestureRecognizerImg);
            // Each Tag is the image's index into list, which is used to fetch its highlighted and
            // plain image sources.
            one.Tag = 0;
            two.GestureRecognizers.Add(tapGestureRecognizerImg);
            two.Tag = 1;
            three.GestureRecognizers.Add(tapGestureRecognizerImg);
            three.Tag = 2;
            four.GestureRecognizers.Add(tapGestureRecognizerImg);
            four.Tag = 3;
            list.Add(new TapImageModel() { Id = one.Id.ToString(), TapedSource = "logo_fly1_glod", UnTapedSource = "logo_fly1" });
            list.Add(new TapImageModel() { Id = two.Id.ToString(), TapedSource = "logo_fly2_glod", UnTapedSource = "logo_fly2" });
            list.Add(new TapImageModel() { Id = three.Id.ToString(), TapedSource = "logo_fly3_glod", UnTapedSource = "logo_fly3" });
            list.Add(new TapImageModel() { Id = four.Id.ToString(), TapedSource = "logo_fly4_glod", UnTapedSource = "logo_fly4" });
            tapGestureRecognizerImg.Tapped += (sender, e) =>
            {
                var img = sender as CustomImage;
                System.Diagnostics.Debug.WriteLine("Tag = " + img.Tag);
                // Acts only when a different image is tapped (or none was highlighted); tapping
                // the active image again does nothing and triggers no reload.
                if (SecondTmpImg != img || SecondTmpImg == null)
                {
                    all.TextColor = unSelected;
                    img.Source = list[img.Tag].TapedSource;
                    if (SecondTmpImg != null)
                        SecondTmpImg.Source = list[SecondTmpImg.Tag].UnTapedSource;
                    SecondTmpImg = img;
                    ///判断逻辑
                    if (list[img.Tag].TapedSource.Contains("1"))
                        levelCurrent = UserLevel.Normal;
                    else if (list[img.Tag].TapedSource.Contains("2"))
                        levelCurrent = UserLevel.Vip;
                    else if (list[img.Tag].TapedSource.Contains("3"))
                        levelCurrent = UserLevel.Area;
                    else
                        levelCurrent = UserLevel.Director;


                    TapChoose();
                }
            };
        }

        /// <summary>
        /// Indexes rootGrid.Children by position, so it depends on the XAML child order plus
        /// topBar, which InitViews appended. On Android it widens that child and moves labCount
        /// into row 4 of the grid.
        /// </summary>
        void TotalCountAndroid()
        {
            rootGrid.Children[4].WidthRequest = 5;
            if (Device.RuntimePlatform == Device.Android)
            {
                rootGrid.Children[4].WidthRequest = 50;
                rootGrid.Children.Add(labCount, 0, 4);
            }
        }

        /// <summary>
        /// Ends the spinner at once rather than waiting for the reply, then reloads page 0 with the
        /// current filters.
        /// </summary>
        void ListView_Refreshing(object sender, EventArgs e)
        {
            listView.EndRefresh();
            TapChoose();
            PageIndex = 0;
        }

        /// <summary>
        /// Pages in steps of ten. With 10 rows and PageIndex 0, 10 / 10.0 = 1.0 &gt; 0 requests
        /// page 1. If that adds 5 rows, 15 / 10.0 = 1.5 &gt; 1 requests page 2 once the new last
        /// row appears.
        /// </summary>
        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // An empty list makes the index -1, which throws; the empty catch below swallows
                // it, so no page is requested.
                if (e.Item == listUsersInfo[listUsersInfo.Count - 1])
                {
                    if (listUsersInfo.Count / 10.0 > PageIndex)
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


        /// <summary>
        /// Passing an index also resets PageIndex, so any call without an argument restarts paging
        /// at 0.
        /// </summary>
        void TapChoose(int index = 0)
        {
            PageIndex = index;
            System.Diagnostics.Debug.WriteLine("");
            UserInfoQueryType type = UserInfoQueryType.Total;
            // Text that matches none of the cases leaves the query type at Total.
            switch (FirstTmpLab.Text)
            {
                case "全部":
                    type = UserInfoQueryType.Total;
                    break;
                case "今日人数":
                    type = UserInfoQueryType.Today;
                    break;
                case "本周人数":
                    type = UserInfoQueryType.Week;
                    break;
                case "本月人数":
                    type = UserInfoQueryType.Month;
                    break;
            }
            SearchData("", "", index, type, levelCurrent);
        }

        /// <summary>
        /// key and userId are always passed as empty strings by the callers in this view. Filter
        /// values of All are left out of the request model rather than sent.
        /// </summary>
        private void SearchData(string key, string userId, int index,UserInfoQueryType type,UserLevel level)
        {
            ModelBase<SearchUserInfoModel> postData = new ModelBase<SearchUserInfoModel>();
            var model = new SearchUserInfoModel()
            {
                Key = key,
                QueryUserId = userId,
                PageIndex = index
            };
            if (type != UserInfoQueryType.All)
                model.UserInfoQueryType = type;
            if (level != UserLevel.All)
                model.UserLevel = level;
            postData.Data = model;
            // MakeSign runs after Data is assigned, so any use it makes of Data sees the final
            // model.
            postData.Sign = postData.MakeSign();
            // The progress display is dismissed in the Code == 0 branch below; the null-result
            // branch calls DialogManager.Dismiss instead.
            DependencyService.Get<IProgressHUD>().show("", -1);
            // A view whose title is the constructor's default queries the UserInfo endpoint, and
            // any other title queries Family.
            var api = APIPath.Family;
            if (title == "我家")
                api = APIPath.UserInfo;
            // Takes three callbacks: the first handles the response, the second shows the message
            // of the object it receives, and the third shows a fixed failure dialog.
            HttpRequest.AsyncPost<ModelBase<SearchUserInfoModel>, APIResultModel<UserInfoResultModel>>(
                api
                , postData,
                (result) =>
                {
                    if (result == null)
                    {
                        DialogManager.Dismiss();
                        return;
                    }
                    // All list and label updates are marshalled to the main thread because the
                    // response callback may arrive on another thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (result.Code == 0)
                        {
                            DependencyService.Get<IProgressHUD>().dismiss();
                            if (result.Data == null)
                            {
                                return;
                            }
                            // The total comes from the server's Count, not from the number of rows
                            // loaded so far.
                            labCount.Text = "总人数：" + result.Data.Count + "人";
                            if (result.Data.Count > 0)
                            {
                                if (index > 0)
                                {
                                    foreach (var item in result.Data.Items)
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
                                    // Replaces the field with the server's collection instead of
                                    // clearing it, which is why ItemsSource is assigned again.
                                    listUsersInfo = result.Data.Items;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        listView.ItemsSource = listUsersInfo;
                                    });
                                }
                            }
                            else
                            {
                                // An empty later page leaves the loaded rows untouched; only an
                                // empty first page clears the list and shows the no-data dialog.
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
                                    listView.ItemsSource = listUsersInfo; ;
                                }
                            }
                        }
                        else
                        {
                            DialogManager.Show(result.Message, false);
                        }
                    });
                }
                , (obj) =>
                {
                    DialogManager.Show(obj.Message, false);
                },
                (obj) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DialogManager.Show("请求团队数据失败", false);
                    });
                });
        }
    }

    

    /// <summary>
    /// Uses 100-unit rows with pull-to-refresh. The static CellHeight and isExtra are copied by
    /// each cell at construction, so changing them affects only cells created afterwards.
    /// </summary>
    public class MembersListView : DefaultListView
    {
        public MembersListView()
        {
            this.RowHeight = 100;
            this.IsPullToRefreshEnabled = true;
            this.ItemTemplate = new DataTemplate(typeof(MembersListViewCell));
            this.BackgroundColor = Color.FromRgb(242, 242, 242);
        }
        public static double CellHeight = 100;
        public static bool isExtra = false;
    }

    public class MembersListViewCell : DefaultListViewCell
    {
        /// <summary>
        /// Layout constants: margin 10 and CellHeight 100 give a 40-unit avatar and 20-unit text
        /// rows in InitViews.
        /// </summary>
        double margin = 10;
        RelativeLayout relative = new RelativeLayout();
        double CellHeight = MembersListView.CellHeight;
        bool isExtra = MembersListView.isExtra;
        public MembersListViewCell()
            : base()
        {
            relative.BackgroundColor = Color.White;
            relative.WidthRequest = DefaultConfig.ScreenWidth;
            relative.HeightRequest = CellHeight;
            this.View = relative;
        }

        /// <summary>
        /// Rebuilds the cell's children for each new binding context; any exception is written to
        /// debug output and leaves the views added so far.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            try
            {
                InitViews();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        /// <summary>
        /// Lays out count equal squares in a strip of width rightWidth starting at x = 0. With the
        /// defaults, rightWidth = 40 + 40 = 80 and its centre, 40, is the avatar's centre (20 + 40
        /// / 2). For count 4 and height about 11.11, startX = (80 - 44.44 - 9) / 2, about 13.28.
        /// </summary>
        private void AddFly(int count, double height)
        {
            double space = 3;//间隔
            double rightWidth = margin * 4 + ((CellHeight - 2 * margin) / 2);
            double startX = (rightWidth - height * count - space * (count - 1)) / 2;
            for (int i = 0; i < count; i++)
            {
                Image img = new Image()
                {
                    HeightRequest = height
                    ,
                    WidthRequest = height
                    ,
                    Aspect = Aspect.AspectFit
                    ,
                    Source = "logo_fly1_glod"
                };

                relative.Children.Add(img
                , Constraint.Constant(startX + (height + space) * i)
                , Constraint.Constant(CellHeight - margin * 2 - img.HeightRequest)
                , null, null
            );
            }
        }

        /// <summary>
        /// With the defaults, imageWidth = 40 and labelHeight = 20, and a 375-wide screen gives
        /// labelWidth = 375 - 40 - 80 = 255. A context that is not a UserInfoResultItem adds
        /// nothing.
        /// </summary>
        private void InitViews()
        {
            double imageWidth = (CellHeight - 2 * margin) / 2;
            double labelHeight = (CellHeight - margin * 2) / 4;
            double labelWidth = DefaultConfig.ScreenWidth - margin * 4 - imageWidth * 2;
            double fontSize =14;
            UserInfoResultItem model = this.BindingContext as UserInfoResultItem;
            if (model == null)
            {
                return;
            }

            ImageCircle imageV = new ImageCircle()
            {
                BorderColor = Color.Transparent,
                HeightRequest = imageWidth,
                WidthRequest = imageWidth,
                Source = model.HeadImage,
                CornerRadius = (int)imageWidth,
                Aspect = Aspect.AspectFill,
            };
            if (string.IsNullOrEmpty(model.HeadImage))
            {
                imageV.Source = "default_head_img";
            }
            relative.Children.Add(imageV
                , Constraint.Constant(margin * 2), Constraint.Constant(margin * 2)
                , null, null
            );


            // Levels not listed here get no icons, because AddFly's loop does not run for 0.
            int imageCount = 0;
            switch (model.UserLevel)
            {
                case UserLevel.Normal:
                    imageCount = 1;
                    break;
                case UserLevel.Vip:
                    imageCount = 2;
                    break;
                case UserLevel.Area:
                    imageCount = 3;
                    break;
                case UserLevel.Director:
                    imageCount = 4;
                    break;
                case UserLevel.BonusDirector:
                    imageCount=4;
                    break;
            }
            AddFly(imageCount, labelHeight / 1.8);

            Label nickName = new Label()
            {
                Text = "昵称: " + model.UserName,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = labelHeight,
                WidthRequest = labelWidth,
                FontSize = fontSize,
            };
            // An 11-character name keeps only its last four characters (Remove(0, 7)) after a
            // fixed prefix. A null UserName throws here and is caught by OnBindingContextChanged.
            if (model.UserName.Length ==11)
            {
                try
                {
                    nickName.Text = "昵称: DORBEREL-"+ model.UserName.Remove(0, 7);
                }
                catch (Exception)
                {
                    nickName.Text = "昵称: " + model.UserName; 
                    
                }
            }
            relative.Children.Add(nickName
                , Constraint.Constant(margin * 4 + imageV.WidthRequest), Constraint.Constant(margin * 2)
                , null, null
            );

            Label phoneNumber = new Label()
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = labelHeight,
                WidthRequest = labelWidth,
                FontSize = fontSize,
            };
            // For an 11-character number, the first run of 11 digits has its middle four masked,
            // so "12345678901" becomes "123****8901". A null Mobile throws here.
            if (model.Mobile.Length == 11)
                phoneNumber.Text = "手机号: " + Regex.Replace(model.Mobile, @"(\d{3})\d{4}(\d{4})", "$1****$2");
            else
                phoneNumber.Text = "手机号: " + model.Mobile;
            relative.Children.Add(phoneNumber
                   , Constraint.Constant(margin * 4 + imageV.WidthRequest), Constraint.Constant(margin * 4 + nickName.HeightRequest)
                   , null, null
               );


            // Adds a 20-unit arrow image at the right edge, vertically centred at (100 - 20) / 2 =
            // 40.
            if (isExtra == true)
            {
                Image image = new Image() { WidthRequest = labelHeight, HeightRequest = labelHeight,BackgroundColor=Color.Transparent,Aspect=Aspect.AspectFit };
                image.Source = "back_light";
                relative.Children.Add(image, Constraint.Constant(DefaultConfig.ScreenWidth - image.WidthRequest-margin), Constraint.Constant((CellHeight - labelHeight) / 2), null, null);
            }

            // iOS cells get a drawn 0.5-unit separator along their bottom edge.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Label line = new Label();
                line.BackgroundColor = Color.Silver;
                line.WidthRequest = DefaultConfig.ScreenWidth;
                line.HeightRequest = 0.5;
                relative.Children.Add(line, Constraint.Constant(0), Constraint.Constant(CellHeight - 0.5)
                    , null, null
                );
            }
            
        }
    }

    /// <summary>
    /// Adds no behaviour of its own; MembersListView derives from it.
    /// </summary>
    public class DefaultListView : ListView
    {
        public DefaultListView()
            : base()
        {
        }
    }

    /// <summary>
    /// Adds no behaviour of its own; MembersListViewCell derives from it.
    /// </summary>
    public class DefaultListViewCell : ViewCell
    {
        public DefaultListViewCell()
            : base()
        {

        }
    }
}

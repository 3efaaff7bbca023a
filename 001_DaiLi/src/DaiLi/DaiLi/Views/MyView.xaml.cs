/*
 * Builds the "my" page: a black top bar and a header built from the stored user info, above a list
 * of tappable rows declared in the XAML. The constructor reads the "UserInfo_App" JSON string from
 * the storage service and deserializes it into model before InitViews runs, because the header is
 * created from that model. InitEvent then attaches one tap recognizer per row, and each one
 * re-raises its own public event with this view as sender. A host page subscribes to those events
 * to react to taps, and a tap on a row with no subscriber does nothing.
 */
using System;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Model;
using Framework.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DaiLi.Views
{
    /// <summary>
    /// 我的页面
    /// </summary>
    public partial class MyView : ContentView
    {
        #region Event

        /// <summary>
        /// Raised when the header view (top) is tapped, not the top bar. Subscribers can be added
        /// at any time after construction, because each handler checks for null when the tap
        /// happens rather than when it is wired.
        /// </summary>
        public EventHandler TapEvent;
        #endregion

        #region Private
        /// <summary>
        /// Placed in grid row 0, column 0 by InitViews, with the title and left and right button
        /// images set there.
        /// </summary>
        public DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// Filled once in the constructor from the stored JSON, so later changes to that storage
        /// entry are not seen by this view.
        /// </summary>
        public UserInfoModel model;
        public MyTopView top;


        /// <summary>
        /// Each of these is raised by the tap handler of one XAML row in InitEvent. While a field
        /// is null, taps on its row are ignored.
        /// </summary>
        public EventHandler AuthonEvent;
        public EventHandler CardIdEvent;
        public EventHandler EliteEvent;
        public EventHandler OrderSearchEvent;
        public EventHandler AboutUsEvent;
        public EventHandler XieYiEvent;
        public EventHandler YiJianEvent;
        public EventHandler DirectorUpdateEvent;
        public EventHandler BindingCardEvent;
        public EventHandler WithdrawalEvent;
        #endregion

        public MyView(double width, double height)
        {
            InitializeComponent();
            this.rootGrid.WidthRequest = width;
            this.rootGrid.HeightRequest = height;
            this.rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            // This has to run before InitViews, because MyTopView is built from model, which would
            // otherwise still be null.
            var userInfo = DependencyService.Get<IStorageService>().Get<string>("UserInfo_App");
            model = JsonConvert.DeserializeObject<UserInfoModel>(userInfo);
            InitViews();
            InitEvent();
        }


        #region modelHandle  

        /// <summary>
        /// 处理顶部
        /// </summary>
        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("我的");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.SetLeftBtn("tongzhi");

            topBar.SetRightBtn("set");

            // The header sits in grid row 1, directly under the bar, and receives the model
            // together with the value 100.
            top = new MyTopView(model, 100);
            rootGrid.Children.Add(top, 0, 1);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            top.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                if (TapEvent != null)
                {
                    TapEvent(this, new EventArgs());
                }
            };

            // The hide decision reads Config.DefaultConfig.UserInfo, not the model deserialized in
            // the constructor. Users at either director level lose the upgrade row and its
            // separator line. The row keeps its tap handler, but a view with IsVisible false
            // receives no taps.
            if (Config.DefaultConfig.UserInfo.UserLevel == UserLevel.BonusDirector || Config.DefaultConfig.UserInfo.UserLevel == UserLevel.Director)
            {
                director_update.IsVisible = false;
                sper_line.IsVisible = false;
            }
        }

        /// <summary>
        /// 事件
        /// </summary>
        void InitEvent()
        {
            // The recognizers attach to elements named in the XAML, so renaming one there means
            // renaming it here too. Every handler passes this view as sender and a new empty
            // EventArgs.
            TapGestureRecognizer eliteTap = new TapGestureRecognizer();
            eliteList.GestureRecognizers.Add(eliteTap);
            eliteTap.Tapped += (sender, e) =>
            {
                if (EliteEvent != null)
                {
                    EliteEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap = new TapGestureRecognizer();
            authon.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                if (AuthonEvent != null)
                {
                    AuthonEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap1 = new TapGestureRecognizer();
            order_search.GestureRecognizers.Add(tap1);
            tap1.Tapped += (sender, e) =>
            {
                if (OrderSearchEvent != null)
                {
                    OrderSearchEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap2 = new TapGestureRecognizer();
            AboutUs.GestureRecognizers.Add(tap2);
            tap2.Tapped += (sender, e) =>
            {
                if (AboutUsEvent != null)
                {
                    AboutUsEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap3 = new TapGestureRecognizer();
            XieYi.GestureRecognizers.Add(tap3);
            tap3.Tapped += (sender, e) =>
            {
                if (XieYiEvent != null)
                {
                    XieYiEvent(this, new EventArgs());
                }
            };
            TapGestureRecognizer tap4 = new TapGestureRecognizer();
            YiJian.GestureRecognizers.Add(tap4);
            tap4.Tapped += (sender, e) =>
            {
                if (YiJianEvent != null)
                {
                    YiJianEvent(this, new EventArgs());
                }
            };
            TapGestureRecognizer tap5 = new TapGestureRecognizer();
            director_update.GestureRecognizers.Add(tap5);
            tap5.Tapped += (sender, e) =>
            {
                if (DirectorUpdateEvent != null)
                {
                    DirectorUpdateEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap6 = new TapGestureRecognizer();
            binding_card.GestureRecognizers.Add(tap6);
            tap6.Tapped += (sender, e) =>
            {
                if (BindingCardEvent != null)
                {
                    BindingCardEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap7 = new TapGestureRecognizer();
            card_ID.GestureRecognizers.Add(tap7);
            tap7.Tapped += (sender, e) =>
            {
                if (CardIdEvent != null)
                {
                    CardIdEvent(this, new EventArgs());
                }
            };

            TapGestureRecognizer tap8 = new TapGestureRecognizer();
            withdrawal.GestureRecognizers.Add(tap8);
            tap8.Tapped += (sender, e) =>
            {
                if (WithdrawalEvent != null)
                {
                    WithdrawalEvent(this, new EventArgs());
                }
            };
        }



        #endregion
    }
}

/*
 * Pops up a list of strings as tappable rows stacked above the bottom of the screen, over a
 * transparent full-screen backdrop. Every element is placed at an absolute position in one
 * RelativeLayout, computed from the DefaultConfig screen size. Tapping a row raises SelectItem
 * with a SelectedModel for that row and then closes the popup. Tapping the backdrop closes it
 * without raising anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaiLi.Control;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DaiLi.Pages.PopUpPage
{
    /// <summary>
    /// Carries the chosen row; it is passed as the sender of SelectItem, not inside the EventArgs.
    /// </summary>
    public class SelectedModel
    {
        /// <summary>
        /// 选择的数组
        /// </summary>
        /// <value>The select index.</value>
        public int SelectIndex { get; set; }

        /// <summary>
        /// 选择的类型文字
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
    }

    public class ActionSheetPage : PopupPage
    {

        /// <summary>
        /// A public delegate field rather than an event; subscribers must cast sender to
        /// SelectedModel to read the choice.
        /// </summary>
        public EventHandler SelectItem;

        RelativeLayout relative = new RelativeLayout();
        ContentView page_bg;
        List<string> list = new List<string>();
        /// <summary>
        /// Height of each row and the base spacing; the panel is inset 2 * margin from the left and
        /// the bottom.
        /// </summary>
        double heightLab = 50;
        double margin = 10;

        /// <summary>
        /// The list order fixes the row order and each row's SelectIndex; an empty list gives a
        /// zero-height panel and no rows.
        /// </summary>
        public ActionSheetPage(List<string> list)
        {
            this.list = list;
            this.Content = relative;
            InitViews();
            InitMethod();
        }

        void InitViews()
        {
            this.Animation = new VerifyCodeAnimation();

            // Added first so that everything added later draws above it; taps on rows reach the
            // rows, and taps anywhere else hit this backdrop.
            page_bg = new ContentView { BackgroundColor = Color.Transparent, WidthRequest = Config.DefaultConfig.ScreenWidth, HeightRequest = Config.DefaultConfig.ScreenHeight };
            relative.Children.Add(page_bg, Constraint.Constant(0), Constraint.Constant(0));

            var contentView = new ContentView
            {
                BackgroundColor = Color.White,
                HeightRequest = heightLab * list.Count,
                WidthRequest = Config.DefaultConfig.ScreenWidth - 4 * margin

            };
            // The panel's top edge sits 2 * margin above the bottom, e.g. screen height 812 with 3
            // items: 812 - 150 - 20 = 642, and 608 on an iPhone X device after subtracting 34.
            var y = Config.DefaultConfig.ScreenHeight - contentView.HeightRequest - 2 * margin;

            if (Config.DefaultConfig.IsIphoneXDevice)
            {
                y = y - 34;
            }
            // x = 20 with width ScreenWidth - 40, so the panel has equal 20-unit gaps on both
            // sides.
            relative.Children.Add(contentView, Constraint.Constant(margin * 2), Constraint.Constant(y));

            for (var i = 0; i < list.Count; i++)
            {
                var lab = new CustomLabel
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = contentView.WidthRequest,
                    HeightRequest = heightLab,
                    Text = list[i],
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Tag = i

                };
                // Rows are separate children laid over the white panel, not inside it, so each
                // needs its own absolute y: row i starts i * 50 below the panel top.
                var yValue = y + i * heightLab;
                relative.Children.Add(lab, Constraint.Constant(2 * margin), Constraint.Constant(yValue));
                var line = new Label
                {
                    BackgroundColor = Color.Silver,
                    WidthRequest = contentView.WidthRequest,
                    HeightRequest = 0.5


                };
                // The 0.5-high separator covers the bottom of each row, so the last row also draws
                // a line along the panel's bottom edge.
                var lineY = yValue + lab.HeightRequest - line.HeightRequest;
                relative.Children.Add(line, Constraint.Constant(margin * 2), Constraint.Constant(lineY));

                var tap = new TapGestureRecognizer();
                lab.GestureRecognizers.Add(tap);
                // Every row shares one handler, which tells the rows apart by sender.
                tap.Tapped += Tap_Tapped;
            }
        }

        void InitMethod()
        {
            var tapBg = new TapGestureRecognizer();
            page_bg.GestureRecognizers.Add(tapBg);
            tapBg.Tapped += (sender, e) =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            };
        }

        void Tap_Tapped(object sender, EventArgs e)
        {
            // Tag holds the row index set in InitViews, and Text holds the list entry.
            var lab = sender as CustomLabel;
            var m = new SelectedModel
            {
                SelectIndex = lab.Tag,
                Name = lab.Text


            };
            // Listeners are notified before the popup closes; with no subscriber the
            // null-conditional call does nothing and the popup still closes.
            SelectItem?.Invoke(m, new EventArgs());
            Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
        }
    }
}

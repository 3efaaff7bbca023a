/*
 * Builds a fixed bottom tab bar from a list of models, placing one icon button with a caption
 * label under it per model, evenly spaced across the screen width. The model list, ListBtn and
 * ListName share indexes, and each button's TagT equals its index, which is how handlers find the
 * matching model and label. defaultIndex and tempSelectBtn track the current selection. Tapping an
 * icon or caption, or calling TurnToIndex, swaps the selected image and caption colour on the main
 * thread and raises ButtonClick with the new index. Tapping the already selected tab only logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DaiLi.Config;
using Framework.Controls;
using DaiLi.Services;
using Xamarin.Forms;
using DaiLi.Model;
using DaiLi.Delegate;

namespace DaiLi.Control
{
    /// <summary>
    /// Title and image sources for one tab: ImgSelect is shown while the tab is selected,
    /// ImgUnSelect otherwise.
    /// </summary>
    public class DefaultBottomBarModel
    {
        public String Name { get; set; }
        public String ImgSelect { get; set; }
        public String ImgUnSelect { get; set; }
    }

    /// <summary>
    /// Caption colours for selected and unselected tabs; the defaults apply unless a caller assigns
    /// the fields.
    /// </summary>
    public class DefaultBottomColor
    {
        public Color SelectColor = DefaultConfig.DorberelColor;
        public Color UnSelectColor = Color.White;
    }

    public class DefaultBottomBarView : ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        List<DefaultBottomBarModel> list;
        DefaultBottomColor labColor;
        /// <summary>
        /// Raised after a selection change with the boxed int tab index as sender, so handlers must
        /// cast sender to int.
        /// </summary>
        public EventHandler ButtonClick;
        List<Label> ListName = new List<Label>();
        List<CustomButton> ListBtn = new List<CustomButton>();
        //default 表示 启动之后默认选中的的位置
        int defaultIndex = 0;
        double ImgWidth = 34;
        double defaultheight = 48;
        /// <summary>
        /// Extra height on iPhone X devices, giving a bar 68 high instead of 48.
        /// </summary>
        double margin_iPhoneX = 20;

        public DefaultBottomBarView(List<DefaultBottomBarModel> list, DefaultBottomColor color)
        {
            this.labColor = color;
            this.list = list;
            this.WidthRequest = DefaultConfig.ScreenWidth;
            this.HeightRequest = defaultheight;
            if (DefaultConfig.IsIphoneXDevice) this.HeightRequest = defaultheight + margin_iPhoneX;
            this.BackgroundColor = Color.White;
            this.Content = relative;
            InitViews();
        }

        void InitViews()
        {
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var model = list[i];
                    InitItems(model, i);
                }
                // A 0.5-high silver separator along the top edge, added after all the items.
                Label lineLab = new Label()
                {
                    BackgroundColor = Color.Silver,
                    WidthRequest = this.WidthRequest,
                    HeightRequest = 0.5,

                };
                relative.Children.Add(lineLab, Constraint.Constant(0), Constraint.Constant(0), null, null);

            }
            catch (Exception ex)
            {
                // A failure while building is only logged, so the bar may hold just the items
                // built before it.
                Debug.WriteLine(ex);
            }
        }
        /// <summary>
        /// Overwritten by each InitItems call; each Tapped handler is attached to the recognizer
        /// created in that same call.
        /// </summary>
        TapGestureRecognizer tap;
        void InitItems(DefaultBottomBarModel model, int i)
        {
            // Equal gaps between and around the icons: with a 375-wide screen and 4 items, (375 -
            // 4 * 34) / 5 = 47.8, so item 1 starts at 34 * 1 + 47.8 * 2 = 129.6.
            double margin = (DefaultConfig.ScreenWidth - list.Count * ImgWidth) / (list.Count + 1);
            var lab = new Label()
            {
                Text = model.Name,
                TextColor = labColor.UnSelectColor,
                BackgroundColor = Color.Transparent,
                WidthRequest = ImgWidth,
                HeightRequest = defaultheight - ImgWidth,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12
            };
            // Caption sits at y 29 with height 14 (48 - 34), overlapping the lower edge of the
            // 34-high icon.
            relative.Children.Add(lab, Constraint.Constant(ImgWidth * i + margin * (i + 1)), Constraint.Constant(ImgWidth - 5), null, null);

            CustomButton imgView = new CustomButton()
            {
                WidthRequest = ImgWidth,
                HeightRequest = ImgWidth,
                BackgroundColor = Color.Transparent,
                TagT = i
            };
            relative.Children.Add(imgView, Constraint.Constant(ImgWidth * i + margin * (i + 1)), Constraint.Constant(0), null, null);
            ListBtn.Add(imgView);

            ListName.Add(lab);
            //一开始 defaultIndex 默认为0 
            if (defaultIndex == i)
            {
                // Records the initially selected button so the first switch can reset its image;
                // with an empty list it stays null, and TurnToIndex then rejects every index.
                tempSelectBtn = imgView;
                imgView.Image = model.ImgSelect;
                lab.TextColor = labColor.SelectColor;
            }
            else
            {
                imgView.Image = model.ImgUnSelect;
            }
            tap = new TapGestureRecognizer();
            lab.GestureRecognizers.Add(tap);
            imgView.Clicked += (sender, e) =>
                {
                    Debug.WriteLine("tag = " + imgView.TagT);
                    if (defaultIndex == imgView.TagT)
                    {
                        Debug.WriteLine("点击相同的元素");
                    }
                    else
                    {
                        // The image swap and the defaultIndex update are queued to the main
                        // thread, while ButtonClick below fires at once, so handlers may run
                        // before the new selection shows.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                tempSelectBtn.Image = list[defaultIndex].ImgUnSelect;
                                imgView.Image = list[imgView.TagT].ImgSelect;
                            }
                            catch (Exception)
                            {
                                Debug.WriteLine(list[defaultIndex].ImgUnSelect + "图片不存在");
                            }

                            ListName[defaultIndex].TextColor = labColor.UnSelectColor;
                            ListName[imgView.TagT].TextColor = labColor.SelectColor;
                            defaultIndex = imgView.TagT;
                            tempSelectBtn = imgView;

                        });
                        ButtonClick?.Invoke(imgView.TagT, new EventArgs());


                    }
                };
            // Caption taps follow the same steps as the button click, using the button's TagT as
            // the index.
            tap.Tapped += (sender, e) =>
            {
                Debug.WriteLine("tag = " + imgView.TagT);
                if (defaultIndex == imgView.TagT)
                {
                    Debug.WriteLine("点击相同的元素");
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        tempSelectBtn.Image = list[defaultIndex].ImgUnSelect;
                        imgView.Image = list[imgView.TagT].ImgSelect;

                        ListName[defaultIndex].TextColor = labColor.UnSelectColor;
                        ListName[imgView.TagT].TextColor = labColor.SelectColor;
                        defaultIndex = imgView.TagT;
                        tempSelectBtn = imgView;
                    });
                    ButtonClick?.Invoke(imgView.TagT, new EventArgs());
                }
            };
        }

        /// <summary>
        /// The currently selected button, kept so the next switch can restore its unselected image
        /// without searching ListBtn.
        /// </summary>
        CustomButton tempSelectBtn = null;
        /// <summary>
        /// Selects a tab from code by index, with the same visual swap and ButtonClick event as a
        /// tap; indexes outside 0 to count - 1 are logged and ignored.
        /// </summary>
        public void TurnToIndex(int index)
        {
            if (index < 0 || index >= ListBtn.Count)
            {
                Debug.WriteLine("超出索引");
            }
            else
            {
                Debug.WriteLine("tag = " + index);
                if (defaultIndex == index)
                {
                    Debug.WriteLine("点击相同的元素");
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        tempSelectBtn.Image = list[defaultIndex].ImgUnSelect;
                        ListBtn[index].Image = list[ListBtn[index].TagT].ImgSelect;

                        ListName[defaultIndex].TextColor = labColor.UnSelectColor;
                        ListName[ListBtn[index].TagT].TextColor = labColor.SelectColor;
                        defaultIndex = ListBtn[index].TagT;
                        tempSelectBtn = ListBtn[index];
                    });
                    ButtonClick?.Invoke(ListBtn[index].TagT, new EventArgs());

                }
            }

        }
    }
}

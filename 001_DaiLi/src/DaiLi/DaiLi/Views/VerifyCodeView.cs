/*
 * Provides a pop-up captcha panel and the bordered code-entry box it contains. Both views place
 * their children in a RelativeLayout at constant positions, computed once from the size passed to
 * the constructor, so later resizing does not move anything. VerifyCodeView stacks a close button,
 * a prompt, the captcha image, the input box and a submit button from top to bottom with a 13-unit
 * margin, and reports taps through ExitEvent, ImageTapped and SubmitEvent. The image gets no
 * source here; the host sets img.Source and reads the typed code from inputView.entry.
 */
using System;
using Xamarin.Forms;
using Framework.Controls;
using DaiLi;

namespace DaiLi.Views
{
    //验证码输入框
    public class VerifyCodeInputView:ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// Public so the host can read the entered text. Its size follows this view's requested
        /// size.
        /// </summary>
        public CustomEntry entry;

        public VerifyCodeInputView(double width,double height)
        {
            Content = relative;
            WidthRequest = width;
            HeightRequest = height;
            // Initviews reads WidthRequest and HeightRequest rather than its own parameters, so
            // both must be set before this call.
            Initviews(width, height);
        }

        void Initviews(double width,double height)
        {
            //背景框
            var bg = new Framework.Controls.CustomButton
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest,
                BorderRadius = 2,
                BackgroundColor = Color.White,
                BorderColor = Color.Black,
                BorderWidth = 1
            };
            relative.Children.Add(bg, Constraint.Constant(0), Constraint.Constant(0));
            entry = new CustomEntry { WidthRequest = this.WidthRequest, HeightRequest = this.HeightRequest, Placeholder = "请输入验证码" , HorizontalTextAlignment = TextAlignment.Center};
            //android黑线问题处理
            if (Device.RuntimePlatform == Device.Android)
            {
                entry.FontSize -= 3;
                entry.HeightRequest = HeightRequest * 1.5;
                // The entry is 1.5 times the box height and is moved up by a quarter of the box
                // height, which keeps its centre on the box centre. For height 30, the entry is 45
                // tall with its top at -7.5, so it spans -7.5 to 37.5 with centre 15, the same
                // centre as the 0 to 30 box.
                relative.Children.Add(entry, Constraint.Constant(0), Constraint.Constant(0 - HeightRequest * 0.5 / 2));
            }
            else
            {
                relative.Children.Add(entry, Constraint.Constant(0), Constraint.Constant(0));
            }
        }
    }
    //弹出验证码框
    public class VerifyCodeView : ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        /// <summary>
        /// The gap used between each pair of stacked elements and between the close button and the
        /// top and right edges.
        /// </summary>
        double margin = 13;
        public Image img;
        //验证码输入框
        public VerifyCodeInputView inputView;

        //交互事件处理
        public EventHandler ExitEvent;
        public EventHandler SubmitEvent;
        /// <summary>
        /// Raised with img as sender instead of this view. This class takes no action of its own
        /// when the image is tapped.
        /// </summary>
        public EventHandler ImageTapped;

        public VerifyCodeView(double width, double height)
        {
            Content = relative;
            WidthRequest = width;
            HeightRequest = height;
            BackgroundColor = Color.Transparent;
            InitViews();
        }

        void InitViews()
        {
            double hei = 30;
            var bg = new Framework.Controls.CustomButton
            {
                WidthRequest = this.WidthRequest,
                HeightRequest = this.HeightRequest,
                BorderRadius = 5,
                BackgroundColor = Color.White
            };
            relative.Children.Add(bg, Constraint.Constant(0), Constraint.Constant(0));
            var exit = new Framework.Controls.CustomButton { WidthRequest = 25, HeightRequest = 25, BackgroundColor = Color.Transparent };
            exit.Image = "exit";
            exit.Command = new Command((obj) => {
                if (ExitEvent != null)
                {
                    ExitEvent(this, new EventArgs());
                }
            });
            // The close button sits 13 from the top and right edges, so its x is the width minus
            // 25 minus 13.
            relative.Children.Add(exit, Constraint.Constant(WidthRequest - exit.WidthRequest - margin), Constraint.Constant(margin));
            var title = new Label();
            title.Text = "请输入下面图形中的验证码";
            title.TextColor = Color.Black;
            title.BackgroundColor = Color.Transparent;
            title.HeightRequest = hei;
            title.WidthRequest = WidthRequest;
            title.VerticalTextAlignment = TextAlignment.Center;
            title.HorizontalTextAlignment = TextAlignment.Center;
            title.FontSize = 14;
            // The running y positions are: title at 25+26=51, image at 25+39+30=94, input at
            // 25+52+30+40=147, and submit at 25+65+30+40+30=190. With submit 35 tall, the content
            // ends at 225, so the white background, which is HeightRequest tall, covers all of it
            // only when the height is at least 225.
            relative.Children.Add(title, Constraint.Constant((this.WidthRequest - title.WidthRequest) / 2), Constraint.Constant(exit.HeightRequest + margin * 2));
            //图片
            img = new Image { HeightRequest = 40, WidthRequest = this.WidthRequest / 3, BackgroundColor = Color.Transparent };
            relative.Children.Add(img, Constraint.Constant(this.WidthRequest / 2 - img.WidthRequest / 2), Constraint.Constant(exit.HeightRequest + margin * 3 + title.HeightRequest));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => {
                if (ImageTapped != null)
                {
                    ImageTapped(img, e);
                }
            };
            img.GestureRecognizers.Add(tap);
            //输入框
            inputView = new VerifyCodeInputView(this.WidthRequest / 2, hei);
            relative.Children.Add(inputView, Constraint.Constant(this.WidthRequest / 2 - inputView.WidthRequest / 2), Constraint.Constant(exit.HeightRequest + margin * 4 + title.HeightRequest + img.HeightRequest));
            var submit = new Framework.Controls.CustomButton {
                WidthRequest = 80,
                HeightRequest = hei + 5,
                BackgroundColor = Color.Black,
                Text = "提交",
                TextColor = Color.White};
            relative.Children.Add(submit, Constraint.Constant(this.WidthRequest / 2 - submit.WidthRequest / 2), Constraint.Constant(exit.HeightRequest + margin * 5 + title.HeightRequest + img.HeightRequest + inputView.HeightRequest));
            // Submit only raises SubmitEvent. Reading and checking inputView.entry is left to the
            // subscriber.
            submit.Command = new Command((obj) => {
                if (SubmitEvent != null)
                {
                    SubmitEvent(this, new EventArgs());
                }
            });
        }
    }
}

/*
 * Lays out the middle of a withdrawal screen. It has a caption at the top, a large currency sign
 * with a numeric entry centered vertically, and a bottom row showing the withdrawable amount next
 * to a withdraw-all button. Outside code reads and writes the public input and enableMoney views
 * and sets canCarry as the withdrawable limit. A tap on the button is only forwarded through
 * carryAllEvent. The constructor sets the width and height before InitViews runs, because every
 * position in InitViews is computed from those two values.
 */
using System;
using System.Linq;
using DaiLi.Config;
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Views.Withdrawal
{
    /// <summary>
    /// 提现页面中间部分
    /// </summary>
    public  class WithdrawalMiddleView:ContentView
    {
        RelativeLayout relative = new RelativeLayout();
        //输入框
        public CustomEntry input;
        //可提现金额
        public Label enableMoney;
        //边距
        double margin = 10;

        /// <summary>
        /// The largest amount the input may hold. Input_TextChanged compares the parsed input
        /// against it.
        /// </summary>
        public decimal canCarry = 0;
        public WithdrawalMiddleView(double height=200)
        {
            WidthRequest = DefaultConfig.ScreenWidth;
            HeightRequest = height;
            BackgroundColor = Color.White;
            Content = relative;
            InitViews();
        }

        /// <summary>
        /// 初始化内容
        /// </summary>
        private void InitViews()
        {
            //提现金额
            Label lab = new Label()
            {
                Text = "提现金额",
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DefaultConfig.DorberelColor

            };
            lab.HeightRequest = 50;
            lab.WidthRequest = 200;
            relative.Children.Add(lab, Constraint.Constant(2 * margin), Constraint.Constant(margin), null, null);

            Label lab1 = new Label()
            {
                Text = "¥",
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            lab1.HeightRequest = 50;
            lab1.WidthRequest = 50;
            lab1.FontSize = 40;
            lab1.FontAttributes = FontAttributes.Bold;
            // Centers the 50-high sign and input vertically. With the default height of 200, y =
            // (200-50)/2 = 75.
            double y = (HeightRequest - lab1.HeightRequest) / 2;
            relative.Children.Add(lab1, Constraint.Constant(margin * 2), Constraint.Constant(y), null, null);


            input = new CustomEntry()
            {
                HeightRequest = 50,
                WidthRequest = WidthRequest - lab1.WidthRequest - 4 * margin,
                HorizontalTextAlignment=TextAlignment.Start,
                FontSize=26,
                TextColor=Color.Black,
                FontAttributes=FontAttributes.Bold,
                Keyboard=Keyboard.Numeric
            };
            if (Device.RuntimePlatform== Device.Android)
            {
                // On Android the entry is placed 5 units lower than on other platforms, against
                // the same sign.
                relative.Children.Add(input, Constraint.Constant(lab1.WidthRequest+margin*2), Constraint.Constant(y + 5), null, null);

            }
            else
            {
                relative.Children.Add(input, Constraint.Constant(lab1.WidthRequest + margin * 2), Constraint.Constant(y), null, null);
            }


            //可用余额
            StackLayout sy = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                WidthRequest = WidthRequest - 4 * margin,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            // Pins the balance row one margin above the bottom. With a height of 200, it sits at
            // 200-40-10 = 150.
            relative.Children.Add(sy, Constraint.Constant(2 * margin), Constraint.Constant(HeightRequest - sy.HeightRequest - margin), null, null);
            //可提现金额
            enableMoney = new Label()
            {
                Text = "可提现金额 加载中...",
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            enableMoney.HeightRequest = 40;
            sy.Children.Add(enableMoney);
            // An empty label of width 10 acts as a spacer between the amount text and the button.
            sy.Children.Add(new Label() { HeightRequest = 40, WidthRequest = 10 });

            //全部提现按钮
            CustomButton btn = new CustomButton();
            btn.Text = "全部提现";
            btn.BackgroundColor = Color.Transparent;
            btn.TextColor = DefaultConfig.DorberelColor;

            btn.HeightRequest = 40;
            
            sy.Children.Add(btn);

            btn.Clicked += Btn_Clicked;


        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
            // Only notifies subscribers, with this view as sender. Filling in the full amount is
            // left to the handler.
            carryAllEvent?.Invoke(this,new EventArgs());
        }
        public EventHandler carryAllEvent;

        /// <summary>
        /// This handler keeps the entry within two decimal places and within canCarry. It rejects a
        /// change by putting back OldTextValue. Worked example: typing "12.345" splits into "12"
        /// and "345", and because the second part is longer than 2, the text reverts to "12.34".
        /// </summary>
        private void Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            //此处进行输入事件判断
            CustomEntry s = sender as CustomEntry;


            System.Diagnostics.Debug.WriteLine(e.NewTextValue);
           
            if (e.NewTextValue.Contains("."))
            {
                string[] temp = e.NewTextValue.Split('.');

                if (temp[1].Length>2)
                {
                    s.Text = e.OldTextValue;
                }
                else
                {
                  System.Diagnostics.Debug.WriteLine(temp[1]);
             
                }
            }
          
            // An amount above canCarry shows a dialog and also reverts the text. That means the
            // input can never show more than the withdrawable balance.
            if (e.NewTextValue.ToDecimal()> canCarry)
            {
                //提示内容
                DialogManager.Show("可提现余额不足!", false);
                s.Text = e.OldTextValue;
            }
        }
        private bool CheckIsToDecimal(String text)
        {
            // Compares the text with the string form of its ToDecimal conversion, to see whether
            // the text is written exactly as that number prints.
            if (text==text.ToDecimal().ToString())
            {
                System.Diagnostics.Debug.WriteLine("全是数字");
                System.Diagnostics.Debug.WriteLine(text.ToDecimal());
            }
            else
            {
                if (text.Contains("."))
                {
                    string[] temp = text.Split('.');

                    if (temp[1].Length > 2)
                    {
                        return false;
                    }
                    
                }
                System.Diagnostics.Debug.WriteLine(text.ToDecimal());
                return false;
            }
            return false;
        }


    }
}

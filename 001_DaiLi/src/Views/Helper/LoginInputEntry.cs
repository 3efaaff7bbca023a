/*
 * Builds a fixed-size input row for login and bank-card forms: a RelativeLayout holding a left
 * icon, a border or bottom line, and controls chosen by the InputType passed to the constructor.
 * Every child is placed with constant constraints computed once from WidthRequest and
 * HeightRequest, so they are not recomputed if the size changes later. Text layouts expose their
 * CustomEntry through input. Picker layouts hide a Picker behind a Label that opens it on tap and
 * mirrors its selection; callers read the result through BankName, ProvinceName or CityName, which
 * return null while a placeholder shows. Taps on the area code, captcha image and code button are
 * forwarded to the public ButtonClick, TapVCode and CodeEvent handlers, and StartTimer and
 * EndTimer drive the code label's 60-second countdown.
 */
using DaiLi.Config;
using DaiLi.Model;
using Framework.Controls;
using Framework.Utils;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FrameButton = Framework.Controls.CustomButton;

namespace DaiLi.Views//限制输入框
{
    /// <summary>
    /// The InputType is fixed at construction, and each public member only works for the layout
    /// that created its control; for the other layouts those fields stay null or the setters return
    /// early.
    /// </summary>
    public class LoginInputEntry : ContentView
    {
        /// <summary>
        /// The single container for every child; children added later are drawn on top, which
        /// decides whether a transparent button or a label receives taps.
        /// </summary>
        RelativeLayout relative = new RelativeLayout();
        InputType type;
        /// <summary>
        /// Gap in layout units placed around dividers, the area code arrow and the code controls;
        /// several offsets below are multiples of it.
        /// </summary>
        double margin = 5;
        /// <summary>
        /// Assigned only by the Phone, Passwd, Code, VCode and Nomal layouts; it stays null for
        /// BankName and BankCardCity.
        /// </summary>
        public CustomEntry input;
        public Label quhaoLab;
        /// <summary>
        /// Raised when the area code label is tapped, with quhaoLab as sender, so a handler can
        /// rewrite its Text directly.
        /// </summary>
        public EventHandler ButtonClick = null;
        /// <summary>
        /// Font size shared by the entries, picker labels and the non-bordered code label.
        /// </summary>
        private double SizeF = 13;
        private bool isBorder = false;

        /// <summary>
        /// Kept so BankName can tell the placeholder text apart from a real selection.
        /// </summary>
        private string placehold = "";
        /// <summary>
        /// WidthRequest and HeightRequest must be set before InitViews runs, because every child's
        /// size and position is derived from them exactly once.
        /// </summary>
        public LoginInputEntry(double width, double height, InputType type, string img, string placehold, bool isBorder = false)
        {
            this.isBorder = isBorder;
            this.type = type;
            WidthRequest = width;
            HeightRequest = height;
            this.placehold = placehold;
            Content = relative;
            InitViews(placehold, img);
        }
        /// <summary>
        /// Needs input, so it can only be called on the Phone, Passwd, Code, VCode and Nomal
        /// layouts.
        /// </summary>
        public void Clear()//清空文本框
        {
            input.Text = "";
        }
        private void InitViews(string placehold, string img)
        {

            if (isBorder)
            {
                // The Code layout draws its own frame around just the entry part in CodeType, so
                // the full-width frame is skipped here.
                if (type != InputType.Code)
                {
                    var bg = new FrameButton()
                    {
                        BorderWidth = 0.5,
                        BorderColor = Color.Black,
                        WidthRequest = WidthRequest,
                        HeightRequest = HeightRequest,
                        BackgroundColor = Color.Transparent,
                        BorderRadius = 1
                    };
                    // The frame is added first so every later child sits above it.
                    relative.Children.Add(bg, Constraint.Constant(0), Constraint.Constant(0));
                }
            }
            else
            {
                // A silver-backed Label 0.5 high serves as the underline, placed at y =
                // HeightRequest - 1, e.g. y = 39 for a 40-high row.
                var line = new Label()
                {
                    WidthRequest = WidthRequest,
                    HeightRequest = 0.5,
                    BackgroundColor = Color.Silver,

                };
                relative.Children.Add(line, Constraint.Constant(0), Constraint.Constant(HeightRequest - 1));
            }

            //图片
            var leftImage = new Image()
            {
                WidthRequest = this.HeightRequest,
                HeightRequest = this.HeightRequest,
                Scale = 0.5,
                Source = img
            };
            // The icon occupies the square from 0 to HeightRequest at the left; Scale 0.5 draws it
            // at half size inside that square, and each layout starts its own controls at x =
            // HeightRequest or further right.
            relative.Children.Add(leftImage, Constraint.Constant(0), Constraint.Constant(0));

            // Only the Phone, Passwd, Code, VCode and Nomal cases assign input.
            switch (type)
            {
                case InputType.Phone:
                    PhoneType(placehold);
                    break;
                case InputType.Passwd:
                    PassWordType(placehold);
                    break;
                case InputType.Code:
                    CodeType(placehold);
                    break;
                case InputType.VCode:
                    VCodeType(placehold);
                    break;
                case InputType.Nomal:
                    NomalType(placehold);
                    break;
                case InputType.BankName:
                    PickerBankNameType(placehold);
                    break;
                case InputType.BankCardCity:
                    BankCityType();
                    break;
            }
        }

        /// <summary>
        /// Must run after quhaoLab is created, because the recognizer is attached to it.
        /// </summary>
        private void SelectPhoneAreaCode()
        {
            var tapGes = new TapGestureRecognizer();
            quhaoLab.GestureRecognizers.Add(tapGes);
            tapGes.Tapped += (sender, e) =>
            {

                ButtonClick?.Invoke(quhaoLab, e);
            };
        }

        /// <summary>
        /// With HeightRequest H = 40 and margin 5: the area label spans 30 to 80, the arrow 80 to
        /// 90, the divider sits at 95, and qhLabWidth = 80 + 10 + 10 = 100, so the entry runs from
        /// 100 with width W - 100.
        /// </summary>
        private void PhoneType(string placehold)
        {

            //区号开始
            quhaoLab = new Label()
            {
                Text = "+86",
                TextColor = Color.Gray,
                WidthRequest = this.HeightRequest + 10,
                HeightRequest = this.HeightRequest,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,

            };
            // Starting at H - 10 with width H + 10 makes the label end exactly at 2H, where the
            // arrow begins.
            relative.Children.Add(quhaoLab, Constraint.Constant(this.HeightRequest - 10), Constraint.Constant(0));
            SelectPhoneAreaCode();
            //区号下拉表图片
            var jiantouImg = new Image()
            {
                Source = "arrowdown",
                WidthRequest = 10,
                HeightRequest = 11,
                Aspect = Aspect.AspectFit,

            };
            // Vertically centres the arrow, e.g. (40 - 11) / 2 = 14.5.
            double jiantouImgY = (this.HeightRequest - jiantouImg.HeightRequest) / 2;
            relative.Children.Add(jiantouImg, Constraint.Constant(this.HeightRequest * 2), Constraint.Constant(jiantouImgY));
            //分割线
            var label = new Label
            {
                WidthRequest = 1,
                HeightRequest = this.HeightRequest / 2,
                BackgroundColor = Color.Black,
            };
            // The divider is H/2 tall and starts at H/4, which centres it vertically.
            relative.Children.Add(label, Constraint.Constant(this.HeightRequest * 2 + jiantouImg.WidthRequest + margin), Constraint.Constant(this.HeightRequest / 4));
            //区号结束

            double qhLabWidth = this.HeightRequest * 2 + jiantouImg.WidthRequest + margin * 2;
            //手机输入框
            input = new CustomEntry()
            {
                WidthRequest = (this.WidthRequest - qhLabWidth),
                HeightRequest = this.HeightRequest,
                Keyboard = Keyboard.Telephone,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = placehold,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = SizeF
            };
            // The entry starts after the area code block, and its width subtracts that same block
            // from the total width.
            relative.Children.Add(input, Constraint.Constant(qhLabWidth), Constraint.Constant(0));
        }
        /// <summary>
        /// The entry fills everything right of the icon square; IsPassword masks the typed
        /// characters.
        /// </summary>
        private void PassWordType(string placehold)
        {
            //输入框
            double passwdWid = this.HeightRequest;
            input = new CustomEntry()
            {
                WidthRequest = this.WidthRequest - passwdWid,
                HeightRequest = this.HeightRequest,
                Keyboard = Keyboard.Text,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = placehold,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF,
                IsPassword = true
            };
            relative.Children.Add(input, Constraint.Constant(passwdWid), Constraint.Constant(0));

        }
        /// <summary>
        /// Same geometry as PassWordType without masking.
        /// </summary>
        private void NomalType(string placehold)
        {
            //输入框
            double passwdWid = this.HeightRequest;
            input = new CustomEntry()
            {
                WidthRequest = this.WidthRequest - passwdWid,
                HeightRequest = this.HeightRequest,
                Keyboard = Keyboard.Text,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = placehold,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF,
            };
            relative.Children.Add(input, Constraint.Constant(passwdWid), Constraint.Constant(0));
        }
        /// <summary>
        /// Hidden picker paired with bankNameLab; only the BankName layout creates them.
        /// </summary>
        Picker bankNamePicker;
        Label bankNameLab;

        /// <summary>
        /// The Picker is invisible and its text transparent; the Label shows the value and opens
        /// the picker when tapped, so the selection UI comes from the picker while the row keeps
        /// the label's styling.
        /// </summary>
        private void PickerBankNameType(string placehold)
        {
            //选择器
            double passwdWid = this.HeightRequest;
            bankNamePicker = new Picker()
            {
                WidthRequest = WidthRequest - passwdWid,
                HeightRequest = HeightRequest,
                TextColor = Color.Transparent,
                IsVisible = false
            };
            relative.Children.Add(bankNamePicker, Constraint.Constant(passwdWid), Constraint.Constant(0));
            // The handler is attached before bankNameLab is created, but it runs only when the
            // selection changes, after construction has finished.
            bankNamePicker.SelectedIndexChanged += (sender, e) =>
            {
                if (bankNamePicker.SelectedItem != null)
                {
                    bankNameLab.Text = bankNamePicker.SelectedItem.ToString();
                    bankNameLab.TextColor = Color.Black;
                }
                else
                {
                    // A null selection restores the placeholder in silver, which is the state
                    // BankName treats as empty.
                    bankNameLab.Text = placehold;
                    bankNameLab.TextColor = Color.Silver;
                }
            };
            bankNameLab = new Label()
            {
                WidthRequest = WidthRequest - passwdWid,
                HeightRequest = HeightRequest,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF,
                TextColor = Color.Silver,
                Text = placehold
            };
            // Added after the picker so the label is on top and receives taps.
            relative.Children.Add(bankNameLab, Constraint.Constant(passwdWid), Constraint.Constant(0));
            var passwdTapGes = new TapGestureRecognizer();
            bankNameLab.GestureRecognizers.Add(passwdTapGes);
            passwdTapGes.Tapped += (sender, e) =>
            {
                // Focusing the picker opens its selection list on the platform.
                bankNamePicker.Focus();
            };
        }
        /// <summary>
        /// Does nothing unless this row was built with the BankName layout.
        /// </summary>
        public void SetBankCardInfo(List<string> bankNameList)
        {
            if (bankNamePicker == null) return;
            bankNamePicker.ItemsSource = bankNameList;
        }
        public string BankName()
        {
            // Compares against the stored placeholder, so a bank name whose text equals the
            // placeholder is also reported as null.
            if (bankNameLab.Text == placehold) return null;
            return bankNameLab.Text;
        }

        Picker pickerProvinces;
        Picker pickerCity;
        public Label labProvinces;
        public Label labCity;
        /// <summary>
        /// Splits the space right of the icon into a province half and a city half separated by a
        /// thin divider, each half being a hidden Picker under a tappable Label that shows "省" or
        /// "市" until something is chosen.
        /// </summary>
        private void BankCityType()
        {
            double passwdWid = this.HeightRequest;
            // The extra 1 leaves room for the divider; with W = 300 and H = 40, wid = (300 - 40 -
            // 1) / 2 = 129.5, so the province half spans 40 to 169.5.
            double wid = (WidthRequest - passwdWid - 1) / 2;
            //选择器
            pickerProvinces = new Picker()
            {
                WidthRequest = wid,
                HeightRequest = HeightRequest,
                TextColor = Color.Transparent,
                IsVisible = false,
            };
            relative.Children.Add(pickerProvinces, Constraint.Constant(passwdWid), Constraint.Constant(0));
            pickerProvinces.SelectedIndexChanged += (sender, e) =>
            {
                if (pickerProvinces.SelectedItem != null)
                {
                    labProvinces.Text = pickerProvinces.SelectedItem.ToString();
                    labProvinces.TextColor = Color.Black;
                    // Indexes ProvinceList by the picker position, so the names passed to
                    // SetProvinces must be in the same order as BigList and have no more entries
                    // than it.
                    pickerCity.ItemsSource = ProvinceList[pickerProvinces.SelectedIndex].Citys;
                }
                else
                {
                    labProvinces.Text = "省";
                    labProvinces.TextColor = Color.Silver;
                }
            };

            var label = new Label
            {
                WidthRequest = 0.5,
                HeightRequest = passwdWid,
                BackgroundColor = Color.Black
            };
            // The divider sits at H + wid, e.g. 169.5, right where the province half ends.
            relative.Children.Add(label, Constraint.Constant(passwdWid + pickerProvinces.WidthRequest), Constraint.Constant(0));

            pickerCity = new Picker()
            {
                WidthRequest = wid,
                HeightRequest = HeightRequest,
                TextColor = Color.Transparent,
                IsVisible = false,
            };
            // With the example numbers the city picker starts at 169.5 + 0.5 = 170.
            relative.Children.Add(pickerCity, Constraint.Constant(passwdWid + pickerProvinces.WidthRequest + label.WidthRequest), Constraint.Constant(0));
            pickerCity.SelectedIndexChanged += (sender, e) =>
            {
                if (pickerCity.SelectedItem != null)
                {
                    labCity.Text = pickerCity.SelectedItem.ToString();
                    labCity.TextColor = Color.Black;
                }
                else
                {
                    labCity.Text = "市";
                    labCity.TextColor = Color.Silver;
                }
            };

            labProvinces = new Label
            {
                WidthRequest = wid,
                HeightRequest = HeightRequest,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF,
                TextColor = Color.Silver,
                Text = "省",
            };
            relative.Children.Add(labProvinces, Constraint.Constant(passwdWid), Constraint.Constant(0));
            var TapProvinces = new TapGestureRecognizer();
            labProvinces.GestureRecognizers.Add(TapProvinces);
            TapProvinces.Tapped += (sender, e) =>
            {
                pickerProvinces.Focus();
            };
            labCity = new Label
            {
                WidthRequest = wid,
                HeightRequest = HeightRequest,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF,
                TextColor = Color.Silver,
                Text = "市"
            };
            // This label is offset by 1 rather than the divider's 0.5, so it starts at 170.5 in
            // the example.
            relative.Children.Add(labCity, Constraint.Constant(passwdWid + pickerProvinces.WidthRequest + 1), Constraint.Constant(0));
            var TapCity = new TapGestureRecognizer();
            labCity.GestureRecognizers.Add(TapCity);
            TapCity.Tapped += (sender, e) =>
            {
                pickerCity.Focus();
            };
        }
        /// <summary>
        /// Supplies the city lists looked up when a province is picked; replaced by SetProvinces.
        /// </summary>
        List<CityProvinceModel> ProvinceList = new List<CityProvinceModel>();
        /// <summary>
        /// Does nothing unless this row was built with the BankCardCity layout; Provinces fills the
        /// province picker and BigList is kept for the city lookup.
        /// </summary>
        public void SetProvinces(List<string> Provinces, List<CityProvinceModel> BigList)
        {
            if (pickerProvinces == null) return;
            pickerProvinces.ItemsSource = Provinces;
            ProvinceList = BigList;
        }
        /// <summary>
        /// Returns null while the "省" placeholder shows, and likewise CityName for "市".
        /// </summary>
        public string ProvinceName()
        {
            if (labProvinces.Text == "省") return null;
            return labProvinces.Text;
        }
        public string CityName()
        {
            if (labCity.Text == "市") return null;
            return labCity.Text;
        }




        /// <summary>
        /// Raised with this row as sender when the captcha image is tapped; the handler sets
        /// codeImage.Source itself.
        /// </summary>
        public EventHandler TapVCode = null;
        /// <summary>
        /// With W = 300, H = 40 and margin 5: amount = 40 + 15 + 40 = 95, so the entry starts at x
        /// = 40 with width 205.
        /// </summary>
        private void VCodeType(string placehold)
        {
            //验证码输入框
            double amount = this.HeightRequest + margin * 3 + this.HeightRequest;
            input = new CustomEntry
            {
                WidthRequest = WidthRequest - amount,
                HeightRequest = HeightRequest,
                Keyboard = Keyboard.Url,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = placehold,
                BackgroundColor = Color.Transparent,
                FontSize = SizeF
            };
            relative.Children.Add(input, Constraint.Constant(this.HeightRequest), Constraint.Constant(0));

            //分割线
            var label = new Label
            {
                WidthRequest = 1,
                HeightRequest = HeightRequest / 2,
                BackgroundColor = Color.Black
            };
            // The divider's x comes from the entry width alone, not its start, giving 205 + 5 =
            // 210 in the example.
            relative.Children.Add(label, Constraint.Constant(input.WidthRequest + margin), Constraint.Constant(this.HeightRequest / 4));
            //验证码图片
            codeImage = new Image()
            {
                WidthRequest = HeightRequest * 2,
                HeightRequest = HeightRequest,
                Aspect = Aspect.AspectFit
            };
            // The image is 2H wide; in the example it starts at 205 + 10 + 1 = 216 and ends at
            // 296.
            relative.Children.Add(codeImage, Constraint.Constant(input.WidthRequest + margin * 2 + label.WidthRequest), Constraint.Constant(0));

            var vcodeImageTapGes = new TapGestureRecognizer();
            codeImage.GestureRecognizers.Add(vcodeImageTapGes);
            vcodeImageTapGes.Tapped += (sender, e) =>
            {
                TapVCode?.Invoke(this, new EventArgs());
            };
        }
        /// <summary>
        /// Raised by the code button's command, with the command parameter as sender.
        /// </summary>
        public EventHandler CodeEvent = null;
        /// <summary>
        /// Shown by the VCode layout; empty until a caller sets its Source.
        /// </summary>
        public Image codeImage;
        FrameButton codeBtn;
        Label codeLab;
        /// <summary>
        /// Builds the code-entry row plus a "获取验证码" label; a transparent FrameButton is laid over
        /// the label to catch taps, and the label text is what StartTimer and EndTimer rewrite.
        /// </summary>
        private void CodeType(string placehold)
        {
            if (isBorder)
            {
                // Splits the width minus one margin two to one; with W = 305 and margin 5, the
                // entry frame is 200 wide and the code area 100, placed at 205.
                double inputWid = (WidthRequest - margin) / 3 * 2;
                double codeWidth = (WidthRequest - margin) / 3;
                var bg = new FrameButton()
                {
                    BorderWidth = 0.5,
                    BorderColor = Color.Black,
                    WidthRequest = inputWid,
                    HeightRequest = HeightRequest,
                    BackgroundColor = Color.Transparent,
                    BorderRadius = 1
                };
                relative.Children.Add(bg, Constraint.Constant(0), Constraint.Constant(0));
                //输入框
                input = new CustomEntry()
                {
                    WidthRequest = inputWid - HeightRequest - 2 * margin,
                    HeightRequest = HeightRequest,
                    Keyboard = Keyboard.Url,
                    Placeholder = placehold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    BackgroundColor = Color.Transparent,
                    FontSize = SizeF
                };

                // The entry starts after the icon plus two margins, and its width subtracts that
                // same offset from the frame.
                relative.Children.Add(input, Constraint.Constant(this.HeightRequest + 2 * margin), Constraint.Constant(0));

                codeLab = new Label()
                {
                    Text = "获取验证码",
                    FontSize = 12,
                    TextColor = Color.Black,
                    WidthRequest = codeWidth,
                    HeightRequest = HeightRequest,
                    BackgroundColor = Color.Transparent,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                relative.Children.Add(codeLab, Constraint.Constant(inputWid + margin), Constraint.Constant(0));
                // Added after codeLab at the same spot and size, so the transparent button sits
                // above the label and receives taps.
                codeBtn = new FrameButton()
                {
                    BorderWidth = 0.5,
                    BorderColor = Color.Black,
                    WidthRequest = codeWidth,
                    HeightRequest = HeightRequest,
                    BackgroundColor = Color.Transparent
                };
                codeBtn.Command = new Xamarin.Forms.Command(obj =>
                {
                    // obj is the command parameter, not the button.
                    CodeEvent?.Invoke(obj, new EventArgs());
                });
                relative.Children.Add(codeBtn, Constraint.Constant(inputWid + margin), Constraint.Constant(0));
            }
            else
            {
                // The code area is 2H + margin wide; the entry fills the rest right of the icon,
                // and the divider and label are positioned from the entry width plus margins.
                double codeWd = this.HeightRequest + margin + this.HeightRequest;
                //输入框
                input = new CustomEntry()
                {
                    WidthRequest = WidthRequest - codeWd,
                    HeightRequest = HeightRequest,
                    Keyboard = Keyboard.Text,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Placeholder = placehold,
                    BackgroundColor = Color.Transparent,
                    FontSize = SizeF
                };
                relative.Children.Add(input, Constraint.Constant(this.HeightRequest), Constraint.Constant(0));
                //分割线
                var label = new Label
                {
                    WidthRequest = 0.5,
                    HeightRequest = HeightRequest / 2,
                    BackgroundColor = Color.Black
                };
                relative.Children.Add(label, Constraint.Constant(input.WidthRequest + margin), Constraint.Constant(this.HeightRequest / 4));

                // No size is set, so the label and the button over it take their own measured
                // size.
                codeLab = new Label()
                {
                    Text = "获取验证码",
                    BackgroundColor = Color.Transparent,
                    TextColor = DefaultConfig.DorberelColor,
                    FontSize = SizeF,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                relative.Children.Add(codeLab, Constraint.Constant(input.WidthRequest + margin * 2 + label.WidthRequest), Constraint.Constant(0));
                codeBtn = new FrameButton
                {
                    BackgroundColor = Color.Transparent,
                    BorderWidth = 0,
                    FontSize = SizeF
                };
                codeBtn.Command = new Xamarin.Forms.Command(obj =>
                {
                    CodeEvent?.Invoke(obj, new EventArgs());
                });
                relative.Children.Add(codeBtn, Constraint.Constant(input.WidthRequest + margin * 2 + label.WidthRequest), Constraint.Constant(0));
            }

        }
        /// <summary>
        /// Seconds left in the countdown; reset to 60 on every restart and by EndTimer.
        /// </summary>
        int count = 60;
        Timer time;
        /// <summary>
        /// Needs codeLab, so it only applies to the Code layout; repeated calls restart the
        /// countdown from 60.
        /// </summary>
        public void StartTimer()
        {
            // A previous timer, still running or already finished, is stopped and count reset
            // before the new one starts.
            if (time != null)
            {
                time.Stop();
                time = null;
                count = 60;
            }
            time = new Timer(TimeSpan.FromSeconds(1), () =>
            {
                // Decrement happens before display, so the first tick shows "59秒"; after the 61st
                // tick count is -1, "-1秒" is written, then the timer stops and the label text is
                // restored.
                count--;
                codeLab.Text = count + "秒";
                if (count < 0)
                {
                    time.Stop();
                    // The restored text is posted to the main thread; when the timer ends on its
                    // own, count stays -1 until the next StartTimer resets it.
                    Device.BeginInvokeOnMainThread(() => { codeLab.Text = "获取验证码"; });
                }
            });
            time.Start();
        }
        /// <summary>
        /// Stops the countdown early and restores the label text; does nothing if StartTimer was
        /// never called.
        /// </summary>
        public void EndTimer()
        {
            if (time != null)
            {
                time.Stop();
                codeLab.Text = "获取验证码";
                count = 60;
            }
        }
    }
}

/*
 * Collects a six-digit payment password on a custom keypad and submits a withdrawal for the amount
 * given to the constructor. InitViews adds the middle view, which shows the entered-digit
 * indicators, and wires the taps that dismiss the popup. InitKeyBoard fills four grid rows with
 * buttons whose TagT holds the digit, or 12 for delete. Btn_Clicked keeps passWord and the
 * indicators in step. On the sixth digit, WithdrawalSubmit posts the request, and any failure
 * clears both so entry starts over.
 */
using System;
using System.Diagnostics;
using DaiLi.Config;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.Withdrawal;
using DaiLi.Utils;
using Framework.Controls;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages.PopUpPage
{
	public partial class WithdrawalPayPage : PopupPage
	{
		WithdrawalPayMiddleView middle;
        /// <summary>
        /// The amount as passed in; it is sent unchanged as Cost.
        /// </summary>
        public string price { set; get; }

		public WithdrawalPayPage(string price)
		{

			// InitializeComponent runs first so the named grid elements used by InitViews and
			// InitKeyBoard exist.
			InitializeComponent();
            Animation = new VerifyCodeAnimation();
			this.price = price;

			// middle is created here; Btn_Clicked writes to it, so the keypad must not be used
			// before this runs.
			InitViews();

			InitKeyBoard();
		}

		void InitViews()
		{
            middle = new WithdrawalPayMiddleView(price);
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the root grid, like the middle view's exit event, closes the popup without
            // submitting.
            rootGrid.GestureRecognizers.Add(tapGestureRecognizer);
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                PopupNavigation.PopAsync(true);
            };
			rootGrid.Children.Add(middle, 0, 1);
            if (DefaultConfig.IsIphoneXDevice)
            {
                // iPhone X devices get a taller keypad.
                keyboard.HeightRequest = 240;
            }
            middle.ExitEvent += (sender, e) =>
            {
                PopupNavigation.PopAsync(true);
            };
		}

        /// <summary>
        /// Digits typed so far, at most six; its length matches the number of indicators shown in
        /// middle.inputPay.
        /// </summary>
        string passWord = "";

        void InitKeyBoard()
		{
            var FontSize = 19;

            // Rows 1 to 3 hold digits 1–9: row k puts digit i + 3k - 2 in column i.
            for (int i = 0; i < 3; i++)
            {
                CustomButton btn = new CustomButton
                {
                    Text = (i + 1).ToString(),
                    BackgroundColor=Color.White,
                    FontAttributes = FontAttributes.Bold,
                    BorderRadius = 0,
                    TextColor=Color.Black,
                    FontSize=FontSize,
                    TagT=i+1
                };
                btn.Clicked += Btn_Clicked;
                line1.Children.Add(btn, i, 0);
            }

			for (int i = 0; i < 3; i++)
			{
				CustomButton btn = new CustomButton
				{
                    Text = (i + 4).ToString(),
                    BackgroundColor = Color.White,
					FontAttributes = FontAttributes.Bold,
					BorderRadius = 0,
					TextColor = Color.Black,
					FontSize = FontSize,
					TagT=i+4
				};
				btn.Clicked += Btn_Clicked;
				line2.Children.Add(btn, i, 0);
			}

            for (int i = 0; i < 3; i++)
            {
                CustomButton btn = new CustomButton
                {
                    Text = (i + 7).ToString(),
                    BackgroundColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    BorderRadius = 0,
                    TextColor = Color.Black,
                    FontSize = FontSize,
                    TagT=i+7
                };
                btn.Clicked += Btn_Clicked;
                line3.Children.Add(btn, i, 0);
            }
			// The bottom-left cell is a blank transparent button with no handler, which keeps 0 in
			// the middle column.
			CustomButton btn1 = new CustomButton
			{
				
                BackgroundColor = Color.Transparent,
				FontAttributes = FontAttributes.Bold,
				BorderRadius = 0,
				
			};
			line4.Children.Add(btn1, 0, 0);



			CustomButton btn2 = new CustomButton
			{
                Text = "0",
                BackgroundColor = Color.White,
				FontAttributes = FontAttributes.Bold,
				BorderRadius = 0,
				TextColor = Color.Black,
				FontSize = FontSize,
				TagT=0
			};
			btn2.Clicked += Btn_Clicked;
			line4.Children.Add(btn2, 1, 0);


            // Tag 12 is outside 0–9, so Btn_Clicked can tell delete from a digit.
            CustomButton btn3 = new CustomButton
            {
                Text = "删除",
                BackgroundColor = Color.FromHex("#cccccc"),
                BorderRadius = 0,
                TextColor = Color.Black,
                FontSize = FontSize,
                TagT=12
            };
            btn3.Clicked += Btn_Clicked;
            line4.Children.Add(btn3, 2, 0);
		}


		void Btn_Clicked(object sender, EventArgs e)
		{
            CustomButton btn = sender as CustomButton;
            // Delete removes the last indicator (index Length - 1) before shortening the string,
            // and does nothing when nothing is typed.
            if (btn.TagT == 12)
            {
                if (passWord.Length > 0)
                {
                    middle.inputPay.RemoveItem(passWord.Length - 1);
                    passWord = passWord.Substring(0, passWord.Length - 1);
                }
            }
            else
            {
                // Keys after the sixth digit are ignored; after typing 1, 2, 3, passWord is "123"
                // and indicator 2 has just been added.
                if (passWord.Length<6)
                {
                    passWord += btn.TagT.ToString();
                    middle.inputPay.AddItem(passWord.Length-1);
                    // Reaching six digits submits at once; there is no confirm key.
                    if (passWord.Length == 6)
                    {
                        WithdrawalSubmit();
                    }

                }

            }


		}
        void WithdrawalSubmit()
        {
            // The request carries the password and amount; Sign is computed only after Data is
            // filled in.
            var model =new ModelBase<AgentSinglePayModel>{Data=new AgentSinglePayModel{PayPassword= passWord,Cost=price } };

            model.Sign = model.MakeSign();
            // A dialog without a message is shown while the request runs; success dismisses it,
            // and each error path calls Show again with the error message.
            DialogManager.Show(null, false);
            HttpRequest.AsyncPost(APIPathTwo.AgentSinglePay, model, (APIResult<WithdrawLogModel> result) =>
            {
                if (result.Code == 0)
                {
                     DialogManager.Dismiss();
                    Debug.WriteLine(result.Data);

                    // Closing this popup and pushing the result page are UI work, so they run on
                    // the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopupNavigation.PopAsync(true);
                       WithdrawalItemDetialPage page = new WithdrawalItemDetialPage(result.Data);
                        Application.Current.MainPage.Navigation.PushAsync(page);
                    });


                }
                else
                {
                    DialogManager.Show(result.Message, false);
                    // Clearing the indicators and passWord together keeps them in step for the
                    // next attempt.
                    middle.inputPay.RemoveAll();
                    passWord = "";
                }

            }, (APIException obj) => {
                DialogManager.Show(obj.Message, false);

                middle.inputPay.RemoveAll();
                passWord = "";

            }, (APIError obj) => {
                DialogManager.Show(obj.Message, false);
                middle.inputPay.RemoveAll();
                passWord = "";
            });
        }

        void DealPayEnd()
        {
            Device.BeginInvokeOnMainThread(() =>
            { });
        }
	}
}

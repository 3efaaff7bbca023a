/*
 * Builds a bordered input row of a given size: an icon, a CustomEntry and, for the code variant, a
 * button whose label counts down 60 seconds once tapped. Every child's width and position is
 * computed once from WidthRequest and HeightRequest, so the constructor sets those first. Phone
 * and password rows span the full width. The code row splits the width minus padding into two
 * thirds for the field and one third for the button. Callers read the typed text through the
 * public input field.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Framework.Controls;
using Framework.Utils;

namespace DaiLi.Views
{
	public class InputEntry : ContentView
	{

		RelativeLayout relative = new RelativeLayout();

		CustomButton codeBtn;
		Image imgIcon;
		public CustomEntry input;
		InputType type;

		/// <summary>
		/// Gap in units on each side of the icon-to-entry space, and between the code field and its
		/// button.
		/// </summary>
		double padding = 10;
		int Size = 14;
        /// <summary>
        /// Seconds left in the countdown; it is set back to 60 when it reaches zero.
        /// </summary>
        int count = 60;//验证码倒数

        Timer timer;

		public InputEntry(double width,double height,InputType type ,string img, string placehold)
		{
			this.WidthRequest = width;
			// Set before InitViews because every child size and position is derived from these
			// values.
			this.HeightRequest = height;

			this.Content = relative;
			InitViews(type, img, placehold);
		}

		void InitViews(InputType type, string img, string placehold) {

			this.type = type;
			// Phone and Passwd share one layout; a type without a case adds no children and leaves
			// input null.
			switch (type)
			{
				case InputType.Phone:
					DefaultType(placehold,img);
					break;
				case InputType.Passwd:
					DefaultType(placehold, img);
					break;
				case InputType.Code:
					CodeType(placehold, img);
					break;
			}
		}

		/// <summary>
		/// Defaults the type.
		/// </summary>
		/// <param name="placehold">Placehold.</param>
		void DefaultType(string placehold, string img) {
            CustomButton btnbg = new CustomButton() {
                BorderWidth = 0.5,
                BorderColor = Color.Black,
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest,
                BackgroundColor = Color.Transparent,
            };
            relative.Children.Add(btnbg, Constraint.Constant(0), Constraint.Constant(0));
            imgIcon = new Image()
            {
                Source = img,
                WidthRequest = HeightRequest,
                HeightRequest = HeightRequest,
                Scale = 0.5d,
                Aspect = Aspect.AspectFill
            };
            
            // The icon box is square at the row height and drawn at half scale, offset down by a
            // quarter of the height.
            relative.Children.Add(imgIcon, Constraint.Constant(0), Constraint.Constant(HeightRequest/4));


			input = new CustomEntry()
			{
				WidthRequest = WidthRequest - imgIcon.WidthRequest - 2 * padding,
				HeightRequest = HeightRequest,
                HorizontalTextAlignment = TextAlignment.Start,
				Placeholder = placehold,
                BackgroundColor = Color.Transparent,
				FontSize = Size
			};
			
			// The entry starts after the icon plus padding on both sides and takes the remaining
			// width. Example: width 300 and height 40 put the entry at x 60 with width 240.
			relative.Children.Add(input, Constraint.Constant(imgIcon.WidthRequest + 2 * padding), Constraint.Constant(0));


            // Password rows mask the text; every other row built here gets the telephone keyboard.
            if (type == InputType.Passwd)
            {
                input.IsPassword = true;
                input.Keyboard = Keyboard.Chat;
            }
            else
            {
                input.Keyboard = Keyboard.Telephone;
            }
		}
		
		void CodeType(string placehold, string img){
			
            // Example: width 310 and padding 10 give w = 200 for the field border and w2 = 100 for
            // the button, which sits at x 210.
            double w = (WidthRequest - padding) / 3 * 2;
            double w2 = (WidthRequest - padding) / 3;

            CustomButton btnbg = new CustomButton()
            {
                BorderWidth = 0.5,
                BorderColor = Color.Black,
                WidthRequest = w,
                HeightRequest = HeightRequest,
                BackgroundColor = Color.Transparent,
            };
            relative.Children.Add(btnbg, Constraint.Constant(0), Constraint.Constant(0));

            imgIcon = new Image()
            {
                Source = img,
                WidthRequest = HeightRequest,
                HeightRequest = HeightRequest,
                Aspect = Aspect.AspectFill,
                Scale = 0.5d
            };
		
			relative.Children.Add(imgIcon, Constraint.Constant(0), Constraint.Constant(HeightRequest/4.0));
			
			input = new CustomEntry() { 
				WidthRequest = w - imgIcon.WidthRequest - 2 * padding , 
				HeightRequest = HeightRequest,
				Placeholder = placehold, 
				HorizontalTextAlignment =TextAlignment.Start, 
				Keyboard = Keyboard.Telephone,
                BackgroundColor = Color.Transparent,
				FontSize = Size
			};
			
			relative.Children.Add(input, Constraint.Constant(imgIcon.WidthRequest + 2 * padding), Constraint.Constant(0));

            
            codeBtn = new CustomButton()
            {
                Text = "获取验证码",
                FontSize = 12.0,
                TextColor = Color.Black,
                BorderWidth = 0.5,
                BorderColor = Color.Black,
                WidthRequest = w2,
                HeightRequest = HeightRequest,
                BackgroundColor = Color.Transparent
			};
			
			relative.Children.Add(codeBtn, Constraint.Constant(w + padding), Constraint.Constant(0));

            // Each tick decrements count and updates the label on the main thread: it shows "N秒"
            // while counting. At zero it stops the timer, resets count to 60 and restores "获取验证码".
            timer = new Timer(TimeSpan.FromSeconds(1), () => {
                count--;
                Device.BeginInvokeOnMainThread(()=>{
                    Debug.WriteLine(count);
                    if (count == 0)
                    {
                        timer.Stop();
                        count = 60;
                        codeBtn.Text = "获取验证码";
                    }
                    else
                        codeBtn.Text = String.Format("{0}秒", count);
                });
            });

            // Tapping only starts the countdown; no code is requested here.
            codeBtn.Clicked += (sender, e) =>
            {
                timer.Start();
            };

        }
	}
}

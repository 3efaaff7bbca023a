/*
 * Fills a fixed-height white list row with an authentication record: the name at top left, the
 * bold status at top right, the creation time at bottom left, the cost at bottom right and a thin
 * silver divider along the bottom. Each time the binding context changes, the labels are built
 * from the model and pinned at constant offsets computed from the margin, the row height and the
 * configured screen width. Any exception while building is written to debug output and swallowed.
 */
using System;
using DaiLi.Config;
using Xamarin.Forms;

namespace DaiLi.Views.Authentication
{
	public class AuthenListCell : DefaultListViewCell
	{
		RelativeLayout relative = new RelativeLayout();
		/// <summary>
		/// Horizontal insets use twice this value (20) and vertical insets use it once (10).
		/// </summary>
		double margin = 10;
		public AuthenListCell()
		{
			View = relative;
			relative.BackgroundColor = Color.White;
			// The bottom-row and divider positions are computed from this height, so changing it
			// moves them too.
			relative.HeightRequest = 80;

		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            try
            {
                this.InitViews();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
        }

		private void InitViews()
		{
            Model.AuthenRecordModel model = this.BindingContext as Model.AuthenRecordModel;

            // A null context, or one of another type, leaves the row without labels.
            if (model == null)
                return;
			Label RealName = new Label
			{
				Text = model.RealName,
				TextColor = Color.Black,
				HeightRequest = 30,
				WidthRequest = 100,
				BackgroundColor = Color.Transparent,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			relative.Children.Add(RealName, Constraint.Constant(margin * 2), Constraint.Constant(margin));
			Label status = new Label
			{
				TextColor = DefaultConfig.DorberelColor,
				Text = model.Status,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				HeightRequest = 30,
				WidthRequest = 100,
				BackgroundColor = Color.Transparent,
			};
			// Right-aligns the status: with a screen width of 375, x = 375 - 100 - 20 = 255, so
			// the label ends 20 from the right edge.
			relative.Children.Add(status, Constraint.Constant(DefaultConfig.ScreenWidth - status.WidthRequest - margin * 2), Constraint.Constant(margin));
			Label time = new Label
			{
				Text = model.CreateTime,
				TextColor = Color.Silver,
				FontSize = 13,
				HeightRequest = 20,
				WidthRequest = 120,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent,
			};
			// With height 80, y = 80 - 10 - 20 = 50, so the label spans 50 to 70 and leaves a
			// 10-unit bottom margin.
			relative.Children.Add(time, Constraint.Constant(margin * 2), Constraint.Constant(relative.HeightRequest - margin - time.HeightRequest));
			Label cost = new Label
			{
				Text = "手续费:" + model.Cost,
				FontSize = 13,
				TextColor = Color.Black,
				BackgroundColor = Color.Transparent,
				HeightRequest = 20,
				WidthRequest = 120,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};
			// Uses the time label's height, also 20, so cost sits on the same row as the time.
			relative.Children.Add(cost, Constraint.Constant(DefaultConfig.ScreenWidth - cost.WidthRequest - margin * 2), Constraint.Constant(relative.HeightRequest - margin - time.HeightRequest));
			Label gray = new Label
			{
				HeightRequest = .3,
				WidthRequest = DefaultConfig.ScreenWidth,
				BackgroundColor = Color.Silver
			};
			// y = 80 - 0.3 = 79.7 keeps the divider flush with the bottom edge.
			relative.Children.Add(gray, Constraint.Constant(0), Constraint.Constant(relative.HeightRequest - gray.HeightRequest));
		}

	}
}

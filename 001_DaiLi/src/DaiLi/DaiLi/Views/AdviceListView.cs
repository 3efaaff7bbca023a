/*
 * Shows a product list in which each row has a thumbnail, a name, a member price and a retail
 * price, plus a button that starts a recommendation for that row. AdviceListView sets the row
 * height, turns on pull-to-refresh and uses AdviceListCell as the row template. Each cell builds a
 * RelativeLayout once, placing every child at a fixed constant position worked out from HeightR,
 * the 10-point margin and the screen width. The cell's labels and image take their content from
 * the Name, VipPrice, SellPrice and ThumbImage properties of the row's binding context.
 */
using System;

using Xamarin.Forms;
using DaiLi.Model;
using DaiLi.Config;

using Framework.Extensions;
using Framework.Controls;
using Framework.Utils;

namespace DaiLi.Views
{
	public class AdviceListView:DefaultListView
	{
		/// <summary>
		/// Cells lay out their children against this height, but RowHeight below is a separate
		/// literal, so changing one without the other puts the cell contents out of line with the
		/// row.
		/// </summary>
		public static double HeightR = 120;
		public AdviceListView ()
		{
			RowHeight = 120;
			IsPullToRefreshEnabled = true;
			ItemTemplate = new DataTemplate (typeof(AdviceListCell));
			BackgroundColor = Color.FromRgb (242,242,242);
		}
	}

  public class AdviceListCell:DefaultListViewCell
  {
    private double margin = 10;
    private RelativeLayout relative = new RelativeLayout();
    /// <summary>
    /// Read once when the cell is created, so changing HeightR later does not move cells that
    /// already exist.
    /// </summary>
    private double CellHeight = AdviceListView.HeightR;

    public AdviceListCell()
    {
      InitViews();

      View=relative;
    }

    private void InitViews() {
      relative.BackgroundColor = Color.White;

      // With the defaults, 120 - 2*10 = 100, which gives a square thumbnail inset 10 from the top
      // and left edges.
      var imgHeight = CellHeight - 2 * margin;
      var mainH=25.0;
      var mainFontS=18.0;
      var vipPriceFontSize=14.0;
      var vipPriceValueFontSize=20.0;
      var retailPriceFontSize=12.0;

      // On Android every font is 2 points smaller, so for example the name drops from 18 to 16.
      if (Device.RuntimePlatform == Device.Android) {
        mainFontS-=2;
        vipPriceFontSize-=2;
        vipPriceValueFontSize-=2;
        retailPriceFontSize-=2;
      }

      var img = new Image {
        WidthRequest=imgHeight,
        HeightRequest=imgHeight,
        Aspect=Aspect.AspectFill
      };
      img.SetBinding(Image.SourceProperty,"ThumbImage");
      relative.Children.Add(img,
        Constraint.Constant(margin),
        Constraint.Constant(margin)
      );

      var main = new Label ();
      // Leaves room for the image on the left and a band of the same width on the right; the text
      // column starts at x = 100 + 2*10 = 120.
      main.WidthRequest=DefaultConfig.ScreenWidth-2*img.WidthRequest;
      main.HeightRequest=40;
      main.FontSize=mainFontS;
      main.TextColor=Color.Black;
      main.VerticalTextAlignment=TextAlignment.Start;
      main.HorizontalTextAlignment=TextAlignment.Start;
      main.SetBinding(Label.TextProperty,"Name");
      relative.Children.Add (main,
        Constraint.Constant(img.WidthRequest+2*margin),
        Constraint.Constant(margin)
      );

      //会员价
      Label vipPrice = new Label () { Text = "会员价",
        VerticalTextAlignment=TextAlignment.End, HorizontalTextAlignment=TextAlignment.Start
      };
      vipPrice.WidthRequest = 50;
      vipPrice.HeightRequest=mainH;
      vipPrice.FontSize=vipPriceFontSize;
      vipPrice.BackgroundColor = Color.Transparent;
      // y = 120 - 2*25 - 10 = 60, which stacks this row directly above the retail-price row at 85.
      relative.Children.Add (vipPrice,
        Constraint.Constant(img.WidthRequest+2*margin),
        Constraint.Constant(CellHeight-2*mainH-margin));

      //会员价值
      Label vipPriceValue = new Label () {
        VerticalTextAlignment=TextAlignment.End, HorizontalTextAlignment=TextAlignment.Start
      };
      vipPriceValue.WidthRequest=100;
      vipPriceValue.HeightRequest=mainH;
      vipPriceValue.BackgroundColor = Color.Transparent;
      vipPriceValue.FontSize=vipPriceValueFontSize;
      vipPriceValue.TextColor=Color.Red;
      vipPriceValue.SetBinding(Label.TextProperty,"VipPrice");
      // Placed right after the 50-wide caption, at x = 120 + 50 = 170 and y = 120 - 25 - 25 - 10 =
      // 60, the same row as the caption.
      relative.Children.Add (vipPriceValue,
        Constraint.Constant(img.WidthRequest+2*margin+ vipPrice.WidthRequest),
        Constraint.Constant(CellHeight-mainH-vipPriceValue.HeightRequest-margin));

      Label retailPrice = new Label () { Text = "零售价",
        VerticalTextAlignment=TextAlignment.End, HorizontalTextAlignment=TextAlignment.Start
      };
      retailPrice.WidthRequest = 40;
      retailPrice.HeightRequest=mainH;
      retailPrice.FontSize=retailPriceFontSize;
      retailPrice.TextColor=Color.Gray;
      retailPrice.BackgroundColor = Color.Transparent;
      relative.Children.Add (retailPrice,
        Constraint.Constant(img.WidthRequest+2*margin),
        Constraint.Constant(CellHeight-mainH-margin));

      Label retailPriceValue = new Label () {
        VerticalTextAlignment=TextAlignment.End, HorizontalTextAlignment=TextAlignment.Start
      };
      retailPriceValue.WidthRequest=100;
      retailPriceValue.HeightRequest=mainH;
      retailPriceValue.BackgroundColor = Color.Transparent;
      retailPriceValue.FontSize=retailPriceFontSize;
      retailPriceValue.TextColor=Color.Gray;
      retailPriceValue.SetBinding(Label.TextProperty, "SellPrice");
      // x = 120 + 40 = 160, on the same row (y = 85) as its caption.
      relative.Children.Add (retailPriceValue,
        Constraint.Constant(img.WidthRequest+2*margin+retailPrice.WidthRequest),
        Constraint.Constant(CellHeight-mainH-margin));

      CustomButton operBtn = new CustomButton ();
      // Sized from the cell height: 84 wide and about 35.3 tall for a 120 row, placed at x =
      // ScreenWidth - 20 - 84 and y ≈ 64.7, so it sits at the bottom right with 20 points below
      // it.
      operBtn.WidthRequest = CellHeight * 0.7;
      operBtn.HeightRequest = CellHeight / 3.4;
      operBtn.BackgroundColor = Color.Black;
      operBtn.Text = "推荐";
      operBtn.TextColor = Color.White;
      relative.Children.Add (operBtn,
        Constraint.Constant(DefaultConfig.ScreenWidth-margin*2-operBtn.WidthRequest),
        Constraint.Constant(CellHeight-margin*2-operBtn.HeightRequest)
      );

	  // Only on iOS, a 0.5-high grey line at y = 119.5 draws the row separator along the cell's
	  // bottom edge.
	  if (Device.RuntimePlatform == Device.iOS) {
		  //底部线
		  var bottomLine = new Label {
			  WidthRequest = DefaultConfig.ScreenWidth-margin*2,
			  HeightRequest = 0.5,
			  BackgroundColor = Color.Gray
		  };

		  relative.Children.Add (bottomLine,
			  Constraint.Constant (margin),
			  Constraint.Constant (CellHeight - 0.5));
	  }

      // Each tap creates a new AdviceListCellDelegate and passes this cell to Recommend.
      operBtn.Clicked += (sender, e) => {
        new Delegate.AdviceListCellDelegate().Recommend(this);
      };

    }
  }
}

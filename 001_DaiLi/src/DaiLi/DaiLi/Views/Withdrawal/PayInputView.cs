/*
 * Draws a six-box PIN-style input row. Each box always holds a bullet character whose color
 * toggles between transparent and black, so a digit can be shown or hidden without changing the
 * layout. A silver label sits behind the white boxes, and the 1-unit gaps between the boxes let it
 * show through as borders. The entry logic lives elsewhere: callers report each change through
 * AddItem, RemoveItem and RemoveAll, by position index. Each update is marshalled onto the UI
 * thread.
 */
using System.Collections.Generic;
using DaiLi.Config;
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Views.Withdrawal
{
    public class PayInputView : ContentView
    {

        RelativeLayout relative = new RelativeLayout();
        double margin = 1;

        //待添加的内容
        List<Label> listLab = new List<Label>();


        public PayInputView(double defaultHeight=45)
        {
            relative.WidthRequest = DefaultConfig.ScreenWidth;
            // One margin is added above and one below. With the default of 45, the row is 47 high.
            relative.HeightRequest = defaultHeight+2*margin;
            BackgroundColor = Color.Transparent;
            Content = relative;

            Initviews();
        }


        /// <summary>
        /// 初始化视图内容
        /// </summary>
        void Initviews()
        {
            //初始化密码输入框容器 
            double y = relative.HeightRequest - 2 * margin;
            // Horizontal start of the row. With a screen width of 375 and y = 45, this is
            // (375-270-7)/2 = 49.
            double x = (DefaultConfig.ScreenWidth - 6 * y - 7 * margin) / 2;

            Label contain = new Label()
            {
                HeightRequest = relative.HeightRequest,
                WidthRequest = 6 * relative.HeightRequest + 7 * margin,
                BackgroundColor = Color.Silver,
            };
            relative.Children.Add(contain, Constraint.Constant(x), Constraint.Constant(0), null, null);

            //输入框内部部分
            for (int i = 0; i < 6; i++)
            {
   
                Label lab = new Label()
                {
                    HeightRequest=y,
                    WidthRequest=relative.HeightRequest,
                    Text="•",
                    FontSize=32,
                    FontAttributes=FontAttributes.Bold,
                    BackgroundColor=Color.White,
                    HorizontalTextAlignment=TextAlignment.Center,
                    TextColor=Color.Transparent,
                    VerticalTextAlignment=TextAlignment.Center
                };
                
                // Each box's left edge comes after i+1 one-unit gaps and i box widths. Worked
                // example: box 0 starts at 50 and box 5 at 49+6+5*47 = 290.
                double cs = x + (i + 1) * margin+i * lab.WidthRequest;
                double cy = margin ;
                if (Device.RuntimePlatform== Device.iOS)
                {
                    relative.Children.Add(lab, Constraint.Constant(cs), Constraint.Constant(cy), null, null);

                }else
                relative.Children.Add(lab, Constraint.Constant(cs), Constraint.Constant(cy), null, null);
                listLab.Add(lab);
            }

        

        }


        /// <summary>
        /// 在指定位置添加内容
        /// </summary>
        /// <param name="length"></param>
        public void AddItem(int length)
        {
          
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only indexes 0 to 5 address a box. Any other value is ignored rather than
                    // indexing past the list.
                    if (length > 5 || length < 0)
                    {
                        return;
                    }
                    // Turning the bullet black makes that position look filled.
                    listLab[length].TextColor = Color.Black;
                });
           
        }

        /// <summary>
        /// 移除指定位置内容
        /// </summary>
        /// <param name="length"></param>
        public void RemoveItem(int length)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (length > 5 || length < 0)
                {
                    return;
                }
                // Making the bullet transparent again hides that position while the box stays in
                // place.
                listLab[length].TextColor = Color.Transparent;
            });
        }

        public void RemoveAll()
        {
   
            // Clears all six positions at once, for example before a fresh entry.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var item in listLab)
                {
                    item.TextColor = Color.Transparent;
                }
            });
        }

    }

}

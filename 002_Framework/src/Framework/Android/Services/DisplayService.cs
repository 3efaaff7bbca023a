/*
 * Converts Android display metrics between pixels, physical inches and the density-independent
 * units that Forms sizes use.
 */
using Android.Util;
using Framework.Services;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 屏幕尺寸: 像素与 dpi 换算成英寸, 英寸换算成 dp (WidthRequest 的单位)
    /// </summary>
    public class DisplayService : IDisplayService
    {
        DisplayMetrics Metrics
        {
            get { return Forms.Context.Resources.DisplayMetrics; }
        }

        public double ScreenWidthInches()
        {
            return Metrics.WidthPixels / Metrics.Xdpi;
        }

        public double ScreenHeightInches()
        {
            return Metrics.HeightPixels / Metrics.Ydpi;
        }

        public double WidthRequestInInches(double inches)
        {
            // Inches times dots per inch gives pixels, and dividing by Density gives units. For
            // example, 1 inch at Xdpi 420 and Density 2.625 is 160.
            return inches * Metrics.Xdpi / Metrics.Density;
        }

        public double HeightRequestInInches(double inches)
        {
            return inches * Metrics.Ydpi / Metrics.Density;
        }
    }
}

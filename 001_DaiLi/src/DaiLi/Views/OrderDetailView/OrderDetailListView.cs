/*
 * Configures a pull-to-refresh list of order detail cells on a light gray background.
 */
using Xamarin.Forms;
using DaiLi.Views;

namespace DaiLi.Views.OrderDetailView
{
	public class OrderDetailListView : DefaultListView
	{
        public OrderDetailListView()
        {
            // Uneven rows are off, so every row uses the fixed height of 100.
            HasUnevenRows = false;
            IsPullToRefreshEnabled = true;
            ItemTemplate = new DataTemplate(typeof(OrderDetialCell));
            BackgroundColor = Color.FromRgb(242, 242, 242);
            RowHeight = 100;
        }
    }
}

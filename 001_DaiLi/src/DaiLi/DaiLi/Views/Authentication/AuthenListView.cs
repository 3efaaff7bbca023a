/*
 * Sets up a white list of AuthenListCell rows with pull-to-refresh turned on. Every row has the
 * same fixed height of 80 units, since uneven rows are off.
 */
using Framework.Controls;
using Xamarin.Forms;

namespace DaiLi.Views.Authentication
{
    public class AuthenListView : DefaultListView
    {

        public AuthenListView()
        {
            HasUnevenRows = false;
            IsPullToRefreshEnabled = true;
            ItemTemplate = new DataTemplate(typeof(AuthenListCell));
            BackgroundColor = Color.White;
            RowHeight = 80;
        }
    }
}

/*
 * Android renderer that calls LoadMore on a WithdrawalTableView whenever a scroll comes to rest
 * with the last row visible.
 */
using Android.Widget;
using DaiLi.Droid;
using DaiLi.Views.Withdrawal;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WithdrawalTableView), typeof(WithdrawalTableViewRenderer))]
namespace DaiLi.Droid
{
    //滚动停在最底部时加载更多
    public class WithdrawalTableViewRenderer : TableViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            // Subscribes only on first attach, so LoadMore is not called twice per scroll.
            if (Control == null || e.OldElement != null)
                return;
            Control.ScrollStateChanged += (sender, args) =>
            {
                // Count - 1 is the last row's index: with 20 rows, stopping with row 19 visible
                // triggers a load.
                if (args.ScrollState == ScrollState.Idle && Control.LastVisiblePosition >= Control.Count - 1)
                    (Element as WithdrawalTableView)?.LoadMore();
            };
        }
    }
}

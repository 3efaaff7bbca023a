/*
 * Registers an Android renderer for DefaultScrollView that reports drags to the Forms control
 * around the normal touch handling.
 */
using Android.Views;
using DaiLi.Control;
using DaiLi.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DefaultScrollView), typeof(DefaultScrollViewRenderer))]
namespace DaiLi.Droid
{
    //手指按下时 DraggingStart, 抬起时 DraggingEnd
    public class DefaultScrollViewRenderer : ScrollViewRenderer
    {
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var scrollView = (DefaultScrollView)Element;
            if (e.Action == MotionEventActions.Down)
                scrollView.DraggingStart();
            // Start fires before the base handling and end fires after it; Cancel also ends the
            // drag, so an interrupted gesture is not left open.
            var handled = base.DispatchTouchEvent(e);
            if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                scrollView.DraggingEnd();
            return handled;
        }
    }
}

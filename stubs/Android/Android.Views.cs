// Stand-in for Xamarin.Android: Android.Views (Window and its flags, keys, touches, views) and Android.Views.InputMethods.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 0x04000000 }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();
        public WindowManagerLayoutParams Attributes
        {
            // Attributes gives a copy here, so changing its Flags has no effect until it is set
            // back, unlike Android, which returns the window's own object.
            get => new WindowManagerLayoutParams { Flags = attributes.Flags };
            set => attributes = new WindowManagerLayoutParams { Flags = value.Flags };
        }
    }

    public enum Keycode { Back = 4 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code) { }
        public bool IsTracking { get; internal set; }
        public void StartTracking() => IsTracking = true;
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent
    {
        float x, y;
        public MotionEventActions Action { get; private set; }
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { Action = action, x = x, y = y };
        public float GetX() => x;
        public float GetY() => y;
    }

    public class View
    {
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;
    }

    public class ViewGroup : View { }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}

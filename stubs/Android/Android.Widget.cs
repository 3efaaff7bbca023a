// Stand-in for Xamarin.Android: Android.Widget (Toast, the text fields and list views the renderers hold).
using System;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using PhoneDevice;

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }

    public class Toast
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Phone.Current.Toast(text);
    }

    public class TextView : View
    {
        public class EditorActionEventArgs : EventArgs { }

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public string Text { get; set; }
        public ImeAction ImeOptions { get; set; }

        // One listener, as Android: subscribing EditorAction replaces the one set before.
        IOnEditorActionListener listener;
        EventHandler<EditorActionEventArgs> editorAction;
        public void SetOnEditorActionListener(IOnEditorActionListener l) { listener = l; editorAction = null; }
        public event EventHandler<EditorActionEventArgs> EditorAction
        {
            add { listener = null; editorAction += value; }
            remove { editorAction -= value; }
        }

        // The keyboard's return key pressed: the IME sends the action it was given.
        public bool OnEditorAction(ImeAction actionCode)
        {
            if (editorAction != null)
            {
                editorAction(this, new EditorActionEventArgs());
                return true;
            }
            return listener?.OnEditorAction(this, actionCode, null) ?? false;
        }
    }

    public class EditText : TextView { }

    public enum ScrollState { Idle = 0, TouchScroll = 1 }

    public class AbsListView : ViewGroup
    {
        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(ScrollState scrollState) { ScrollState = scrollState; }
            public ScrollState ScrollState { get; }
        }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        internal Func<int> CountRows;
        public int Count => CountRows?.Invoke() ?? 0;
        public int LastVisiblePosition { get; private set; }

        // A finger scrolls the list so that the rows up to last show, and lets go.
        internal void ScrollTo(int last)
        {
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(ScrollState.TouchScroll));
            LastVisiblePosition = last;
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(ScrollState.Idle));
        }
    }

    public class ListView : AbsListView { }
}

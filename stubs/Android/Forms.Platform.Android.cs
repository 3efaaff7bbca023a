// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and Forms.Context, FormsAppCompatActivity, the renderer bases.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using Android.Widget;
using Rg.Plugins.Popup;
using Xamarin.Forms.Internals;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            // Init only stores the context and sets the platform name, whereas Xamarin.Forms' Init
            // also registers the renderers and sets up its platform services.
            Context = activity;
            DeviceHost.RuntimePlatform = "Android";
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        Application application;
        bool started;

        // The application's MainPage shows; App.OnStart runs when the activity starts.
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            this.application = application;
            application.MainPage?.SendAppearing();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) application?.SendStart();
            else application?.SendResume();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        // Back: the top popup (as Rg.Plugins.Popup hooks it), else the top modal page or the main page
        // (a NavigationPage pops), else a modal page is popped; with nothing to go back to the activity finishes.
        public override void OnBackPressed()
        {
            if (Popup.SendBackPressed()) return;
            var main = application?.MainPage;
            var modals = main?.Navigation.ModalStack;
            var root = modals?.Count > 0 ? modals.Last() : main;
            if (root != null && root.SendBackButtonPressed()) return;
            if (modals?.Count > 0) { main.Navigation.PopModalAsync(); return; }
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        /// <summary>
        /// The context is ignored here, whereas the Xamarin.Forms renderer passes it on to its
        /// Android ViewGroup base.
        /// </summary>
        protected VisualElementRenderer(Context context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public virtual AView View => this;

        /// <summary>
        /// Only the element is swapped and OnElementChanged raised, whereas the Xamarin.Forms
        /// SetElement also tracks the element's property changes and its children.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }
        public override AView View => Control;

        /// <summary>
        /// The control is only kept in Control, whereas in Xamarin.Forms it is also added as the
        /// renderer's child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class FormsEditText : EditText { }

    // The keyboard's action (ImeOptions Done) completes the entry.
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>, TextView.IOnEditorActionListener
    {
        public EntryRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer() : base(null) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
                var text = new FormsEditText { ImeOptions = ImeAction.Done };
                text.SetOnEditorActionListener(this);
                SetNativeControl(text);
            }
        }

        bool TextView.IOnEditorActionListener.OnEditorAction(TextView v, ImeAction actionId, global::Android.Views.KeyEvent e)
        {
            Element.SendCompleted();
            return true;
        }
    }

    // The cells shown as the rows of a native list: a header row for each section, then its cells.
    public class TableViewRenderer : ViewRenderer<TableView, AListView>
    {
        public TableViewRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use TableViewRenderer(Context) instead.")]
        public TableViewRenderer() : base(null) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null) SetNativeControl(new AListView { CountRows = () => Element.Root?.Sum(s => s.Count + 1) ?? 0 });
        }
    }

    // The finger moves the content: a drag scrolls it (on the axis of the ScrollView's Orientation).
    public class ScrollViewRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
    {
        float downX, downY;
        double startX, startY;

        public ScrollViewRenderer(Context context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ScrollViewRenderer(Context) instead.")]
        public ScrollViewRenderer() { }

        public VisualElement Element { get; private set; }
        public AView View => this;

        public void SetElement(VisualElement element)
        {
            Element = element;
        }

        public override bool OnTouchEvent(global::Android.Views.MotionEvent e)
        {
            var view = (ScrollView)Element;
            if (e.Action == global::Android.Views.MotionEventActions.Down)
            {
                downX = e.GetX(); downY = e.GetY(); startX = view.ScrollX; startY = view.ScrollY;
            }
            else if (e.Action == global::Android.Views.MotionEventActions.Move)
            {
                var horizontal = view.Orientation != ScrollOrientation.Vertical;
                var vertical = view.Orientation != ScrollOrientation.Horizontal;
                view.SetScrolledPosition(horizontal ? Math.Max(0, startX - (e.GetX() - downX)) : view.ScrollX,
                                         vertical ? Math.Max(0, startY - (e.GetY() - downY)) : view.ScrollY);
            }
            return true;
        }
    }
}

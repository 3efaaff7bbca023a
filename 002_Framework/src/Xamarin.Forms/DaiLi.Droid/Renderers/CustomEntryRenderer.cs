/*
 * Android renderer for CustomEntry: it maps ReturnType to the soft keyboard's action key and turns
 * a press of that key into the entry's InvokeCompleted call.
 */
using Android.Views.InputMethods;
using DaiLi.Droid;
using DaiLi.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace DaiLi.Droid
{
    //键盘的返回键按 ReturnType 设置, 按下时调用 InvokeCompleted
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            var entry = e.NewElement as CustomEntry;
            // Nothing to set up while the native control or a CustomEntry is missing.
            if (Control == null || entry == null)
                return;
            switch (entry.ReturnType)
            {
                case ReturnType.Go: Control.ImeOptions = ImeAction.Go; break;
                case ReturnType.Next: Control.ImeOptions = ImeAction.Next; break;
                case ReturnType.Search: Control.ImeOptions = ImeAction.Search; break;
                case ReturnType.Send: Control.ImeOptions = ImeAction.Send; break;
                // Default and any other value give Done.
                default: Control.ImeOptions = ImeAction.Done; break;
            }
            // Subscribes only on first attach, so the handler is added once; it reads Element when
            // fired, so it always reaches the entry currently bound.
            if (e.OldElement == null)
                Control.EditorAction += (sender, args) => (Element as CustomEntry)?.InvokeCompleted();
        }
    }
}

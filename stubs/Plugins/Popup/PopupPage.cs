// Stand-in for Rg.Plugins.Popup: PopupPage, a page shown over the current page by PopupNavigation.
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// Animation starts null here, unlike the library's ScaleAnimation default.
    /// </summary>
    public class PopupPage : ContentPage
    {
        // Runs when the page is pushed and popped; null = no animation.
        public IPopupAnimation Animation { get; set; }

        // What OnBackgroundClicked returns by default.
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        // Back with this popup on top: false = not prevented, so the popup closes.
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        // A tap outside the content: true = close the popup.
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}

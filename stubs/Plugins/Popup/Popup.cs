// Stand-in for Rg.Plugins.Popup: Popup.SendBackPressed, what the Android platform calls on Back.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        // With a popup shown: asks the top popup (OnBackButtonPressed); unless it prevents it, pops it. Returns true.
        // With none: runs backPressedHandler and returns false.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.PopupStack.LastOrDefault();
            if (top != null)
            {
                var isPreventClose = top.SendBackButtonPressed();
                if (!isPreventClose)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (PopupNavigation.PopupStack.Contains(top))
                            await PopupNavigation.RemovePageAsync(top);
                    });
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

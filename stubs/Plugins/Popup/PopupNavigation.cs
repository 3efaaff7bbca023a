// Stand-in for Rg.Plugins.Popup: PopupNavigation (static 1.0.x API), the popup stack the screen shows on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly object locker = new object();
        static readonly List<PopupPage> stack = new List<PopupPage>();
        // Pages whose pop has begun (a second PopAsync takes the one below).
        static readonly HashSet<PopupPage> removing = new HashSet<PopupPage>();

        // The popups shown, oldest first; the last one is on top.
        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (locker) return stack.ToArray(); }
        }

        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (locker)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            }
            var animation = animate ? page.Animation : null;
            animation?.Preparing(page.Content, page);
            // Adding to the list is all that shows a page in this stub, whereas the plugin also
            // adds the page to the platform's window so that it is drawn above the current screen.
            lock (locker)
                stack.Add(page);
            page.SendAppearing();
            if (animation != null)
                await animation.Appearing(page.Content, page);
        }

        public static async Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (locker)
                page = stack.LastOrDefault(p => !removing.Contains(p));
            if (page == null)
                throw new IndexOutOfRangeException("There is not page in PopupStack");
            await RemovePageAsync(page, animate);
        }

        public static async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (locker)
            {
                if (!stack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                if (!removing.Add(page))
                    return;
            }
            try
            {
                var animation = animate ? page.Animation : null;
                if (animation != null)
                    await animation.Disappearing(page.Content, page);
                lock (locker)
                    stack.Remove(page);
                page.SendDisappearing();
                animation?.Disposing(page.Content, page);
            }
            finally
            {
                lock (locker)
                {
                    stack.Remove(page);
                    removing.Remove(page);
                }
            }
        }
    }
}

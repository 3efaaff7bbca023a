// Stand-in for Rg.Plugins.Popup: the animation interface a PopupPage's Animation property takes.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        // Before the page is shown.
        void Preparing(View content, PopupPage page);
        // After the page is removed.
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

// Stand-in for Xamarin.Forms: animations, which jump to their final values at once (no frames are drawn).
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public static class ViewExtensions
	{
		static Task<bool> Done => Task.FromResult(false);
		public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done; }
		public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) { view.TranslationX = x; view.TranslationY = y; return Done; }
	}
}

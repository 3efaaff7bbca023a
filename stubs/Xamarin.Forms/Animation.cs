// Stand-in for Xamarin.Forms: animations, which jump to their final values at once (no frames are drawn).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public static class ViewExtensions
	{
		static Task<bool> Done => Task.FromResult(false);
		public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done; }
		public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) { view.TranslationX = x; view.TranslationY = y; return Done; }
		public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done; }
		public static Task<bool> RelScaleTo(this VisualElement view, double dscale, uint length = 250, Easing easing = null) { view.Scale += dscale; return Done; }
		public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Done; }
		public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null) { view.Rotation += drotation; return Done; }
		public static Task<bool> RotateXTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.RotationX = rotation; return Done; }
		public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.RotationY = rotation; return Done; }
		public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) { view.Layout(bounds); return Done; }
		public static void CancelAnimations(VisualElement view) { }
	}

	public class Animation : IEnumerable<Animation>
	{
		readonly List<Animation> _children = new List<Animation>();
		readonly Action<double> _step;
		readonly double _start, _end;
		readonly Action _finished;

		public Animation() { _step = v => { }; _end = 1; }
		public Animation(Action<double> callback, double start = 0.0, double end = 1.0, Easing easing = null, Action finished = null)
		{
			_step = callback ?? throw new ArgumentNullException(nameof(callback)); _start = start; _end = end; _finished = finished;
		}

		public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(animation);
		public Animation Insert(double beginAt, double finishAt, Animation animation) { _children.Add(animation); return this; }
		public Animation WithConcurrent(Animation animation, double beginAt = 0, double finishAt = 1) { _children.Add(animation); return this; }
		public Animation WithConcurrent(Action<double> callback, double start = 0, double end = 1, Easing easing = null, double beginAt = 0, double finishAt = 1)
		{
			_children.Add(new Animation(callback, start, end, easing));
			return this;
		}

		/// <summary>Runs to the end at once: every step gets its end value, then finished(end, false). Repeats are not run.</summary>
		public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
		{
			RunToEnd();
			finished?.Invoke(_end, false);
		}

		internal void RunToEnd()
		{
			_step(_end);
			foreach (var c in _children) c.RunToEnd();
			_finished?.Invoke();
		}

		public IEnumerator<Animation> GetEnumerator() => _children.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public static class AnimationExtensions
	{
		public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
			=> animation.Commit(self, name, rate, length, easing, finished, repeat);

		public static void Animate(this IAnimatable self, string name, Action<double> callback, double start, double end, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
			=> new Animation(callback, start, end, easing).Commit(self, name, rate, length, easing, finished, repeat);

		public static void Animate(this IAnimatable self, string name, Action<double> callback, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
			=> self.Animate(name, callback, 0, 1, rate, length, easing, finished, repeat);

		public static bool AbortAnimation(this IAnimatable self, string handle) => false;
		public static bool AnimationIsRunning(this IAnimatable self, string handle) => false;
	}
}

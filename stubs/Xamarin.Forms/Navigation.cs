// Stand-in for Xamarin.Forms: INavigation as a NavigationPage, the application (modal stack) and a page in no stack see it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	/// <summary>The application's navigation: the modal stack. Push/Pop without a NavigationPage are not supported (as on Android).</summary>
	internal sealed class AppNavigation : INavigation
	{
		readonly Application _app;
		public AppNavigation(Application app) { _app = app; }

		Page Shown => _app.Modals.Count > 0 ? _app.Modals[_app.Modals.Count - 1] : _app.MainPage;

		public IReadOnlyList<Page> ModalStack => _app.Modals.ToList();
		public IReadOnlyList<Page> NavigationStack => Shown == null ? new List<Page>() : new List<Page> { Shown };

		public Task PushModalAsync(Page page) => PushModalAsync(page, true);

		/// <summary>
		/// The animated flag is ignored, and the returned task is already complete when the call
		/// returns. In Xamarin.Forms, the task completes only after the platform has shown the
		/// page.
		/// </summary>
		public Task PushModalAsync(Page page, bool animated)
		{
			if (page == null) throw new ArgumentNullException(nameof(page));
			if (_app.Modals.Contains(page)) throw new InvalidOperationException("The page is already in the modal stack.");
			var old = Shown;
			old?.SendDisappearing();
			_app.Modals.Add(page);
			page.Parent = _app;
			page.SendAppearing();
			_app.RaiseModalPushed(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			if (_app.Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var page = _app.Modals[_app.Modals.Count - 1];
			page.SendDisappearing();
			_app.Modals.RemoveAt(_app.Modals.Count - 1);
			if (page.Parent == _app) page.Parent = null;
			Shown?.SendAppearing();
			_app.RaiseModalPopped(page);
			return Task.FromResult(page);
		}

		public Task PushAsync(Page page) => PushAsync(page, true);
		public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
		public Task<Page> PopAsync() => PopAsync(true);
		public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
		public Task PopToRootAsync() => PopToRootAsync(true);
		public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
		public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
		public void RemovePage(Page page) => throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
	}

	/// <summary>A NavigationPage's navigation: push/pop on its stack; modal calls go to the application it is shown in.</summary>
	internal sealed class StackNavigation : INavigation
	{
		readonly NavigationPage _owner;
		readonly DetachedNavigation _detached = new DetachedNavigation();
		public StackNavigation(NavigationPage owner) { _owner = owner; }

		INavigation Modal
		{
			get
			{
				for (Element e = _owner.Parent; e != null; e = e.Parent)
				{
					if (e is NavigationPage np) return np.StackNavigation;
					if (e is Application app) return app.AppNavigation;
				}
				return _detached;
			}
		}

		public IReadOnlyList<Page> ModalStack => Modal.ModalStack;
		public IReadOnlyList<Page> NavigationStack => _owner.Pages;
		public Task PushAsync(Page page) => _owner.PushAsync(page, true);
		public Task PushAsync(Page page, bool animated) => _owner.PushAsync(page, animated);
		public Task<Page> PopAsync() => _owner.PopAsync(true);
		public Task<Page> PopAsync(bool animated) => _owner.PopAsync(animated);
		public Task PopToRootAsync() => _owner.PopToRootAsync(true);
		public Task PopToRootAsync(bool animated) => _owner.PopToRootAsync(animated);
		public void InsertPageBefore(Page page, Page before) => _owner.InsertPageBefore(page, before);
		public void RemovePage(Page page) => _owner.RemovePage(page);
		public Task PushModalAsync(Page page) => Modal.PushModalAsync(page, true);
		public Task PushModalAsync(Page page, bool animated) => Modal.PushModalAsync(page, animated);
		public Task<Page> PopModalAsync() => Modal.PopModalAsync(true);
		public Task<Page> PopModalAsync(bool animated) => Modal.PopModalAsync(animated);
	}

	/// <summary>The navigation of a page in no stack: it keeps its own lists and nothing shown changes.</summary>
	internal sealed class DetachedNavigation : INavigation
	{
		readonly List<Page> _stack = new List<Page>();
		readonly List<Page> _modals = new List<Page>();

		public IReadOnlyList<Page> ModalStack => _modals.ToList();
		public IReadOnlyList<Page> NavigationStack => _stack.ToList();
		public Task PushAsync(Page page) => PushAsync(page, true);
		public Task PushAsync(Page page, bool animated) { _stack.Add(page); return Task.CompletedTask; }
		public Task<Page> PopAsync() => PopAsync(true);
		public Task<Page> PopAsync(bool animated) => Task.FromResult(Pop(_stack));
		public Task PopToRootAsync() => PopToRootAsync(true);
		public Task PopToRootAsync(bool animated) { if (_stack.Count > 1) _stack.RemoveRange(1, _stack.Count - 1); return Task.CompletedTask; }
		public Task PushModalAsync(Page page) => PushModalAsync(page, true);
		public Task PushModalAsync(Page page, bool animated) { _modals.Add(page); return Task.CompletedTask; }
		public Task<Page> PopModalAsync() => PopModalAsync(true);
		public Task<Page> PopModalAsync(bool animated) => Task.FromResult(Pop(_modals));
		public void InsertPageBefore(Page page, Page before) { int i = _stack.IndexOf(before); if (i < 0) throw new ArgumentException("before must be in the stack", nameof(before)); _stack.Insert(i, page); }
		public void RemovePage(Page page) => _stack.Remove(page);

		static Page Pop(List<Page> list)
		{
			if (list.Count == 0) return null;
			var p = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return p;
		}
	}
}

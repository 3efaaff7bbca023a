// Stand-in for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, MultiPage, CarouselPage) and Application.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public interface IPageContainer<out T> where T : Page
	{
		T CurrentPage { get; }
	}

	public class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(Page page) { Page = page ?? throw new ArgumentNullException(nameof(page)); }
		public Page Page { get; }
	}

	public class Page : VisualElement
	{

		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
		public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(FileImageSource), typeof(Page), null);
		public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create("BackgroundImage", typeof(string), typeof(Page), null);
		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(Page), false);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));

		internal readonly ObservableCollection<Element> InternalChildren;

		/// <summary>True between SendAppearing and SendDisappearing (the page is on screen).</summary>
		public bool HasAppeared { get; private set; }

		public Page()
		{
			InternalChildren = new ChildList(this);
		}

		public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
		public FileImageSource Icon { get => (FileImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
		public string BackgroundImage { get => (string)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }
		public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

		internal override IEnumerable<Element> ChildrenInternal => InternalChildren;

		public event EventHandler Appearing;
		public event EventHandler Disappearing;
		public event EventHandler LayoutChanged;

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			var request = new AlertRequest(this, title, cancel, destruction, buttons);
			DeviceHost.AddAlert(request);
			return request.SheetTask;
		}

		public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

		public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			if (string.IsNullOrEmpty(cancel)) throw new ArgumentNullException(nameof(cancel));
			var request = new AlertRequest(this, title, message, accept, cancel);
			DeviceHost.AddAlert(request);
			return request.AlertTask;
		}

		public void ForceLayout()
		{
			// Width and Height reach LayoutChildren at full size, and Padding only moves the
			// origin. Xamarin.Forms also subtracts the horizontal and vertical padding from the
			// size, and the result is never allowed to go below zero.
			LayoutChildren(Padding.Left, Padding.Top, Width, Height);
			LayoutChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// This is empty in this stub, so a page's children, such as a ContentPage's Content, are
		/// never positioned. In Xamarin.Forms, the base Page lays out each visual child into the
		/// given area.
		/// </summary>
		protected virtual void LayoutChildren(double x, double y, double width, double height) { }

		protected virtual void OnAppearing() { }
		protected virtual void OnDisappearing() { }

		/// <summary>Default Back: a modal page pops itself off the application's modal stack.</summary>
		protected virtual bool OnBackButtonPressed()
		{
			var app = Parent as Application;
			if (app == null || this == app.MainPage) return false;
			if (!app.AppNavigation.ModalStack.Contains(this)) return false;
			app.AppNavigation.PopModalAsync();
			return true;
		}

		/// <summary>Controller: the device's Back key. True if the page handled it.</summary>
		public bool SendBackButtonPressed() => OnBackButtonPressed();

		/// <summary>Controller: the page comes on screen (OnAppearing, Appearing; then the current child page of a container). Not twice in a row.</summary>
		public void SendAppearing()
		{
			if (HasAppeared) return;
			HasAppeared = true;
			OnAppearing();
			Appearing?.Invoke(this, EventArgs.Empty);
			(this as IPageContainer<Page>)?.CurrentPage?.SendAppearing();
		}

		/// <summary>Controller: the page leaves the screen (the current child page first, then OnDisappearing, Disappearing).</summary>
		public void SendDisappearing()
		{
			if (!HasAppeared) return;
			(this as IPageContainer<Page>)?.CurrentPage?.SendDisappearing();
			HasAppeared = false;
			OnDisappearing();
			Disappearing?.Invoke(this, EventArgs.Empty);
		}
	}

	[ContentProperty("Content")]
	public class TemplatedPage : Page { }

	[ContentProperty("Content")]
	public class ContentPage : TemplatedPage
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
			propertyChanged: (b, o, n) =>
			{
				var p = (ContentPage)b;
				if (o != null) p.InternalChildren.Remove((View)o);
				if (n != null) p.InternalChildren.Add((View)n);
			});
		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
	}

	public class NavigationPage : Page, IPageContainer<Page>
	{
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);
		public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(NavigationPage), Color.Default);
		public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(NavigationPage), Color.Default);
		static readonly BindablePropertyKey CurrentPagePropertyKey = BindableProperty.CreateReadOnly("CurrentPage", typeof(Page), typeof(NavigationPage), null);
		public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;

		internal readonly StackNavigation StackNavigation;

		public NavigationPage() { StackNavigation = new StackNavigation(this); }
		public NavigationPage(Page root) : this() { PushPage(root); }

		public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
		public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
		[Obsolete("Tint is obsolete as of version 1.2.0. Please use BarBackgroundColor and BarTextColor.")]
		public Color Tint { get; set; }
		public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
		public Page RootPage => InternalChildren.Count > 0 ? (Page)InternalChildren[0] : null;
		internal IReadOnlyList<Page> Pages => InternalChildren.Cast<Page>().ToList();
		internal int StackDepth => InternalChildren.Count;

		public event EventHandler<NavigationEventArgs> Pushed;
		public event EventHandler<NavigationEventArgs> Popped;
		public event EventHandler<NavigationEventArgs> PoppedToRoot;

		public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

		void PushPage(Page page)
		{
			if (page == null) throw new ArgumentNullException(nameof(page));
			if (page.Parent != null) throw new InvalidOperationException("Page must not already have a parent.");
			if (InternalChildren.Contains(page)) throw new InvalidOperationException("Page must not already be in the stack.");
			InternalChildren.Add(page);
			SetValue(CurrentPagePropertyKey, page);
		}

		public Task PushAsync(Page page) => PushAsync(page, true);

		public Task PushAsync(Page page, bool animated)
		{
			var old = CurrentPage;
			bool shown = HasAppeared;
			PushPage(page);
			if (shown) { old?.SendDisappearing(); page.SendAppearing(); }
			Pushed?.Invoke(this, new NavigationEventArgs(page));
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync() => PopAsync(true);

		public Task<Page> PopAsync(bool animated)
		{
			if (StackDepth <= 1) return Task.FromResult<Page>(null);
			var page = CurrentPage;
			bool shown = HasAppeared;
			if (shown) page.SendDisappearing();
			InternalChildren.Remove(page);
			page.Leaving = this;
			Device.BeginInvokeOnMainThread(() => page.Leaving = null);
			SetValue(CurrentPagePropertyKey, InternalChildren.Last());
			if (shown) CurrentPage.SendAppearing();
			Popped?.Invoke(this, new NavigationEventArgs(page));
			return Task.FromResult(page);
		}

		public Task PopToRootAsync() => PopToRootAsync(true);

		public Task PopToRootAsync(bool animated)
		{
			if (StackDepth <= 1) return Task.CompletedTask;
			var top = CurrentPage;
			bool shown = HasAppeared;
			if (shown) top.SendDisappearing();
			while (InternalChildren.Count > 1) InternalChildren.RemoveAt(InternalChildren.Count - 1);
			SetValue(CurrentPagePropertyKey, RootPage);
			if (shown) RootPage.SendAppearing();
			PoppedToRoot?.Invoke(this, new NavigationEventArgs(RootPage));
			return Task.CompletedTask;
		}

		internal void InsertPageBefore(Page page, Page before)
		{
			int i = InternalChildren.IndexOf(before);
			if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
			if (page.Parent != null) throw new InvalidOperationException("Page must not already have a parent.");
			InternalChildren.Insert(i, page);
		}

		internal void RemovePage(Page page)
		{
			if (page == CurrentPage && StackDepth <= 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
			if (page == CurrentPage) { PopAsync(false); return; }
			if (!InternalChildren.Remove(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
		}

		protected override bool OnBackButtonPressed()
		{
			if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
			if (StackDepth > 1) { PopAsync(); return true; }
			return base.OnBackButtonPressed();
		}
	}

	public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
	{
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(MultiPage<>), null, BindingMode.TwoWay);
		readonly ElementCollection<T> _children;
		T _current;

		protected MultiPage()
		{
			_children = new ElementCollection<T>(InternalChildren);
			InternalChildren.CollectionChanged += (s, e) =>
			{
				if (_current == null && InternalChildren.Count > 0) CurrentPage = (T)InternalChildren[0];
				else if (_current != null && !InternalChildren.Contains(_current)) CurrentPage = InternalChildren.Count > 0 ? (T)InternalChildren[0] : null;
			};
		}

		public IList<T> Children => _children;
		/// <summary>
		/// SelectedItem is only stored here, and setting it does not change CurrentPage. In
		/// Xamarin.Forms, a change of SelectedItem selects the matching child page.
		/// </summary>
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

		/// <summary>The page shown; setting it (a swipe) makes the old page disappear and the new one appear when the container is on screen, and raises CurrentPageChanged.</summary>
		public T CurrentPage
		{
			get => _current;
			set
			{
				if (_current == value) return;
				OnPropertyChanging();
				var old = _current;
				bool shown = HasAppeared;
				if (shown) old?.SendDisappearing();
				_current = value;
				if (shown) value?.SendAppearing();
				OnPropertyChanged();
				OnCurrentPageChanged();
			}
		}

		public event EventHandler CurrentPageChanged;

		protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);

		protected override bool OnBackButtonPressed()
		{
			if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
			return base.OnBackButtonPressed();
		}
	}

	public class CarouselPage : MultiPage<ContentPage> { }

	public class Application : Element
	{
		static Application _current;
		Page _mainPage;
		readonly List<Page> _modals = new List<Page>();
		internal readonly AppNavigation AppNavigation;
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Application()
		{
			AppNavigation = new AppNavigation(this);
			Current = this;
		}

		public static Application Current { get => _current; set => _current = value; }
		/// <summary>
		/// This is a plain in-memory dictionary that starts empty and is never saved. In
		/// Xamarin.Forms, Properties is loaded from device storage and written back by
		/// SavePropertiesAsync and when the app goes to sleep, which SendSleep here does not do.
		/// </summary>
		public IDictionary<string, object> Properties => _properties;
		public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
		internal List<Page> Modals => _modals;

		public event EventHandler<ModalPushedEventArgs> ModalPushed;
		public event EventHandler<ModalPoppedEventArgs> ModalPopped;

		internal override IEnumerable<Element> ChildrenInternal
		{
			get
			{
				if (_mainPage != null) yield return _mainPage;
				foreach (var m in _modals.ToList()) yield return m;
			}
		}

		/// <summary>The page shown under the modals. Setting it clears the modal stack (as Android does) and shows the new page.</summary>
		public Page MainPage
		{
			get => _mainPage;
			set
			{
				if (value == null) throw new ArgumentNullException(nameof(value));
				if (_mainPage == value) return;
				OnPropertyChanging();
				var shown = _modals.Count > 0 ? _modals[_modals.Count - 1] : _mainPage;
				shown?.SendDisappearing();
				foreach (var m in _modals.ToList()) { _modals.Remove(m); OnChildRemoved(m); }
				if (_mainPage != null) OnChildRemoved(_mainPage);
				_mainPage = value;
				OnChildAdded(value);
				OnPropertyChanged();
				value.SendAppearing();
			}
		}

		internal void RaiseModalPushed(Page page) => ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
		internal void RaiseModalPopped(Page page) => ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));


		protected virtual void OnStart() { }
		protected virtual void OnSleep() { }
		protected virtual void OnResume() { }

		/// <summary>Controller: the app started (OnStart).</summary>
		public void SendStart() => OnStart();
		/// <summary>Controller: the app went to the background (OnSleep).</summary>
		public void SendSleep() => OnSleep();
		/// <summary>Controller: the app came back (OnResume).</summary>
		public void SendResume() => OnResume();
	}

	public abstract class ModalEventArgs : EventArgs
	{
		protected ModalEventArgs(Page modal) { Modal = modal; }
		public Page Modal { get; }
	}

	public class ModalPushedEventArgs : ModalEventArgs { public ModalPushedEventArgs(Page modal) : base(modal) { } }
	public class ModalPoppedEventArgs : ModalEventArgs { public ModalPoppedEventArgs(Page modal) : base(modal) { } }
}

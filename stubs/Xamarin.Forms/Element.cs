// Stand-in for Xamarin.Forms: Element, VisualElement, View and the element tree (parents, children, name scopes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public interface IElementController
	{
		IReadOnlyList<Element> LogicalChildren { get; }
	}

	public class ElementEventArgs : EventArgs
	{
		public ElementEventArgs(Element element) { Element = element; }
		public Element Element { get; }
	}

	public class FocusEventArgs : EventArgs
	{
		public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
		public bool IsFocused { get; }
		public VisualElement VisualElement { get; }
	}

	public class ResourceDictionary : Dictionary<string, object>
	{
	}

	/// <summary>A list of child elements that tells its owner when children come and go (sets and clears Parent).</summary>
	internal sealed class ChildList : ObservableCollection<Element>
	{
		readonly Element _owner;
		public ChildList(Element owner) { _owner = owner; }

		protected override void InsertItem(int index, Element item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			base.InsertItem(index, item);
			_owner.ChildAddedInternal(item);
		}

		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			_owner.ChildRemovedInternal(item);
		}

		protected override void SetItem(int index, Element item)
		{
			var old = this[index];
			base.SetItem(index, item);
			_owner.ChildRemovedInternal(old);
			_owner.ChildAddedInternal(item);
		}

		protected override void ClearItems()
		{
			while (Count > 0) RemoveAt(Count - 1);
		}
	}

	/// <summary>A typed view over an element's child list (Layout&lt;T&gt;.Children).</summary>
	public class ElementCollection<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged where T : Element
	{
		readonly ObservableCollection<Element> _list;

		internal ElementCollection(ObservableCollection<Element> list)
		{
			_list = list;
			list.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public T this[int index] { get => (T)_list[index]; set => _list[index] = value; }
		public int Count => _list.Count;
		public bool IsReadOnly => false;
		public void Add(T item) => _list.Add(item);
		public void Clear() => _list.Clear();
		public bool Contains(T item) => _list.Contains(item);
		public void CopyTo(T[] array, int arrayIndex) { foreach (var x in this) array[arrayIndex++] = x; }
		public IEnumerator<T> GetEnumerator() => _list.Cast<T>().ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public int IndexOf(T item) => _list.IndexOf(item);
		public void Insert(int index, T item) => _list.Insert(index, item);
		public bool Remove(T item) => _list.Remove(item);
		public void RemoveAt(int index) => _list.RemoveAt(index);
	}

	public abstract class Element : BindableObject, IElementController
	{
		Element _parent;
		static readonly Element[] NoChildren = new Element[0];

		public Guid Id { get; } = Guid.NewGuid();
		public string StyleId { get; set; }
		public static readonly BindableProperty ClassIdProperty = BindableProperty.Create("ClassId", typeof(string), typeof(Element), null);
		public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }

		public event EventHandler<ElementEventArgs> ChildAdded;
		public event EventHandler<ElementEventArgs> ChildRemoved;
		public event EventHandler<ElementEventArgs> DescendantAdded;
		public event EventHandler<ElementEventArgs> DescendantRemoved;

		public Element Parent
		{
			get { return _parent; }
			set
			{
				if (_parent == value) return;
				OnPropertyChanging(nameof(Parent));
				_parent = value;
				SetInheritedBindingContext(this, value?.BindingContext);
				OnParentSet();
				OnPropertyChanged(nameof(Parent));
			}
		}


		protected virtual void OnParentSet() { }

		/// <summary>The element's children in the tree (content, children, cells, pages).</summary>
		internal virtual IEnumerable<Element> ChildrenInternal => NoChildren;

		IReadOnlyList<Element> IElementController.LogicalChildren => ChildrenInternal.ToList();

		internal void ChildAddedInternal(Element child) => OnChildAdded(child);
		internal void ChildRemovedInternal(Element child) => OnChildRemoved(child);

		protected virtual void OnChildAdded(Element child)
		{
			child.Parent = this;
			ChildAdded?.Invoke(this, new ElementEventArgs(child));
			// DescendantAdded is raised only for the added child itself, once on this element and
			// once on each ancestor. It is not raised for the elements already inside the child's
			// own subtree, which Xamarin.Forms also reports one by one.
			for (var e = this; e != null; e = e.Parent) e.DescendantAdded?.Invoke(e, new ElementEventArgs(child));
		}

		protected virtual void OnChildRemoved(Element child)
		{
			if (child.Parent == this) child.Parent = null;
			ChildRemoved?.Invoke(this, new ElementEventArgs(child));
			for (var e = this; e != null; e = e.Parent) e.DescendantRemoved?.Invoke(e, new ElementEventArgs(child));
		}

		protected override void OnBindingContextChanged()
		{
			foreach (var child in ChildrenInternal.ToList()) SetInheritedBindingContext(child, BindingContext);
			base.OnBindingContextChanged();
		}

		public object FindByName(string name)
		{
			for (Element e = this; e != null; e = e.Parent)
			{
				var scope = NameScope.GetNameScope(e);
				if (scope != null) return scope.FindByName(name);
			}
			throw new InvalidOperationException("this element is not in a namescope");
		}
	}

	public static class NameScopeExtensions
	{
		public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
	}

	public interface INavigation
	{
		IReadOnlyList<Page> ModalStack { get; }
		IReadOnlyList<Page> NavigationStack { get; }
		void InsertPageBefore(Page page, Page before);
		System.Threading.Tasks.Task<Page> PopAsync();
		System.Threading.Tasks.Task<Page> PopAsync(bool animated);
		System.Threading.Tasks.Task<Page> PopModalAsync();
		System.Threading.Tasks.Task<Page> PopModalAsync(bool animated);
		System.Threading.Tasks.Task PopToRootAsync();
		System.Threading.Tasks.Task PopToRootAsync(bool animated);
		System.Threading.Tasks.Task PushAsync(Page page);
		System.Threading.Tasks.Task PushAsync(Page page, bool animated);
		System.Threading.Tasks.Task PushModalAsync(Page page);
		System.Threading.Tasks.Task PushModalAsync(Page page, bool animated);
		void RemovePage(Page page);
	}

	public abstract class NavigableElement : Element
	{
		INavigation _detached;
		internal NavigationPage Leaving; // popped, but joined to its stack until the pop completes (as the renderer's pop task)

		/// <summary>The navigation of the NavigationPage this element is in; else the application's (modal pages, MainPage); else one joined to nothing.</summary>
		public INavigation Navigation
		{
			get
			{
				for (Element e = this; e != null; e = e.Parent)
				{
					if (e is NavigationPage np) return np.StackNavigation;
					if (e is Application app) return app.AppNavigation;
				}
				if (Leaving != null) return Leaving.StackNavigation;
				return _detached ?? (_detached = new DetachedNavigation());
			}
		}
	}

	public class VisualElement : NavigableElement
	{
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1d,
			coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
		public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d,
			propertyChanged: (b, o, n) => ((VisualElement)b).RequestChanged());
		public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d,
			propertyChanged: (b, o, n) => ((VisualElement)b).RequestChanged());
		public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create("MinimumWidthRequest", typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1d);
		public static readonly BindableProperty RotationProperty = BindableProperty.Create("Rotation", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty RotationXProperty = BindableProperty.Create("RotationX", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty RotationYProperty = BindableProperty.Create("RotationY", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty TranslationXProperty = BindableProperty.Create("TranslationX", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty TranslationYProperty = BindableProperty.Create("TranslationY", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty AnchorXProperty = BindableProperty.Create("AnchorX", typeof(double), typeof(VisualElement), .5d);
		public static readonly BindableProperty AnchorYProperty = BindableProperty.Create("AnchorY", typeof(double), typeof(VisualElement), .5d);
		public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create("InputTransparent", typeof(bool), typeof(VisualElement), false);
		static readonly BindablePropertyKey XPropertyKey = BindableProperty.CreateReadOnly("X", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty XProperty = XPropertyKey.BindableProperty;
		static readonly BindablePropertyKey YPropertyKey = BindableProperty.CreateReadOnly("Y", typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty YProperty = YPropertyKey.BindableProperty;
		static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly("Width", typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
		static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly("Height", typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;
		static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly("IsFocused", typeof(bool), typeof(VisualElement), false);
		public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;

		public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
		public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
		public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
		public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
		public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
		public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
		public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
		public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
		public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
		public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
		public double RotationX { get => (double)GetValue(RotationXProperty); set => SetValue(RotationXProperty, value); }
		public double RotationY { get => (double)GetValue(RotationYProperty); set => SetValue(RotationYProperty, value); }
		public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
		public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
		public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
		public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
		public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
		public double X => (double)GetValue(XProperty);
		public double Y => (double)GetValue(YProperty);
		public double Width => (double)GetValue(WidthProperty);
		public double Height => (double)GetValue(HeightProperty);
		public bool IsFocused => (bool)GetValue(IsFocusedProperty);
		public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

		public event EventHandler<FocusEventArgs> Focused;
		public event EventHandler<FocusEventArgs> Unfocused;
		public event EventHandler SizeChanged;

		void RequestChanged()
		{
			// A size request sets Width and Height directly, since this stub runs no measure or
			// layout pass. For example, WidthRequest = 100 with HeightRequest left at -1 gives
			// Width 100 and Height -1 at once. In Xamarin.Forms a request only invalidates the
			// layout, and the layout later picks the size.
			SetSize(WidthRequest, HeightRequest);
		}

		internal void SetPosition(double x, double y)
		{
			SetValue(XPropertyKey, x);
			SetValue(YPropertyKey, y);
		}

		internal void SetSize(double width, double height)
		{
			if (Width == width && Height == height) return;
			SetValue(WidthPropertyKey, width);
			SetValue(HeightPropertyKey, height);
			SizeAllocated(width, height);
		}

		/// <summary>No layout runs here: Layout only records the bounds it is given.</summary>
		public void Layout(Rectangle bounds)
		{
			SetPosition(bounds.X, bounds.Y);
			SetSize(bounds.Width, bounds.Height);
		}

		protected void SizeAllocated(double width, double height)
		{
			OnSizeAllocated(width, height);
			SizeChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnSizeAllocated(double width, double height) { }


		/// <summary>Focuses the element (the device shows an open picker / keyboard for a focused element).</summary>
		public bool Focus()
		{
			// Focus sets IsFocused itself and always returns true, without asking any renderer. In
			// Xamarin.Forms the platform has to grant focus, and the call returns false when it
			// does not, for example when no renderer is attached.
			if (IsFocused) return true;
			SetValue(IsFocusedPropertyKey, true);
			Focused?.Invoke(this, new FocusEventArgs(this, true));
			return true;
		}

		public void Unfocus()
		{
			if (!IsFocused) return;
			SetValue(IsFocusedPropertyKey, false);
			Unfocused?.Invoke(this, new FocusEventArgs(this, false));
		}

	}

	public class View : VisualElement
	{
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));

		readonly ObservableCollection<IGestureRecognizer> _gestures = new ObservableCollection<IGestureRecognizer>();

		public View()
		{
			_gestures.CollectionChanged += (s, e) =>
			{
				if (e.NewItems != null) foreach (var g in e.NewItems.OfType<GestureRecognizer>()) if (g.Parent == null) g.Parent = this;
				if (e.OldItems != null) foreach (var g in e.OldItems.OfType<GestureRecognizer>()) if (g.Parent == this) g.Parent = null;
			};
		}

		public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
		public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
		public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
		public IList<IGestureRecognizer> GestureRecognizers => _gestures;
	}
}

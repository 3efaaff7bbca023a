// Stand-in for Xamarin.Forms: cells, data templates, ListView and TableView (cells are made from templates; nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public abstract class Cell : Element
	{
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(Cell), true);
		double _height = -1;

		public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
		public double Height { get => _height; set { if (_height == value) return; OnPropertyChanging(); _height = value; OnPropertyChanged(); } }

		public event EventHandler Appearing;
		public event EventHandler Tapped;

		protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
		protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

		/// <summary>Controller: the row was tapped (raises Tapped).</summary>
		public void SendTapped() => OnTapped();
		public void SendAppearing() => OnAppearing();
	}

	[ContentProperty("View")]
	public class ViewCell : Cell
	{
		View _view;
		public View View
		{
			get => _view;
			set
			{
				if (_view == value) return;
				OnPropertyChanging();
				if (_view != null) OnChildRemoved(_view);
				_view = value;
				if (_view != null) OnChildAdded(_view);
				OnPropertyChanged();
			}
		}
		internal override IEnumerable<Element> ChildrenInternal => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
	}

	public class TextCell : Cell
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TextCell), null);
		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	}

	public abstract class ElementTemplate
	{
		readonly Func<object> _loadTemplate;
		internal ElementTemplate() { }
		internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { if (type == null) throw new ArgumentNullException(nameof(type)); }
		internal ElementTemplate(Func<object> loadTemplate) { _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
		/// <summary>
		/// CreateContent only runs the loader and applies none of the template's Values or
		/// Bindings, which this stub applies only in CreateFor. Xamarin.Forms applies them inside
		/// CreateContent itself, so content made by a direct CreateContent call here comes back
		/// without them.
		/// </summary>
		public object CreateContent()
		{
			if (_loadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
			return _loadTemplate();
		}
	}

	public class DataTemplate : ElementTemplate
	{
		public DataTemplate() { }
		public DataTemplate(Type type) : base(type) { }
		public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
		public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
		public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();
		public void SetBinding(BindableProperty property, BindingBase binding) { Values.Remove(property); Bindings[property] = binding; }
		public void SetValue(BindableProperty property, object value) { Bindings.Remove(property); Values[property] = value; }

		/// <summary>Creates the content and applies the template's values and bindings.</summary>
		internal object CreateFor(object item, BindableObject container)
		{
			// The item and container arguments go unused. The content gets its BindingContext from
			// the caller, as CellFor sets it after this returns.
			var template = this;
			var content = template.CreateContent();
			if (content is BindableObject b)
			{
				foreach (var kv in template.Values) b.SetValue(kv.Key, kv.Value);
				foreach (var kv in template.Bindings) b.SetBinding(kv.Key, kv.Value);
			}
			return content;
		}
	}

	public class ItemTappedEventArgs : EventArgs
	{
		public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
		public object Group { get; }
		public object Item { get; }
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
		public object SelectedItem { get; }
	}

	public sealed class ItemVisibilityEventArgs : EventArgs
	{
		public ItemVisibilityEventArgs(object item) { Item = item; }
		public object Item { get; }
	}

	public class ListView : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView), null,
			propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ListView), null,
			propertyChanged: (b, o, n) => ((ListView)b).ClearCells());
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
			propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
		public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create("HasUnevenRows", typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create("RowHeight", typeof(int), typeof(ListView), -1);
		public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
		public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(ListView), null);
		public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create("IsGroupingEnabled", typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create("GroupHeaderTemplate", typeof(DataTemplate), typeof(ListView), null);
		public static readonly BindableProperty HeaderProperty = BindableProperty.Create("Header", typeof(object), typeof(ListView), null,
			propertyChanged: (b, o, n) => ((ListView)b).SwapChild(o as Element, n as Element));
		public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create("HeaderTemplate", typeof(DataTemplate), typeof(ListView), null);
		public static readonly BindableProperty FooterProperty = BindableProperty.Create("Footer", typeof(object), typeof(ListView), null,
			propertyChanged: (b, o, n) => ((ListView)b).SwapChild(o as Element, n as Element));
		public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create("FooterTemplate", typeof(DataTemplate), typeof(ListView), null);
		public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create("SeparatorVisibility", typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
		public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create("SeparatorColor", typeof(Color), typeof(ListView), Color.Default);

		readonly Dictionary<object, Cell> _cells = new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance);
		readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

		public ListView() { }

		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
		public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
		public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
		public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
		public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
		public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
		public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
		public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
		public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
		public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
		public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
		public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
		public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
		public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }

		public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemTappedEventArgs> ItemTapped;
		public event EventHandler Refreshing;
		public event EventHandler<ScrollToRequestedEventArgs> ScrollToRequested;

		internal override IEnumerable<Element> ChildrenInternal
		{
			get
			{
				if (Header is Element h) yield return h;
				foreach (var c in _cells.Values.ToList()) yield return c;
				if (Footer is Element f) yield return f;
			}
		}

		void SwapChild(Element oldChild, Element newChild)
		{
			if (oldChild != null) OnChildRemoved(oldChild);
			if (newChild != null) OnChildAdded(newChild);
		}

		public void BeginRefresh()
		{
			IsRefreshing = true;
			Refreshing?.Invoke(this, EventArgs.Empty);
			var cmd = RefreshCommand;
			if (cmd != null && cmd.CanExecute(null)) cmd.Execute(null);
		}

		public void EndRefresh() => IsRefreshing = false;

		public void ScrollTo(object item, ScrollToPosition position, bool animated)
			=> ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, null, position, animated));

		public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
			=> ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, group, position, animated));

		/// <summary>The shown items in order (groups flattened when IsGroupingEnabled), with the group each belongs to.</summary>
		public IReadOnlyList<(object Group, object Item)> GetItems()
		{
			var list = new List<(object, object)>();
			var source = ItemsSource;
			if (source == null) return list;
			foreach (var x in source)
			{
				if (IsGroupingEnabled && x is IEnumerable g && !(x is string))
					foreach (var y in g) list.Add((x, y));
				else list.Add((null, x));
			}
			return list;
		}

		/// <summary>Controller: a Cell for each item (from ItemTemplate, with BindingContext = item), cached per item.</summary>
		public IReadOnlyList<(object Item, Cell Cell)> RealizeCells() => GetItems().Select(x => (x.Item, CellFor(x.Item))).ToList();

		Cell CellFor(object item)
		{
			var key = item ?? NullKey;
			if (_cells.TryGetValue(key, out var cell)) return cell;
			object content = ItemTemplate != null ? ItemTemplate.CreateFor(item, this) : new TextCell { Text = item?.ToString() };
			cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });
			cell.BindingContext = item;
			_cells[key] = cell;
			OnChildAdded(cell);
			return cell;
		}

		static readonly object NullKey = new object();

		/// <summary>Controller: the finger tapped row <paramref name="index"/> of the flattened items: selects it (ItemSelected) and raises ItemTapped.</summary>
		public void NotifyRowTapped(int index)
		{
			var items = GetItems();
			if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException(nameof(index));
			var (group, item) = items[index];
			CellFor(item).SendTapped();
			SetValue(SelectedItemProperty, item);
			ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item));
		}

		/// <summary>Controller: the finger pulled the list (if IsPullToRefreshEnabled): IsRefreshing = true, Refreshing, RefreshCommand.</summary>
		public void SendRefreshing()
		{
			if (!IsPullToRefreshEnabled) return;
			BeginRefresh();
		}

		/// <summary>Controller: a row came into view: the cell's Appearing, then ItemAppearing.</summary>
		public void SendItemAppearing(object item)
		{
			if (_cells.TryGetValue(item ?? NullKey, out var cell)) cell.SendAppearing();
			ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));
		}

		void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			Unwatch();
			ClearCells();
			Watch(newValue);
		}

		void Watch(IEnumerable source)
		{
			if (source == null) return;
			if (source is INotifyCollectionChanged n) { n.CollectionChanged += OnCollectionChanged; _watched.Add(n); }
			if (IsGroupingEnabled)
				foreach (var g in source) if (g is INotifyCollectionChanged gn) { gn.CollectionChanged += OnCollectionChanged; _watched.Add(gn); }
		}

		void Unwatch()
		{
			foreach (var n in _watched) n.CollectionChanged -= OnCollectionChanged;
			_watched.Clear();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Drop the cells of items no longer shown; the rest keep their cells.
			var shown = new HashSet<object>(GetItems().Select(x => x.Item ?? NullKey), ReferenceEqualityComparer.Instance);
			foreach (var kv in _cells.ToList())
				if (!shown.Contains(kv.Key)) { _cells.Remove(kv.Key); OnChildRemoved(kv.Value); }
			Unwatch();
			Watch(ItemsSource);
		}

		void ClearCells()
		{
			foreach (var c in _cells.Values.ToList()) OnChildRemoved(c);
			_cells.Clear();
		}
	}

	public class ScrollToRequestedEventArgs : EventArgs
	{
		public ScrollToRequestedEventArgs(object item, object group, ScrollToPosition position, bool shouldAnimate) { Item = item; Group = group; Position = position; ShouldAnimate = shouldAnimate; }
		public object Item { get; }
		public object Group { get; }
		public ScrollToPosition Position { get; }
		public bool ShouldAnimate { get; }
	}

	public abstract class TableSectionBase : BindableObject
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(TableSectionBase), null);
		protected TableSectionBase() { }
		protected TableSectionBase(string title) { Title = title; }
		public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
	}

	public abstract class TableSectionBase<T> : TableSectionBase, IList<T>, INotifyCollectionChanged where T : BindableObject
	{
		readonly ObservableCollection<T> _children = new ObservableCollection<T>();
		protected TableSectionBase() { _children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e); }
		protected TableSectionBase(string title) : base(title) { _children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e); }
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public T this[int index] { get => _children[index]; set => _children[index] = value; }
		public int Count => _children.Count;
		public bool IsReadOnly => false;
		public void Add(T item) => _children.Add(item);
		public void Add(IEnumerable<T> items) { foreach (var i in items.ToList()) _children.Add(i); }
		public void Clear() => _children.Clear();
		public bool Contains(T item) => _children.Contains(item);
		public void CopyTo(T[] array, int arrayIndex) => _children.CopyTo(array, arrayIndex);
		public IEnumerator<T> GetEnumerator() => _children.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public int IndexOf(T item) => _children.IndexOf(item);
		public void Insert(int index, T item) => _children.Insert(index, item);
		public bool Remove(T item) => _children.Remove(item);
		public void RemoveAt(int index) => _children.RemoveAt(index);
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var c in _children) SetInheritedBindingContext(c, BindingContext);
		}
	}

	public sealed class TableSection : TableSectionBase<Cell>
	{
		public TableSection() { }
		public TableSection(string title) : base(title) { }
	}

	public sealed class TableRoot : TableSectionBase<TableSection>
	{
		public TableRoot() { }
		public TableRoot(string title) : base(title) { }
	}

	[ContentProperty("Root")]
	public class TableView : View
	{
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create("RowHeight", typeof(int), typeof(TableView), -1);
		public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create("HasUnevenRows", typeof(bool), typeof(TableView), false);
		TableRoot _root;
		readonly List<Cell> _attached = new List<Cell>();
		readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

		public TableView() : this(null) { }
		public TableView(TableRoot root) { Root = root ?? new TableRoot(); }

		public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
		public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }

		public TableRoot Root
		{
			get => _root;
			set
			{
				if (_root == value) return;
				OnPropertyChanging();
				_root = value;
				Rewire();
				OnPropertyChanged();
			}
		}

		/// <summary>The cells of all sections in order (the device reads these).</summary>
		public IReadOnlyList<Cell> Cells => _root == null ? new List<Cell>() : _root.SelectMany(s => s).ToList();

		internal override IEnumerable<Element> ChildrenInternal => _attached.ToList();

		void Rewire()
		{
			foreach (var w in _watched) w.CollectionChanged -= OnSectionsChanged;
			_watched.Clear();
			if (_root != null)
			{
				_root.CollectionChanged += OnSectionsChanged; _watched.Add(_root);
				foreach (var s in _root) { s.CollectionChanged += OnSectionsChanged; _watched.Add(s); }
			}
			var now = Cells;
			foreach (var c in _attached.Except(now).ToList()) { _attached.Remove(c); OnChildRemoved(c); }
			foreach (var c in now.Except(_attached).ToList()) { _attached.Add(c); OnChildAdded(c); }
			_attached.Sort((a, b) => IndexInCells(now, a).CompareTo(IndexInCells(now, b)));
		}

		static int IndexInCells(IReadOnlyList<Cell> cells, Cell c) { for (int i = 0; i < cells.Count; i++) if (cells[i] == c) return i; return -1; }

		void OnSectionsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rewire();
	}
}

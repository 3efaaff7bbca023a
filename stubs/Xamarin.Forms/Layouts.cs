// Stand-in for Xamarin.Forms: layouts (Layout, StackLayout, Grid, RelativeLayout, AbsoluteLayout, ContentView, Frame, ScrollView); no layout pass is run.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public abstract class Layout : View
	{
		public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create("IsClippedToBounds", typeof(bool), typeof(Layout), false);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout), default(Thickness));

		internal readonly ObservableCollection<Element> InternalChildren;

		protected Layout() { InternalChildren = new ChildList(this); }

		internal override IEnumerable<Element> ChildrenInternal => InternalChildren;

		public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

		public event EventHandler LayoutChanged;

		public void ForceLayout()
		{
			var p = Padding;
			LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
			LayoutChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			ForceLayout();
		}

		protected abstract void LayoutChildren(double x, double y, double width, double height);

		/// <summary>ContentView/ScrollView: swaps the single child.</summary>
		internal void ReplaceContent(View oldContent, View newContent)
		{
			if (oldContent != null) InternalChildren.Remove(oldContent);
			if (newContent != null) InternalChildren.Add(newContent);
		}
	}

	public interface IViewContainer<T> where T : VisualElement
	{
		IList<T> Children { get; }
	}

	[ContentProperty("Children")]
	public abstract class Layout<T> : Layout, IViewContainer<T> where T : View
	{
		readonly ElementCollection<T> _children;
		protected Layout() { _children = new ElementCollection<T>(InternalChildren); }
		public new IList<T> Children => _children;
		protected virtual void OnAdded(T view) { }
		protected virtual void OnRemoved(T view) { }
		protected override void OnChildAdded(Element child) { base.OnChildAdded(child); if (child is T t) OnAdded(t); }
		protected override void OnChildRemoved(Element child) { base.OnChildRemoved(child); if (child is T t) OnRemoved(t); }
		/// <summary>
		/// Empty in this stub, so StackLayout, Grid, RelativeLayout and AbsoluteLayout never
		/// position their children when ForceLayout or a size allocation runs. In Xamarin.Forms,
		/// each of these layouts overrides this method to arrange its children within the given
		/// area.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height) { }
	}

	public class StackLayout : Layout<View>
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);
		public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
		public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
	}

	public interface IDefinition
	{
		event EventHandler SizeChanged;
	}

	public sealed class RowDefinition : BindableObject, IDefinition
	{
		public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition), GridLength.Star,
			propertyChanged: (b, o, n) => ((RowDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
		public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
		public event EventHandler SizeChanged;
	}

	public sealed class ColumnDefinition : BindableObject, IDefinition
	{
		public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(GridLength), typeof(ColumnDefinition), GridLength.Star,
			propertyChanged: (b, o, n) => ((ColumnDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
		public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
		public event EventHandler SizeChanged;
	}

	public class DefinitionCollection<T> : ObservableCollection<T> where T : IDefinition
	{
		public event EventHandler ItemSizeChanged;
		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); item.SizeChanged += OnItemSizeChanged; }
		protected override void RemoveItem(int index) { this[index].SizeChanged -= OnItemSizeChanged; base.RemoveItem(index); }
		void OnItemSizeChanged(object sender, EventArgs e) => ItemSizeChanged?.Invoke(this, e);
	}

	public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }
	public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

	public class Grid : Layout<View>
	{
		public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
		public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
		public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create("ColumnDefinitions", typeof(ColumnDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: b => new ColumnDefinitionCollection());
		public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create("RowDefinitions", typeof(RowDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: b => new RowDefinitionCollection());

		readonly GridElementCollection _children;
		public Grid() { _children = new GridElementCollection(InternalChildren, this); }

		public new IGridList<View> Children => _children;
		public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
		public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
		public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
		public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

		public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
		public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
		public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
		public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
		public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
		public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
		public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
		public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

		public interface IGridList<T> : IList<T> where T : View
		{
			void Add(View view, int left, int top);
			void Add(View view, int left, int right, int top, int bottom);
			void AddHorizontal(IEnumerable<View> views);
			void AddHorizontal(View view);
			void AddVertical(IEnumerable<View> views);
			void AddVertical(View view);
		}

		sealed class GridElementCollection : ElementCollection<View>, IGridList<View>
		{
			readonly Grid _grid;
			public GridElementCollection(ObservableCollection<Element> list, Grid grid) : base(list) { _grid = grid; }

			public void Add(View view, int left, int top)
			{
				if (left < 0) throw new ArgumentOutOfRangeException(nameof(left));
				if (top < 0) throw new ArgumentOutOfRangeException(nameof(top));
				Add(view, left, left + 1, top, top + 1);
			}

			public void Add(View view, int left, int right, int top, int bottom)
			{
				if (left < 0) throw new ArgumentOutOfRangeException(nameof(left));
				if (top < 0) throw new ArgumentOutOfRangeException(nameof(top));
				if (left >= right) throw new ArgumentOutOfRangeException(nameof(right));
				if (top >= bottom) throw new ArgumentOutOfRangeException(nameof(bottom));
				if (view == null) throw new ArgumentNullException(nameof(view));
				SetRow(view, top); SetRowSpan(view, bottom - top);
				SetColumn(view, left); SetColumnSpan(view, right - left);
				base.Add(view);
			}

			int Rows => Math.Max(1, this.Select(v => GetRow(v) + GetRowSpan(v)).DefaultIfEmpty(0).Max());
			int Columns => Math.Max(1, this.Select(v => GetColumn(v) + GetColumnSpan(v)).DefaultIfEmpty(0).Max());
			int NextColumn => this.Select(v => GetColumn(v) + GetColumnSpan(v)).DefaultIfEmpty(0).Max();
			int NextRow => this.Select(v => GetRow(v) + GetRowSpan(v)).DefaultIfEmpty(0).Max();

			public void AddHorizontal(IEnumerable<View> views) { foreach (var v in views.ToList()) AddHorizontal(v); }
			public void AddHorizontal(View view) { int rows = Rows, col = NextColumn; Add(view, col, col + 1, 0, rows); }
			public void AddVertical(IEnumerable<View> views) { foreach (var v in views.ToList()) AddVertical(v); }
			public void AddVertical(View view) { int cols = Columns, row = NextRow; Add(view, 0, cols, row, row + 1); }
		}
	}

	/// <summary>A RelativeLayout constraint: kept with the child; constants (and functions of the parent) place the child's X/Y/size.</summary>
	public sealed class Constraint
	{
		internal Func<RelativeLayout, double> Measure;
		internal bool IsConstant;
		internal double ConstantValue;
		Constraint() { }

		public static Constraint Constant(double size) => new Constraint { Measure = p => size, IsConstant = true, ConstantValue = size };
		/// <summary>
		/// The expression is only compiled and invoked, and the parent argument of Measure is
		/// ignored. In Xamarin.Forms, the expression is also searched for the views it refers to,
		/// so that dependent constraints can be ordered and recomputed.
		/// </summary>
		public static Constraint FromExpression(Expression<Func<double>> expression)
		{
			var f = expression.Compile();
			return new Constraint { Measure = p => f() };
		}

		internal bool TryCompute(RelativeLayout parent, out double value)
		{
			try { value = Measure(parent); return true; }
			catch (Exception) { value = 0; return false; }
		}
	}

	public class RelativeLayout : Layout<View>
	{
		public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty BoundsConstraintProperty = BindableProperty.CreateAttached("BoundsConstraint", typeof(Func<Rectangle>), typeof(RelativeLayout), null);

		readonly RelativeElementCollection _children;
		public RelativeLayout() { _children = new RelativeElementCollection(InternalChildren, this); }
		public new IRelativeList<View> Children => _children;

		public static Constraint GetXConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(XConstraintProperty);
		public static void SetXConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(XConstraintProperty, value);
		public static Constraint GetYConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(YConstraintProperty);
		public static void SetYConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(YConstraintProperty, value);
		public static Constraint GetWidthConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(WidthConstraintProperty);
		public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
		public static Constraint GetHeightConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(HeightConstraintProperty);
		public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);
		public static Func<Rectangle> GetBoundsConstraint(BindableObject bindable) => (Func<Rectangle>)bindable.GetValue(BoundsConstraintProperty);
		public static void SetBoundsConstraint(BindableObject bindable, Func<Rectangle> value) => bindable.SetValue(BoundsConstraintProperty, value);

		/// <summary>Places a child from its constraints (its X/Y, and its size when width/height constraints are given).</summary>
		void Place(View view)
		{
			var bounds = GetBoundsConstraint(view);
			if (bounds != null)
			{
				try { view.Layout(bounds()); } catch (Exception) { }
				return;
			}
			double x = 0, y = 0;
			GetXConstraint(view)?.TryCompute(this, out x);
			GetYConstraint(view)?.TryCompute(this, out y);
			view.SetPosition(x, y);
			double w = view.Width, h = view.Height;
			if (GetWidthConstraint(view) is Constraint wc && wc.TryCompute(this, out var cw)) w = cw;
			if (GetHeightConstraint(view) is Constraint hc && hc.TryCompute(this, out var ch)) h = ch;
			view.SetSize(w, h);
		}

		public interface IRelativeList<T> : IList<T> where T : View
		{
			void Add(T view, Expression<Func<Rectangle>> bounds);
			void Add(T view, Expression<Func<double>> x = null, Expression<Func<double>> y = null, Expression<Func<double>> width = null, Expression<Func<double>> height = null);
			void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
		}

		sealed class RelativeElementCollection : ElementCollection<View>, IRelativeList<View>
		{
			readonly RelativeLayout _layout;
			public RelativeElementCollection(ObservableCollection<Element> list, RelativeLayout layout) : base(list) { _layout = layout; }

			public void Add(View view, Expression<Func<Rectangle>> bounds)
			{
				if (bounds == null) throw new ArgumentNullException(nameof(bounds));
				SetBoundsConstraint(view, bounds.Compile());
				base.Add(view);
				// The constraints are evaluated only once, when the child is added, because
				// LayoutChildren does nothing in this stub. Xamarin.Forms re-evaluates them on
				// every layout pass, so values that depend on the parent follow later size
				// changes.
				_layout.Place(view);
			}

			public void Add(View view, Expression<Func<double>> x = null, Expression<Func<double>> y = null, Expression<Func<double>> width = null, Expression<Func<double>> height = null)
				=> Add(view, x == null ? null : Constraint.FromExpression(x), y == null ? null : Constraint.FromExpression(y),
					width == null ? null : Constraint.FromExpression(width), height == null ? null : Constraint.FromExpression(height));

			public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
			{
				SetXConstraint(view, xConstraint); SetYConstraint(view, yConstraint);
				SetWidthConstraint(view, widthConstraint); SetHeightConstraint(view, heightConstraint);
				base.Add(view);
				_layout.Place(view);
			}
		}
	}

	public class AbsoluteLayout : Layout<View>
	{
		public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
		public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, AutoSize, AutoSize));
		public static double AutoSize => -1;

		readonly AbsoluteElementCollection _children;
		public AbsoluteLayout() { _children = new AbsoluteElementCollection(InternalChildren); }
		public new IAbsoluteList<View> Children => _children;

		public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
		public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);

		public interface IAbsoluteList<T> : IList<T> where T : View
		{
			void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None);
			void Add(View view, Point position);
		}

		sealed class AbsoluteElementCollection : ElementCollection<View>, IAbsoluteList<View>
		{
			public AbsoluteElementCollection(ObservableCollection<Element> list) : base(list) { }
			public void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None)
			{
				SetLayoutBounds(view, bounds); SetLayoutFlags(view, flags); base.Add(view);
			}
			public void Add(View view, Point position) => Add(view, new Rectangle(position.X, position.Y, AutoSize, AutoSize));
		}
	}

	[ContentProperty("Content")]
	public class ContentView : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
			propertyChanged: (b, o, n) => ((Layout)b).ReplaceContent((View)o, (View)n));
		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		/// <summary>
		/// This is a no-op in the stub, so Content keeps whatever bounds it already had.
		/// Xamarin.Forms lays the content out to fill the area inside the padding.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height) { }
	}

	public class ScrolledEventArgs : EventArgs
	{
		public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
		public double ScrollX { get; }
		public double ScrollY { get; }
	}

	[ContentProperty("Content")]
	public class ScrollView : Layout
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
		public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ScrollView), null,
			propertyChanged: (b, o, n) => ((Layout)b).ReplaceContent((View)o, (View)n));
		static readonly BindablePropertyKey ScrollXPropertyKey = BindableProperty.CreateReadOnly("ScrollX", typeof(double), typeof(ScrollView), 0d);
		public static readonly BindableProperty ScrollXProperty = ScrollXPropertyKey.BindableProperty;
		static readonly BindablePropertyKey ScrollYPropertyKey = BindableProperty.CreateReadOnly("ScrollY", typeof(double), typeof(ScrollView), 0d);
		public static readonly BindableProperty ScrollYProperty = ScrollYPropertyKey.BindableProperty;

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
		public double ScrollX => (double)GetValue(ScrollXProperty);
		public double ScrollY => (double)GetValue(ScrollYProperty);
		/// <summary>The content's size (its size requests, since no layout runs).</summary>
		public Size ContentSize => Content == null ? Size.Zero : new Size(Math.Max(0, Content.Width), Math.Max(0, Content.Height));

		public event EventHandler<ScrolledEventArgs> Scrolled;

		/// <summary>
		/// The animated flag is ignored, ScrollX, ScrollY and Scrolled are updated synchronously,
		/// and the returned task is already complete. In Xamarin.Forms, the platform performs the
		/// scroll and the task completes when it ends.
		/// </summary>
		public Task ScrollToAsync(double x, double y, bool animated)
		{
			SetScrolledPosition(x, y);
			return Task.CompletedTask;
		}

		/// <summary>
		/// The position argument is ignored. The offset is the sum of the X and Y values of the
		/// element and its ancestors, stopping below Content, so the element's top-left corner is
		/// always the target. Xamarin.Forms uses Start, Center, End or MakeVisible to align the
		/// element. An element that is not a VisualElement leaves the scroll position unchanged.
		/// </summary>
		public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
		{
			if (element is VisualElement v)
			{
				double x = 0, y = 0;
				for (Element e = v; e != null && e != this && e != Content; e = e.Parent)
					if (e is VisualElement ve) { x += ve.X; y += ve.Y; }
				SetScrolledPosition(Orientation == ScrollOrientation.Vertical ? ScrollX : x, Orientation == ScrollOrientation.Horizontal ? ScrollY : y);
			}
			return Task.CompletedTask;
		}

		/// <summary>Controller: the device's finger dragged the view to (x, y); sets ScrollX/ScrollY and raises Scrolled.</summary>
		public void SetScrolledPosition(double x, double y)
		{
			SetValue(ScrollXPropertyKey, x);
			SetValue(ScrollYPropertyKey, y);
			Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
		}

		/// <summary>
		/// Empty in this stub, so the content is never measured or arranged, and ContentSize
		/// reflects only the content's own Width and Height. Xamarin.Forms sizes and places the
		/// content here.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height) { }
	}
}

// Stand-in for Xamarin.Forms: value types and enums (Color, Thickness, LayoutOptions, GridLength, Size, Rectangle, Keyboard, Easing ...).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
	public struct Color : IEquatable<Color>
	{
		readonly bool _set;
		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		public Color(double r, double g, double b, double a)
		{
			R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _set = true;
		}
		public Color(double r, double g, double b) : this(r, g, b, 1) { }
		public Color(double value) : this(value, value, value, 1) { }

		static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

		/// <summary>
		/// Here default(Color) has R, G, B and A all 0, with IsDefault true. In Xamarin.Forms,
		/// Color.Default reports -1 for each component.
		/// </summary>
		public static Color Default => default(Color);
		public bool IsDefault => !_set;

		public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
		public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);
		public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
		public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

		/// <summary>"#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB", with or without '#'; anything else gives Color.Default.</summary>
		public static Color FromHex(string hex)
		{
			if (hex == null) return Default;
			hex = hex.Trim().TrimStart('#');
			if (!hex.All(Uri.IsHexDigit)) return Default;
			int H(int i, int n) => int.Parse(hex.Substring(i, n), NumberStyles.HexNumber);
			int D(int i) { var v = H(i, 1); return v * 16 + v; }
			switch (hex.Length)
			{
				case 3: return FromRgb(D(0), D(1), D(2));
				case 4: return FromRgba(D(1), D(2), D(3), D(0));
				case 6: return FromRgb(H(0, 2), H(2, 2), H(4, 2));
				case 8: return FromRgba(H(2, 2), H(4, 2), H(6, 2), H(0, 2));
				default: return Default;
			}
		}

		void ToHsl(out double h, out double s, out double l)
		{
			double max = Math.Max(R, Math.Max(G, B)), min = Math.Min(R, Math.Min(G, B));
			l = (max + min) / 2; h = s = 0;
			if (max == min) return;
			double d = max - min;
			s = l > .5 ? d / (2 - max - min) : d / (max + min);
			if (max == R) h = (G - B) / d + (G < B ? 6 : 0);
			else if (max == G) h = (B - R) / d + 2;
			else h = (R - G) / d + 4;
			h /= 6;
		}

		public double Hue { get { ToHsl(out var h, out _, out _); return h; } }
		public double Saturation { get { ToHsl(out _, out var s, out _); return s; } }
		public double Luminosity { get { ToHsl(out _, out _, out var l); return l; } }

		public string ToHex() => IsDefault ? null : $"#{(int)Math.Round(A * 255):X2}{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}";

		public bool Equals(Color other) => _set == other._set && R == other.R && G == other.G && B == other.B && A == other.A;
		public override bool Equals(object obj) => obj is Color c && Equals(c);
		public override int GetHashCode() => (R, G, B, A, _set).GetHashCode();
		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);
		public override string ToString() => IsDefault ? "[Color: Default]" : string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}, Hue={4}, Saturation={5}, Luminosity={6}]", A, R, G, B, Hue, Saturation, Luminosity);

		public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
		public static readonly Color Black = FromRgb(0, 0, 0);
		public static readonly Color Gray = FromRgb(128, 128, 128);
		public static readonly Color Red = FromRgb(255, 0, 0);
		public static readonly Color Silver = FromRgb(192, 192, 192);
		public static readonly Color White = FromRgb(255, 255, 255);
	}

	public struct Thickness : IEquatable<Thickness>
	{
		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }
		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
		public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public double HorizontalThickness => Left + Right;
		public double VerticalThickness => Top + Bottom;
		public bool IsDefault => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;
		public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
		public static implicit operator Thickness(Size size) => new Thickness(size.Width, size.Height, size.Width, size.Height);
		public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
		public override bool Equals(object obj) => obj is Thickness t && Equals(t);
		public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
		public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
		public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
		public override string ToString() => $"{Left}, {Top}, {Right}, {Bottom}";
	}

	public struct CornerRadius : IEquatable<CornerRadius>
	{
		public double TopLeft { get; }
		public double TopRight { get; }
		public double BottomLeft { get; }
		public double BottomRight { get; }
		public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
		public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
		public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
		public bool Equals(CornerRadius o) => TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
		public override bool Equals(object obj) => obj is CornerRadius c && Equals(c);
		public override int GetHashCode() => (TopLeft, TopRight, BottomLeft, BottomRight).GetHashCode();
		public static bool operator ==(CornerRadius a, CornerRadius b) => a.Equals(b);
		public static bool operator !=(CornerRadius a, CornerRadius b) => !a.Equals(b);
	}

	public enum LayoutAlignment { Start, Center, End, Fill }

	public struct LayoutOptions : IEquatable<LayoutOptions>
	{
		public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
		public LayoutAlignment Alignment { get; set; }
		public bool Expands { get; set; }
		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
		public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
		public override bool Equals(object obj) => obj is LayoutOptions o && Equals(o);
		public override int GetHashCode() => (Alignment, Expands).GetHashCode();
		public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public struct GridLength : IEquatable<GridLength>
	{
		public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
		public static GridLength Star => new GridLength(1, GridUnitType.Star);
		public GridLength(double value) : this(value, GridUnitType.Absolute) { }
		public GridLength(double value, GridUnitType type)
		{
			if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
			Value = value; GridUnitType = type;
		}
		public double Value { get; }
		public GridUnitType GridUnitType { get; }
		public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
		public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
		public override bool Equals(object obj) => obj is GridLength g && Equals(g);
		public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Value, GridUnitType);
	}

	public struct Size : IEquatable<Size>
	{
		public static readonly Size Zero = default(Size);
		public Size(double width, double height) { Width = width; Height = height; }
		public double Width { get; set; }
		public double Height { get; set; }
		public bool Equals(Size o) => Width == o.Width && Height == o.Height;
		public override bool Equals(object obj) => obj is Size s && Equals(s);
		public override int GetHashCode() => (Width, Height).GetHashCode();
		public static bool operator ==(Size a, Size b) => a.Equals(b);
		public static bool operator !=(Size a, Size b) => !a.Equals(b);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{Width={0} Height={1}}}", Width, Height);
	}

	public struct Point : IEquatable<Point>
	{
		public static readonly Point Zero = default(Point);
		public Point(double x, double y) { X = x; Y = y; }
		public double X { get; set; }
		public double Y { get; set; }
		public bool Equals(Point o) => X == o.X && Y == o.Y;
		public override bool Equals(object obj) => obj is Point p && Equals(p);
		public override int GetHashCode() => (X, Y).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1}}}", X, Y);
	}

	public struct Rectangle : IEquatable<Rectangle>
	{
		public static readonly Rectangle Zero = default(Rectangle);
		public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
		public Rectangle(Point loc, Size sz) : this(loc.X, loc.Y, sz.Width, sz.Height) { }
		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public double Left => X;
		public double Top => Y;
		public double Right => X + Width;
		public double Bottom => Y + Height;
		public Point Location => new Point(X, Y);
		public Size Size => new Size(Width, Height);
		public bool Contains(Point pt) => pt.X >= X && pt.X < Right && pt.Y >= Y && pt.Y < Bottom;
		public bool Equals(Rectangle o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
		public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
		public override int GetHashCode() => (X, Y, Width, Height).GetHashCode();
		public static bool operator ==(Rectangle a, Rectangle b) => a.Equals(b);
		public static bool operator !=(Rectangle a, Rectangle b) => !a.Equals(b);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1} Width={2} Height={3}}}", X, Y, Width, Height);
	}

	[Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
	public enum NamedSize { Default, Micro, Small, Medium, Large }
	public enum TextAlignment { Start, Center, End }
	public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
	public enum Aspect { AspectFit, AspectFill, Fill }
	public enum StackOrientation { Vertical, Horizontal }
	public enum ScrollOrientation { Vertical, Horizontal, Both }
	public enum ScrollToPosition { MakeVisible, Start, Center, End }
	public enum SeparatorVisibility { Default, None }
	public enum EditorAutoSizeOption { Disabled, TextChanges }
	[Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = ~0 }

	public class Keyboard
	{
		readonly string _name;
		internal Keyboard(string name) { _name = name; }
		public static Keyboard Default { get; } = new Keyboard("Default");
		public static Keyboard Plain { get; } = new Keyboard("Plain");
		public static Keyboard Chat { get; } = new Keyboard("Chat");
		public static Keyboard Email { get; } = new Keyboard("Email");
		public static Keyboard Numeric { get; } = new Keyboard("Numeric");
		public static Keyboard Telephone { get; } = new Keyboard("Telephone");
		public static Keyboard Text { get; } = new Keyboard("Text");
		public static Keyboard Url { get; } = new Keyboard("Url");
		public override string ToString() => _name;
	}

	public struct Font
	{
		public string FontFamily { get; private set; }
		public double FontSize { get; private set; }
		public NamedSize NamedSize { get; private set; }
		public FontAttributes FontAttributes { get; private set; }
		public static Font Default => default(Font);
		public static Font SystemFontOfSize(double size) => new Font { FontSize = size };
		public static Font SystemFontOfSize(NamedSize size) => new Font { NamedSize = size, FontSize = Device.GetNamedSize(size, typeof(Label)) };
	}

	public class Easing
	{
		/// <summary>
		/// The function is only stored. This stub has no Ease method and none of the predefined
		/// easings, such as Linear, that Xamarin.Forms offers.
		/// </summary>
		readonly Func<double, double> _easingFunc;
		public Easing(Func<double, double> easingFunc) { _easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc)); }
		public static implicit operator Easing(Func<double, double> func) => new Easing(func);
	}
}

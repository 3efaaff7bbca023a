// Stand-in for Xamarin.Forms: controls (Label, Button, Image, Entry, Editor, Picker).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
		public string NewTextValue { get; }
		public string OldTextValue { get; }
	}

	[ContentProperty("Text")]
	public class Span : Element
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Span), "");
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Span), Color.Default);
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(Span), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Span), -1d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Span), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Span), null);
		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		[Obsolete("Foreground is obsolete as of version 3.1.0. Please use the TextColor property instead.")]
		public Color ForegroundColor { get => TextColor; set => TextColor = value; }
		public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
	}

	[ContentProperty("Spans")]
	public class FormattedString : Element
	{
		readonly ObservableCollection<Span> _spans = new ObservableCollection<Span>();
		public FormattedString()
		{
			_spans.CollectionChanged += (s, e) =>
			{
				if (e.OldItems != null) foreach (Span x in e.OldItems) x.Parent = null;
				if (e.NewItems != null) foreach (Span x in e.NewItems) x.Parent = this;
				OnPropertyChanged(nameof(Spans));
			};
		}
		public IList<Span> Spans => _spans;
		internal override IEnumerable<Element> ChildrenInternal => _spans;
		public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
		public static explicit operator string(FormattedString formatted) => formatted.ToString();
		public override string ToString() => string.Concat(Spans.Select(s => s.Text));
	}

	[ContentProperty("Text")]
	public class Label : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label), null,
			propertyChanged: (b, o, n) => { if (n != null) b.SetValue(FormattedTextProperty, null); });
		public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create("FormattedText", typeof(FormattedString), typeof(Label), null,
			propertyChanged: (b, o, n) =>
			{
				var l = (Label)b;
				if (o is FormattedString of) of.Parent = null;
				if (n is FormattedString nf) { nf.Parent = l; l.SetValue(TextProperty, null); }
			});
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Label), null);
		public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
		public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
		public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create("LineBreakMode", typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
		public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create("MaxLines", typeof(int), typeof(Label), -1);
		public static readonly BindableProperty LineHeightProperty = BindableProperty.Create("LineHeight", typeof(double), typeof(Label), -1d);

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
		public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
		public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
		[Obsolete("XAlign is obsolete as of version 2.0.0. Please use HorizontalTextAlignment instead.")]
		public TextAlignment XAlign { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
		[Obsolete("YAlign is obsolete as of version 2.0.0. Please use VerticalTextAlignment instead.")]
		public TextAlignment YAlign { get => VerticalTextAlignment; set => VerticalTextAlignment = value; }
		public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
		public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
		public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
		internal override IEnumerable<Element> ChildrenInternal => FormattedText == null ? Enumerable.Empty<Element>() : new Element[] { FormattedText };
	}

	public class Button : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button), null);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Button), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Button), null);
		public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(Button), -1d);
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Button), Color.Default);
		public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create("BorderRadius", typeof(int), typeof(Button), 5,
			propertyChanged: (b, o, n) => b.SetValue(CornerRadiusProperty, n));
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(Button), -1,
			propertyChanged: (b, o, n) => b.SetValue(BorderRadiusProperty, n));
		public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(FileImageSource), typeof(Button), null);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button), null);
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Button), null);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Button), default(Thickness));

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
		public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
		public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
		[Obsolete("BorderRadius is obsolete as of 2.5.0. Please use CornerRadius instead.")]
		public int BorderRadius { get => (int)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
		public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
		public FileImageSource Image { get => (FileImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

		public event EventHandler Clicked;

		/// <summary>Controller: a tap. Raises Clicked and runs Command(CommandParameter) when it can execute.</summary>
		public void SendClicked()
		{
			var cmd = Command;
			if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}

	}

	public class Image : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image), null);
		public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(Image), Aspect.AspectFit);
		public static readonly BindableProperty IsOpaqueProperty = BindableProperty.Create("IsOpaque", typeof(bool), typeof(Image), false);
		public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof(bool), typeof(Image), false);
		public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
		public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
		public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
		public bool IsLoading => (bool)GetValue(IsLoadingProperty);
	}

	public abstract class ImageSource : Element
	{
		public static ImageSource FromFile(string file) => new FileImageSource { File = file };
		public static ImageSource FromUri(Uri uri)
		{
			if (!uri.IsAbsoluteUri) throw new ArgumentException("uri is relative");
			return new UriImageSource { Uri = uri };
		}
		public static ImageSource FromStream(Func<System.IO.Stream> stream) => new StreamImageSource { Stream = token => Task.Run(stream, token) };
		public static implicit operator ImageSource(string source)
			=> source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
		public static implicit operator ImageSource(Uri uri)
		{
			if (uri == null) return null;
			if (!uri.IsAbsoluteUri) throw new ArgumentException("uri is relative");
			return FromUri(uri);
		}
		/// <summary>
		/// Always completes with false in this stub; in Xamarin.Forms, Cancel stops an image load
		/// that is in progress and then completes with true.
		/// </summary>
		public virtual Task<bool> Cancel() => Task.FromResult(false);
	}

	public sealed class FileImageSource : ImageSource
	{
		public static readonly BindableProperty FileProperty = BindableProperty.Create("File", typeof(string), typeof(FileImageSource), null);
		public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
		public static implicit operator FileImageSource(string file) => file == null ? null : (FileImageSource)FromFile(file);
		public static implicit operator string(FileImageSource file) => file?.File;
		public override string ToString() => $"File: {File}";
	}

	public sealed class UriImageSource : ImageSource
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(Uri), typeof(UriImageSource), null);
		public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
		public override string ToString() => $"Uri: {Uri}";
	}

	public class StreamImageSource : ImageSource
	{
		public static readonly BindableProperty StreamProperty = BindableProperty.Create("Stream", typeof(Func<System.Threading.CancellationToken, Task<System.IO.Stream>>), typeof(StreamImageSource), null);
		public virtual Func<System.Threading.CancellationToken, Task<System.IO.Stream>> Stream
		{
			get => (Func<System.Threading.CancellationToken, Task<System.IO.Stream>>)GetValue(StreamProperty);
			set => SetValue(StreamProperty, value);
		}
		public override string ToString() => "Stream";
	}

	public class InputView : View
	{
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(InputView), Keyboard.Default);
		public static readonly BindableProperty IsSpellCheckEnabledProperty = BindableProperty.Create("IsSpellCheckEnabled", typeof(bool), typeof(InputView), true);
		public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(InputView), int.MaxValue);
		internal InputView() { }
		public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
		public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
		public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
	}

	public class Entry : InputView
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Entry), null, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((Entry)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(Entry), null);
		public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(Entry), Color.Default);
		public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(Entry), false);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Entry), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Entry), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Entry), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Entry), null);
		public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Entry), TextAlignment.Start);
		public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create("IsTextPredictionEnabled", typeof(bool), typeof(Entry), true);

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
		public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
		public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
		public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
		public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }

		public event EventHandler Completed;
		public event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>Controller: Return pressed. Raises Completed.</summary>
		public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
	}

	public class Editor : InputView
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Editor), null, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((Editor)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(Editor), null);
		public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(Editor), Color.Default);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Editor), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Editor), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Editor), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Editor), null);
		public static readonly BindableProperty AutoSizeProperty = BindableProperty.Create("AutoSize", typeof(EditorAutoSizeOption), typeof(Editor), EditorAutoSizeOption.Disabled);

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
		public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
		public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }

		public event EventHandler Completed;
		public event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>Controller: editing finished. Raises Completed.</summary>
		public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
	}

	public class Picker : View
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker), null);
		public static readonly BindableProperty TitleColorProperty = BindableProperty.Create("TitleColor", typeof(Color), typeof(Picker), Color.Default);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Picker), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Picker), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Picker), FontAttributes.None);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Picker), null);
		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged(),
			coerceValue: (b, v) => { var p = (Picker)b; return Math.Max(-1, Math.Min((int)v, p.Items.Count - 1)); });
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(Picker), null,
			propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

		readonly ObservableCollection<string> _items = new ObservableCollection<string>();
		bool _resetting;

		public Picker()
		{
			_items.CollectionChanged += (s, e) => { if (!_resetting) ClampSelectedIndex(); };
		}

		public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
		public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
		public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
		public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
		/// <summary>
		/// Items stays writable here even while ItemsSource is set, so callers can add or remove
		/// entries behind the source. Xamarin.Forms locks Items whenever ItemsSource is not null
		/// and throws InvalidOperationException on such changes.
		/// </summary>
		public IList<string> Items => _items;
		public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

		public event EventHandler SelectedIndexChanged;

		/// <summary>
		/// The shown text is always the item's ToString(), and a null item gives null. This stub
		/// has no ItemDisplayBinding, which Xamarin.Forms uses to pick each item's display text
		/// when it is set.
		/// </summary>
		string Display(object item) => item?.ToString();

		void OnItemsSourceChanged(IList oldValue, IList newValue)
		{
			if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnItemsSourceCollectionChanged;
			if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnItemsSourceCollectionChanged;
			ResetItems();
		}

		void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

		void ResetItems()
		{
			if (ItemsSource == null) return;
			_resetting = true;
			try
			{
				_items.Clear();
				SelectedIndex = -1;
				foreach (var item in ItemsSource) _items.Add(Display(item));
			}
			finally { _resetting = false; }
			UpdateSelectedItem();
		}

		void ClampSelectedIndex()
		{
			var old = SelectedIndex;
			SelectedIndex = Math.Max(-1, Math.Min(old, _items.Count - 1));
			UpdateSelectedItem();
		}

		void OnSelectedIndexChanged()
		{
			UpdateSelectedItem();
			SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
		}

		void UpdateSelectedItem()
		{
			int i = SelectedIndex;
			object item = null;
			if (i >= 0) item = ItemsSource != null ? (i < ItemsSource.Count ? ItemsSource[i] : null) : (i < _items.Count ? _items[i] : null);
			SetValue(SelectedItemProperty, item);
		}

		void OnSelectedItemChanged(object item)
		{
			int i = item == null ? -1 : ItemsSource != null ? ItemsSource.IndexOf(item) : _items.IndexOf(item as string);
			SelectedIndex = i;
		}
	}

	public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged { }

	public class GestureRecognizer : Element, IGestureRecognizer { }

	public class TappedEventArgs : EventArgs
	{
		public TappedEventArgs(object parameter) { Parameter = parameter; }
		public object Parameter { get; }
	}

	public sealed class TapGestureRecognizer : GestureRecognizer
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer), null);
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer), null);
		public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create("NumberOfTapsRequired", typeof(int), typeof(TapGestureRecognizer), 1);
		public TapGestureRecognizer() { }
		public TapGestureRecognizer(Action<View> tappedCallback) { TappedCallback = tappedCallback; }
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
		public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
		public Action<View> TappedCallback { get; set; }
		public event EventHandler Tapped;

		/// <summary>Controller: the view was tapped. Runs Command(CommandParameter), raises Tapped with the view as sender.</summary>
		public void SendTapped(View sender)
		{
			var cmd = Command;
			if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
			TappedCallback?.Invoke(sender);
			Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
		}
	}

	public sealed class Command<T> : Command
	{
		/// <summary>
		/// Both constructors cast the parameter straight to T, so a parameter of another type
		/// throws InvalidCastException from Execute or CanExecute, as does null when T is a value
		/// type. In Xamarin.Forms, Command&lt;T&gt; first checks that the parameter fits T:
		/// CanExecute then returns false and Execute does nothing.
		/// </summary>
		public Command(Action<T> execute) : base(o => execute((T)o)) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
		public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => canExecute((T)o))
		{
			if (execute == null) throw new ArgumentNullException(nameof(execute));
			if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
		}
	}

	public class Command : ICommand
	{
		readonly Action<object> _execute;
		readonly Func<object, bool> _canExecute;
		public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
		public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
		public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
		public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
		public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
		public void Execute(object parameter) => _execute(parameter);
		/// <summary>
		/// Nothing in this stub ever raises CanExecuteChanged, because it has no ChangeCanExecute
		/// method. In Xamarin.Forms, ChangeCanExecute raises this event so that bound controls
		/// query CanExecute again.
		/// </summary>
		public event EventHandler CanExecuteChanged;
	}
}

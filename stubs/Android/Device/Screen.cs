// Stand-in for the device that runs the app: what its screen shows (numbered elements with their texts) and what
// its finger does to them; where the app exports a renderer for an element, the finger goes through the renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using AbsListView = Android.Widget.AbsListView;
using TextView = Android.Widget.TextView;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using XView = Xamarin.Forms.View;

namespace PhoneDevice
{
    // One numbered thing on the screen. Element: the Xamarin.Forms element (for rows: the ListView; for alert buttons: the AlertRequest).
    public class Item
    {
        public int Number { get; internal set; }
        public string Kind { get; internal set; }
        public string Text { get; internal set; }
        public object Element { get; internal set; }
        public int Index { get; internal set; } = -1;
        internal int Depth;
        public override string ToString() => new string(' ', 2 * Depth) + $"[{Number}] {Kind} {Text}".TrimEnd();
    }

    public partial class Phone
    {
        // Rows a list shows at once (as many as its height holds, if set): they appear (ItemAppearing) when the list shows; "end" brings the rest.
        const int RowsShown = 10;
        const double ScreenWidth = 360;

        readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        readonly ConditionalWeakTable<ListView, HashSet<object>> appeared = new ConditionalWeakTable<ListView, HashSet<object>>();
        List<object> lines;
        List<Item> items;
        bool fired;
        int depth;

        string Print(string reply)
        {
            string text = null;
            for (var i = 0; i < 5 && running; i++)
            {
                Settle();
                if (!running) break;
                var again = false;
                try { text = OnMain(() => Render(out again)); }
                catch (InvalidOperationException) when (!running) { break; }
                if (!again) break;
            }
            if (!running)
            {
                lock (news) { text = string.Join("\n", news.Append("(app closed)")); news.Clear(); }
                Screen = new List<Item>();
            }
            return Text = reply == null ? text : "! " + reply + "\n" + text;
        }

        string Render(out bool again)
        {
            lines = new List<object>();
            items = new List<Item>();
            fired = false;
            depth = 0;
            var app = Application.Current;
            var alert = DeviceHost.Alerts.LastOrDefault();
            if (alert != null)
            {
                lines.Add($"== {(alert.IsActionSheet ? "sheet" : "alert")}: {alert.Title}");
                if (!string.IsNullOrEmpty(alert.Message)) lines.Add(alert.Message);
                for (var i = 0; i < alert.Buttons.Count; i++) Add("button", alert.Buttons[i], alert).Index = i;
            }
            else if (photo != null)
                lines.Add($"== {photo.Kind}: choose a photo (photo PATH, or back)");
            else if (app?.MainPage == null)
                lines.Add("== (nothing shown)");
            else
            {
                var popup = PopupNavigation.PopupStack.LastOrDefault();
                var modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
                var where = popup != null ? "popup" : modal != null ? "modal" : "page";
                var names = new List<string>();
                var page = Shown(popup ?? modal ?? app.MainPage, names);
                lines.Add($"== {where}: {string.Join(" > ", names)}");
                if (!string.IsNullOrEmpty(page.BackgroundImage)) lines.Add("background " + page.BackgroundImage);
                Walk(page, null);
            }
            foreach (var d in Dialogs) lines.Add("hud: " + d);
            lock (news) { lines.AddRange(news); news.Clear(); }
            Screen = items;
            again = fired;
            return string.Join("\n", lines.Select(l => l.ToString()));
        }

        // The page that shows: into NavigationPage and CarouselPage.
        static Page Shown(Page page, List<string> names)
        {
            while (true)
            {
                var name = page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"");
                if (page is NavigationPage nav && nav.CurrentPage != null)
                {
                    names.Add(name);
                    page = nav.CurrentPage;
                }
                else if (page is CarouselPage carousel && carousel.CurrentPage != null)
                {
                    names.Add(name + $" {carousel.Children.IndexOf(carousel.CurrentPage) + 1}/{carousel.Children.Count}");
                    page = carousel.CurrentPage;
                }
                else
                {
                    names.Add(name);
                    return page;
                }
            }
        }

        Item Add(string kind, string text, object element)
        {
            var item = new Item { Number = items.Count + 1, Kind = kind, Text = text, Element = element, Depth = depth };
            if (element is VisualElement ve && !ve.IsEnabled) item.Text += " (disabled)";
            if (element is XView v && kind != "tap" && HasTap(v)) item.Text += " (tap)";
            items.Add(item);
            lines.Add(item);
            return item;
        }

        static bool HasTap(XView v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // rowTexts: inside a row the labels make the row's text; other elements are numbered as everywhere.
        void Walk(Element element, List<string> rowTexts)
        {
            if (element == null || element is VisualElement ve && !ve.IsVisible && !(ve is Picker && ve.IsFocused)) return; // a focused picker shows its dialog
            var renderer = Renderer(element);
            var before = items.Count;
            switch (element)
            {
                case ContentPage page: Walk(page.Content, rowTexts); break;
                case Label label:
                    var text = label.TextColor.A == 0 && !label.TextColor.IsDefault ? null : label.Text ?? label.FormattedText?.ToString();   // transparent text: unseen
                    if (rowTexts != null && !HasTap(label)) { if (!string.IsNullOrEmpty(text)) rowTexts.Add(text); }
                    else if (!string.IsNullOrEmpty(text) || HasTap(label)) Add("label", text, label);
                    break;
                case Button button:
                    Add("button", !string.IsNullOrEmpty(button.Text) ? button.Text : button.Image != null ? ImageName(button.Image) : $"({button.BackgroundColor.ToHex()})", button);
                    break;
                case Entry entry: Add("entry", Field(entry.Placeholder, entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text), entry); break;
                case Editor editor: Add("editor", Field(null, editor.Text), editor); break;
                case Picker picker:
                    var options = Options(picker);
                    Add("picker", Field(picker.Title, picker.SelectedIndex >= 0 && picker.SelectedIndex < options.Count ? options[picker.SelectedIndex] : null)
                        + (options.Count <= 12 ? " [" + string.Join("|", options) + "]" : $" [{options.Count} items]"), picker);
                    break;
                case Image image:
                    if (HasTap(image) || image.Source != null && rowTexts == null) Add("image", ImageName(image.Source), image);
                    break;
                case ListView list: List(list); break;
                case TableView table: Table(table); break;
                case ScrollView scroll:
                    var shown = renderer != null || scroll.Orientation != ScrollOrientation.Vertical;
                    if (shown) Add("scroll", $"{scroll.Orientation.ToString().ToLowerInvariant()} at {scroll.ScrollX:0},{scroll.ScrollY:0}", scroll);
                    if (shown) depth++;
                    Walk(scroll.Content, rowTexts);
                    if (shown) depth--;
                    break;
                case ContentView content: Walk(content.Content, rowTexts); break;
                case Layout<XView> layout:
                    var children = layout is Grid ? layout.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList() : layout.Children.ToList();
                    foreach (var child in children) Walk(child, rowTexts);
                    break;
            }
            if (element is XView view && items.Count == before && HasTap(view) && !(view is Label) && !(view is Image))
                Add("tap", view.GetType().Name, view);
        }

        static string Field(string placeholder, string text) =>
            (string.IsNullOrEmpty(placeholder) ? "" : $"({placeholder}) ") + (text ?? "");

        static List<string> Options(Picker picker) =>
            picker.ItemsSource != null ? picker.ItemsSource.Cast<object>().Select(o => o?.ToString()).ToList() : picker.Items.ToList();

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null: return "";
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return "(" + source.GetType().Name.Replace("ImageSource", "").ToLowerInvariant() + ")";
            }
        }

        void List(ListView list)
        {
            var cells = list.RealizeCells();
            Add("list", $"{cells.Count} rows" + (list.IsRefreshing ? ", refreshing" : ""), list);
            depth++;
            if (list.Header is XView header) Walk(header, null);
            var seen = appeared.GetOrCreateValue(list);
            // The rows treated as on screen come from HeightRequest divided by RowHeight, or the
            // fixed RowsShown when either is unset, not from the measured layout as on Android;
            // for example, HeightRequest 250 with RowHeight 60 gives Ceiling(4.17) = 5 rows that
            // raise ItemAppearing.
            var shown = list.RowHeight > 0 && list.HeightRequest > 0 ? (int)Math.Ceiling(list.HeightRequest / list.RowHeight) : RowsShown;
            for (var i = 0; i < cells.Count; i++)
            {
                if (i < shown && seen.Add(cells[i].Item)) { list.SendItemAppearing(cells[i].Item); fired = true; }
                Row(cells[i].Cell, "row", list).Index = i;
            }
            if (list.Footer is XView footer) Walk(footer, null);
            depth--;
        }

        void Table(TableView table)
        {
            Add("table", table.Root?.Title, table);
            depth++;
            foreach (var section in table.Root ?? Enumerable.Empty<TableSection>())
            {
                if (!string.IsNullOrEmpty(section.Title)) lines.Add(new string(' ', 2 * depth) + "-- " + section.Title);
                foreach (var cell in section) Row(cell, "cell", cell);
            }
            depth--;
        }

        Item Row(Cell cell, string kind, object element)
        {
            var texts = new List<string>();
            var row = Add(kind, "", element);
            depth++;
            switch (cell)
            {
                case TextCell text: texts.Add(text.Text); break;
                case ViewCell view: Walk(view.View, texts); break;
            }
            depth--;
            row.Text = string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
            return row;
        }

        // The renderer the app exports for the element's type (or a base type), created once, when it first shows.
        IVisualElementRenderer Renderer(Element element)
        {
            if (!(element is VisualElement visual)) return null;
            if (renderers.TryGetValue(element, out var renderer)) return renderer;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            var context = (Context)Forms.Context ?? activities.LastOrDefault();
            renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null
                ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type));
            renderers.Add(element, renderer);
            renderer.SetElement(visual);
            return renderer;
        }

        static T Nearest<T>(object element) where T : class
        {
            for (var e = element as Element; e != null; e = e.Parent)
                if (e is T t) return t;
            return null;
        }

        // The finger's commands (run on the main thread).

        string Tap(Item item)
        {
            switch (item.Element)
            {
                case AlertRequest alert: alert.Answer(item.Index); return null;
                case ListView list when item.Kind == "row": list.NotifyRowTapped(item.Index); return null;
                case Cell cell: cell.SendTapped(); return null;
                case Button button:
                    if (!button.IsEnabled) return "it is disabled";
                    button.SendClicked();
                    return null;
            }
            // The finger hits the element, or a button or tappable view on top of it, or the nearest tappable ancestor.
            for (var e = item.Element as Element; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) return "it is disabled";
                var hit = Covering(e) ?? (e is XView v && HasTap(v) ? v : null);
                if (hit is Button button) { button.SendClicked(); return null; }
                if (hit != null) { hit.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(hit); return null; }
            }
            if (item.Element is VisualElement field && (field is InputView || field is Picker)) { field.Focus(); return null; }
            return "nothing happens";
        }

        // A later sibling (drawn on top) at the same place: the same Grid cell, or the same position in a Relative/AbsoluteLayout.
        static XView Covering(Element element)
        {
            if (!(element is XView view) || !(view.Parent is Layout<XView> layout) || layout is StackLayout) return null;
            var children = layout.Children.ToList();
            return children.Skip(children.IndexOf(view) + 1).FirstOrDefault(other => other.IsVisible && other.IsEnabled && (other is Button || HasTap(other))
                && (layout is Grid ? Grid.GetRow(other) == Grid.GetRow(view) && Grid.GetColumn(other) == Grid.GetColumn(view)
                    : other.X == view.X && other.Y == view.Y));
        }

        string TypeText(Item item, string text)
        {
            if (!(item.Element is InputView input)) return "it takes no text";
            if (!input.IsEnabled) return "it is disabled";
            // The text is set in one assignment, so the app sees a single change with the whole
            // string rather than one change per typed character as with an Android keyboard.
            if (input is Entry entry) entry.Text = text;
            else if (input is Editor editor) editor.Text = text;
            if (Renderer(input)?.View is TextView native) native.Text = text;
            return null;
        }

        // The keyboard's return key: through the entry's renderer as Android does, else the entry completes.
        string Return(Item item)
        {
            if (!(item.Element is Entry entry)) return "it has no return key";
            if (Renderer(entry)?.View is TextView native) native.OnEditorAction(native.ImeOptions);
            else entry.SendCompleted();
            return null;
        }

        string Pick(Item item, string choice)
        {
            if (!(item.Element is Picker picker)) return "it is not a picker";
            var options = Options(picker);
            var index = options.IndexOf(choice);
            if (index < 0) index = options.FindIndex(o => o != null && o.Contains(choice));
            if (index < 0 && int.TryParse(choice, out var n) && n >= 1 && n <= options.Count) index = n - 1;
            if (index < 0) return $"no item \"{choice}\"";
            picker.SelectedIndex = index;
            picker.Unfocus();
            return null;
        }

        string Refresh(Item item)
        {
            var list = Nearest<ListView>(item.Element);
            if (list == null) return "it is not in a list";
            if (!list.IsPullToRefreshEnabled) return "this list does not refresh";
            list.SendRefreshing();
            return null;
        }

        // Scrolls to the end: the remaining rows of a list appear; a table's renderer gets the native scroll; a scroll view moves.
        string End(Item item)
        {
            var list = Nearest<ListView>(item.Element);
            if (list != null)
            {
                var seen = appeared.GetOrCreateValue(list);
                foreach (var (row, _) in list.RealizeCells().ToList())
                    if (seen.Add(row)) list.SendItemAppearing(row);
                return null;
            }
            var table = Nearest<TableView>(item.Element);
            if (table != null)
            {
                if (Renderer(table)?.View is AbsListView native)
                {
                    native.ScrollTo(native.Count - 1);
                }
                return null;
            }
            var scroll = Nearest<ScrollView>(item.Element);
            if (scroll == null) return "it does not scroll";
            var content = scroll.Content;
            // The end position is the content's WidthRequest or HeightRequest minus the scroll
            // view's request, floored at 0, rather than measured sizes; content with no request
            // (-1) leaves the position at 0.
            scroll.SetScrolledPosition(
                scroll.Orientation == ScrollOrientation.Vertical ? scroll.ScrollX : Math.Max(0, (content?.WidthRequest ?? 0) - Math.Max(scroll.WidthRequest, 0)),
                scroll.Orientation == ScrollOrientation.Horizontal ? scroll.ScrollY : Math.Max(0, (content?.HeightRequest ?? 0) - Math.Max(scroll.HeightRequest, 0)));
            return null;
        }

        // Swipe left = the finger moves left: the next carousel page, or a horizontal scroll view moves one width on.
        string Swipe(Item item, string direction)
        {
            if (direction != "left" && direction != "right") throw new CommandException("swipe [N] left|right");
            var step = direction == "left" ? 1 : -1;
            var scroll = item == null ? null : Nearest<ScrollView>(item.Element);
            if (scroll != null && scroll.Orientation != ScrollOrientation.Vertical)
                return Drag(item, (float)(-step * (scroll.WidthRequest > 0 ? scroll.WidthRequest : ScreenWidth)), 0);
            var carousel = item == null ? ShownCarousel() : Nearest<CarouselPage>(item.Element);
            if (carousel == null) return "nothing here swipes";
            var index = carousel.Children.IndexOf(carousel.CurrentPage) + step;
            if (index < 0 || index >= carousel.Children.Count) return "no more pages that way";
            carousel.CurrentPage = carousel.Children[index];
            return null;
        }

        static CarouselPage ShownCarousel()
        {
            Page page = PopupNavigation.PopupStack.LastOrDefault() ?? (Page)Application.Current?.MainPage?.Navigation.ModalStack.LastOrDefault()
                ?? Application.Current?.MainPage;
            while (page != null && !(page is CarouselPage))
                page = page is NavigationPage nav ? nav.CurrentPage : null;
            return page as CarouselPage;
        }

        // A finger on a scroll view: down, moves, up, through its renderer's native touch events when it has one.
        string Drag(Item item, float dx, float dy)
        {
            var scroll = Nearest<ScrollView>(item.Element);
            if (scroll == null) return "it does not scroll";
            if (Renderer(scroll)?.View is Android.Views.View native)
            {
                // The gesture always starts at the fixed point 200,300, uses event times of 0, 50,
                // 100 and 120 ms and has a single pointer, so no fling follows as it could from a
                // real finger.
                float x = 200, y = 300;
                native.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                native.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, x + dx / 2, y + dy / 2, 0));
                native.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, x + dx, y + dy, 0));
                native.DispatchTouchEvent(MotionEvent.Obtain(0, 120, MotionEventActions.Up, x + dx, y + dy, 0));
            }
            else scroll.SetScrolledPosition(Math.Max(0, scroll.ScrollX - dx), Math.Max(0, scroll.ScrollY - dy));
            return null;
        }
    }
}

// Stand-in for the Android head's screen: shows the page in view as text (title, then each visible
// element in order) and numbers the elements that take input, for the commands of Commands.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.XForms.SignaturePad;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace CynoTix.Host
{
    /// <summary>One numbered element of the last rendering: what "tap N", "type N" etc. act on.</summary>
    public sealed class ScreenItem
    {
        public int Number;
        public object Element;
        // Where the element sits, for list rows and collection items.
        public object Owner;
        public object Item;
        public int Group = -1;
        public int Index = -1;
    }

    sealed class Screen
    {
        const int MaxItems = 50;

        readonly StringBuilder _text = new StringBuilder();
        readonly List<ScreenItem> _items = new List<ScreenItem>();
        // The views made for CollectionView items, kept so their state survives between renderings.
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        public IReadOnlyList<ScreenItem> Items => _items;

        /// <summary>Renders the page chain (from the top-level page to the page in view).</summary>
        public string Render(IList<Page> chain, int modalDepth)
        {
            _text.Clear();
            _items.Clear();
            if (chain.Count == 0)
                return "(no page)\n";
            Page leaf = chain[chain.Count - 1];

            string where = string.Join(" > ", chain.Select(p => p.GetType().Name));
            _text.Append("== ").Append(string.IsNullOrEmpty(leaf.Title) ? leaf.GetType().Name : leaf.Title)
                 .Append("  [").Append(where).Append(modalDepth > 0 ? ", modal " + modalDepth : "").Append("]")
                 .Append(leaf.IsBusy ? " (busy)" : "").Append(" ==\n");

            foreach (Page page in chain)
            {
                if (page is TabbedPage tabs)
                    foreach (Page tab in tabs.Children)
                        Line(0, Number(tab), "(tab) " + tab.Title + (tab == tabs.CurrentPage ? " [current]" : ""));
            }
            foreach (Page page in chain)
                foreach (ToolbarItem tool in page.ToolbarItems)
                    Line(0, Number(tool), "(toolbar) " + Describe(tool.Text, tool.IconImageSource) + (tool.IsEnabled ? "" : " (disabled)"));

            if (leaf is ContentPage content && content.Content != null)
                Walk(content.Content, 0);
            else if (leaf is FlyoutPage flyout && flyout.Detail != null)
                Walk(flyout.Detail, 0);
            return _text.ToString();
        }

        int Number(object element, Action<ScreenItem> fill = null)
        {
            var item = new ScreenItem { Number = _items.Count + 1, Element = element };
            fill?.Invoke(item);
            _items.Add(item);
            return item.Number;
        }

        void Line(int depth, int number, string text)
        {
            text = Glyphs(text);
            _text.Append(' ', 2 * depth + 1);
            if (number > 0)
                _text.Append('[').Append(number).Append("] ");
            _text.Append(text).Append('\n');
        }

        static string Describe(string text, ImageSource image)
        {
            if (!string.IsNullOrEmpty(text))
                return text;
            if (image is FileImageSource file)
                return "image " + file.File;
            if (image is FontImageSource font)
                return "icon " + font.Glyph;
            return image != null ? "image" : "";
        }

        // Icon-font glyphs (private use area) are shown by their code.
        static string Glyphs(string text)
        {
            if (text == null || !text.Any(c => c >= '\uE000' && c <= '\uF8FF'))
                return text;
            return string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "<icon " + ((int)c).ToString("x4") + ">" : c.ToString()));
        }

        static string Flag(bool enabled) => enabled ? "" : " (disabled)";

        static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            // A TouchEffect long-press command takes "hold N".
            bool taps = element is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            bool holds = element is View holdable && holdable.GetValue(TouchEffect.LongPressCommandProperty) != null;
            if (element is View view && (taps || holds))
            {
                string text = element is Label tapLabel ? LabelText(tapLabel) : "";
                Line(depth, Number(view), (taps ? "(tap) " : "") + (holds ? "(hold) " : "") + text + Flag(view.IsEnabled));
                if (element is Label)
                    return;
                depth++;
            }

            switch (element)
            {
                case Label label:
                    string labelText = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(labelText))
                        Line(depth, 0, labelText);
                    return;
                case Button button:
                    Line(depth, Number(button), "(button) " + Describe(button.Text, button.ImageSource) + Flag(button.IsEnabled));
                    return;
                case ImageButton imageButton:
                    Line(depth, Number(imageButton), "(button) " + Describe(imageButton.AutomationId, imageButton.Source) + Flag(imageButton.IsEnabled));
                    return;
                case Entry entry:
                    Line(depth, Number(entry), "(entry) " + Field(entry.Placeholder, entry.Text, entry.IsPassword) + Flag(entry.IsEnabled && !entry.IsReadOnly));
                    return;
                case Editor editor:
                    Line(depth, Number(editor), "(editor) " + Field(editor.Placeholder, editor.Text, false) + Flag(editor.IsEnabled && !editor.IsReadOnly));
                    return;
                case SearchBar search:
                    Line(depth, Number(search), "(search) " + Field(search.Placeholder, search.Text, false) + Flag(search.IsEnabled));
                    return;
                case Switch toggle:
                    Line(depth, Number(toggle), "(switch) " + (toggle.IsToggled ? "on" : "off") + Flag(toggle.IsEnabled));
                    return;
                case CheckBox check:
                    Line(depth, Number(check), "(checkbox) " + (check.IsChecked ? "[x]" : "[ ]") + Flag(check.IsEnabled));
                    return;
                case RadioButton radio:
                    Line(depth, Number(radio), "(radio) " + (radio.IsChecked ? "(o) " : "( ) ") + radio.Content + Flag(radio.IsEnabled));
                    return;
                case Picker picker:
                    string options = string.Join(", ", picker.Items.Select((s, i) => i + "=" + s));
                    Line(depth, Number(picker), "(picker) " + (string.IsNullOrEmpty(picker.Title) ? "" : picker.Title + ": ")
                        + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")
                        + " {" + options + "}" + Flag(picker.IsEnabled));
                    return;
                case DatePicker date:
                    Line(depth, Number(date), "(date) " + date.Date.ToString("yyyy-MM-dd") + Flag(date.IsEnabled));
                    return;
                case TimePicker time:
                    Line(depth, Number(time), "(time) " + time.Time.ToString(@"hh\:mm") + Flag(time.IsEnabled));
                    return;
                case Slider slider:
                    Line(depth, 0, "(slider) " + slider.Value);
                    return;
                case Stepper stepper:
                    Line(depth, 0, "(stepper) " + stepper.Value);
                    return;
                case ProgressBar progress:
                    Line(depth, 0, "(progress) " + Math.Round(progress.Progress * 100) + "%");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line(depth, 0, "(busy)");
                    return;
                case WebView web:
                    Line(depth, 0, "(web) " + (web.Source is UrlWebViewSource url ? url.Url : "html"));
                    return;
                case Xamarin.Forms.Maps.Map map:
                    Line(depth, 0, "(map) centre " + map.VisibleRegion.Center.Latitude.ToString("0.####", CultureInfo.InvariantCulture) + ","
                        + map.VisibleRegion.Center.Longitude.ToString("0.####", CultureInfo.InvariantCulture) + ", " + map.Pins.Count + " pins");
                    return;
                case SfRangeSlider range:
                    Line(depth, Number(range), "(range) " + Figure(range.RangeStart) + " - " + Figure(range.RangeEnd)
                        + " {" + Figure(range.Minimum) + ".." + Figure(range.Maximum) + "}" + Flag(range.IsEnabled));
                    return;
                case SfAutoComplete auto:
                    var suggestions = auto.DataSource?.Cast<object>().Select(x => Value(x, auto.DisplayMemberPath)).ToList() ?? new List<object>();
                    Line(depth, Number(auto), "(autocomplete) \"" + auto.Text + "\"" + (auto.SelectedItem == null ? "" : " [" + Value(auto.SelectedItem, auto.DisplayMemberPath) + "]")
                        + " {" + string.Join(", ", suggestions.Select((x, i) => i + "=" + x)) + "}" + Flag(auto.IsEnabled));
                    return;
                case SfSignaturePad pad:
                    Line(depth, Number(pad), "(signature) " + pad.StrokeCount + " strokes" + Flag(pad.IsEnabled));
                    return;
                case SfSchedule schedule:
                    WalkSchedule(schedule, depth);
                    return;
                case SfChart chart:
                    WalkChart(chart, depth);
                    return;
                case ListView list:
                    WalkList(list, depth);
                    return;
                case ItemsView items:
                    WalkItems(items, depth);
                    return;
            }

            foreach (Element child in ((IElementController)element).LogicalChildren)
                Walk(child, depth);
        }

        static string Figure(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        // The visible day (date N, tap/hold N HH:mm a time cell) and its appointments (tap N, hold N).
        void WalkSchedule(SfSchedule schedule, int depth)
        {
            DateTime day = schedule.MoveToDate.Date;
            Line(depth, Number(schedule), "(schedule) " + day.ToString("yyyy-MM-dd") + Flag(schedule.IsEnabled));
            foreach (ScheduleAppointment a in (schedule.DataSource?.OfType<ScheduleAppointment>() ?? Enumerable.Empty<ScheduleAppointment>()).OrderBy(a => a.StartTime))
                if (a.StartTime < day.AddDays(1) && a.EndTime > day)
                    Line(depth, Number(a, it => it.Owner = schedule), "(appointment) " + a.StartTime.ToString("HH:mm") + "-" + a.EndTime.ToString("HH:mm") + " " + a.Subject);
        }

        const int FewPoints = 8;

        // The chart's name, each series' points (x and y; the last few of a long one) and the axis' strip lines and annotations.
        void WalkChart(SfChart chart, int depth)
        {
            Line(depth, 0, "(chart)" + (string.IsNullOrEmpty(chart.StyleId) ? "" : " " + chart.StyleId));
            foreach (ChartSeries series in chart.Series)
            {
                var cartesian = series as CartesianSeries;
                var points = (series.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                    .Select(p => (x: Value(p, cartesian?.XBindingPath), y: Value(p, cartesian?.YBindingPath))).ToList();
                // Many series are a day of empty slots with a few readings: the readings are listed.
                var shown = points.Where(p => !(p.y is double y && y == 0)).ToList();
                Line(depth + 1, 0, "(series) " + series.GetType().Name + " " + cartesian?.YBindingPath + ": " + points.Count + " points"
                    + (shown.Count < points.Count ? ", " + shown.Count + " not zero" : "") + (shown.Count > FewPoints ? ", the last " + FewPoints + ":" : ""));
                foreach (var (x, y) in shown.Skip(Math.Max(0, shown.Count - FewPoints)))
                    Line(depth + 2, 0, Text(x) + "  " + Text(y));
            }
            if (chart.SecondaryAxis is NumericalAxis axis)
                foreach (NumericalStripLine strip in axis.StripLines)
                    Line(depth + 1, 0, "(strip line) " + Figure(strip.Start));
            foreach (ChartAnnotation annotation in chart.ChartAnnotations)
            {
                if (annotation is RectangleAnnotation rect)
                    Line(depth + 1, 0, "(annotation) " + Text(rect.X1) + ".." + Text(rect.X2) + ", " + Figure(rect.Y1) + ".." + Figure(rect.Y2) + ": " + rect.Text?.Replace("\r\n", " "));
                else if (annotation is ViewAnnotation view)
                    Line(depth + 1, 0, "(annotation) " + Text(view.X1) + ", " + Figure(view.Y1) + ": " + (view.View is Label label ? LabelText(label) : view.View?.GetType().Name));
            }
        }

        static object Value(object item, string path) =>
            item == null || string.IsNullOrEmpty(path) ? item : item.GetType().GetProperty(path)?.GetValue(item);

        static string Text(object value)
        {
            switch (value)
            {
                case DateTime time: return time.ToString(time.Second != 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm");
                case double d: return Figure(d);
                case float f: return Figure(f);
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return value?.ToString() ?? "-";
            }
        }

        static string Field(string placeholder, string text, bool password)
        {
            string shown = string.IsNullOrEmpty(text) ? "" : password ? new string('*', text.Length) : text;
            return (string.IsNullOrEmpty(placeholder) ? "" : placeholder + ": ") + "\"" + shown + "\"";
        }

        void WalkList(ListView list, int depth)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    WalkCell(null, cells[g], depth, null);
                    var group = cells.GetGroup(g);
                    for (int i = 0; i < group.Count && i < MaxItems; i++)
                    {
                        int gi = g, ii = i;
                        WalkCell(list, group[i], depth + 1, it => { it.Owner = list; it.Group = gi; it.Index = ii; });
                    }
                }
                return;
            }
            for (int i = 0; i < cells.Count && i < MaxItems; i++)
            {
                int ii = i;
                WalkCell(list, cells[i], depth, it => { it.Owner = list; it.Index = ii; });
            }
            if (cells.Count > MaxItems)
                Line(depth, 0, "... " + (cells.Count - MaxItems) + " more");
        }

        void WalkCell(ListView list, Cell cell, int depth, Action<ScreenItem> fill)
        {
            if (cell == null)
                return;
            int number = list != null && cell.IsEnabled ? Number(cell, fill) : 0;
            switch (cell)
            {
                case TextCell text:
                    Line(depth, number, (list != null ? "(item) " : "(group) ") + text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " / " + text.Detail));
                    break;
                case SwitchCell toggle:
                    Line(depth, number, "(item, toggle) " + toggle.Text + ": " + (toggle.On ? "on" : "off"));
                    break;
                case EntryCell entry:
                    Line(depth, number, "(item, entry) " + entry.Label + ": \"" + entry.Text + "\"");
                    break;
                case ViewCell viewCell:
                    Line(depth, number, list != null ? "(item)" : "(group)");
                    if (viewCell.View != null)
                        Walk(viewCell.View, depth + 1);
                    break;
                default:
                    Line(depth, number, "(item) " + cell.BindingContext);
                    break;
            }
        }

        void WalkItems(ItemsView items, int depth)
        {
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (items.EmptyView is string empty)
                    Line(depth, 0, empty);
                else if (items.EmptyView is Element emptyView)
                    Walk(emptyView, depth);
                return;
            }
            bool grouped = items is GroupableItemsView groupable && groupable.IsGrouped;
            var selectable = items as SelectableItemsView;
            bool canSelect = selectable != null && selectable.SelectionMode != SelectionMode.None;
            int shown = 0;
            foreach (object entry in source)
            {
                if (shown++ >= MaxItems)
                {
                    Line(depth, 0, "... " + (source.Count - MaxItems) + " more");
                    break;
                }
                if (grouped && entry is IEnumerable group && !(entry is string))
                {
                    Line(depth, 0, "(group) " + entry);
                    foreach (object inner in group)
                        WalkItem(items, inner, depth + 1, canSelect);
                }
                else
                    WalkItem(items, entry, depth, canSelect);
            }
        }

        void WalkItem(ItemsView items, object item, int depth, bool canSelect)
        {
            int number = canSelect ? Number(items, it => { it.Owner = items; it.Item = item; }) : 0;
            bool selected = items is SelectableItemsView sel && (Equals(sel.SelectedItem, item) || (sel.SelectedItems?.Contains(item) ?? false));
            View view = ItemView(items, item);
            if (view == null)
            {
                Line(depth, number, "(item) " + item + (selected ? " [selected]" : ""));
                return;
            }
            Line(depth, number, "(item)" + (selected ? " [selected]" : ""));
            Walk(view, depth + 1);
        }

        View ItemView(ItemsView items, object item)
        {
            DataTemplate template = items.ItemTemplate;
            if (template == null || item == null)
                return null;
            var views = _itemViews.GetOrCreateValue(items);
            if (views.TryGetValue(item, out View view))
                return view;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, items);
            view = template?.CreateContent() as View;
            if (view == null)
                return null;
            view.BindingContext = item;
            view.Parent = items;
            views[item] = view;
            return view;
        }
    }
}

// Host's screen as text: the page the user sees, its elements with their names and values, lists numbered, the dialog waiting.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Mapsui.UI.Forms;
using SignaturePad.Forms;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.PdfViewer;
using Velvivio.Host.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Velvivio.Host.Screen
{
    using View = Xamarin.Forms.View;

    /// <summary>One element on screen with the name commands reach it by.</summary>
    public sealed class ScreenElement
    {
        public ScreenElement(object target, string name, string text)
        {
            Target = target;
            Name = name;
            Text = text;
        }

        /// <summary>The view, toolbar item or tabbed page.</summary>
        public object Target { get; }

        /// <summary>Its x:Name, or Type#k when it has none.</summary>
        public string Name { get; }

        /// <summary>Its visible text, also accepted as a name by tap.</summary>
        public string Text { get; }
    }

    /// <summary>Reads the current screen; built on the main thread.</summary>
    public sealed class ScreenReader
    {
        /// <summary>
        /// A phone's list scrolls through every row. Here only the first 50 are printed and the
        /// rest are only counted, though item N still reaches them.
        /// </summary>
        private const int MaxListItems = 50;
        /// <summary>
        /// A phone shows a picker's choices only once it is opened. Here the first 12 are always
        /// printed under the picker.
        /// </summary>
        private const int MaxChoices = 12;

        private readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<string, int> _counters = new Dictionary<string, int>();
        private readonly StringBuilder _text = new StringBuilder();

        public ScreenReader()
        {
            Page = HostApplication.CurrentPage;
            if (Page == null)
            {
                _text.AppendLine("== (no page) ==");
            }
            else
            {
                Read();
            }
            foreach (var line in Dialogs.Describe())
            {
                _text.AppendLine(line);
            }
        }

        public Page Page { get; }

        public List<ScreenElement> Elements { get; } = new List<ScreenElement>();

        public override string ToString() => _text.ToString().TrimEnd('\n');

        /// <summary>An element by its x:Name or Type#k, else by its text or placeholder (case ignored).</summary>
        public ScreenElement Find(string name)
        {
            return Elements.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? Elements.FirstOrDefault(e => string.Equals(e.Text?.Trim(), name.Trim(), StringComparison.CurrentCultureIgnoreCase));
        }

        private void Read()
        {
            var chain = Chain().ToList();
            var title = chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            _text.AppendLine($"== {Page.GetType().Name}{(title != null ? $" \"{title}\"" : string.Empty)} ==");

            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            if (flyout != null)
            {
                Add(flyout, "menu", "menu");
                _text.AppendLine(flyout.IsPresented ? "menu: open (back closes it)" : "menu: closed (tap menu opens it)");
            }

            var tabbed = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabbed != null)
            {
                Add(tabbed, "tabs", null);
                var tabs = tabbed.Children.Select((child, i) => $"{i + 1}. {child.Title}{(child == tabbed.CurrentPage ? "*" : string.Empty)}");
                _text.AppendLine("tabs: " + string.Join("  ", tabs));
            }

            var toolbar = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                var items = toolbar.Select(item =>
                {
                    var name = NameOf(item) ?? AutoName(item);
                    Add(item, name, item.Text);
                    var icon = string.IsNullOrEmpty(item.Text) && item.IconImageSource is FileImageSource file ? " " + file.File : string.Empty;
                    return $"{name} [{item.Text}]{icon}{(item.IsEnabled ? string.Empty : " (disabled)")}";
                });
                _text.AppendLine("toolbar: " + string.Join("  ", items));
            }

            foreach (var page in chain)
            {
                CollectNames(page);
            }
            Walk(Page);

            if (HostStatus.Spinner != null)
            {
                _text.AppendLine($"spinner: {HostStatus.Spinner}");
            }
        }

        /// <summary>The pages from the window down to the current page.</summary>
        private IEnumerable<Page> Chain()
        {
            var pages = new List<Page>();
            for (Element element = Page; element != null; element = element.Parent)
            {
                if (element is Page page)
                {
                    pages.Insert(0, page);
                }
            }
            return pages;
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            CollectNames(element);
            var line = Describe(element);
            if (line != null)
            {
                _text.AppendLine("  " + line);
            }
            if (element is ListView || element is Picker || element is RadCalendar || element is MapView
                || element is SignaturePadView || element is SearchBar)
            {
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child);
            }
        }

        private string Describe(Element element)
        {
            var name = NameOf(element);
            string Label(string text) => Add(element, name ?? AutoName(element), text);
            var flags = string.Empty;
            if (element is VisualElement visual && !visual.IsEnabled)
            {
                flags += " (disabled)";
            }
            if (element is View view && HasTap(view))
            {
                flags += " (tap)";
            }

            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrEmpty(text) && name == null && flags.Length == 0)
                    {
                        return null;
                    }
                    return $"{Label(text)} \"{text}\"{flags}";
                case Button button:
                    return $"{Label(button.Text)} [{button.Text}]{flags}";
                case ImageButton _:
                    return $"{Label(null)} [image]{flags}";
                case SearchBar search:
                    return $"{Label(search.Placeholder)} search \"{search.Text}\"{Placeholder(search.Text, search.Placeholder)}{flags}";
                case Entry entry:
                    var shown = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                    return $"{Label(entry.Placeholder)} \"{shown}\"{Placeholder(entry.Text, entry.Placeholder)}{flags}";
                case Editor editor:
                    return $"{Label(editor.Placeholder)} \"{editor.Text}\"{Placeholder(editor.Text, editor.Placeholder)}{flags}";
                case Switch toggle:
                    return $"{Label(null)} {(toggle.IsToggled ? "on" : "off")}{flags}";
                case CheckBox check:
                    return $"{Label(null)} {(check.IsChecked ? "[x]" : "[ ]")}{flags}";
                case Picker picker:
                    return $"{Label(picker.Title)} \"{picker.Title}\": {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")}{flags}"
                        + Choices(picker.Items.Cast<object>().ToList());
                case DatePicker date:
                    return $"{Label(null)} {date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture)}{flags}";
                case TimePicker time:
                    return $"{Label(null)} {DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format, CultureInfo.CurrentCulture)}{flags}";
                case ProgressBar progress:
                    return $"{Label(null)} {progress.Progress:P0}";
                case Slider slider:
                    return $"{Label(null)} {slider.Value.ToString(CultureInfo.InvariantCulture)}{flags}";
                case Stepper stepper:
                    return $"{Label(null)} {stepper.Value.ToString(CultureInfo.InvariantCulture)}{flags}";
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? $"{Label(null)} (running)" : null;
                case ListView list:
                    return Label(null) + Items(list);
                case RadCalendar calendar:
                    var appointments = calendar.AppointmentsSource?.ToList() ?? new List<IAppointment>();
                    var day = (calendar.SelectedDate ?? calendar.DisplayDate).Date;
                    var lines = appointments.Where(a => a.StartDate.Date <= day && a.EndDate.Date >= day).OrderBy(a => a.StartDate)
                        .Select(a => $"\n      {a.StartDate:t}-{a.EndDate:t} {a.Title}");
                    return $"{Label(null)} {calendar.ViewMode} shows {calendar.DisplayDate:d}, selected {calendar.SelectedDate:d}, {appointments.Count} appointments{string.Concat(lines)}";
                case MapView map:
                    return $"{Label(null)} {map.Pins.Count} pins" + string.Concat(map.Pins.Select((pin, i) => $"\n      {i + 1}. {pin.Label}{(pin.Address != null ? " — " + pin.Address : string.Empty)}{(pin.Callout.IsVisible ? " [callout]" : string.Empty)}"));
                case RadPdfViewer pdf:
                    return $"{Label(null)} {(pdf.Document == null ? "no document" : $"PDF, {pdf.Document.Pages.Count} page(s)")}"
                        + string.Concat(pdf.Document?.Pages.Select((page, i) => $"\n      page {i + 1}:" + string.Concat(page.Text.Split('\n').Select(line => "\n        " + line.TrimEnd()))) ?? Enumerable.Empty<string>());
                case SignaturePadView pad:
                    return $"{Label(null)} {(pad.IsBlank ? "blank" : "signed")}{flags}";
                case WebView web:
                    return $"{Label(null)} {(web.Source as UrlWebViewSource)?.Url}";
                case Image image:
                    return name != null || flags.Length > 0 ? $"{Label(null)} (image){flags}" : null;
                case View other when name != null || flags.Length > 0:
                    return $"{Label(null)}{flags}";
                default:
                    return null;
            }
        }

        private string Items(ListView list)
        {
            var builder = new StringBuilder();
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var number = 0;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    builder.Append($"\n    [{CellText(group.HeaderContent, group.BindingContext)}]");
                    for (var i = 0; i < group.Count; i++)
                    {
                        if (++number <= MaxListItems)
                        {
                            builder.Append($"\n    {number}. {CellText(group[i], group.ListProxy[i])}");
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    if (++number <= MaxListItems)
                    {
                        builder.Append($"\n    {number}. {CellText(templated[i], templated.ListProxy[i])}");
                    }
                }
            }
            if (number > MaxListItems)
            {
                builder.Append($"\n    … {number - MaxListItems} more");
            }
            var header = $" ({number} item{(number == 1 ? string.Empty : "s")}{(list.IsRefreshing ? ", refreshing" : string.Empty)})";
            return header + builder;
        }

        /// <summary>The cell as the user reads it: its texts, or the item's own text.</summary>
        public static string CellText(Cell cell, object item)
        {
            var parts = new List<string>();
            switch (cell)
            {
                case TextCell text:
                    parts.Add(text.Text);
                    parts.Add(text.Detail);
                    break;
                case SwitchCell toggle:
                    parts.Add($"{toggle.Text} {(toggle.On ? "on" : "off")}");
                    break;
                case EntryCell entry:
                    parts.Add($"{entry.Label} \"{entry.Text}\"");
                    break;
                case ViewCell viewCell when viewCell.View != null:
                    CollectTexts(viewCell.View, parts);
                    break;
            }
            var joined = string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim().Replace('\n', ' ')));
            return joined.Length > 0 ? joined : item?.ToString() ?? string.Empty;
        }

        private static void CollectTexts(Element element, List<string> parts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    parts.Add(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    return;
                case Button button:
                    parts.Add($"[{button.Text}]");
                    return;
                case Entry entry:
                    parts.Add($"\"{entry.Text}\"");
                    return;
                case Switch toggle:
                    parts.Add(toggle.IsToggled ? "on" : "off");
                    return;
                case CheckBox check:
                    parts.Add(check.IsChecked ? "[x]" : "[ ]");
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                CollectTexts(child, parts);
            }
        }

        private static string Placeholder(string text, string placeholder) =>
            string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(placeholder) ? $" (placeholder \"{placeholder}\")" : string.Empty;

        private static string Choices(IList<object> items)
        {
            if (items.Count == 0)
            {
                return " (no choices)";
            }
            var shown = items.Take(MaxChoices).Select((item, i) => $"{i + 1}. {item}");
            return "\n      choices: " + string.Join("  ", shown) + (items.Count > MaxChoices ? $"  … {items.Count - MaxChoices} more" : string.Empty);
        }

        public static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private string Add(object target, string name, string text)
        {
            Elements.Add(new ScreenElement(target, name, text));
            return target is Element element && !(target is Page) ? $"{element.GetType().Name} {name}" : name;
        }

        private string AutoName(object target)
        {
            var type = target.GetType().Name;
            _counters.TryGetValue(type, out var count);
            _counters[type] = ++count;
            return $"{type}#{count}";
        }

        private string NameOf(object target) => _names.TryGetValue(target, out var name) ? name : null;

        /// <summary>Names from the element's XAML name scope, else from the fields XamlG generates for x:Name.</summary>
        private void CollectNames(Element element)
        {
            if (NameScope.GetNameScope(element) is NameScope scope
                && typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(scope) is Dictionary<string, object> names)
            {
                foreach (var pair in names)
                {
                    if (pair.Value != null && !_names.ContainsKey(pair.Value))
                    {
                        _names[pair.Value] = pair.Key;
                    }
                }
            }
            foreach (var field in element.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (field.GetCustomAttribute<GeneratedCodeAttribute>() != null
                    && field.GetValue(element) is BindableObject value && !_names.ContainsKey(value))
                {
                    _names[value] = field.Name;
                }
            }
        }
    }
}

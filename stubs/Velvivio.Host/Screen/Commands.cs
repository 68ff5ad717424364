// Host's input: the user's taps, typing, list choices, dialog answers and back key, done on the main thread as the phone's touch events are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mapsui.UI.Forms;
using Plugin.LocalNotification;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Telerik.XamarinForms.Input;
using Velvivio.Host.Platform;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Velvivio.Host.Screen
{
    using View = Xamarin.Forms.View;

    public static class Commands
    {
        /// <summary>Runs one command; returns what went wrong, or null.</summary>
        public static string Execute(string command, string arguments)
        {
            switch (command)
            {
                case "show":
                    return null;
                case "type":
                    var (name, text) = SplitName(arguments);
                    return name == null ? "usage: type NAME TEXT" : Type(name, text);
                case "tap":
                    return string.IsNullOrWhiteSpace(arguments) ? "usage: tap NAME" : Tap(Unquote(arguments));
                case "item":
                    var lastSpace = arguments.TrimEnd().LastIndexOf(' ');
                    if (lastSpace < 0 || !int.TryParse(arguments.Substring(lastSpace + 1), out var number))
                    {
                        return "usage: item NAME N";
                    }
                    return Item(Unquote(arguments.Substring(0, lastSpace).Trim()), number);
                case "drag":
                    var words = arguments.Trim().Split(' ');
                    if (words.Length < 3 || !int.TryParse(words[^2], out var from) || !int.TryParse(words[^1], out var to))
                    {
                        return "usage: drag NAME FROM TO";
                    }
                    var rows = new ScreenReader().Find(string.Join(" ", words[..^2]))?.Target as Telerik.XamarinForms.DataControls.RadListView;
                    return rows != null && rows.MoveItem(from - 1, to - 1) ? null : "no list there whose rows can be moved so";
                case "answer":
                    return Dialogs.Answer(arguments);
                case "back":
                    return Back();
                case "sleep":
                    HostApplication.Sleep();
                    return null;
                case "resume":
                    HostApplication.Resume();
                    return null;
                case "notification":
                    return int.TryParse(arguments, out var id) && LocalNotificationCenter.Current is HostNotificationService notifications
                        ? (notifications.Tap(id) ? null : $"no notification {id} is shown")
                        : "usage: notification ID";
                case "pick":
                    FilePicker.HostPicks = arguments;
                    return null;
                case "locate":
                    var parts = arguments.Split(',');
                    if (parts.Length != 2
                        || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                        || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                    {
                        return "usage: locate LAT,LON";
                    }
                    Geolocation.HostLocation = new Location(latitude, longitude);
                    return null;
                case "network":
                    switch (arguments.Trim().ToLowerInvariant())
                    {
                        case "on":
                            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
                            return null;
                        case "off":
                            Connectivity.SetNetworkAccess(NetworkAccess.None);
                            return null;
                        default:
                            return "usage: network on|off";
                    }
                default:
                    return $"unknown command '{command}' (show, type, tap, item, drag, answer, back, sleep, resume, notification, pick, locate, network, quit)";
            }
        }

        private static string Type(string name, string text)
        {
            var element = new ScreenReader().Find(name);
            if (element == null)
            {
                return $"no element '{name}' on screen";
            }
            var target = element.Target;
            if (target is VisualElement visual && !visual.IsEnabled)
            {
                return $"{element.Name} is disabled";
            }
            switch (target)
            {
                case Entry _:
                case Editor _:
                case SearchBar _:
                    var input = (InputView)target;
                    if (input.IsReadOnly)
                    {
                        return $"{element.Name} is read-only";
                    }
                    // Sets the whole text in one step and replaces any text already there, so
                    // TextChanged is raised once with the final value, where a phone keyboard
                    // raises it once per keystroke.
                    SetFocus(input, true);
                    ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
                    SetFocus(input, false);
                    return null;
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.CurrentCultureIgnoreCase));
                    if (index < 0)
                    {
                        return $"{element.Name} has no choice '{text}'";
                    }
                    picker.SelectedIndex = index;
                    return null;
                case DatePicker date:
                    if (!TryParseDate(text, out var day))
                    {
                        return $"not a date: '{text}'";
                    }
                    date.Date = day.Date;
                    return null;
                case TimePicker time:
                    if (!TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var span))
                    {
                        return $"not a time: '{text}' (hh:mm)";
                    }
                    time.Time = span;
                    return null;
                case Switch toggle:
                    return ParseBool(text, value => toggle.IsToggled = value);
                case CheckBox check:
                    return ParseBool(text, value => check.IsChecked = value);
                case Slider slider when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var sliderValue):
                    slider.Value = sliderValue;
                    return null;
                case Stepper stepper when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var stepperValue):
                    stepper.Value = stepperValue;
                    return null;
                case RadCalendar calendar:
                    if (!TryParseDate(text, out var selected))
                    {
                        return $"not a date: '{text}'";
                    }
                    calendar.DisplayDate = selected.Date;
                    calendar.SelectedDate = selected.Date;
                    return null;
                case SignaturePadView pad:
                    pad.Strokes = Scribble(text, pad.Width > 0 ? pad.Width : 300, pad.Height > 0 ? pad.Height : 150);
                    return null;
                default:
                    return $"{element.Name} does not take text";
            }
        }

        private static string Tap(string name)
        {
            var screen = new ScreenReader();
            // The open bubble over a map pin.
            var callout = string.Equals(name, "callout", StringComparison.OrdinalIgnoreCase)
                ? screen.Elements.Select(e => e.Target).OfType<MapView>().SelectMany(m => m.Pins).Select(p => p.Callout).FirstOrDefault(c => c.IsVisible)
                : null;
            if (callout != null)
            {
                callout.SendCalloutClicked();
                return null;
            }
            var element = screen.Elements.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? screen.Elements.Where(e => string.Equals(e.Text?.Trim(), name.Trim(), StringComparison.CurrentCultureIgnoreCase))
                    .OrderBy(e => IsTappable(e.Target) ? 0 : 1).FirstOrDefault();
            if (element == null)
            {
                element = FindInRow(screen, name);
            }
            if (element == null)
            {
                return $"no element '{name}' on screen";
            }
            var target = element.Target;
            if (target is VisualElement visual && !visual.IsEnabled)
            {
                return $"{element.Name} is disabled";
            }
            switch (target)
            {
                case FlyoutPage flyout:
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case ToolbarItem toolbarItem:
                    if (!toolbarItem.IsEnabled)
                    {
                        return $"{element.Name} is disabled";
                    }
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Expander expander when !HasTapUp(expander):
                    expander.IsExpanded = !expander.IsExpanded;
                    return null;
            }
            // The nearest tap recognizer up the parent chain fires on one call, whatever its
            // NumberOfTapsRequired, where a phone needs that many taps.
            for (var view = target as View; view != null; view = view.Parent as View)
            {
                var recognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (recognizer != null)
                {
                    recognizer.SendTapped(view);
                    return null;
                }
            }
            if (target is VisualElement focusable && (target is InputView || target is Picker || target is DatePicker || target is TimePicker))
            {
                SetFocus(focusable, true);
                return null;
            }
            return $"{element.Name} cannot be tapped";
        }

        /// <summary>A button or tappable text inside a list row, as "TEXT" (first row) or "TEXT N" (row N of the first list that has it).</summary>
        private static ScreenElement FindInRow(ScreenReader screen, string name)
        {
            var row = 1;
            var space = name.TrimEnd().LastIndexOf(' ');
            if (space > 0 && int.TryParse(name.Substring(space + 1), out var number))
            {
                row = number;
                name = name.Substring(0, space).Trim();
            }
            foreach (var list in screen.Elements.Select(e => e.Target).OfType<ListView>())
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>().ToList();
                if (row < 1 || row > cells.Count)
                {
                    continue;
                }
                var hit = Descendants(cells[row - 1].View).FirstOrDefault(e =>
                    (e is Button button && string.Equals(button.Text?.Trim(), name, StringComparison.CurrentCultureIgnoreCase))
                    || (e is Label label && HasTapUp(label) && string.Equals(label.Text?.Trim(), name, StringComparison.CurrentCultureIgnoreCase)));
                if (hit != null)
                {
                    return new ScreenElement(hit, $"{name} (row {row})", name);
                }
            }
            return null;
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static string Item(string name, int number)
        {
            var element = new ScreenReader().Find(name);
            if (element == null)
            {
                return $"no element '{name}' on screen";
            }
            var index = number - 1;
            switch (element.Target)
            {
                case ListView list:
                    var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    if (!list.IsGroupingEnabled)
                    {
                        if (index < 0 || index >= templated.Count)
                        {
                            return $"{element.Name} has {templated.Count} items";
                        }
                        list.NotifyRowTapped(index, templated[index]);
                        return null;
                    }
                    var total = 0;
                    for (var g = 0; g < templated.Count; g++)
                    {
                        var group = templated.GetGroup(g);
                        if (index < total + group.Count && index >= total)
                        {
                            list.NotifyRowTapped(g, index - total, group[index - total]);
                            return null;
                        }
                        total += group.Count;
                    }
                    return $"{element.Name} has {total} items";
                case Picker picker:
                    if (index < 0 || index >= picker.Items.Count)
                    {
                        return $"{element.Name} has {picker.Items.Count} choices";
                    }
                    picker.SelectedIndex = index;
                    return null;
                case TabbedPage tabbed:
                    if (index < 0 || index >= tabbed.Children.Count)
                    {
                        return $"there are {tabbed.Children.Count} tabs";
                    }
                    tabbed.CurrentPage = tabbed.Children[index];
                    return null;
                case MapView map:
                    if (index < 0 || index >= map.Pins.Count)
                    {
                        return $"{element.Name} has {map.Pins.Count} pins";
                    }
                    map.SendPinClicked(map.Pins[index]);
                    return null;
                default:
                    return $"{element.Name} has no items";
            }
        }

        /// <summary>Android's back key: closes the dialog, then the top popup, then the top modal page, then goes back in the main page.</summary>
        private static string Back()
        {
            if (Dialogs.Dismiss())
            {
                return null;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!PopupHandlesBack(popup))
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return null;
            }
            var modal = HostApplication.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    HostApplication.Navigation.PopModalAsync();
                }
                return null;
            }
            var main = HostApplication.Application.MainPage;
            if (main is FlyoutPage flyout && flyout.IsPresented)
            {
                // The drawer's renderer closes an open menu before the pages see the key.
                flyout.IsPresented = false;
                return null;
            }
            if (main == null || !main.SendBackButtonPressed())
            {
                return "back on the first page: Android would leave the app";
            }
            return null;
        }

        /// <summary>A popup that overrides OnBackButtonPressed decides; one that does not is closed.</summary>
        private static bool PopupHandlesBack(PopupPage popup)
        {
            var method = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null || !typeof(PopupPage).IsAssignableFrom(method.DeclaringType) || method.DeclaringType == typeof(PopupPage))
            {
                return false;
            }
            return (bool)method.Invoke(popup, null);
        }

        private static bool IsTappable(object target) =>
            target is Button || target is ImageButton || target is ToolbarItem || target is Switch || target is CheckBox
            || (target is View view && HasTapUp(view));

        private static bool HasTapUp(View view)
        {
            for (; view != null; view = view.Parent as View)
            {
                if (ScreenReader.HasTap(view))
                {
                    return true;
                }
            }
            return false;
        }

        private static void SetFocus(VisualElement element, bool focused)
        {
            if (element.IsFocused != focused)
            {
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
            }
        }

        private static bool TryParseDate(string text, out DateTime date) =>
            DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
            || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

        private static string ParseBool(string text, Action<bool> set)
        {
            switch (text.Trim().ToLowerInvariant())
            {
                case "on":
                case "true":
                case "yes":
                case "1":
                case "x":
                    set(true);
                    return null;
                case "off":
                case "false":
                case "no":
                case "0":
                case "":
                    set(false);
                    return null;
                default:
                    return "expected on or off";
            }
        }

        /// <summary>The user's finger on the pad: one wavy stroke per word across the pad; empty text clears it.</summary>
        private static IEnumerable<IEnumerable<Point>> Scribble(string text, double width, double height)
        {
            var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var strokes = new List<IEnumerable<Point>>();
            for (var w = 0; w < words.Length; w++)
            {
                var left = width * (0.1 + 0.8 * w / words.Length);
                var span = width * 0.8 / words.Length;
                var letters = words[w];
                strokes.Add(letters.Select((c, i) => new Point(
                    left + span * i / Math.Max(1, letters.Length - 1),
                    height * (0.3 + 0.4 * ((c * 37) % 100) / 100.0))).ToList());
            }
            return strokes;
        }

        /// <summary>NAME is the first word, or a "quoted text"; TEXT is the rest of the line.</summary>
        private static (string name, string text) SplitName(string arguments)
        {
            arguments = arguments.TrimStart();
            if (arguments.Length == 0)
            {
                return (null, null);
            }
            if (arguments[0] == '"')
            {
                var close = arguments.IndexOf('"', 1);
                if (close > 0)
                {
                    return (arguments.Substring(1, close - 1), arguments.Substring(close + 1).TrimStart());
                }
            }
            var space = arguments.IndexOf(' ');
            return space < 0 ? (arguments, string.Empty) : (arguments.Substring(0, space), arguments.Substring(space + 1));
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }
    }
}

// Stand-in for Android's alert dialogs: DisplayAlert, DisplayActionSheet and DisplayPromptAsync wait on the screen until the user answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Velvivio.Host.Platform
{
    /// <summary>
    /// Nothing is drawn here: each dialog that a Page asks for waits in Pending, with its task
    /// unfinished, until Answer or Dismiss sets its result, whereas Android shows a window for the
    /// user to tap.
    /// </summary>
    public static class Dialogs
    {
        // The messages Page sends for its dialogs (Page.AlertSignalName, ActionSheetSignalName and
        // PromptSignalName, internal to Xamarin.Forms 5.0.0.2662).
        private const string AlertSignal = "Xamarin.SendAlert";
        private const string ActionSheetSignal = "Xamarin.ShowActionSheet";
        private const string PromptSignal = "Xamarin.SendPrompt";

        private static readonly object Subscriber = new object();
        private static readonly List<object> Pending = new List<object>();

        /// <summary>Dialogs stack like Android's windows: the last one shown is on top and is answered first.</summary>
        public static object Current => Pending.LastOrDefault();

        public static bool HasPending => Pending.Count > 0;

        /// <summary>
        /// Until this runs, the Page messages reach no handler here, and their dialog tasks never
        /// finish because nothing answers them.
        /// </summary>
        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, AlertSignal, (page, args) => Pending.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, ActionSheetSignal, (page, args) => Pending.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, PromptSignal, (page, args) => Pending.Add(args));
        }

        /// <summary>The waiting dialog as lines of text, or none.</summary>
        public static IEnumerable<string> Describe()
        {
            switch (Current)
            {
                case AlertArguments alert:
                    yield return $"alert: {alert.Title}";
                    if (!string.IsNullOrEmpty(alert.Message))
                    {
                        yield return "  " + alert.Message.Replace("\n", "\n  ");
                    }
                    yield return "  choices: " + string.Join("  ", new[] { alert.Accept, alert.Cancel }.Where(c => c != null).Select(c => $"[{c}]"));
                    break;
                case ActionSheetArguments sheet:
                    yield return $"action sheet: {sheet.Title}";
                    var number = 1;
                    foreach (var button in sheet.Buttons ?? Enumerable.Empty<string>())
                    {
                        yield return $"  {number++}. {button}";
                    }
                    if (sheet.Destruction != null)
                    {
                        yield return $"  [{sheet.Destruction}]";
                    }
                    if (sheet.Cancel != null)
                    {
                        yield return $"  [{sheet.Cancel}]";
                    }
                    break;
                case PromptArguments prompt:
                    yield return $"prompt: {prompt.Title}";
                    if (!string.IsNullOrEmpty(prompt.Message))
                    {
                        yield return "  " + prompt.Message;
                    }
                    yield return $"  text: \"{prompt.InitialValue}\" (placeholder \"{prompt.Placeholder}\")  choices: [{prompt.Accept}] [{prompt.Cancel}]";
                    break;
            }
        }

        /// <summary>
        /// Answers the top dialog. An alert takes its accept or cancel text (an alert with one button
        /// takes anything); an action sheet takes a button's text or number, the destruction or the
        /// cancel text; a prompt takes the text typed, or its cancel text to cancel.
        /// </summary>
        public static string Answer(string text)
        {
            var current = Current;
            switch (current)
            {
                case null:
                    return "no dialog is waiting";
                case AlertArguments alert:
                    if (Matches(text, alert.Accept))
                    {
                        Close(current, () => alert.SetResult(true));
                    }
                    else if (Matches(text, alert.Cancel) || alert.Accept == null)
                    {
                        Close(current, () => alert.SetResult(false));
                    }
                    else
                    {
                        return $"the alert's choices are [{alert.Accept}] and [{alert.Cancel}]";
                    }
                    return null;
                case ActionSheetArguments sheet:
                    var buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).ToList();
                    var choice = buttons.FirstOrDefault(b => Matches(text, b))
                        ?? new[] { sheet.Destruction, sheet.Cancel }.FirstOrDefault(b => b != null && Matches(text, b));
                    if (choice == null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                        && number >= 1 && number <= buttons.Count)
                    {
                        choice = buttons[number - 1];
                    }
                    if (choice == null)
                    {
                        return "the action sheet has no such choice";
                    }
                    Close(current, () => sheet.SetResult(choice));
                    return null;
                case PromptArguments prompt:
                    var result = prompt.Cancel != null && Matches(text, prompt.Cancel) ? null : text;
                    // Android's text field stops typing at MaxLength, while here the answer is cut
                    // to that length afterwards; the prompt's Keyboard type is ignored.
                    if (result != null && prompt.MaxLength >= 0 && result.Length > prompt.MaxLength)
                    {
                        result = result.Substring(0, prompt.MaxLength);
                    }
                    Close(current, () => prompt.SetResult(result));
                    return null;
                default:
                    return "no dialog is waiting";
            }
        }

        /// <summary>The back key dismisses the top dialog as its cancel button would.</summary>
        public static bool Dismiss()
        {
            var current = Current;
            switch (current)
            {
                case AlertArguments alert:
                    Close(current, () => alert.SetResult(false));
                    return true;
                case ActionSheetArguments sheet:
                    Close(current, () => sheet.SetResult(sheet.Cancel));
                    return true;
                case PromptArguments prompt:
                    Close(current, () => prompt.SetResult(null));
                    return true;
                default:
                    return false;
            }
        }

        private static void Close(object dialog, Action setResult)
        {
            Pending.Remove(dialog);
            setResult();
        }

        private static bool Matches(string text, string choice) =>
            choice != null && string.Equals(text?.Trim(), choice.Trim(), StringComparison.CurrentCultureIgnoreCase);
    }
}

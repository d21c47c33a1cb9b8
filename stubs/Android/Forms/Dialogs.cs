// Stands in for the alert and action sheet dialogs of Xamarin.Forms.Platform.Android. Page.DisplayAlert and
// DisplayActionSheet reach the platform through MessagingCenter; here a dialog is answered from a queue of
// answers that a test or the launcher fills, or stays open for the user to answer when Interactive is set,
// or else is closed with its cancel button, the way Back closes it on a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Dialog
    {
        private readonly Action<string> _answer;

        internal Dialog(string kind, string title, string message, IReadOnlyList<string> buttons, string cancel, Action<string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            Cancel = cancel;
            _answer = answer;
        }

        /// <summary>"alert" or "action sheet".</summary>
        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons as shown, top to bottom (for an alert: accept, then cancel).</summary>
        public IReadOnlyList<string> Buttons { get; }

        public string Cancel { get; }

        /// <summary>The button that closed the dialog; null while it is open.</summary>
        public string Answer { get; private set; }

        public bool IsOpen => Answer == null;

        internal void Close(string button)
        {
            Answer = button ?? Cancel ?? "";
            _answer(button);
        }

        public override string ToString()
        {
            return $"{Kind}: {Title}" + (string.IsNullOrEmpty(Message) ? "" : " - " + Message) + " [" + string.Join(" | ", Buttons) + "]";
        }
    }

    public static class Dialogs
    {
        private static readonly object Gate = new object();
        private static readonly Queue<string> Answers = new Queue<string>();
        private static readonly List<Dialog> Open = new List<Dialog>();
        private static readonly List<Dialog> History = new List<Dialog>();
        private static bool _subscribed;
        // MessagingCenter holds its subscribers weakly: the subscriber lives as long as the dialogs do.
        private static readonly object Subscriber = new object();

        /// <summary>When set, a dialog with no queued answer stays open until Answer is called.</summary>
        public static bool Interactive { get; set; }

        public static event EventHandler<Dialog> Opened;

        /// <summary>The dialog on top, or null.</summary>
        public static Dialog Current
        {
            get
            {
                lock (Gate)
                {
                    return Open.LastOrDefault();
                }
            }
        }

        /// <summary>Every dialog shown so far, oldest first.</summary>
        public static IReadOnlyList<Dialog> Shown
        {
            get
            {
                lock (Gate)
                {
                    return History.ToArray();
                }
            }
        }

        /// <summary>Queues the button to press on the next dialog that opens.</summary>
        public static void Enqueue(string answer)
        {
            lock (Gate)
            {
                Answers.Enqueue(answer);
            }
        }

        public static void ClearQueue()
        {
            lock (Gate)
            {
                Answers.Clear();
            }
        }

        /// <summary>Presses a button of the dialog on top, by its text; false when there is no such dialog or button.</summary>
        public static bool Answer(string button)
        {
            var dialog = Current;
            var match = dialog?.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                return false;
            }
            Looper.MainLooper.Invoke(() => Close(dialog, match));
            return true;
        }

        /// <summary>Presses button <paramref name="index"/> (from 0) of the dialog on top.</summary>
        public static bool Answer(int index)
        {
            var dialog = Current;
            if (dialog == null || index < 0 || index >= dialog.Buttons.Count)
            {
                return false;
            }
            return Answer(dialog.Buttons[index]);
        }

        /// <summary>Closes the dialog on top as Back does, with its cancel button; false when none is open.</summary>
        public static bool Dismiss()
        {
            var dialog = Current;
            if (dialog == null)
            {
                return false;
            }
            Looper.MainLooper.Invoke(() => Close(dialog, dialog.Cancel));
            return true;
        }

        internal static void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }
            _subscribed = true;
            var subscriber = Subscriber;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (!string.IsNullOrEmpty(args.Accept))
                {
                    buttons.Add(args.Accept);
                }
                buttons.Add(args.Cancel);
                Show(new Dialog("alert", args.Title, args.Message, buttons, args.Cancel,
                    button => args.SetResult(button != null && button == args.Accept && button != args.Cancel)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                if (!string.IsNullOrEmpty(args.Destruction))
                {
                    buttons.Add(args.Destruction);
                }
                if (!string.IsNullOrEmpty(args.Cancel))
                {
                    buttons.Add(args.Cancel);
                }
                Show(new Dialog("action sheet", args.Title, null, buttons, args.Cancel, button => args.SetResult(button ?? args.Cancel)));
            });
        }

        private static void Show(Dialog dialog)
        {
            string queued = null;
            bool hasQueued;
            lock (Gate)
            {
                History.Add(dialog);
                Open.Add(dialog);
                hasQueued = Answers.Count > 0;
                if (hasQueued)
                {
                    queued = Answers.Dequeue();
                }
            }
            Opened?.Invoke(null, dialog);
            if (hasQueued)
            {
                var match = dialog.Buttons.FirstOrDefault(b => string.Equals(b, queued, StringComparison.OrdinalIgnoreCase));
                if (match == null)
                {
                    Console.Error.WriteLine($"[dialog] queued answer \"{queued}\" is not a button of: {dialog}");
                }
                Looper.MainLooper.Post(() => Close(dialog, match));
            }
            else if (!Interactive)
            {
                Looper.MainLooper.Post(() => Close(dialog, dialog.Cancel));
            }
        }

        private static void Close(Dialog dialog, string button)
        {
            lock (Gate)
            {
                if (!Open.Remove(dialog))
                {
                    return;
                }
            }
            dialog.Close(button);
        }
    }
}

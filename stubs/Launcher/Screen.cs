// Stands in for the phone's screen and touch: reads the page shown (its title, labels, entries, buttons, list
// rows, tappable tiles, tabs, menu items, pull-to-refresh, camera scanner and web page), numbers what can be used, and performs taps,
// typing, scans, Back and the lifecycle on the main thread, lets an SMS or a push message arrive, then waits until the app has
// settled. Works over any Xamarin.Forms application started through an activity; the launcher and the tests drive the app with it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Firebase.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;
using Map = Xamarin.Forms.Maps.Map;
using MapRenderer = Xamarin.Forms.Maps.Android.MapRenderer;
using ZXingScannerView = ZXing.Net.Mobile.Forms.ZXingScannerView;

namespace Syriria.Launcher
{
    /// <summary>Something on the screen that can be tapped or typed into.</summary>
    public sealed class ScreenElement
    {
        private static readonly string[] TypedKinds = { "entry", "editor", "search", "picker", "date", "time", "slider", "stepper", "web input", "map" };

        internal ScreenElement(int number, string kind, string text, string label, string caption, object target, int index = -1, object owner = null)
        {
            Number = number;
            Kind = kind;
            Text = text ?? "";
            Label = label ?? "";
            Caption = caption ?? "";
            Target = target;
            Index = index;
            Owner = owner;
        }

        public int Number { get; }

        /// <summary>button, tile, row, tab, menu, refresh, entry, editor, search, picker, date, time, switch, checkbox, radio,
        /// slider, stepper, map, web link, web button, web input, web checkbox, web radio.</summary>
        public string Kind { get; }

        /// <summary>What the element shows.</summary>
        public string Text { get; }

        /// <summary>The placeholder or title of a field.</summary>
        public string Label { get; }

        /// <summary>The text shown just before the element.</summary>
        public string Caption { get; }

        public bool IsTyped => TypedKinds.Contains(Kind);

        internal object Target { get; }

        internal int Index { get; }

        internal object Owner { get; }

        public override string ToString() => Screen.Describe(this);
    }

    public class Screen
    {
        private static readonly List<Exception> UnhandledErrors = new List<Exception>();
        private static bool _watching;

        private readonly int _firstError;
        private List<ScreenElement> _elements;
        private int _timerBaseline = -1;

        public Screen()
        {
            _ = HttpActivity.Instance;
            lock (UnhandledErrors)
            {
                _firstError = UnhandledErrors.Count;
                if (!_watching)
                {
                    _watching = true;
                    // Main-thread exceptions go into one static list for the whole process instead
                    // of ending the app as on a phone; the handler is added only once, and each
                    // screen reads the entries from its own _firstError on.
                    Looper.UnhandledException += ex =>
                    {
                        lock (UnhandledErrors)
                        {
                            UnhandledErrors.Add(ex);
                        }
                    };
                }
            }
        }

        /// <summary>How long the app must stay quiet (no main-thread work, no HTTP) to count as settled.</summary>
        public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(250);

        /// <summary>How long WaitIdle waits at most.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>How long a timer of the app's own (a delay) that outlives the quiet period is waited for.</summary>
        public TimeSpan TimerGrace { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>Errors thrown on the main thread since this screen was made (a phone would have closed the app).</summary>
        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (UnhandledErrors)
                {
                    return UnhandledErrors.Skip(_firstError).ToArray();
                }
            }
        }

        /// <summary>The dialog on top, or null.</summary>
        public Dialog Dialog => Dialogs.Current;

        /// <summary>The page in view (the innermost one).</summary>
        public Page CurrentPage => Looper.MainLooper.Invoke(() => Platform.VisiblePages.LastOrDefault() ?? Platform.RootPage);

        public string Title => Looper.MainLooper.Invoke(() => TitleOf(Platform.VisiblePages));

        /// <summary>The numbered elements of the page shown, read afresh.</summary>
        public IReadOnlyList<ScreenElement> Elements
        {
            get
            {
                Render();
                return _elements;
            }
        }

        /// <summary>Launches the activity as Android does, waits for the app to settle, then hands it its push token.</summary>
        public static Screen Launch(Type activityType, bool interactive = false)
        {
            var screen = new Screen();
            Dialogs.Interactive = interactive;
            Dialogs.ClearQueue();
            ActivityThread.Launch(activityType);
            screen.WaitIdle();
            // The token is handed over only after the first settle, so startup work runs before
            // the token callback, and the second wait lets the callback's own work finish.
            FirebaseMessagingService.DeliverNewToken().Wait();
            screen.WaitIdle();
            return screen;
        }

        public static Screen Launch<TActivity>(bool interactive = false) where TActivity : Activity, new() => Launch(typeof(TActivity), interactive);

        /// <summary>Waits until the main thread has had no work, and no HTTP request was open, for QuietPeriod.</summary>
        public bool WaitIdle() => WaitIdle(Timeout);

        public bool WaitIdle(TimeSpan timeout)
        {
            var looper = Looper.MainLooper;
            var http = HttpActivity.Instance;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Counted from the first quiet moment on, so that a ticking timer (a countdown) does not hold the wait.
            TimeSpan? quietSince = null;
            while (clock.Elapsed < timeout)
            {
                // The app counts as settled only after QuietPeriod with no pending or recent
                // main-thread work and no open or recently changed HTTP request; a request older
                // than HttpActivity's long-poll limit no longer counts as open.
                bool busy = looper.PendingCount > 0 || http.InFlight > 0 || looper.SinceLastActivity < QuietPeriod || http.SinceLastChange < QuietPeriod;
                if (!busy)
                {
                    quietSince = quietSince ?? clock.Elapsed;
                    // Timers still active beyond the looper's delayed messages are compared with
                    // the count at the last settle: with 3 then and 4 now, the wait goes on until
                    // TimerGrace has passed since the first quiet moment, and 4 becomes the
                    // baseline; the screen's first wait accepts any count.
                    int timers = (int)System.Threading.Timer.ActiveCount - looper.DelayedCount;
                    if (_timerBaseline < 0 || timers <= _timerBaseline || clock.Elapsed - quietSince.Value >= TimerGrace)
                    {
                        _timerBaseline = timers;
                        return true;
                    }
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>The page shown as text, with its usable elements numbered; an open dialog comes last.</summary>
        public string Render()
        {
            var reader = Looper.MainLooper.Invoke(() =>
            {
                var r = new Reader();
                r.Read();
                return r;
            });
            _elements = reader.Elements;
            return reader.Text;
        }

        /// <summary>Taps element <paramref name="number"/>; with a dialog open, presses its button <paramref name="number"/>.</summary>
        public void Tap(int number)
        {
            if (Dialogs.Current != null)
            {
                Answer(number);
                return;
            }
            var element = Find(number);
            Perform(() => TapElement(element));
        }

        /// <summary>Types <paramref name="text"/> into element <paramref name="number"/> (an entry, picker, date, map, web field...).</summary>
        public void Type(int number, string text)
        {
            var element = Find(number);
            Perform(() => TypeInto(element, text));
        }

        /// <summary>Taps the element showing <paramref name="text"/> (exactly, else the first containing it), or presses that dialog button.</summary>
        public void TapText(string text)
        {
            if (Dialogs.Current != null)
            {
                Answer(text);
                return;
            }
            var element = Match(Elements.Where(e => !e.IsTyped), e => new[] { e.Text }, text)
                ?? throw new InvalidOperationException($"Nothing to tap shows \"{text}\".\n{Render()}");
            Perform(() => TapElement(element));
        }

        /// <summary>Types into the field whose placeholder or title, or the text just before it, is <paramref name="label"/>.</summary>
        public void TypeInto(string label, string text)
        {
            var element = Match(Elements.Where(e => e.IsTyped), e => new[] { e.Label, e.Caption }, label)
                ?? throw new InvalidOperationException($"No field is labelled \"{label}\".\n{Render()}");
            Perform(() => TypeInto(element, text));
        }

        /// <summary>Presses the button of the open dialog that reads <paramref name="button"/>.</summary>
        public void Answer(string button)
        {
            if (!Dialogs.Answer(button))
            {
                throw new InvalidOperationException(Dialogs.Current == null ? "No dialog is open." : $"The dialog has no button \"{button}\": {Dialogs.Current}");
            }
            Settle();
        }

        /// <summary>Presses button <paramref name="number"/> (from 1) of the open dialog.</summary>
        public void Answer(int number)
        {
            if (!Dialogs.Answer(number - 1))
            {
                throw new InvalidOperationException(Dialogs.Current == null ? "No dialog is open." : $"The dialog has no button {number}: {Dialogs.Current}");
            }
            Settle();
        }

        /// <summary>Presses Back: closes an open dialog, else goes to the app.</summary>
        public void Back()
        {
            if (!Dialogs.Dismiss())
            {
                ActivityThread.Back();
            }
            Settle();
        }

        /// <summary>Leaves the app (Home).</summary>
        public void Sleep()
        {
            ActivityThread.Sleep();
            Settle();
        }

        /// <summary>Returns to the app.</summary>
        public void Resume()
        {
            ActivityThread.Resume();
            Settle();
        }

        /// <summary>
        /// Matches any text of the rendered screen, ignoring case, including element numbers and
        /// markers such as (busy).
        /// </summary>
        public bool Shows(string text) => Render().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Holds a code up to the camera: the scanner shown on the page reads <paramref name="text"/>.</summary>
        public void Scan(string text)
        {
            Perform(() =>
            {
                // Only a scanner on the innermost visible page, and not inside a hidden view, can
                // read the code; the result is raised directly as a QR code with no raw bytes or
                // points.
                var scanner = FindScanner(Platform.VisiblePages.LastOrDefault() ?? Platform.RootPage)
                    ?? throw new InvalidOperationException("No camera scanner is shown.");
                scanner.RaiseScanResult(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE));
            });
        }

        /// <summary>An SMS reading <paramref name="text"/> arrives on the phone; false when no SMS Retriever of the app was listening.</summary>
        public bool Sms(string text)
        {
            var taken = Android.Gms.Auth.Api.Phone.SmsRetriever.DeliverSms(text);
            Settle();
            return taken;
        }

        /// <summary>A push message with <paramref name="title"/> and <paramref name="body"/> arrives through Firebase, as the app's template sends it.</summary>
        public void Push(string title, string body)
        {
            FirebaseMessagingService.DeliverMessage(new RemoteMessage(new Dictionary<string, string> { ["title"] = title, ["message"] = body })).Wait();
            Settle();
        }

        private static ZXingScannerView FindScanner(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return null;
            }
            if (element is ZXingScannerView scanner)
            {
                return scanner;
            }
            return ((IElementController)element).LogicalChildren.Select(FindScanner).FirstOrDefault(found => found != null);
        }

        internal static string Describe(ScreenElement e)
        {
            switch (e.Kind)
            {
                case "button":
                    return $"<{e.Text}>";
                case "tile":
                    return $"{{{e.Text}}}";
                case "row":
                    return $"- {e.Text}";
                case "tab":
                case "menu":
                    return $"{e.Kind}: {e.Text}";
                case "entry":
                case "editor":
                case "search":
                case "picker":
                case "date":
                case "time":
                case "slider":
                case "stepper":
                    return $"[{(e.Label.Length > 0 ? e.Label + ": " : "")}{e.Text}]";
                default:
                    return $"({e.Kind}) {e.Text}";
            }
        }

        private ScreenElement Find(int number)
        {
            if (_elements == null)
            {
                Render();
            }
            return _elements.FirstOrDefault(e => e.Number == number) ?? throw new InvalidOperationException($"There is no element {number}.");
        }

        private static ScreenElement Match(IEnumerable<ScreenElement> elements, Func<ScreenElement, string[]> texts, string wanted)
        {
            var list = elements.ToList();
            wanted = wanted.Trim();
            return list.FirstOrDefault(e => texts(e).Any(t => string.Equals(t.Trim(), wanted, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(e => texts(e).Any(t => t.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private void Perform(Action action)
        {
            Looper.MainLooper.Invoke(action);
            Settle();
        }

        private void Settle()
        {
            // Clearing the list makes the next Find read the screen afresh, since numbers from
            // before the action may no longer match.
            _elements = null;
            WaitIdle();
        }

        private static void TapElement(ScreenElement element)
        {
            // A disabled target throws here, where a tap on a phone would do nothing.
            if (element.Target is VisualElement visual && !visual.IsEnabled)
            {
                throw new InvalidOperationException($"{element} is disabled.");
            }
            switch (element.Kind)
            {
                case "button":
                    var button = (IButtonController)element.Target;
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case "tile":
                    var view = (View)element.Target;
                    // Every tap recognizer of the tile fires once, whatever NumberOfTapsRequired
                    // each asks for, unlike a single real tap.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    break;
                case "tab":
                    Platform.TapTab((TabbedPage)element.Owner, element.Index);
                    break;
                case "menu":
                    var item = (ToolbarItem)element.Target;
                    if (!item.IsEnabled)
                    {
                        throw new InvalidOperationException($"{element} is disabled.");
                    }
                    ((IMenuItemController)item).Activate();
                    break;
                case "row":
                    if (element.Owner is ListView listView)
                    {
                        if (!listView.IsEnabled)
                        {
                            throw new InvalidOperationException($"{element} is disabled.");
                        }
                        // A row whose content takes taps itself (a tap gesture) gets the tap there, as on a phone.
                        var tile = element.Target is ViewCell rowCell ? FirstTile(rowCell.View) : null;
                        if (tile != null)
                        {
                            foreach (var tap in tile.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            {
                                tap.SendTapped(tile);
                            }
                        }
                        else
                        {
                            listView.NotifyRowTapped(element.Index, (Cell)element.Target);
                        }
                    }
                    else if (element.Owner is SelectableItemsView itemsView)
                    {
                        if (itemsView.SelectionMode == SelectionMode.Multiple)
                        {
                            var selected = itemsView.SelectedItems.ToList();
                            if (!selected.Remove(element.Target))
                            {
                                selected.Add(element.Target);
                            }
                            itemsView.SelectedItems = selected;
                        }
                        else
                        {
                            itemsView.SelectedItem = element.Target;
                        }
                    }
                    break;
                // Refresh starts by setting IsRefreshing as the renderer would, with no pull
                // gesture.
                case "refresh":
                    ((RefreshView)element.Target).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    break;
                case "switch":
                    var toggle = (Switch)element.Target;
                    toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case "checkbox":
                    var checkBox = (CheckBox)element.Target;
                    checkBox.SetValueFromRenderer(CheckBox.IsCheckedProperty, !checkBox.IsChecked);
                    break;
                case "radio":
                    ((RadioButton)element.Target).SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                    break;
                case "web link":
                case "web button":
                case "web checkbox":
                case "web radio":
                    ((AWebView)element.Target).Click(element.Index);
                    break;
                default:
                    throw new InvalidOperationException($"{element} is typed into: \"{element.Number} text\".");
            }
        }

        private static View FirstTile(Element element)
        {
            if (element is View view && view.IsVisible && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return view;
            }
            return ((IElementController)element)?.LogicalChildren.Select(FirstTile).FirstOrDefault(t => t != null);
        }

        private static void TypeInto(ScreenElement element, string text)
        {
            if (element.Target is VisualElement visual && !visual.IsEnabled)
            {
                throw new InvalidOperationException($"{element} is disabled.");
            }
            switch (element.Kind)
            {
                case "entry":
                    var entry = (Entry)element.Target;
                    if (entry.IsReadOnly)
                    {
                        throw new InvalidOperationException($"{element} is read-only.");
                    }
                    Focus(entry, true);
                    // The whole text arrives in one change, cut to MaxLength when that is 0 or
                    // more (a MaxLength of 5 and abcdefg give abcde), so TextChanged fires once
                    // rather than once per key; Completed then fires as if the return key were
                    // pressed.
                    entry.SetValueFromRenderer(Entry.TextProperty, entry.MaxLength >= 0 && text.Length > entry.MaxLength ? text.Substring(0, entry.MaxLength) : text);
                    entry.SendCompleted();
                    Focus(entry, false);
                    break;
                case "editor":
                    var editor = (Editor)element.Target;
                    Focus(editor, true);
                    editor.SetValueFromRenderer(Editor.TextProperty, text);
                    Focus(editor, false);
                    editor.SendCompleted();
                    break;
                case "search":
                    var search = (SearchBar)element.Target;
                    search.SetValueFromRenderer(SearchBar.TextProperty, text);
                    // The search button is always pressed after the text is set, which a user on a
                    // phone might not do.
                    search.OnSearchButtonPressed();
                    break;
                case "picker":
                    var picker = (Picker)element.Target;
                    // An option is matched by its exact text ignoring case, then as the first
                    // option containing the text, then by a 1-based number: with options Red and
                    // Green, the text 2 matches no option's text and picks Green (index 1).
                    int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, text.Trim(), StringComparison.OrdinalIgnoreCase))
                        ?? picker.Items.FirstOrDefault(i => i.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0));
                    if (index < 0 && int.TryParse(text, out var position) && position >= 1 && position <= picker.Items.Count)
                    {
                        index = position - 1;
                    }
                    if (index < 0)
                    {
                        throw new InvalidOperationException($"{element} has no option \"{text}\".");
                    }
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    break;
                // The text is parsed with the invariant culture and its time of day dropped, so a
                // date given with a time selects just that day.
                case "date":
                    ((DatePicker)element.Target).SetValueFromRenderer(DatePicker.DateProperty, DateTime.Parse(text, CultureInfo.InvariantCulture).Date);
                    break;
                case "time":
                    ((TimePicker)element.Target).SetValueFromRenderer(TimePicker.TimeProperty, TimeSpan.Parse(text, CultureInfo.InvariantCulture));
                    break;
                case "slider":
                    ((Slider)element.Target).SetValueFromRenderer(Slider.ValueProperty, double.Parse(text, CultureInfo.InvariantCulture));
                    break;
                case "stepper":
                    ((Stepper)element.Target).SetValueFromRenderer(Stepper.ValueProperty, double.Parse(text, CultureInfo.InvariantCulture));
                    break;
                case "web input":
                    ((AWebView)element.Target).Fill(element.Index, text);
                    break;
                case "map":
                    var parts = text.Split(',');
                    // The map takes a centre as latitude,longitude and is panned through its
                    // renderer, not by a drag; it throws when there are not exactly two parts or
                    // the map has no MapRenderer.
                    if (parts.Length != 2 || !(Platform.GetRenderer((Map)element.Target) is MapRenderer mapRenderer))
                    {
                        throw new InvalidOperationException($"{element}: give the point to centre on as \"latitude,longitude\".");
                    }
                    mapRenderer.Pan(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                default:
                    throw new InvalidOperationException($"{element} cannot be typed into; tap it.");
            }
        }

        private static void Focus(VisualElement element, bool focused) => element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private static string TitleOf(IEnumerable<Page> pages)
        {
            return pages.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? "";
        }

        /// <summary>Reads the screen on the main thread.</summary>
        private sealed class Reader
        {
            private readonly StringBuilder _text = new StringBuilder();
            private string _lastText = "";
            private bool _busy;

            public List<ScreenElement> Elements { get; } = new List<ScreenElement>();

            public string Text => _text.ToString();

            public void Read()
            {
                if (ActivityThread.IsFinished)
                {
                    _text.AppendLine("(the app is closed)");
                    return;
                }
                var root = Platform.RootPage;
                if (root == null)
                {
                    _text.AppendLine("(no page)");
                    return;
                }
                ReadPage(root);
                var body = _text.ToString();
                var title = TitleOf(Platform.VisiblePages);
                _text.Clear();
                // The title comes from the innermost visible page that has one, else the root
                // page's type name; (busy) marks that any page read had IsBusy set.
                _text.AppendLine($"== {(title.Length > 0 ? title : root.GetType().Name)} =={(_busy ? " (busy)" : "")}");
                _text.Append(body);
                var dialog = Dialogs.Current;
                if (dialog != null)
                {
                    _text.AppendLine($"** {dialog.Kind}: {dialog.Title} **");
                    if (!string.IsNullOrEmpty(dialog.Message))
                    {
                        _text.AppendLine("   " + dialog.Message);
                    }
                    _text.AppendLine("   " + string.Join("   ", dialog.Buttons.Select((b, i) => $"[{i + 1}] {b}")));
                }
            }

            private void Line(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }
                _text.AppendLine("  " + text.Trim());
                _lastText = text.Trim();
            }

            private void Add(string kind, string text, object target, string label = null, int index = -1, object owner = null, string note = null)
            {
                // Numbers run from 1 in reading order and hold only until the next render; Caption
                // is the last plain text line written before the element.
                var element = new ScreenElement(Elements.Count + 1, kind, text, label, _lastText, target, index, owner);
                Elements.Add(element);
                var disabled = target is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
                _text.AppendLine($"  [{element.Number}] {element}{disabled}{note}");
            }

            private void ReadPage(Page page)
            {
                if (page == null)
                {
                    return;
                }
                _busy |= page.IsBusy;
                foreach (var item in page.ToolbarItems)
                {
                    Add("menu", item.Text, item);
                }
                switch (page)
                {
                    case NavigationPage navigationPage:
                        ReadPage(navigationPage.CurrentPage);
                        return;
                    case TabbedPage tabbedPage:
                        var children = tabbedPage.Children.ToList();
                        for (int i = 0; i < children.Count; i++)
                        {
                            Add("tab", children[i].Title, children[i], index: i, owner: tabbedPage, note: children[i] == tabbedPage.CurrentPage ? " *" : null);
                        }
                        ReadPage(tabbedPage.CurrentPage);
                        return;
                    case CarouselPage carouselPage:
                        ReadPage(carouselPage.CurrentPage);
                        return;
                    case FlyoutPage flyoutPage:
                        if (flyoutPage.IsPresented)
                        {
                            ReadPage(flyoutPage.Flyout);
                        }
                        ReadPage(flyoutPage.Detail);
                        return;
                }
                foreach (var child in ((IElementController)page).LogicalChildren.ToList())
                {
                    ReadView(child, false);
                }
            }

            private static bool IsTile(Element element)
            {
                return element is View view && !(view is Button) && !(view is ImageButton) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            }

            private void ReadView(Element element, bool inTile)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return;
                }
                // A view with a tap recognizer, other than a button, becomes one tile; its labels
                // go into the tile's text and are not written again as lines.
                if (!inTile && IsTile(element))
                {
                    Add("tile", Collect(element), element);
                    inTile = true;
                }
                switch (element)
                {
                    case Label label:
                        if (!inTile)
                        {
                            Line(TextOf(label));
                        }
                        return;
                    case Button button:
                        Add("button", button.Text, button);
                        return;
                    case ImageButton imageButton:
                        Add("button", imageButton.AutomationId ?? ImageName(imageButton.Source), imageButton);
                        return;
                    case Entry entry:
                        Add("entry", entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text, entry, entry.Placeholder);
                        return;
                    case Editor editor:
                        Add("editor", editor.Text, editor, editor.Placeholder);
                        return;
                    case SearchBar searchBar:
                        Add("search", searchBar.Text, searchBar, searchBar.Placeholder);
                        return;
                    case Picker picker:
                        var options = picker.Items.Count > 0 ? " (" + string.Join(" | ", picker.Items) + ")" : " (no options)";
                        Add("picker", (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + options, picker, picker.Title);
                        return;
                    case DatePicker datePicker:
                        Add("date", datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), datePicker);
                        return;
                    case TimePicker timePicker:
                        Add("time", timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture), timePicker);
                        return;
                    case Switch toggle:
                        Add("switch", toggle.IsToggled ? "on" : "off", toggle);
                        return;
                    case CheckBox checkBox:
                        Add("checkbox", checkBox.IsChecked ? "[x]" : "[ ]", checkBox);
                        return;
                    case RadioButton radioButton:
                        Add("radio", (radioButton.IsChecked ? "(o) " : "( ) ") + radioButton.Content, radioButton);
                        return;
                    case Slider slider:
                        Add("slider", slider.Value.ToString(CultureInfo.InvariantCulture), slider);
                        return;
                    case Stepper stepper:
                        Add("stepper", stepper.Value.ToString(CultureInfo.InvariantCulture), stepper);
                        return;
                    case RefreshView refreshView:
                        Add("refresh", refreshView.IsRefreshing ? "refreshing" : "pull to refresh", refreshView);
                        break;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                        {
                            Line("(loading)");
                        }
                        return;
                    case Xamarin.Forms.WebView webView:
                        ReadWeb(webView);
                        return;
                    case ZXingScannerView _:
                        Line("(camera scanner)");
                        return;
                    case Map map:
                        var region = map.VisibleRegion;
                        var pins = map.Pins.Count > 0 ? "; pins: " + string.Join(", ", map.Pins.Select(p => p.Label)) : "";
                        Add("map", (region != null ? $"centre {region.Center.Latitude.ToString("0.#####", CultureInfo.InvariantCulture)},{region.Center.Longitude.ToString("0.#####", CultureInfo.InvariantCulture)}" : "no region") + pins, map);
                        return;
                    case ListView listView:
                        ReadList(listView, inTile);
                        return;
                    case ItemsView itemsView:
                        ReadItems(itemsView, inTile);
                        return;
                    case Image _:
                    case BoxView _:
                        return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                {
                    ReadView(child, inTile);
                }
            }

            private void ReadList(ListView listView, bool inTile)
            {
                ReadHeader(listView.Header, inTile);
                var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems.ToList();
                for (int i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    var selected = listView.SelectedItem != null && Equals(listView.SelectedItem, cell.BindingContext) ? " *" : null;
                    Add("row", TextOf(cell), cell, index: i, owner: listView, note: selected);
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        ReadView(viewCell.View, true);
                    }
                }
                ReadHeader(listView.Footer, inTile);
            }

            private void ReadHeader(object header, bool inTile)
            {
                if (header is View view)
                {
                    ReadView(view, inTile);
                }
                else if (header is string text)
                {
                    Line(text);
                }
            }

            private void ReadItems(ItemsView itemsView, bool inTile)
            {
                var selectable = itemsView as SelectableItemsView;
                // Items of a collection view become rows only when selection is on; otherwise
                // their content is read as ordinary views.
                bool rows = selectable != null && selectable.SelectionMode != SelectionMode.None;
                var items = Platform.GetItemViews(itemsView);
                foreach (var item in items)
                {
                    if (item.IsGroupHeader || item.Item == null)
                    {
                        ReadView(item.View, inTile);
                    }
                    else if (rows)
                    {
                        var selected = Equals(selectable.SelectedItem, item.Item) || (selectable.SelectedItems?.Contains(item.Item) ?? false) ? " *" : null;
                        Add("row", Collect(item.View), item.Item, owner: itemsView, note: selected);
                        ReadView(item.View, true);
                    }
                    else
                    {
                        ReadView(item.View, inTile);
                    }
                }
                if (items.Count == 0 && itemsView.EmptyView is string empty)
                {
                    Line(empty);
                }
            }

            private void ReadWeb(Xamarin.Forms.WebView webView)
            {
                var native = (Platform.GetRenderer(webView) as WebViewRenderer)?.Control;
                if (native == null)
                {
                    Line("(web page)");
                    return;
                }
                if (native.Url == null)
                {
                    Line("(blank web page)");
                    return;
                }
                Line($"web: {(native.Title.Length > 0 ? native.Title + " " : "")}<{native.Url}>{(native.IsLoading ? " (loading)" : "")}");
                foreach (var text in native.PageText.Split('\n').Where(t => t.Trim().Length > 0))
                {
                    Line("| " + text);
                }
                foreach (var control in native.Controls)
                {
                    var text = control.Kind == "input" ? $"{control.Label}: {control.Value}" : control.Label;
                    Add("web " + control.Kind, text, native, control.Kind == "input" ? control.Label : null, control.Index);
                }
            }

            private static string TextOf(Label label)
            {
                return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            }

            private static string TextOf(Cell cell)
            {
                switch (cell)
                {
                    case TextCell textCell:
                        return textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " - " + textCell.Detail);
                    case SwitchCell switchCell:
                        return switchCell.Text + (switchCell.On ? " (on)" : " (off)");
                    case EntryCell entryCell:
                        return entryCell.Label + ": " + entryCell.Text;
                    case ViewCell viewCell:
                        return Collect(viewCell.View);
                    default:
                        return cell.BindingContext?.ToString();
                }
            }

            /// <summary>The texts shown inside an element, joined; image names when it shows no text.</summary>
            private static string Collect(Element element)
            {
                var texts = new List<string>();
                var images = new List<string>();
                void Walk(Element e)
                {
                    if (e == null || (e is VisualElement v && !v.IsVisible))
                    {
                        return;
                    }
                    switch (e)
                    {
                        case Label label:
                            texts.Add(TextOf(label));
                            return;
                        case Button button:
                            texts.Add(button.Text);
                            return;
                        case Image image:
                            images.Add(ImageName(image.Source));
                            return;
                    }
                    foreach (var child in ((IElementController)e).LogicalChildren)
                    {
                        Walk(child);
                    }
                }
                Walk(element);
                var shown = texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()).ToList();
                // Texts are joined with a middle dot, and image names are used only when no text
                // is shown, so a tile with a label and an icon shows just the label.
                return shown.Count > 0 ? string.Join(" · ", shown) : string.Join(" · ", images.Where(i => !string.IsNullOrEmpty(i)));
            }

            private static string ImageName(ImageSource source)
            {
                switch (source)
                {
                    case FileImageSource file:
                        return file.File;
                    case UriImageSource uri:
                        return uri.Uri?.ToString();
                    case FontImageSource font:
                        return font.Glyph;
                    default:
                        return source == null ? "" : "image";
                }
            }
        }
    }
}

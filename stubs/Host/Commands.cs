// Stand-in for the Android head's activity and the person holding the phone: starts the app,
// sends Appearing/Disappearing as pages come and go (MainPage, push, pop, modal), answers the
// dialogs of Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync, and runs the text commands:
// show, tap N [HH:mm], hold N [HH:mm], type N TEXT, pick N INDEX, toggle N, date N yyyy-MM-dd,
// time N HH:mm, range N FROM TO, draw N X,Y X,Y..., back, wait SECONDS, quit. "hold" is a long press
// (a TouchEffect view, a schedule's appointment or, with a time, its cell of the day shown); "tap"
// with a time taps a schedule's cell; "date" also turns a schedule to a day; "type" and "pick" also
// fill an autocomplete and pick one of its suggestions; "draw" is one pen stroke on a signature pad.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.XForms.SignaturePad;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CynoTix.Host
{
    public partial class PhoneHost : IDisposable
    {
        readonly Screen _screen = new Screen();
        readonly List<object> _dialogs = new List<object>();
        readonly HashSet<NavigationPage> _hooked = new HashSet<NavigationPage>();
        HostNavigation _navigation;
        List<Page> _shown = new List<Page>();
        bool _refreshing, _refreshAgain, _inputEnded, _rendered;
        object _dialogShown; // the dialog the screen last printed: only it takes a line as its answer

        /// <summary>How long the app must stay quiet after a command before the page is shown.</summary>
        public int QuietMs { get; set; } = 400;

        /// <summary>The longest wait for the app to settle after a command.</summary>
        public int SettleTimeoutMs { get; set; } = 15000;

        public Application App { get; private set; }

        /// <summary>Raised on the main thread for each page that comes into view (after its Appearing).</summary>
        public event Action<Page> PageAppeared;

        /// <summary>Set by the "quit" command or Application.Quit.</summary>
        public bool Quit => _quit || HostPlatform.QuitRequested;
        bool _quit;

        public PhoneHost()
        {
            HostPlatform.Init();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => AddDialog(args));
        }

        MainLoop Loop => HostPlatform.Loop;

        /// <summary>The phone is done: open dialogs are cancelled, the app's timers stop, dialogs and pages are no longer followed (a test's next PhoneHost takes over).</summary>
        public void Dispose()
        {
            EndInput();
            HostPlatformServices.StopTimers();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Loop.Invoke(() =>
            {
                if (Loop.AfterWork == (Action)Refresh)
                    Loop.AfterWork = null;
            });
        }

        /// <summary>Creates the app on the main thread, shows its MainPage and sends Start, then waits for it to settle.</summary>
        public void Start(Func<Application> create)
        {
            Loop.Invoke(() =>
            {
                App = create();
                _navigation = new HostNavigation(App) { Changed = Refresh };
                App.NavigationProxy.Inner = _navigation;
                App.PropertyChanging += (s, e) =>
                {
                    // A new MainPage replaces the activity's content: the modal pages go with the old one.
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (_navigation.ModalStack.Count > 0)
                            _navigation.PopModalAsync(false);
                };
                Loop.AfterWork = Refresh;
                Refresh();
                App.SendStart();
            });
            WaitIdle();
        }

        /// <summary>The pages in view: the top-level page (MainPage or top modal) down to the page shown.</summary>
        public List<Page> CurrentPages()
        {
            var chain = new List<Page>();
            if (App == null)
                return chain;
            Page page = _navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else
                    page = null;
            }
            return chain;
        }

        /// <summary>The page the user sees.</summary>
        public Page CurrentPage => Loop.Invoke(() => CurrentPages().LastOrDefault());

        // Runs on the main thread after each piece of work: pages that left the screen get
        // Disappearing, those that came get Appearing, as the platform's renderers send them.
        void Refresh()
        {
            if (App == null)
                return;
            if (_refreshing)
            {
                _refreshAgain = true;
                return;
            }
            _refreshing = true;
            try
            {
                do
                {
                    _refreshAgain = false;
                    var now = CurrentPages();
                    var gone = _shown.Where(p => !now.Contains(p)).Reverse().ToList();
                    var come = now.Where(p => !_shown.Contains(p)).ToList();
                    _shown = now;
                    foreach (Page page in gone)
                        Send(page.SendDisappearing);
                    foreach (Page page in come)
                    {
                        page.IsPlatformEnabled = true;
                        if (page is NavigationPage nav && _hooked.Add(nav))
                            Hook(nav);
                    }
                    foreach (Page page in come)
                    {
                        Send(page.SendAppearing);
                        // A phone lays a page out on the screen as it shows it.
                        Send(() => page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize)));
                        PageAppeared?.Invoke(page);
                    }
                } while (_refreshAgain);
            }
            finally
            {
                _refreshing = false;
            }
        }

        // A page's handler that throws is reported; the other pages still get theirs.
        static void Send(Action send)
        {
            try { send(); }
            catch (Exception e) { HostPlatform.ReportUnhandled(e); }
        }

        // The navigation renderer's part: each request is done at once; the page change is seen after it.
        void Hook(NavigationPage nav)
        {
            var controller = (INavigationPageController)nav;
            EventHandler<NavigationRequestedEventArgs> done = (s, e) =>
            {
                e.Task = Task.FromResult(true);
                Refresh();
                Loop.Enqueue(() => { });
            };
            controller.PushRequested += done;
            controller.PopRequested += done;
            controller.PopToRootRequested += done;
            controller.InsertPageBeforeRequested += done;
            controller.RemovePageRequested += done;
        }

        void AddDialog(object args)
        {
            if (_inputEnded)
            {
                Cancel(args);
                return;
            }
            lock (_dialogs)
                _dialogs.Add(args);
        }

        public bool HasDialog
        {
            get { lock (_dialogs) return _dialogs.Count > 0; }
        }

        /// <summary>Waits until the app is quiet (or a dialog waits for an answer).</summary>
        public void WaitIdle()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < SettleTimeoutMs && !HasDialog && !Loop.IsIdle(QuietMs))
                Thread.Sleep(10);
        }

        /// <summary>Input has ended: open and later dialogs are cancelled.</summary>
        public void EndInput()
        {
            _inputEnded = true;
            List<object> open;
            lock (_dialogs)
            {
                open = _dialogs.ToList();
                _dialogs.Clear();
            }
            foreach (object args in open)
                Loop.Invoke(() => Cancel(args));
            WaitIdle();
        }

        static void Cancel(object args)
        {
            switch (args)
            {
                case AlertArguments alert: alert.SetResult(false); break;
                case ActionSheetArguments sheet: sheet.SetResult(sheet.Cancel); break;
                case PromptArguments prompt: prompt.SetResult(null); break;
            }
        }

        /// <summary>The page in view as text, then the dialog that waits for an answer, if any.</summary>
        public string Render()
        {
            _rendered = true;
            return Loop.Invoke(() =>
            {
                var text = new StringBuilder(_screen.Render(CurrentPages(), _navigation?.ModalStack.Count ?? 0));
                text.Append(Overlay());
                object dialog;
                lock (_dialogs)
                    dialog = _dialogs.FirstOrDefault();
                if (dialog != null)
                    text.Append(DescribeDialog(_dialogShown = dialog));
                return text.ToString();
            });
        }

        static string DescribeDialog(object dialog)
        {
            var text = new StringBuilder();
            switch (dialog)
            {
                case AlertArguments alert:
                    text.Append("-- alert: ").Append(alert.Title).Append(" --\n ").Append(alert.Message).Append('\n');
                    if (alert.Accept == null)
                        text.Append(" (any line: ").Append(alert.Cancel).Append(")\n");
                    else
                        text.Append(" (yes: ").Append(alert.Accept).Append(" / no: ").Append(alert.Cancel).Append(")\n");
                    break;
                case ActionSheetArguments sheet:
                    text.Append("-- choose: ").Append(sheet.Title).Append(" --\n");
                    int n = 1;
                    foreach (string button in SheetButtons(sheet))
                        text.Append(" ").Append(n++).Append(") ").Append(button).Append('\n');
                    break;
                case PromptArguments prompt:
                    text.Append("-- prompt: ").Append(prompt.Title).Append(" --\n ").Append(prompt.Message).Append('\n')
                        .Append(" (type the text; ").Append(prompt.Cancel).Append(" to cancel)").Append(string.IsNullOrEmpty(prompt.Placeholder) ? "" : " placeholder: " + prompt.Placeholder).Append('\n');
                    break;
            }
            return text.ToString();
        }

        static List<string> SheetButtons(ActionSheetArguments sheet)
        {
            var buttons = new List<string>();
            if (sheet.Destruction != null)
                buttons.Add(sheet.Destruction);
            buttons.AddRange(sheet.Buttons.Where(b => b != null));
            if (sheet.Cancel != null)
                buttons.Add(sheet.Cancel);
            return buttons;
        }

        // Answers the first open dialog with a line of input; returns an error message or "".
        string Answer(object dialog, string line)
        {
            string result = "";
            switch (dialog)
            {
                case AlertArguments alert:
                    if (alert.Accept == null)
                    {
                        Done(dialog, () => alert.SetResult(false));
                        break;
                    }
                    if (Is(line, "yes", "y", "ok", alert.Accept))
                        Done(dialog, () => alert.SetResult(true));
                    else if (Is(line, "no", "n", "cancel", alert.Cancel))
                        Done(dialog, () => alert.SetResult(false));
                    else
                        result = "answer yes (" + alert.Accept + ") or no (" + alert.Cancel + ")";
                    break;
                case ActionSheetArguments sheet:
                    var buttons = SheetButtons(sheet);
                    string chosen = buttons.FirstOrDefault(b => string.Equals(b, line, StringComparison.OrdinalIgnoreCase));
                    if (chosen == null && int.TryParse(line, out int index) && index >= 1 && index <= buttons.Count)
                        chosen = buttons[index - 1];
                    if (chosen == null && Is(line, "cancel"))
                        chosen = sheet.Cancel;
                    if (chosen != null || Is(line, "cancel"))
                        Done(dialog, () => sheet.SetResult(chosen));
                    else
                        result = "answer with a button's number or text";
                    break;
                case PromptArguments prompt:
                    bool cancel = Is(line, prompt.Cancel);
                    Done(dialog, () => prompt.SetResult(cancel ? null : line));
                    break;
            }
            return result;
        }

        void Done(object dialog, Action setResult)
        {
            lock (_dialogs)
                _dialogs.Remove(dialog);
            Loop.Invoke(setResult);
        }

        static bool Is(string line, params string[] answers)
            => answers.Any(a => a != null && string.Equals(line.Trim(), a.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Runs one line of input: the answer to the open dialog if there is one, else a command.
        /// Waits for the app to settle. Returns a message for the user ("" when all went well).
        /// </summary>
        public string Execute(string line)
        {
            line = (line ?? "").Trim();
            object dialog;
            lock (_dialogs)
                dialog = _dialogs.FirstOrDefault();
            if (dialog != null)
            {
                // One that came up after the screen was printed, unseen, takes no line: the next screen shows it.
                if (dialog != _dialogShown)
                    return "a dialog came up: answer it";
                string answer = Answer(dialog, line);
                WaitIdle();
                return answer;
            }
            if (line.Length == 0)
                return "";

            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0].ToLowerInvariant();
            string message;
            try
            {
                switch (verb)
                {
                    case "show":
                        return "";
                    case "quit":
                        _quit = true;
                        return "";
                    case "wait":
                        if (parts.Length < 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                            return "usage: wait SECONDS";
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        WaitIdle();
                        return "";
                    case "back":
                        message = Loop.Invoke(Back);
                        break;
                    case "tap":
                    case "hold":
                    case "type":
                    case "pick":
                    case "toggle":
                    case "date":
                    case "time":
                    case "range":
                    case "draw":
                        if (parts.Length < 2 || !int.TryParse(parts[1], out int number))
                            return "usage: " + verb + " N" + (verb == "tap" || verb == "hold" ? " [HH:mm]" : verb == "toggle" ? "" : " VALUE");
                        // The numbers are those of the last Render; a caller that did not look gets the page as it is now.
                        if (!_rendered)
                            Render();
                        ScreenItem item = _screen.Items.FirstOrDefault(i => i.Number == number);
                        if (item == null)
                            return "no element " + number + " on this page";
                        string value = parts.Length > 2 ? parts[2] : "";
                        message = Loop.Invoke(() => Act(verb, item, value));
                        break;
                    default:
                        return "commands: show, tap N [HH:mm], hold N [HH:mm], type N TEXT, pick N INDEX, toggle N, date N yyyy-MM-dd, time N HH:mm, range N FROM TO, draw N X,Y X,Y..., back, wait SECONDS, quit";
                }
            }
            catch (TimeoutException e)
            {
                return e.Message;
            }
            _rendered = false;
            WaitIdle();
            return message;
        }

        // Android's back key: the page (and its NavigationPage) first, then the modal stack.
        string Back()
        {
            var chain = CurrentPages();
            if (chain.Count == 0)
                return "no page";
            if (chain[0].SendBackButtonPressed())
                return "";
            if (_navigation.ModalStack.Count > 0)
            {
                App.MainPage.Navigation.PopModalAsync();
                return "";
            }
            return "back at the first page: the app would go to the background";
        }

        static string Act(string verb, ScreenItem item, string value)
        {
            object element = item.Element;
            if (element is VisualElement visual && !visual.IsEnabled)
                return "element " + item.Number + " is disabled";
            switch (verb)
            {
                case "tap":
                    if (value.Length > 0)
                        return element is SfSchedule tapped && Cell(tapped, value, out DateTime tapAt) ? Run(() => tapped.TapCell(tapAt)) : "usage: tap N HH:mm (a time cell of a schedule)";
                    return Tap(item);
                case "hold":
                    return Hold(item, value);
                case "type":
                    switch (element)
                    {
                        case SfAutoComplete auto: auto.Text = value; return "";
                        case InputView input when !input.IsReadOnly:
                            // As a person does: focus the field, type, leave it.
                            var controller = (IVisualElementController)input;
                            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                            input.Text = value;
                            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                            return "";
                        case EntryCell cell: cell.Text = value; return "";
                    }
                    return "element " + item.Number + " takes no text";
                case "pick":
                    if (element is SfAutoComplete suggestions)
                    {
                        var items = suggestions.DataSource?.Cast<object>().ToList() ?? new List<object>();
                        if (!int.TryParse(value, out int chosen) || chosen < 0 || chosen >= items.Count)
                            return "index out of range 0.." + (items.Count - 1);
                        suggestions.SelectedItem = items[chosen];
                        return "";
                    }
                    if (!(element is Picker picker))
                        return "element " + item.Number + " is not a picker";
                    if (!int.TryParse(value, out int index) || index < -1 || index >= picker.Items.Count)
                        return "index out of range 0.." + (picker.Items.Count - 1);
                    picker.SelectedIndex = index;
                    return "";
                case "toggle":
                    switch (element)
                    {
                        case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return "";
                        case CheckBox check: check.IsChecked = !check.IsChecked; return "";
                        case SwitchCell cell: cell.On = !cell.On; return "";
                        case RadioButton radio: radio.IsChecked = true; return "";
                    }
                    return "element " + item.Number + " is not a switch";
                case "date":
                    if (!(element is DatePicker) && !(element is SfSchedule))
                        return "element " + item.Number + " is not a date";
                    if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day))
                        return "usage: date N yyyy-MM-dd";
                    if (element is SfSchedule schedule)
                        schedule.NavigateTo(day);
                    else
                        ((DatePicker)element).Date = day;
                    return "";
                case "time":
                    if (!(element is TimePicker time))
                        return "element " + item.Number + " is not a time";
                    if (!TimeSpan.TryParseExact(value, @"h\:mm", CultureInfo.InvariantCulture, out TimeSpan at))
                        return "usage: time N HH:mm";
                    time.Time = at;
                    return "";
                case "range":
                    if (!(element is SfRangeSlider range))
                        return "element " + item.Number + " is not a range slider";
                    string[] ends = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (ends.Length != 2 || !double.TryParse(ends[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double from)
                        || !double.TryParse(ends[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double to) || from > to)
                        return "usage: range N FROM TO (FROM <= TO)";
                    if (from < range.Minimum || to > range.Maximum)
                        return "the range goes from " + range.Minimum + " to " + range.Maximum;
                    // As the thumbs are dragged: the start, then the end.
                    range.RangeStart = from;
                    range.RangeEnd = to;
                    return "";
                case "draw":
                    if (!(element is SfSignaturePad pad))
                        return "element " + item.Number + " is not a signature pad";
                    var points = new List<Point>();
                    foreach (string pair in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] xy = pair.Split(',');
                        if (xy.Length != 2 || !double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                            || !double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                            return "usage: draw N X,Y X,Y ... (one stroke)";
                        points.Add(new Point(x, y));
                    }
                    if (points.Count == 0)
                        return "usage: draw N X,Y X,Y ... (one stroke)";
                    pad.AddStroke(points);
                    return "";
            }
            return "";
        }

        static string Run(Action action)
        {
            action();
            return "";
        }

        // The cell at HH:mm of the day a schedule shows.
        static bool Cell(SfSchedule schedule, string value, out DateTime at)
        {
            bool ok = TimeSpan.TryParseExact(value, @"h\:mm", CultureInfo.InvariantCulture, out TimeSpan time);
            at = schedule.MoveToDate.Date + time;
            return ok;
        }

        // A long press: a view's TouchEffect long-press command, a schedule's appointment, or with a time a schedule's cell.
        static string Hold(ScreenItem item, string value)
        {
            switch (item.Element)
            {
                case SfSchedule schedule:
                    return Cell(schedule, value, out DateTime at) ? Run(() => schedule.LongPressCell(at)) : "usage: hold N HH:mm (a time cell of the schedule)";
                case ScheduleAppointment appointment when item.Owner is SfSchedule owner:
                    owner.LongPressCell(appointment.StartTime, appointment);
                    return "";
                case View view when view.GetValue(TouchEffect.LongPressCommandProperty) is ICommand command:
                    object parameter = view.GetValue(TouchEffect.LongPressCommandParameterProperty);
                    if (command.CanExecute(parameter))
                        command.Execute(parameter);
                    return "";
            }
            return "element " + item.Number + " does nothing when held";
        }

        static string Tap(ScreenItem item)
        {
            switch (item.Element)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return "";
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return "";
                case ToolbarItem tool:
                    if (!tool.IsEnabled)
                        return "element " + item.Number + " is disabled";
                    ((IMenuItemController)tool).Activate();
                    return "";
                case Cell cell when item.Owner is ListView list:
                    if (item.Group >= 0)
                        list.NotifyRowTapped(item.Group, item.Index, cell);
                    else
                        list.NotifyRowTapped(item.Index, cell);
                    return "";
                case SelectableItemsView items:
                    if (items.SelectionMode == SelectionMode.Multiple)
                    {
                        var selected = items.SelectedItems.ToList();
                        if (!selected.Remove(item.Item))
                            selected.Add(item.Item);
                        items.UpdateSelectedItems(selected);
                    }
                    else
                        items.SelectedItem = item.Item;
                    return "";
                case ScheduleAppointment appointment when item.Owner is SfSchedule schedule:
                    schedule.TapCell(appointment.StartTime, appointment);
                    return "";
                case Page tab when tab.Parent is TabbedPage tabs:
                    tabs.CurrentPage = tab;
                    return "";
                case SearchBar search:
                    search.OnSearchButtonPressed();
                    return "";
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return "";
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return "";
                case RadioButton radio:
                    radio.IsChecked = true;
                    return "";
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return "";
            }
            return "element " + item.Number + " does nothing when tapped";
        }
    }
}

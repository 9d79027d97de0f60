// Stand-in for the Android device: its platform setup, its screen as text and a user's typed taps.
using System.Globalization;
using System.Reflection;
using System.Text;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using DevExpress.Maui.Scheduler;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidStub;

public sealed class AndroidDevice
{
    /// <summary>The file that keeps the secure storage between runs; delete it for a fresh device.</summary>
    public static string StorageFile { get; set; } = "device-storage.json";

    public static TextWriter Output { get; set; } = Console.Out;

    public static AndroidDevice Current { get; private set; }

    readonly DeviceConnectivity connectivity = new();
    readonly UiThread ui;
    Shell shell;
    Action<string> answer;
    string shown;

    AndroidDevice()
    {
        ui = UiThread.Start();
        // MAUI keeps these setters internal; Android's platform layer sets them.
        typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, [new DeviceSecureStorage(StorageFile)]);
        typeof(Connectivity).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, [connectivity]);
    }

    internal static void Start() => Current = new AndroidDevice();

    internal void Show(Shell appShell)
    {
        shell = appShell;
        ((IPageController)shell).SendAppearing();
        CreateCurrentContent();
        WaitUntilIdle();
    }

    /// <summary>Hands the console to the user until quit or the end of input.</summary>
    public void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null && Do(line))
        {
        }
    }

    /// <summary>Carries out one typed command, waits until the device is idle and shows the screen.</summary>
    public bool Do(string line)
    {
        Output.WriteLine("> " + line);
        // While a confirm or prompt is open, the whole next line answers it, even "quit", rather
        // than a tap on one of the dialog's buttons as on Android.
        if (answer != null)
        {
            var answerWith = answer;
            answer = null;
            answerWith(line);
        }
        else
        {
            var parts = line.Trim().Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var (name, value) = rest.Split('=', 2) is [var n, var v] ? (n.Trim(), v.Trim()) : (rest, "");
            switch (parts[0])
            {
                case "menu": shell.FlyoutIsPresented = true; break;
                case "tap": Tap(rest); break;
                case "type": Type(name, value); break;
                case "pick": Pick(name, value); break;
                case "doubletap": Gesture(rest, (view, time) => view.DoubleTapAt(time)); break;
                case "longpress": Gesture(rest, (view, time) => view.LongPressAt(time)); break;
                case "scroll": Gesture(rest, (view, time) => { view.Start = time; return true; }); break;
                case "back": Back(); break;
                case "offline": connectivity.Online = false; break;
                case "online": connectivity.Online = true; break;
                case "quit": return false;
                default: Output.WriteLine("? commands: menu, tap, type, pick, doubletap, longpress, scroll, back, offline, online, quit"); break;
            }
        }
        WaitUntilIdle();
        return true;
    }

    internal Task<bool> ShowAlert(AlertArguments alert)
    {
        // An alert with only a cancel button is printed and its task completes at once with false,
        // whereas in MAUI on Android the task completes only when the user dismisses the dialog.
        if (alert.Accept == null)
        {
            Output.WriteLine($"ALERT {alert.Title}: {alert.Message} [{alert.Cancel}]");
            return Task.FromResult(false);
        }
        Output.WriteLine($"CONFIRM {alert.Title}: {alert.Message} [{alert.Accept}/{alert.Cancel}]");
        var result = new TaskCompletionSource<bool>();
        // Only a line equal to the accept text, in any letter case, gives true; any other line
        // counts as cancel, while on Android only one of the two buttons can be tapped.
        answer = line => result.SetResult(string.Equals(line.Trim(), alert.Accept, StringComparison.OrdinalIgnoreCase));
        return result.Task;
    }

    internal Task<string> ShowPrompt(PromptArguments prompt)
    {
        Output.WriteLine($"PROMPT {prompt.Title}: {prompt.Message} ({prompt.Placeholder}) [{prompt.Accept}/{prompt.Cancel}]");
        var result = new TaskCompletionSource<string>();
        // A line equal to the cancel text gives null, as cancelling does in MAUI; any other line,
        // even an empty one, is the accepted text, and the prompt's InitialValue and MaxLength are
        // ignored here.
        answer = line => result.SetResult(line == prompt.Cancel ? null : line);
        return result.Task;
    }

    /// <summary>
    /// Lets the app's work finish, creates the shell content that is now current (Android makes its
    /// fragment) and shows the screen when it changed.
    /// </summary>
    public void WaitUntilIdle()
    {
        do
            ui.RunUntilIdle(() => answer != null);
        while (CreateCurrentContent());
        var screen = Screen();
        if (screen != shown)
            Output.Write(shown = screen);
    }

    bool CreateCurrentContent()
    {
        var content = (IShellContentController)shell.CurrentItem?.CurrentItem?.CurrentItem;
        if (content == null || content.Page != null)
            return false;
        content.GetOrCreateContent();
        return true;
    }

    public string Screen()
    {
        var screen = new StringBuilder();
        var page = shell.CurrentPage;
        screen.AppendLine($"=== {page?.Title} ===");
        if (page?.ToolbarItems.Count > 0)
            screen.AppendLine("Toolbar: " + string.Join(" | ", page.ToolbarItems.Select(item => item.Text.Trim())));
        foreach (var line in Views().Select(Describe).Where(line => line != null))
            screen.AppendLine(line);
        if (shell.FlyoutIsPresented)
            screen.AppendLine("Flyout: " + string.Join(" | ", FlyoutItems().Select(FlyoutName)));
        return screen.ToString();
    }

    static string Describe(Element view) => view switch
    {
        Label label => "Label: " + label.Text,
        Button button => "Button: " + button.Text,
        SimpleButton button => "Button: " + button.Text,
        TextEdit edit => Describe(edit, edit.Text),
        MultilineEdit edit => Describe(edit, edit.Text),
        DateEdit edit => Describe(edit, edit.Date?.ToString("yyyy-MM-dd")),
        TimeEdit edit => Describe(edit, edit.Time?.ToString("HH:mm")),
        Picker picker => $"Picker {picker.Title}: {picker.SelectedItem} ({picker.Items.Count} items)",
        ViewBase scheduler => Describe(scheduler),
        _ => null
    };

    static string Describe(EditBase edit, string value) =>
        $"Edit {edit.LabelText ?? edit.PlaceholderText}: {value}" + (edit.IsEnabled ? "" : " (disabled)");

    static string Describe(ViewBase scheduler)
    {
        var text = new StringBuilder($"{scheduler.GetType().Name} {scheduler.FirstDay:yyyy-MM-dd} - {scheduler.FirstDay.AddDays(scheduler.DayCount - 1):yyyy-MM-dd}");
        foreach (var item in scheduler.DataStorage?.AppointmentItems.Where(x => scheduler.Shows(x.Start) || scheduler.Shows(x.End.AddTicks(-1))) ?? [])
            text.Append($"\n  {item.Start:yyyy-MM-dd HH:mm}-{item.End:HH:mm} {item.Subject?.Trim().Replace("\n", " / ")} (label {item.LabelId})");
        return text.ToString();
    }

    IEnumerable<Element> Views()
    {
        var pending = new Stack<IVisualTreeElement>([shell.CurrentPage]);
        while (pending.TryPop(out var element))
        {
            if (element is VisualElement { IsVisible: false })
                continue;
            if (element is Element view)
                yield return view;
            foreach (var child in element.GetVisualChildren().Reverse())
                pending.Push(child);
        }
    }

    IEnumerable<Element> FlyoutItems() => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(group => group);

    static string FlyoutName(Element item) => item is MenuItem menu ? menu.Text : ((BaseShellItem)item).Title;

    void Tap(string text)
    {
        if (shell.FlyoutIsPresented && FlyoutItems().FirstOrDefault(item => FlyoutName(item) == text) is { } flyoutItem)
            ((IShellController)shell).OnFlyoutItemSelected(flyoutItem);
        else if (shell.CurrentPage.ToolbarItems.FirstOrDefault(item => item.Text.Trim() == text) is IMenuItemController toolbarItem)
            toolbarItem.Activate();
        else if (Views().FirstOrDefault(view => view is Button button && button.Text == text) is IButtonController button)
            button.SendClicked();
        else if (Views().OfType<SimpleButton>().FirstOrDefault(simpleButton => simpleButton.Text == text) is { } simpleButton)
            simpleButton.Command?.Execute(null);
        else
            Output.WriteLine($"? nothing to tap named '{text}'");
    }

    void Type(string name, string value)
    {
        var edit = Views().OfType<EditBase>().FirstOrDefault(x => x.LabelText == name || x.PlaceholderText == name);
        if (edit == null || !edit.IsEnabled)
        {
            Output.WriteLine($"? no editor to type in named '{name}'");
            return;
        }
        switch (edit)
        {
            case TextEdit text: text.Text = value; break;
            case MultilineEdit text: text.Text = value; break;
            case DateEdit date: date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
            case TimeEdit time: time.Time = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
        }
    }

    void Pick(string title, string item)
    {
        // Pickers may share a title: the first one with nothing picked yet takes the item.
        var pickers = Views().OfType<Picker>().Where(picker => picker.Title == title && picker.Items.Any(x => x.Trim() == item)).ToList();
        var target = pickers.FirstOrDefault(picker => picker.SelectedIndex < 0) ?? pickers.FirstOrDefault();
        if (target == null)
            Output.WriteLine($"? no picker '{title}' with item '{item}'");
        else
            target.SelectedIndex = target.Items.IndexOf(target.Items.First(x => x.Trim() == item));
    }

    void Gesture(string when, Func<ViewBase, DateTime, bool> gesture)
    {
        var scheduler = Views().OfType<ViewBase>().FirstOrDefault();
        if (scheduler == null)
            Output.WriteLine("? no scheduler on this screen");
        else if (!DateTime.TryParse(when, CultureInfo.InvariantCulture, out var time))
            Output.WriteLine("? give the date and time as yyyy-MM-dd HH:mm");
        else if (!gesture(scheduler, time))
            Output.WriteLine("? that time is not shown: scroll to its date");
    }

    void Back()
    {
        if (shell.FlyoutIsPresented)
            shell.FlyoutIsPresented = false;
        else
            shell.SendBackButtonPressed();
    }
}

// Stand-in for the phone OS: starts a MAUI app as Android would (dispatcher, platform services, the app's own
// MauiProgram.CreateMauiApp, its window and lifecycle) and lets a person or a test drive it with typed commands.
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace PhoneOs;

public static class PhoneHost
{
    /// <summary>Starts the app. Pass the app's own method group (MauiProgram.CreateMauiApp): its assembly is the
    /// installed package that AppInfo reports. The data folder holds the app's files, preferences and secure storage.</summary>
    public static Phone Start(Func<MauiApp> createApp, string dataFolder) => new(createApp, dataFolder);

    /// <summary>Shows the first screen, then runs one command a line from input until it ends or says quit.</summary>
    public static void RunConsole(Func<MauiApp> createApp, string dataFolder, TextReader input, TextWriter output)
    {
        using var phone = Start(createApp, dataFolder);
        output.WriteLine(phone.Show());
        for (string line; (line = input.ReadLine()?.Trim()) != null && line != "quit";)
            if (line.Length > 0 && !line.StartsWith('#')) output.WriteLine(phone.Run(line));
        output.WriteLine("> quit");
    }
}

/// <summary>A handler with no native view: it only carries the MauiContext that a platform's handler holds.</summary>
sealed class NoView : ElementHandler<IElement, object>
{
    public NoView(IMauiContext context) : base(new PropertyMapper<IElement, IElementHandler>()) => SetMauiContext(context);
    protected override object CreatePlatformElement() => new();
}

/// <summary>A view's handler with no native view: it carries the window's MauiContext.</summary>
sealed class NoPlatformView : ViewHandler<IView, object>
{
    public NoPlatformView(IMauiContext context) : base(new PropertyMapper<IView, IViewHandler>()) => SetMauiContext(context);
    protected override object CreatePlatformView() => new();

    /// <summary>With nothing drawn, a view measures as the size it asks for (nothing where it asks for none).</summary>
    public override Size GetDesiredSize(double widthConstraint, double heightConstraint) =>
        new(Math.Max(VirtualView.Width, 0), Math.Max(VirtualView.Height, 0));
}

public sealed class Phone : IPlatformApplication, IDisposable
{
    readonly UiThread _ui;
    readonly List<string> _notes = new();
    // The phone's one dialog layer: Acr.UserDialogs' dialogs and the host's own (page dialogs, the file picker).
    readonly UserDialogsImpl _dialogs = new();
    readonly MauiApp _mauiApp;
    object _alerts;
    Screen _screen;

    internal Phone(Func<MauiApp> createApp, string dataFolder)
    {
        _ui = new UiThread(e => Note("[crash] " + e));
        DispatcherProvider.SetCurrent(_ui);
        // Android's MainThread is the looper's at all times; MAUI's own bridge sets the same during Build.
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, new object[] { (Func<bool>)(() => !_ui.IsDispatchRequired), (Action<Action>)(a => _ui.Dispatch(a)) });
        Platform.Install(this, createApp.Method.DeclaringType?.Assembly ?? Assembly.GetEntryAssembly(), Directory.CreateDirectory(dataFolder).FullName);
        UserDialogs.Instance = _dialogs;
        _mauiApp = _ui.Invoke(() =>
        {
            var mauiApp = createApp();
            IPlatformApplication.Current = this;
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            // As Android does: the application and its window get handlers holding their MauiContexts (the window's
            // a service scope), so pages made through DI and lookups of services and dispatchers find them.
            Application.Handler = new NoView(new MauiContext(Services));
            var windowContext = new MauiContext(Services.CreateScope().ServiceProvider);
            foreach (var service in windowContext.Services.GetServices<IMauiInitializeScopedService>()) service.Initialize(windowContext.Services);
            Window = (Window)Application.CreateWindow(new ActivationState(windowContext));
            Window.Handler = new NoView(windowContext);
            HookPageDialogs();
            // A page whose platform view is up is "platform enabled"; until then MAUI holds back its dialogs.
            // A view on screen has a handler holding the window's MauiContext, as a platform's views do.
            Window.DescendantAdded += (_, e) =>
            {
                ShowsOnScreen(e.Element, true);
                if (e.Element is View { Handler: null } view) view.Handler = new NoPlatformView(windowContext);
            };
            Window.DescendantRemoved += (_, e) => ShowsOnScreen(e.Element, false);
            Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) _ui.Dispatch(HookPageDialogs); };
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
            return mauiApp;
        });
        _ui.Settle(TimeSpan.FromSeconds(3));
    }

    public IServiceProvider Services { get; private set; }
    public IApplication Application { get; private set; }
    public Window Window { get; private set; }

    /// <summary>Dialogs open now, the top one last.</summary>
    public IReadOnlyList<OpenDialog> Dialogs => _dialogs.Open;

    /// <summary>Runs test code on the UI thread.</summary>
    public T OnUi<T>(Func<T> func) => _ui.Invoke(func);

    /// <summary>The current screen as numbered text, after any notes (opened links, crashes) since the last output.</summary>
    public string Show() => TakeNotes() + _ui.Invoke(() => (_screen = Screen.Of(this, Dialogs)).Text);

    /// <summary>Runs one command (tap N, type N text, pick N row, toggle N, press N, release N, pan N dx dy, answer X, back,
    /// flyout, open N|route|route Type args, show, wait seconds) and returns it echoed with its output.</summary>
    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = parts[0], rest = command.Trim()[verb.Length..].Trim();
        string said;
        try
        {
            said = verb switch
            {
                "show" => null,
                "wait" => Wait(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)),
                "answer" => Answer(rest),
                "flyout" => _ui.Invoke(() => Screen.Flyout(RootShell())),
                "open" => Await(_ui.Invoke(() => int.TryParse(rest, out int n)
                    ? ((IShellController)RootShell()).OnFlyoutItemSelectedAsync(Screen.FlyoutItems(RootShell())[n - 1])
                    : rest.Split(' ') is { Length: > 1 } words ? OpenWith(words) : RootShell().GoToAsync(rest))),
                "back" => _ui.Invoke(() => ((IWindow)Window).BackButtonClicked() ? null : "(nothing took back: the app would close)"),
                _ => Await(_ui.Invoke(() => (_screen ?? Screen.Of(this, Dialogs)).Act(verb, parts.Length > 1 ? int.Parse(parts[1]) : 0, parts.Length > 2 ? parts[2] : ""))),
            };
        }
        catch (Exception e) { said = "? " + (e is TargetInvocationException t ? t.InnerException : e).Message; }
        _ui.Settle(TimeSpan.FromSeconds(3));
        return "> " + command + "\n" + (said == null ? "" : said + "\n") + (verb == "flyout" ? TakeNotes() : Show());
    }

    static void ShowsOnScreen(Element e, bool on)
    {
        if (e is Page page and not (Shell or NavigationPage or FlyoutPage or MultiPage<Page>)) page.IsPlatformEnabled = on;
    }

    /// <summary>open ROUTE TYPE ARG...: pushes a page that its callers open with an attributes object, built here from
    /// the type's full name and its constructor's arguments as text (enum names, numbers, true/false, null; unnamed
    /// optional ones keep their defaults), handed over under the key the app's NavigateAsync uses.</summary>
    Task OpenWith(string[] words)
    {
        var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(words[1])).FirstOrDefault(t => t != null)
                   ?? throw new InvalidOperationException("no type " + words[1]);
        var given = words.Length - 2;
        var ctor = type.GetConstructors().First(c => c.GetParameters().Length >= given && c.GetParameters().Skip(given).All(p => p.IsOptional));
        var args = ctor.GetParameters().Select((p, i) => i >= given ? p.DefaultValue
            : words[i + 2] == "null" ? null
            : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words[i + 2])
            : Convert.ChangeType(words[i + 2], Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return RootShell().GoToAsync(words[0], new Dictionary<string, object> { ["__DATA__"] = ctor.Invoke(args) });
    }

    Shell RootShell() => Window.Page as Shell ?? throw new InvalidOperationException("the app has no Shell");

    string Wait(double seconds)
    {
        Thread.Sleep(TimeSpan.FromSeconds(seconds));
        return null;
    }

    string Await(object result)
    {
        if (result is Task task && !task.Wait(TimeSpan.FromSeconds(3))) return null;
        return (result as Task)?.Exception?.InnerException?.Message ?? result as string;
    }

    string Answer(string answer)
    {
        var d = Dialogs.LastOrDefault(x => x.Buttons.Count > 0) ?? throw new InvalidOperationException("no dialog is open");
        int i = d.Buttons.ToList().FindIndex(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
        if (i < 0 && !d.TakesText) i = int.TryParse(answer, out int n) ? n - 1 : throw new InvalidOperationException("no such answer: " + answer);
        return _ui.Invoke(() => d.Answer(Math.Max(i, 0), i < 0 ? answer : null)) ? null : "? the dialog refused that answer";
    }

    /// <summary>Opens a dialog and waits for a button (its index) and the text typed (a Prompt takes text).</summary>
    internal Task<(int Button, string Text)> Ask(string kind, string title, string message, IEnumerable<string> buttons, string text = null)
    {
        var done = new TaskCompletionSource<(int, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
        _dialogs.Show(kind, title, message, buttons.Where(b => b != null).ToArray(), text, (i, typed) => () => done.TrySetResult((i, typed)));
        return done.Task;
    }

    internal void Note(string line) { lock (_notes) _notes.Add(line); }

    string TakeNotes()
    {
        lock (_notes)
        {
            var text = new StringBuilder().AppendJoin("", _notes.Select(n => n + "\n")).ToString();
            _notes.Clear();
            return text;
        }
    }

    /// <summary>Page.DisplayAlert/ActionSheet/Prompt reach the window's internal AlertManager, which hands them to a
    /// subscription that a platform's window handler sets up. With no handler, the host puts MAUI's own delegate
    /// subscription there (as the keyed DisplayAlert services would), with its handlers opening host dialogs.</summary>
    internal void HookPageDialogs()
    {
        var manager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Window);
        var field = manager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic);
        if (field == null || field.GetValue(manager) != null) return;
        if (_alerts == null)
        {
            var asm = typeof(Window).Assembly;
            var subscription = asm.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription");
            var fallback = Expression.Lambda(typeof(Func<>).MakeGenericType(subscription),
                Expression.New(asm.GetType("Microsoft.Maui.Controls.Platform.AlertManager+AlertRequestHelper"))).Compile();
            Func<Page, AlertArguments, Task<bool>> alert = async (_, a) =>
                (await Ask("Alert", a.Title, a.Message, new[] { a.Accept, a.Cancel })).Button == 0 && a.Accept != null;
            Func<Page, ActionSheetArguments, Task<string>> sheet = async (_, a) =>
            {
                var buttons = new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel).Where(b => b != null).ToList();
                return buttons[(await Ask("ActionSheet", a.Title, null, buttons)).Button];
            };
            Func<Page, PromptArguments, Task<string>> prompt = async (_, a) =>
                await Ask("Prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.InitialValue) is var r && r.Button == 0 ? r.Text : null;
            _alerts = Activator.CreateInstance(asm.GetType("Microsoft.Maui.Controls.Platform.DelegateAlertSubscription"), alert, sheet, prompt, fallback);
        }
        field.SetValue(manager, _alerts);
    }

    public void Dispose()
    {
        _ui.Invoke(() =>
        {
            IWindow window = Window;
            window.Deactivated();
            window.Stopped();
            window.Destroying();
            return 0;
        });
        _ui.Stop();
        _mauiApp.Dispose();
        DispatcherProvider.SetCurrent(null);
    }
}

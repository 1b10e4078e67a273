// Stand-in for the Acr.UserDialogs package (not served here): instead of drawing dialogs on a
// phone screen it keeps them in a list that a host reads (Open) and answers (OpenDialog.Answer);
// a host opens its own dialogs there too (Show). Nothing answers by itself; awaiting calls finish
// only when answered.
using System.Globalization;
using Acr.UserDialogs.Infrastructure;

namespace Acr.UserDialogs;

public class UserDialogsImpl : IUserDialogs
{
    private readonly List<OpenDialog> _open = [];
    private IProgressDialog _loading;

    /// <summary>The dialogs on screen now, oldest first.</summary>
    public IReadOnlyList<OpenDialog> Open
    {
        get { lock (_open) return _open.ToArray(); }
    }

    internal bool Remove(OpenDialog dialog)
    {
        lock (_open) return _open.Remove(dialog);
    }

    /// <summary>
    /// Puts a dialog on screen. <paramref name="answer"/> takes the button index and the typed text
    /// and gives back what pressing that button does, or null to refuse it.
    /// </summary>
    public OpenDialog Show(string kind, string title, string message, string[] buttons, string text,
        Func<int, string, Action> answer)
    {
        var dialog = new OpenDialog(this, kind, title, message, buttons, text, answer);
        lock (_open) _open.Add(dialog);
        return dialog;
    }

    private static Task<T> Await<T>(Action<Action<T>> open)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        open(result => done.TrySetResult(result));
        return done.Task;
    }

    public IDisposable Alert(string message, string title = null, string okText = null)
        => Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

    public IDisposable Alert(AlertConfig config) => ShowAlert(config, null);

    public Task AlertAsync(string message, string title = null, string okText = null)
        => AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

    public Task AlertAsync(AlertConfig config) => Await<bool>(done => ShowAlert(config, () => done(true)));

    private OpenDialog ShowAlert(AlertConfig c, Action done)
        => Show("Alert", c.Title, c.Message, [c.OkText], null, (_, _) => () =>
        {
            c.OnAction?.Invoke();
            done?.Invoke();
        });

    public IDisposable ActionSheet(ActionSheetConfig config)
    {
        var options = config.Options.ToList();
        if (config.Cancel != null)
            options.Add(config.Cancel);
        return Show("ActionSheet", config.Title, null, options.Select(o => o.Text).ToArray(), null,
            (i, _) => () => options[i].Action?.Invoke());
    }

    public IDisposable Confirm(ConfirmConfig config) => ShowConfirm(config, null);

    public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        => ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" });

    public Task<bool> ConfirmAsync(ConfirmConfig config) => Await<bool>(done => ShowConfirm(config, done));

    private OpenDialog ShowConfirm(ConfirmConfig c, Action<bool> done)
        => Show("Confirm", c.Title, c.Message, [c.OkText, c.CancelText], null, (i, _) => () =>
        {
            c.OnAction?.Invoke(i == 0);
            done?.Invoke(i == 0);
        });

    public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config)
    {
        var shown = config.SelectedDate ?? DateTime.Today;
        return Await<DatePromptResult>(done => Show("DatePrompt", config.Title, null, ["Ok", "Cancel"],
            shown.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), (i, text) =>
            {
                if (i == 1)
                    return () => done(new DatePromptResult(false, shown));
                return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? () => done(new DatePromptResult(true, date.Date))
                    : null;
            }));
    }

    public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config)
    {
        var shown = config.SelectedTime ?? DateTime.Now.TimeOfDay;
        return Await<TimePromptResult>(done => Show("TimePrompt", config.Title, null, ["Ok", "Cancel"],
            shown.ToString(@"hh\:mm", CultureInfo.InvariantCulture), (i, text) =>
            {
                if (i == 1)
                    return () => done(new TimePromptResult(false, shown));
                return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var time) && time >= TimeSpan.Zero && time.Days == 0
                    ? () => done(new TimePromptResult(true, time))
                    : null;
            }));
    }

    public IDisposable Prompt(PromptConfig config) => ShowPrompt(config, null);

    public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null,
        string placeholder = "", InputType inputType = InputType.Default)
        => PromptAsync(new PromptConfig
        {
            Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel",
            Placeholder = placeholder, InputType = inputType
        });

    public Task<PromptResult> PromptAsync(PromptConfig config) => Await<PromptResult>(done => ShowPrompt(config, done));

    /// <summary>
    /// Placeholder and InputType are not read here. The library uses them for the input box's hint
    /// and keyboard, so typed text reaches the answer without any InputType check.
    /// </summary>
    private OpenDialog ShowPrompt(PromptConfig c, Action<PromptResult> done)
        => Show("Prompt", c.Title, c.Message, c.IsCancellable ? [c.OkText, c.CancelText] : [c.OkText],
            c.Text ?? "", (i, text) =>
            {
                // The input box takes no more than MaxLength characters.
                if (c.MaxLength is int max && text.Length > max)
                    text = text[..max];
                // The library calls OnTextChanged each time the text changes and uses IsValid to
                // enable the OK button. Here it runs only once, when OK is pressed. A false
                // IsValid refuses that press, so Answer returns false and the prompt stays open.
                // Pressing Cancel skips it.
                if (i == 0 && c.OnTextChanged != null)
                {
                    var args = new PromptTextChangedArgs { Value = text };
                    c.OnTextChanged(args);
                    if (!args.IsValid)
                        return null;
                    text = args.Value;
                }
                var result = new PromptResult(i == 0, text);
                return () =>
                {
                    c.OnAction?.Invoke(result);
                    done?.Invoke(result);
                };
            });

    public void ShowLoading(string title = null)
    {
        _loading?.Hide();
        _loading = Loading(title);
    }

    public void HideLoading()
    {
        _loading?.Hide();
        _loading = null;
    }

    public IProgressDialog Loading(string title = null, bool show = true)
    {
        var dialog = new ProgressDialog(this, title);
        if (show)
            dialog.Show();
        return dialog;
    }

    public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        => Toast(new ToastConfig(title) { Duration = dismissTimer ?? ToastConfig.DefaultDuration });

    /// <summary>Shows the toast until its duration has passed, as a phone does.</summary>
    public IDisposable Toast(ToastConfig config)
    {
        // BackgroundColor and MessageTextColor are not read here, while the library colours the
        // toast with them.
        var toast = Show("Toast", null, config.Message, [], null, (_, _) => null);
        Task.Delay(config.Duration).ContinueWith(_ => toast.Dispose());
        return toast;
    }

    private sealed class ProgressDialog(UserDialogsImpl owner, string title) : IProgressDialog
    {
        private OpenDialog _shown;

        /// <summary>The loading dialog has no button: only the code hides it.</summary>
        public void Show() => _shown ??= owner.Show("Loading", title, null, [], null, (_, _) => null);

        public void Hide()
        {
            _shown?.Dispose();
            _shown = null;
        }

        public void Dispose() => Hide();
    }
}

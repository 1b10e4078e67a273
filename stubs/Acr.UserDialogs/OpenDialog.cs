// Stand-in for the Acr.UserDialogs package (not served here): a dialog on the (host's) screen,
// which a host shows and answers. The namespace is the package's Infrastructure one, which 002 imports.
namespace Acr.UserDialogs.Infrastructure;

/// <summary>One dialog on screen: what it shows and the buttons a person can press.</summary>
public sealed class OpenDialog : IDisposable
{
    private readonly UserDialogsImpl _owner;
    // Takes the button index and the text; gives back what pressing it does, or null to refuse.
    private readonly Func<int, string, Action> _answer;

    internal OpenDialog(UserDialogsImpl owner, string kind, string title, string message, string[] buttons,
        string text, Func<int, string, Action> answer)
    {
        _owner = owner;
        Kind = kind;
        Title = title;
        Message = message;
        Buttons = buttons;
        Text = text;
        _answer = answer;
    }

    /// <summary>Alert, Confirm, Prompt, ActionSheet, DatePrompt, TimePrompt, Loading, Toast, or a kind a host opens.</summary>
    public string Kind { get; }
    public string Title { get; }
    public string Message { get; }
    public IReadOnlyList<string> Buttons { get; }
    /// <summary>Starting text of a prompt, or the date (yyyy-MM-dd) / time (HH:mm) a picker shows.</summary>
    public string Text { get; }
    /// <summary>True for prompts and date/time pickers, which take typed text with the answer.</summary>
    public bool TakesText => Kind is "Prompt" or "DatePrompt" or "TimePrompt";

    /// <summary>
    /// Presses button <paramref name="button"/> (index into Buttons) with the typed text (null keeps
    /// Text). False when there is no such button, the text is refused or the dialog is gone; the
    /// dialog then stays as it was.
    /// </summary>
    public bool Answer(int button, string text = null)
    {
        if (button < 0 || button >= Buttons.Count)
            return false;
        var complete = _answer(button, text ?? Text);
        if (complete == null || !_owner.Remove(this))
            return false;
        complete();
        return true;
    }

    /// <summary>Takes the dialog off the screen without an answer (the code hiding it).</summary>
    public void Dispose() => _owner.Remove(this);
}

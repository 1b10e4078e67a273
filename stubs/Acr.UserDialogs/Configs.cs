// Stand-in for the Acr.UserDialogs package (not served here): the configs, results and enums that
// the apps and 007 hand to IUserDialogs, with only the members they set or read.
using System.Drawing;

namespace Acr.UserDialogs;

public enum InputType { Default, Email, Name, Number, Decimal, DecimalNumber, Password }

public enum iOSPickerStyle { Auto, Compact, Inline, Wheels }

public class AlertConfig
{
    public string Title { get; set; }
    public string Message { get; set; }
    public string OkText { get; set; } = "Ok";
    public Action OnAction { get; set; }
}

public class ConfirmConfig
{
    public string Title { get; set; }
    public string Message { get; set; }
    public string OkText { get; set; } = "Ok";
    public string CancelText { get; set; } = "Cancel";
    public Action<bool> OnAction { get; set; }
}

public class PromptConfig
{
    public string Title { get; set; }
    public string Message { get; set; }
    public string OkText { get; set; } = "Ok";
    public string CancelText { get; set; } = "Cancel";
    public bool IsCancellable { get; set; } = true;
    public InputType InputType { get; set; }
    public int? MaxLength { get; set; }
    public string Text { get; set; }
    public string Placeholder { get; set; }
    public Action<PromptResult> OnAction { get; set; }
    /// <summary>Called with the typed text; setting IsValid false keeps the OK button from accepting it.</summary>
    public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
}

public class PromptTextChangedArgs
{
    public string Value { get; set; }
    public bool IsValid { get; set; } = true;
}

public class PromptResult(bool ok, string text)
{
    public bool Ok { get; } = ok;
    public string Text { get; } = text;
    public string Value => Text;
}

public class DatePromptConfig
{
    public string Title { get; set; }
    public DateTime? SelectedDate { get; set; }
    public iOSPickerStyle iOSPickerStyle { get; set; }
}

public class DatePromptResult(bool ok, DateTime selectedDate)
{
    public bool Ok { get; } = ok;
    public DateTime SelectedDate { get; } = selectedDate;
}

public class TimePromptConfig
{
    public string Title { get; set; }
    public TimeSpan? SelectedTime { get; set; }
    public iOSPickerStyle iOSPickerStyle { get; set; }
}

public class TimePromptResult(bool ok, TimeSpan selectedTime)
{
    public bool Ok { get; } = ok;
    public TimeSpan SelectedTime { get; } = selectedTime;
}

public class ActionSheetOption(string title, Action action = null)
{
    public string Text { get; } = title;
    public Action Action { get; } = action;
}

public class ActionSheetConfig
{
    public string Title { get; set; }
    public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    public ActionSheetOption Cancel { get; set; }
}

public class ToastConfig(string message)
{
    public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromSeconds(2.5);
    public string Message { get; set; } = message;
    public Color? BackgroundColor { get; set; }
    public Color? MessageTextColor { get; set; }
    public TimeSpan Duration { get; set; } = DefaultDuration;
}

public interface IProgressDialog : IDisposable
{
    void Show();
    void Hide();
}

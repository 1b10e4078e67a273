// Stand-in for the Acr.UserDialogs package (not served here): IUserDialogs with the overloads the
// apps and 007 call, and UserDialogs.Init/Instance.
namespace Acr.UserDialogs;

public interface IUserDialogs
{
    IDisposable Alert(string message, string title = null, string okText = null);
    IDisposable Alert(AlertConfig config);
    Task AlertAsync(string message, string title = null, string okText = null);
    Task AlertAsync(AlertConfig config);
    IDisposable ActionSheet(ActionSheetConfig config);
    IDisposable Confirm(ConfirmConfig config);
    Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
    Task<bool> ConfirmAsync(ConfirmConfig config);
    Task<DatePromptResult> DatePromptAsync(DatePromptConfig config);
    Task<TimePromptResult> TimePromptAsync(TimePromptConfig config);
    IDisposable Prompt(PromptConfig config);
    Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default);
    Task<PromptResult> PromptAsync(PromptConfig config);
    void ShowLoading(string title = null);
    void HideLoading();
    IProgressDialog Loading(string title = null, bool show = true);
    IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    IDisposable Toast(ToastConfig config);
}

public static class UserDialogs
{
    /// <summary>A <see cref="UserDialogsImpl"/>: the phone host reads and answers its open dialogs.</summary>
    public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

    /// <summary>
    /// On Android this hands the library the top activity to draw dialogs on. Here dialogs go to
    /// <see cref="UserDialogsImpl.Open"/> instead, so there is nothing to hand over.
    /// </summary>
    public static void Init(Func<object> topActivityFactory = null)
    {
    }
}

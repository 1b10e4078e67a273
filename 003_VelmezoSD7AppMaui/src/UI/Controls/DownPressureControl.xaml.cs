/*
 * A grid control that lets the user set a manual down pressure percentage, bound two-way through
 * ManualPercent. The user can step the value by 5 or type one into a prompt dialog. The increase
 * and decrease commands come from the RelayCommand methods, and every ManualPercent change
 * re-checks whether each command can run. Stepping down from zero sets -0.1, which is below the 0
 * to 100 range.
 */
using Acr.UserDialogs;

using CommunityToolkit.Mvvm.Input;

namespace Velmezo.SD7.App.Maui.UI.Controls;

public partial class DownPressureControl : Grid
{
    #region Dependency Properties

    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DownPressureControl), string.Empty);

    /// <summary>
    /// Duty Cycle Manual Percent
    /// </summary>
    public static readonly BindableProperty ManualPercentProperty = BindableProperty.Create(nameof(ManualPercent), typeof(decimal), typeof(DownPressureControl), 0.0M, BindingMode.TwoWay, propertyChanged: static (bindableObject, oldValue, newValue) =>
    {
        if (bindableObject is not DownPressureControl control)
        {
            return;
        }

        // Refreshes both command states on every value change, whether it comes from a binding or
        // from the commands, so increase turns off at 100 and decrease turns off once the value is
        // below zero.
        control.IncreaseDutyCycleCommand.NotifyCanExecuteChanged();
        control.DecreaseDutyCycleCommand.NotifyCanExecuteChanged();
    }
    );

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public decimal ManualPercent
    {
        get => (decimal)GetValue(ManualPercentProperty);
        set => SetValue(ManualPercentProperty, value);
    }
        
    public bool ManualControl
    {
        get => (bool)GetValue(ManualControlProperty);
        set => SetValue(ManualControlProperty, value);
    }

    public static readonly BindableProperty ManualControlProperty = BindableProperty.Create(nameof(ManualControl), typeof(bool), typeof(DownPressureControl), false, BindingMode.TwoWay);
    #endregion

    private IUserDialogs? _userDialogs;

    public DownPressureControl()
    {
        _userDialogs = Handler?.MauiContext?.Services?.GetService<IUserDialogs>();
        InitializeComponent();
    }

    private bool CanIncreaseDutyCycle()
    {
        return ManualPercent < 100.0M;
    }

    /// <summary>
    /// IncreaseDutyCycleCommand
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanIncreaseDutyCycle))]
    private void IncreaseDutyCycle()
    {
        // Example: 97 becomes 100, and -0.1 jumps straight to 0 rather than 4.9.
        ManualPercent = ManualPercent < 0 ? 0 : Math.Min(ManualPercent + 5, 100);
    }

    private bool CanDecreaseDutyCycle()
    {
        return ManualPercent >= 0.0M;
    }

    /// <summary>
    /// DecreaseDutyCycleCommand
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanDecreaseDutyCycle))]
    private void DecreaseDutyCycle()
    {
        // Example: 3 becomes 0, and a press at 0 sets -0.1, which disables this command until the
        // value rises again.
        ManualPercent = ManualPercent <= 0 ? -0.1M : Math.Max(ManualPercent - 5, 0);
    }

    [RelayCommand]
    private async Task ValuePressed()
    {
        // Resolved on every press from the attached handler's services; without one the press does
        // nothing.
        _userDialogs = Handler?.MauiContext?.Services?.GetService<IUserDialogs>();
        if (_userDialogs == null)
        {
            return;
        }

        // prompt for the new down pressure value
        var result = await _userDialogs.PromptAsync(new PromptConfig
        {
            Title = $"{ResourceStrings.EnterDownPressure} (0 - 100)",
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            IsCancellable = true,
            InputType = InputType.DecimalNumber,
            MaxLength = 4
        });

        // exit if user cancels
        if (!result.Ok)
        {
            return;
        }

        // validate the value is a decimal and between 0 and 100 and round to 1 decimal place
        if (decimal.TryParse(result.Text, out var newValue))
        {
            // Negative input becomes -0.1 so it fails the range check below; otherwise 42.36
            // rounds to 42.4 and is accepted.
            newValue = newValue < 0 ? -0.1M : Math.Round(newValue, 1);
            if (newValue >= 0.0M && newValue <= 100.0M)
            {
                ManualPercent = newValue;
                return;
            }
        }

        // Reached for unparsable text and for values outside 0 to 100, leaving ManualPercent
        // unchanged.
        await _userDialogs.AlertAsync(ResourceStrings.InvalidDownPressure, ResourceStrings.Alert, ResourceStrings.OK);
    }
}

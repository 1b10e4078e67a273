/*
 * Backs a settings page with two rows: a preset step size entered through a prompt, and an inverse
 * steering switch. Taps reach each row's OnAction through either the list selection or the Toggled
 * command. Changes from MainParameter are copied back into the rows, so the page follows values
 * that are set from any source. The _showingReadValue flag stops such copies from being handled as
 * a user toggle.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using Common.Tools;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.MainParameters;

namespace Velmezo.SD7.App.Maui.Features.General.Pages;

public partial class GeneralPageViewModel : NavigationAwareBaseViewModel
{
	private readonly Common.Logging.ILog _logger;
	private readonly IUserDialogs _userDialogs;
	/// <summary>
	/// Rows are kept in fields so the PropertyChanged handler can update them in place.
	/// </summary>
	private readonly GeneralSettingItem _presetStepSize;
	private readonly GeneralSettingItem _inverseSteering;
	// Set while a row shows a value read from the controller: the switch's Toggled event it causes is not a tap.
	private bool _showingReadValue;
	public List<GeneralSettingItem> Items {get;set;}
	public IMainParameter MainParameter { get; }
	public GeneralPageViewModel(IAppNavigator appNavigator, ILogProvider logProvider, IMainParameter mainParameter, IUserDialogs userDialogs) : base(appNavigator)
	{
		MainParameter = mainParameter;
		_userDialogs = userDialogs;
		_logger = logProvider.GetLogger<GeneralPageViewModel>();
		_presetStepSize = new GeneralSettingItem { Name = ResourceStrings.PresetStepSize,Value = MainParameter.PresetStepSizeValue ,OnAction = () => EnterPresetStepSize()};
		_inverseSteering = new GeneralSettingItem { Name = "Inverse Steering", Value = MainParameter.InverseSteeringValue, OnAction = () =>
			{
				MainParameter.InverseSteeringValue = !MainParameter.InverseSteeringValue;
				_logger.Info($"InverseSteeringValue Changed to: {MainParameter.InverseSteeringValue}");
				return;
			}};
		Items = [_presetStepSize, _inverseSteering];

		MainParameter.PropertyChanged += (sender, args) =>
		{
			switch (args.PropertyName)
			{
				case nameof(MainParameter.PresetStepSizeValue):
					_presetStepSize.Value = MainParameter.PresetStepSizeValue;
					break;
				case nameof(MainParameter.InverseSteeringValue):
					// Without this flag, setting the row would run OnAction and negate the value
					// just read. For example, a reported true would be written back as false.
					_showingReadValue = true;
					_inverseSteering.Value = MainParameter.InverseSteeringValue;
					_showingReadValue = false;
					break;
			}
		};
	
	}
	
	public GeneralSettingItem SelectedSetting
	{
		// Always null. After the setter raises PropertyChanged, a bound list reads null again, so
		// the same row can be tapped again.
		get => null;
		set
		{
			value?.OnAction?.Invoke();
			OnPropertyChanged();
		}
	}

	[RelayCommand]
	public void Toggled(GeneralSettingItem item)
	{
		// Toggled events raised by the handler's programmatic update are ignored.
		if (!_showingReadValue)
			item?.OnAction?.Invoke();
	}

	private async void EnterPresetStepSize()
	{
		var result = await _userDialogs.PromptAsync(new PromptConfig
		{
			Title = ResourceStrings.EnterPresetStepSize,
			OkText = ResourceStrings.Save,
			CancelText = ResourceStrings.Cancel,
			IsCancellable = true,
			InputType = InputType.DecimalNumber,
			MaxLength = 3
		});
		
		if (result.Ok)
		{
			// Parsing uses the current culture. An entry such as "abc" fails and shows the
			// invalid-value alert.
			if (decimal.TryParse(result.Text, out var value))
			{
				// Zero and negative entries, such as "-1" (three characters fit MaxLength), are
				// rejected rather than stored.
				if (value <= 0)
					_userDialogs.Alert(ResourceStrings.PresetShouldNotBeZero);
				else
					MainParameter.PresetStepSizeValue = value;
			}
			else
			{
				_userDialogs.Alert(ResourceStrings.InvalidPresetStepSize);
			}
		}
	}
}

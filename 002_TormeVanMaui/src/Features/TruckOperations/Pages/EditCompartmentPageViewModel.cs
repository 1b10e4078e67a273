/*
 * Edits one truck compartment's weight capacity and four weight alarms on a page that receives a
 * Truck as its navigation attributes. OnAttributesReceived copies the truck's kilogram values into
 * observable properties. Each Enter command prompts for a number in the user's weight or volume
 * unit, converts it to kilograms, checks it with Verify and, if accepted, stores a rounded value
 * in the matching property. Nothing reaches the Truck until Confirm writes the properties back,
 * stamps the modification time and navigates back with it, while Cancel leaves through Shell
 * navigation without writing. ClearWeight differs: once the user confirms, it zeroes the truck's
 * accumulated weight directly.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.Master;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects;
using Common.Logging;
using Common.Tools;



namespace TormeVan.Maui.Features.TruckOperations.Pages
{
    /// <summary>
    /// Class EditCompartmentPageViewModel.
    /// Implements the <see cref="BasePageViewModel" />
    /// </summary>
    /// <seealso cref="BasePageViewModel" />
    public partial class EditCompartmentPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// The compartment property
        /// </summary>
        [ObservableProperty]
        public partial Truck Compartment { get; set; }
        /// <summary>
        /// The compartment name property
        /// </summary>
        [ObservableProperty]
        private string _compartmentName;
        /// <summary>
        /// The weight capacity property
        /// </summary>
        [ObservableProperty]
        private double _weightCapacity;
        /// <summary>
        /// The weight alarm1 property
        /// </summary>
        [ObservableProperty]
        private double _weightAlarm1;
        /// <summary>
        /// The weight alarm2 property
        /// </summary>
        [ObservableProperty]
        private double _weightAlarm2;
        /// <summary>
        /// The weight alarm3 property
        /// </summary>
        [ObservableProperty]
        private double _weightAlarm3;
        /// <summary>
        /// The weight alarm4 property
        /// </summary>
        [ObservableProperty]
        private double _weightAlarm4;

        /// <summary>
        /// The accumulated volume bushels property
        /// </summary>
        [ObservableProperty]
        private double _accumulatedVolumeBushels;
        /// <summary>
        /// The accumulated weight kg property
        /// </summary>
        [ObservableProperty]
        private double _accumulatedWeightKg;

        /// <summary>
        /// The compartment alarm changed property
        /// </summary>
        [ObservableProperty]
        private bool _compartmentAlarmChanged;

        /// <summary>
        /// Supplies the unit names shown in prompt titles and the converter that turns entered
        /// weight or volume values into kilograms. Because of that conversion, the capacity and
        /// alarm properties hold kilograms whatever unit the user types in.
        /// </summary>
        [ObservableProperty]
        public partial IUnitSettings UnitSettings { get; set; }
        /// <summary>
        /// The dialogs
        /// </summary>
        private readonly IUserDialogs _dialogs;
        /// <summary>
        /// The active farm objects
        /// </summary>
        private readonly IActiveFarmObjects _activeFarmObjects;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILog _logger;

        /// <summary>
        /// Gets the master data manager.
        /// </summary>
        /// <value>The master data manager.</value>
        private IMasterDataManager MasterDataManager { get; }

        #region  ----Constructor, Destructor----

        /// <summary>
        /// Initializes a new instance of the <see cref="EditCompartmentPageViewModel" /> class.
        /// </summary>
        /// <param name="basePageService">The base page service.</param>
        /// <param name="dialogs">The dialogs.</param>
        /// <param name="activeFarmObjects">The active farm objects.</param>
        /// <param name="logProvider">The log provider.</param>
        /// <param name="masterDataManager">The master data manager.</param>
        /// <param name="unitSettings">The unit settings.</param>
        public EditCompartmentPageViewModel(BasePageService basePageService,
                                      IUserDialogs dialogs, IActiveFarmObjects activeFarmObjects, ILogProvider logProvider,
                                      IMasterDataManager masterDataManager, IUnitSettings unitSettings ) : base(basePageService)
        {
            _dialogs = dialogs;
            _activeFarmObjects = activeFarmObjects;
            // Assigned through the generated property rather than a backing field, so bindings to
            // UnitSettings are notified. Each prompt reads WeightUnit or VolumeUnit at the moment
            // it opens.
            UnitSettings = unitSettings;
            
            MasterDataManager = masterDataManager;

            // The logger is typed to this view model, so the identity-hash entry and the confirm
            // message are attributed to this class.
            _logger = logProvider.GetLogger<EditCompartmentPageViewModel>();
        }

        #endregion

        /// <summary>
        /// Called when [attributes received].
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>An asynchronous result.</returns>
        protected override Task OnAttributesReceived(object attributes)
        {
            // Any attribute that is not a Truck is only handed to the base, and the editable
            // properties keep their previous values.
            if (attributes is Truck compartment)
            {
                // RuntimeHelpers.GetHashCode returns the identity-based hash even if Truck
                // overrides GetHashCode. Comparing these entries therefore shows whether
                // successive visits received the same Truck instance.
                _logger.Info("RuntimeHelpers.GetHashCode OnAttributesReceived: " + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(compartment)); 
                // The received object itself is kept, so Confirm later writes into the same
                // instance the caller passed in.
                Compartment = compartment;
                // Only capacity and the four alarms are loaded. CompartmentName, the accumulated
                // amounts and CompartmentAlarmChanged keep whatever values this view model
                // instance already had.
                WeightCapacity = compartment.WeightCapacityKg;
                WeightAlarm1 = compartment.WeightAlarm1Kg;
                WeightAlarm2 = compartment.WeightAlarm2Kg;
                WeightAlarm3 = compartment.WeightAlarm3Kg;
                WeightAlarm4 = compartment.WeightAlarm4Kg;               
            }
            // The base call runs after the properties are filled, so whatever it does with the
            // attributes sees this page already loaded.
            return base.OnAttributesReceived(attributes);
        }

        #region  ----Commands----
        /// <summary>
        /// Confirms this instance.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task Confirm()
        {
            // Writing back happens only here, so prompts that changed WeightCapacity or an alarm
            // leave the Truck untouched until the user confirms.
            Compartment.WeightCapacityKg = WeightCapacity;
            Compartment.WeightAlarm1Kg = WeightAlarm1;
            Compartment.WeightAlarm2Kg = WeightAlarm2;
            Compartment.WeightAlarm3Kg = WeightAlarm3;
            Compartment.WeightAlarm4Kg = WeightAlarm4;
            // Copied as it stands, so it is true if any weight alarm prompt parsed a number during
            // this visit, including an entry that Verify then rejected. The volume alarm prompts
            // do not set it.
            Compartment.CompartmentAlarmChanged = CompartmentAlarmChanged;
            // The modification time is recorded in UTC, so it does not depend on the device's time
            // zone.
            Compartment.LastModifiedDate = DateTime.UtcNow;

            // Get the compartment after the object is set
            var compartment = MasterDataManager.FarmInfo.Trucks.FirstOrDefault(t => t.Id == Compartment.Id);

            // The lookup by Id in the master data's truck list only gates the log message. The
            // truck found is not used otherwise, and nothing is logged when no truck with that Id
            // is present.
            if (compartment != null)
            {
                _logger.Info("Compartment confirmed:" + Compartment.Name);

            }

            // These notifications make bound views refresh before the page is left. Confirm does
            // not change these values; it only copies them into the Truck.
            OnPropertyChanged(nameof(Compartment));
            OnPropertyChanged(nameof(WeightCapacity));
            OnPropertyChanged(nameof(WeightAlarm1));
            OnPropertyChanged(nameof(WeightAlarm2));
            OnPropertyChanged(nameof(WeightAlarm3));
            OnPropertyChanged(nameof(WeightAlarm4));


            // Navigation runs only after the Truck is updated and the notifications are raised, so
            // whatever receives the Truck sees the new values.
            await NavigateBackAsync(Compartment, false);

        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task Cancel()
        {
            // The flag is reset so a later Confirm on this view model does not carry over alarm
            // edits made before this cancel. The pending capacity and alarm properties are not
            // reset; the next OnAttributesReceived overwrites them only when a Truck is received.
            CompartmentAlarmChanged = false;
            // ".." pops one level in Shell navigation. Unlike Confirm, no Truck is passed back and
            // nothing is written to it.
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Enters the Compartment weight capacity.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterCompartmentWeightCapacity()
        {
            // Starts at 0, so an entry that does not parse as a double is passed to Verify as 0
            // kilograms.
            double kgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Compartment Weight Capacity ( {UnitSettings.WeightUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            // result.Ok is false when the user presses Cancel, and then nothing changes and no
            // alert is shown.
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                // The entered number is in UnitSettings.WeightUnit and is converted before
                // checking, so Verify and the stored property both work in kilograms.
                if (double.TryParse(result.Text, out double number))
                    kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(number, UnitSettings.WeightUnit);

                // Math.Round uses round-half-to-even by default, so a converted 1234.5 kg is
                // stored as 1234 and 1235.5 kg as 1236. The uint cast makes the stored value a
                // whole number of kilograms.
                if (Verify.TruckWeightCapacity(kgValue))
                    WeightCapacity = (uint)Math.Round(kgValue);
                else
                {
                    // A rejected value leaves WeightCapacity unchanged and only shows the alert.
                    await _dialogs.AlertAsync("Invalid Compartment Weight Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the weight alarm1.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterWeightAlarm1()
        {
            // As in the capacity prompt, an entry that does not parse is checked as 0 kg.
            double kgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Weight Alarm 1 ( {UnitSettings.WeightUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                {
                    kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(number, UnitSettings.WeightUnit);
                    // The flag is raised as soon as the text parses, before Verify runs, so it
                    // stays true even if the value is then rejected. The second assignment after a
                    // successful check sets the same value again.
                    CompartmentAlarmChanged = true;

                }

                if (Verify.TruckWeightAlarm(kgValue))
                {
                    // Stored rounded to whole kilograms; for example, 501.4 kg becomes 501.
                    WeightAlarm1 = (uint)Math.Round(kgValue);
                    CompartmentAlarmChanged = true;
                }

                else
                {
                    // A rejected value leaves WeightAlarm1 unchanged, but CompartmentAlarmChanged
                    // may already be true from the parse step.
                    await _dialogs.AlertAsync("Invalid Compartment Weight Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the truck volume alarm1.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterTruckVolumeAlarm1()
        {
            // Asks in UnitSettings.VolumeUnit but fills WeightAlarm1, so the weight and volume
            // commands for alarm 1 write the same property and the later entry wins.
            double KgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Volume Alarm 1 ( {UnitSettings.VolumeUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                // The volume is turned into kilograms using the active crop's density. The same
                // entered volume therefore gives a different alarm weight when the active crop
                // changes.
                if (double.TryParse(result.Text, out double number))
                    KgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(number, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);

                // Unlike EnterWeightAlarm1, this command does not set CompartmentAlarmChanged.
                // Confirm writes an alarm entered by volume to the Truck but leaves the flag as it
                // was.
                if (Verify.TruckWeightAlarm(KgValue))
                    WeightAlarm1 = (uint)Math.Round(KgValue);
                else
                {
                    await _dialogs.AlertAsync("Invalid Truck Volume Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the weight alarm2.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterWeightAlarm2()
        {
            // Same flow as EnterWeightAlarm1, targeting WeightAlarm2: parse, convert to kilograms,
            // raise the change flag, verify, round.
            double kgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Weight Alarm 2 ( {UnitSettings.WeightUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                {
                    kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(number, UnitSettings.WeightUnit);
                    // Raised before verification, as for alarm 1, so a parsed but rejected entry
                    // still marks the alarms as changed.
                    CompartmentAlarmChanged = true;
                }

                if (Verify.TruckWeightAlarm(kgValue))
                {
                    WeightAlarm2 = (uint)Math.Round(kgValue);
                    CompartmentAlarmChanged = true;
                }
                else
                {
                    await _dialogs.AlertAsync("Invalid Compartment Weight Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the truck volume alarm2.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterTruckVolumeAlarm2()
        {
            // Same density-based conversion as the alarm 1 volume prompt, writing WeightAlarm2 and
            // leaving the change flag untouched.
            double KgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Volume Alarm 2 ( {UnitSettings.VolumeUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                    KgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(number, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);

                // Checked with the same Verify rule as weight entries, since the value is already
                // in kilograms at this point.
                if (Verify.TruckWeightAlarm(KgValue))
                    WeightAlarm2 = (uint)Math.Round(KgValue);
                else
                {
                    await _dialogs.AlertAsync("Invalid Truck Volume Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the weight alarm3.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterWeightAlarm3()
        {
            // Same flow as the other weight alarm prompts, targeting WeightAlarm3.
            double kgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Weight Alarm 3 ( {UnitSettings.WeightUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                {
                    kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(number, UnitSettings.WeightUnit);
                    CompartmentAlarmChanged = true;
                }

                if (Verify.TruckWeightAlarm(kgValue))
                {
                    // Rounded to whole kilograms before storing, matching the other alarms.
                    WeightAlarm3 = (uint)Math.Round(kgValue);
                    CompartmentAlarmChanged = true;
                }

                else
                {
                    await _dialogs.AlertAsync("Invalid Compartment Weight Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the truck volume alarm3.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterTruckVolumeAlarm3()
        {
            // Volume entry for alarm 3, converted with the active crop's density. It shares
            // WeightAlarm3 with the weight prompt.
            double KgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Volume Alarm 3 ( {UnitSettings.VolumeUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                    KgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(number, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);

                if (Verify.TruckWeightAlarm(KgValue))
                    WeightAlarm3 = (uint)Math.Round(KgValue);
                else
                {
                    await _dialogs.AlertAsync("Invalid Truck Volume Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the weight alarm4.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterWeightAlarm4()
        {
            // Same flow as the other weight alarm prompts, targeting WeightAlarm4.
            double kgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Weight Alarm 4 ( {UnitSettings.WeightUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                {
                    kgValue = UnitSettings.WeightConverter.ConvertWeightValueToKg(number, UnitSettings.WeightUnit);
                    CompartmentAlarmChanged = true;
                }

                if (Verify.TruckWeightAlarm(kgValue))
                {
                    // A converted 2000.5 kg is stored as 2000 because of round-half-to-even, while
                    // 2001.5 kg becomes 2002.
                    WeightAlarm4 = (uint)Math.Round(kgValue);
                    CompartmentAlarmChanged = true;
                }
                else
                {
                    await _dialogs.AlertAsync("Invalid Compartment Weight Capacity");
                }
            }
        }

        /// <summary>
        /// Enters the truck volume alarm4.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task EnterTruckVolumeAlarm4()
        {
            // Volume entry for alarm 4. An unparsable entry is checked as 0 kg, and this prompt
            // does not set the change flag.
            double KgValue = 0;
            var config = new PromptConfig()
            {
                Title = $"Enter Truck Volume Alarm 4 ( {UnitSettings.VolumeUnit} )",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.Decimal
            };
            var result = await _dialogs.PromptAsync(config);
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out double number))
                    KgValue = UnitSettings.WeightConverter.ConvertVolumeValueToKg(number, _activeFarmObjects.ActiveCrop.Density, UnitSettings.VolumeUnit);

                if (Verify.TruckWeightAlarm(KgValue))
                    WeightAlarm4 = (uint)Math.Round(KgValue);
                else
                {
                    await _dialogs.AlertAsync("Invalid Truck Volume Capacity");
                }
            }
        }

        /// <summary>
        /// Clears the weight.
        /// </summary>
        /// <returns>An asynchronous result.</returns>
        [RelayCommand]
        private async Task ClearWeight()
        {
            // Returns before any dialog when nothing is accumulated, so the user is not asked to
            // clear a zero amount.
            if (Compartment.AccumulatedWeightKg == 0)
                return;
            // ConfirmAsync takes the message, title, OK text and cancel text, and returns true
            // only when the OK choice is picked.
            var confirmed = await _dialogs.ConfirmAsync("Are you sure you want to clear the accumulated amounts?", "Clear Truck", "Clear Truck", "Cancel");
            // The accumulated weight is cleared on the Truck itself at once, so Cancel does not
            // undo it and Confirm is not needed. The AccumulatedWeightKg property on this view
            // model is not changed here.
            if (confirmed)
                Compartment.AccumulatedWeightKg = 0;
        }
        #endregion
    }
}

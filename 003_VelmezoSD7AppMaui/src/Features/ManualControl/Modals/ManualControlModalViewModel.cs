/*
 * A modal view model for manually driving one part, chosen by the kind given at construction. The
 * Show flags come from kind and targetPosition and decide which control group and confirm button
 * appear. The pressed, latch, pressure and auto-control values are two-way bindable properties
 * that the view writes back. Confirm asks a yes/no question and, on yes, stores targetPosition in
 * ManualConfirm and closes the modal. Close only closes it.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.Enums;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui.Features.ManualControl.Modals
{
    public partial class ManualControlModalViewModel : BindableObject
    {
        /// <summary>
        /// Set once in the constructor. kind selects the visible controls and the confirmation
        /// message, and targetPosition is the value Confirm writes to ManualConfirm.
        /// </summary>
        IUserDialogs userDialogs;
        private ManualControlKind kind;
        private ManualConfirmPosition targetPosition;

        string _title;

        /// <summary>
        /// The four direction flags are two-way and default to false, so a bound view can push its
        /// pressed state back into this model.
        /// </summary>
        public static readonly BindableProperty LeftButtonPressedProperty =
            BindableProperty.Create(nameof(LeftButtonPressed), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        public static readonly BindableProperty RightButtonPressedProperty =
            BindableProperty.Create(nameof(RightButtonPressed), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        public static readonly BindableProperty TopButtonPressedProperty =
            BindableProperty.Create(nameof(TopButtonPressed), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        public static readonly BindableProperty BottomButtonPressedProperty =
            BindableProperty.Create(nameof(BottomButtonPressed), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        public static readonly BindableProperty LatchOpenProperty =
            BindableProperty.Create(nameof(LatchOpen), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        /// <summary>
        /// Starts at 0 until the view or a caller sets a value.
        /// </summary>
        public static readonly BindableProperty DownPressureManualProperty =
            BindableProperty.Create(nameof(DownPressureManual), typeof(decimal), typeof(ManualControlModalViewModel), 0M, BindingMode.TwoWay);

        public static readonly BindableProperty DisableAutoControlProperty =
            BindableProperty.Create(nameof(DisableAutoControl), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ManualControlModalViewModel), false, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to 100. OneWay bindings only carry this value from the model to the view.
        /// </summary>
        public static BindableProperty ManualSpeedProperty = BindableProperty.Create(nameof(ManualSpeed), typeof(decimal), typeof(ManualControlModalViewModel), 100M, BindingMode.OneWay);

        /// <summary>
        /// Starts at None. Within this class it changes only in Confirm after a yes, so None after
        /// closing means no position was confirmed here.
        /// </summary>
        public static readonly BindableProperty ManualConfirmProperty =
            BindableProperty.Create(nameof(ManualConfirm), typeof(ManualConfirmPosition), typeof(ManualControlModalViewModel), ManualConfirmPosition.None, BindingMode.TwoWay);

        /// <summary>
        /// Leaving targetPosition at None hides the confirm button.
        /// </summary>
        public ManualControlModalViewModel(
            IUserDialogs userDialogs,
            ManualControlKind kind,
            ManualConfirmPosition targetPosition = ManualConfirmPosition.None)
        {
            this.userDialogs = userDialogs;
            this.kind = kind;
            this.targetPosition = targetPosition;
        }

        /// <summary>
        /// Because kind holds a single value, at most one of these four control groups shows. For
        /// example, Pitch or Tine shows only the top/bottom pair.
        /// </summary>
        public bool ShowLeftRight => kind == ManualControlKind.RightWheel || kind == ManualControlKind.LeftWheel;

        public bool ShowTopBottom => kind == ManualControlKind.Pitch || kind == ManualControlKind.Tine;

        public bool ShowLatch => kind == ManualControlKind.Latch;

        public bool ShowDownPressure => kind == ManualControlKind.DownPressure;

        public bool ShowConfirmButton => targetPosition != ManualConfirmPosition.None;

        /// <summary>
        /// Uses the lower-cased enum member name, so the button text follows the enum's naming.
        /// These getters raise no change notice, which works because kind and targetPosition never
        /// change after construction.
        /// </summary>
        public string ConfirmButtonText => $"Confirm {targetPosition.ToString().ToLowerInvariant()} position";

        public bool LeftButtonPressed
        {
            get => (bool)GetValue(LeftButtonPressedProperty);
            set => SetValue(LeftButtonPressedProperty, value);
        }

        public bool RightButtonPressed
        {
            get => (bool)GetValue(RightButtonPressedProperty);
            set => SetValue(RightButtonPressedProperty, value);
        }

        public bool TopButtonPressed
        {
            get => (bool)GetValue(TopButtonPressedProperty);
            set => SetValue(TopButtonPressedProperty, value);
        }

        public bool BottomButtonPressed
        {
            get => (bool)GetValue(BottomButtonPressedProperty);
            set => SetValue(BottomButtonPressedProperty, value);
        }

        public bool LatchOpen
        {
            get => (bool)GetValue(LatchOpenProperty);
            set => SetValue(LatchOpenProperty, value);
        }

        public decimal DownPressureManual
        {
            get => (decimal)GetValue(DownPressureManualProperty);
            set => SetValue(DownPressureManualProperty, value);
        }

        public bool DisableAutoControl
        {
            get => (bool)GetValue(DisableAutoControlProperty);
            set => SetValue(DisableAutoControlProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public decimal ManualSpeed
        {
            get => (decimal)GetValue(ManualSpeedProperty);
            set => SetValue(ManualSpeedProperty, value);
        }

        public ManualConfirmPosition ManualConfirm
        {
            get => (ManualConfirmPosition)GetValue(ManualConfirmProperty);
            set => SetValue(ManualConfirmProperty, value);
        }

        /// <summary>
        /// A plain field rather than a bindable property. It raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Closes the modal without animation and leaves ManualConfirm untouched.
        /// </summary>
        [RelayCommand]
        Task Close() => Shell.Current.Navigation.PopModalAsync(false);

        [RelayCommand]
        async Task Confirm()
        {
            // Each resource message is a format string whose {0} is filled with the lower-cased
            // target name. Kinds without their own resource fall back to an interpolated string
            // where the doubled braces leave a literal {0}. So Tine becomes "Tine == {0}?" before
            // formatting, and the target name then replaces the {0}.
            var confirmed = await userDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = ResourceStrings.ConfirmPosition,
                Message = string.Format(kind switch
                {
                    ManualControlKind.LeftWheel => ResourceStrings.ConfirmLeftWheelPosition,
                    ManualControlKind.RightWheel => ResourceStrings.ConfirmRightWheelPosition,
                    ManualControlKind.Pitch => ResourceStrings.ConfirmPitchPosition,
                    _ => $"{kind} == {{0}}?"
                }, targetPosition.ToString().ToLowerInvariant()),
                OkText = ResourceStrings.Yes,
                CancelText = ResourceStrings.No
            });
            // On No, the method returns and the modal stays open, so the user can keep adjusting.
            if (!confirmed)
                return;

            // ManualConfirm is stored before the modal is popped, so the confirmed value is
            // already in place once the modal is gone.
            this.ManualConfirm = targetPosition;
            await Shell.Current.Navigation.PopModalAsync(false);
        }
    }
}

/*
 * A Grid-based MAUI control with a title label and two buttons (top and bottom), each mirrored by
 * a two-way bindable bool. The down command sets that bool to true and the up command sets it to
 * false and returns the button to its Normal visual state. Setting Title copies the text into the
 * label. The control also holds a manual-control command and flag, plus a decimal speed.
 * EnableFastMovement presents the speed as a bool, and bindings are notified of it whenever the
 * speed changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Velmezo.SD7.App.Maui.UI.Controls
{
    public partial class ButtonPairControl : Grid
    {
        /// <summary>
        /// The change callback below copies each new Title into TitleLabel.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: nameof(Title),
            returnType: typeof(string),
            declaringType: typeof(ButtonPairControl),
            defaultValue: string.Empty,
            propertyChanged: TitlePropertyChanged);

        /// <summary>
        /// Backing fields for the four lazily built commands. Each command is created on the first
        /// read of its property, and that same instance is returned afterwards.
        /// </summary>
        private ICommand _topUpCommand;
        private ICommand _topDownCommand;
        private ICommand _bottomUpCommand;
        private ICommand _bottomDownCommand;

        public ButtonPairControl()
        {
            // InitializeComponent creates the markup-defined elements, including TitleLabel,
            // TopButton and BottomButton, which the callbacks and commands below use.
            InitializeComponent();
        }
        /// <summary>
        /// Defaults to TwoWay, so a bound source receives the pressed state that the top commands
        /// write.
        /// </summary>
        public static BindableProperty TopButtonParameterProperty = BindableProperty.Create(
            propertyName: nameof(TopButtonParameter),
            returnType: typeof(bool),
            declaringType: typeof(ButtonPairControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast yields null for any other bindable type, and the change is then ignored.
            var control = bindable as ButtonPairControl;
            if (control != null)
            {
                control.TitleLabel.Text = (string)newValue;
            }
        }

        public bool TopButtonParameter
        {
            get => (bool)GetValue(TopButtonParameterProperty);
            set => SetValue(TopButtonParameterProperty, value);
        }

        public ICommand TopUpCommand => _topUpCommand ?? (_topUpCommand = new Command(() =>
        {
            // Clears the flag that TopDownCommand set to true.
            TopButtonParameter = false;
            // Manually set the visual state of the button to normal in the nominal case
            VisualStateManager.GoToState(TopButton, "Normal");
        }));

        public ICommand TopDownCommand => _topDownCommand ?? (_topDownCommand = new Command(() =>
        {
            // Only sets the flag; it stays true until TopUpCommand runs.
            TopButtonParameter = true;
        }));

        public ICommand BottomUpCommand => _bottomUpCommand ?? (_bottomUpCommand = new Command(() =>
        {
            BottomButtonParameter = false;
            // Manually set the visual state of the button to normal in the nominal case
            VisualStateManager.GoToState(BottomButton, "Normal");
        }));

        public ICommand BottomDownCommand => _bottomDownCommand ?? (_bottomDownCommand = new Command(() =>
        {
            BottomButtonParameter = true;
        }));

        /// <summary>
        /// A two-way pressed flag like the top one, written by BottomDownCommand and
        /// BottomUpCommand.
        /// </summary>
        public static BindableProperty BottomButtonParameterProperty = BindableProperty.Create(
            propertyName: nameof(BottomButtonParameter),
            returnType: typeof(bool),
            declaringType: typeof(ButtonPairControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public bool BottomButtonParameter
        {
            get => (bool)GetValue(BottomButtonParameterProperty);
            set => SetValue(BottomButtonParameterProperty, value);
        }

        /// <summary>
        /// No binding mode is given, so the default mode and a null default apply; this class never
        /// executes the command itself.
        /// </summary>
        public static readonly BindableProperty ManualControlCommandProperty = BindableProperty.Create(
            propertyName: nameof(ManualControlCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(ButtonPairControl),
            defaultValue: null);

        public static BindableProperty ManualControlParameterProperty = BindableProperty.Create(
            propertyName: nameof(ManualControlParameter),
            returnType: typeof(bool),
            declaringType: typeof(ButtonPairControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Each speed change raises PropertyChanged for EnableFastMovement. That property has no
        /// bindable property of its own, so bindings to it would otherwise keep a stale value.
        /// </summary>
        public static BindableProperty ManualSpeedParameterProperty = BindableProperty.Create(
            propertyName: nameof(ManualSpeedParameter),
            returnType: typeof(decimal),
            declaringType: typeof(ButtonPairControl),
            defaultValue: 100m,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                if (bindableObject is ButtonPairControl control)
                {
                    control.OnPropertyChanged(nameof(EnableFastMovement));
                }
            });

        public bool ManualControlParameter
        {
            get => (bool)GetValue(ManualControlParameterProperty);
            set => SetValue(ManualControlParameterProperty, value);
        }

        public decimal ManualSpeedParameter
        {
            get => (decimal)GetValue(ManualSpeedParameterProperty);
            set => SetValue(ManualSpeedParameterProperty, value);
        }

        public bool EnableFastMovement
        {
            // The threshold is strictly above 50: a speed of 50 reads false, and 50.5 reads true.
            get => ManualSpeedParameter > 50;
            // True stores 100 and false stores 0. The write goes through ManualSpeedParameter, so
            // when the value actually changes, its callback notifies bindings of
            // EnableFastMovement.
            set => ManualSpeedParameter = (decimal)(value ? 100m : 0m);
        }

        public ICommand ManualControlCommand
        {
            get => (ICommand)GetValue(ManualControlCommandProperty);
            set => SetValue(ManualControlCommandProperty, value);
        }
    }
}

/*
 * A Grid control that exposes a caption, a two-way desired angle and a one-way absolute angle as
 * bindable properties. Its command takes a parameter, parses the parameter's text as a decimal and
 * stores it in DesiredAngle, and the two-way binding carries that value back to the bound source.
 */
using System;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui.UI.Controls
{
    public partial class SetAngleControl : Grid
    {
        #region Fields

        private Command? _setCommand;

        #endregion

        #region Constructor

        public SetAngleControl()
        {
            InitializeComponent();
        }

        #endregion

        #region	Declarations
        public static readonly BindableProperty LabelProperty = BindableProperty.Create("Label", typeof(string), typeof(SetAngleControl), string.Empty);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// The default mode is TwoWay, so a value set by SetPressed reaches the bound source and
        /// not only this control.
        /// </summary>
        public static BindableProperty DesiredAngleProperty = BindableProperty.Create("DesiredAngle", typeof(decimal), typeof(SetAngleControl), 0.0M, BindingMode.TwoWay);

        public decimal DesiredAngle
        {
            get => (decimal)GetValue(DesiredAngleProperty);
            set => SetValue(DesiredAngleProperty, value);
        }

        /// <summary>
        /// Defaults to 0.1 until a source is bound, unlike DesiredAngle's 0.0.
        /// </summary>
        public static BindableProperty AbsoluteAngleProperty = BindableProperty.Create("AbsoluteAngle", typeof(decimal), typeof(SetAngleControl), 0.1M, BindingMode.OneWay);

        public decimal AbsoluteAngle
        {
            get => (decimal)GetValue(AbsoluteAngleProperty);
            set => SetValue(AbsoluteAngleProperty, value);
        }

        /// <summary>
        /// Created on first access and then reused, so every binding gets the same instance.
        /// </summary>
        public Command SetCommand => _setCommand ??= new Command(SetPressed);

        #endregion
        
        #region Methods
        
        private void SetPressed(object o)
        {
            // Any parameter type works if its text parses, for example 12.5 or "12.5"; the current
            // culture's number format applies.
            if (decimal.TryParse(o.ToString(), out var angle))
            {
                DesiredAngle = angle;
            }
            else
            {
                // When the text doesn't parse, DesiredAngle stays unchanged and the exception
                // propagates to the command's caller.
                throw new InvalidCastException("Parameter is not expected type (decimal).");
            }
        }

        #endregion
    }
}

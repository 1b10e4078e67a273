/*
 * A reusable MAUI view that exposes a label text, two colours, three commands and two angle values
 * as bindable properties so a parent page can bind them to its own state. When the label text or
 * the background colour changes, a callback writes the new value straight onto a named child
 * element that the XAML part declares. The other properties are only kept in the bindable property
 * store. Every property defaults to two-way binding, so a value set on the control also flows back
 * to a bound source.
 */
namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls {
    using TormeVan.Common;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using System;
    using System.Windows.Input;
    
    
    public partial class SetMaxAngleControl : Microsoft.Maui.Controls.ContentView {
        
        /// <summary>
        /// The label change callback copies each new string onto JsButtonLabel.Text. MAUI runs this
        /// callback only when the value changes, not for the default, so the empty default is never
        /// written to the child; until the property is set, the label shows whatever the XAML gives
        /// it.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty JSLabelProperty = Microsoft.Maui.Controls.BindableProperty.Create("JSLabel", typeof(string), typeof(SetMaxAngleControl), defaultValue: ((string)(String.Empty)), defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, propertyChanged: JSLabelPropertyChanged, defaultValueCreator: null, validateValue: null);
        
        /// <summary>
        /// Same pattern as the label: each change is copied onto JSButton.BackgroundColor, and the
        /// default colour is not pushed to the button.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty JSColorProperty = Microsoft.Maui.Controls.BindableProperty.Create("JSColor", typeof(Color), typeof(SetMaxAngleControl), defaultValue: ((Color)(MauiEColors.LighterGray)), defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, propertyChanged: JSColorPropertyChanged, defaultValueCreator: null, validateValue: null);
        
        /// <summary>
        /// No change callback is registered here, so setting this colour runs no code in this
        /// class; it takes effect only through whatever reads the property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty JSLabelColorProperty = Microsoft.Maui.Controls.BindableProperty.Create("JSLabelColor", typeof(Color), typeof(SetMaxAngleControl), defaultValue: ((Color)(MauiEColors.LightGray)), defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, propertyChanged: null, defaultValueCreator: null, validateValue: null);
        
        /// <summary>
        /// Like the other two command properties, this one only stores an ICommand and is null
        /// until something is assigned or bound.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty JSDownCommandProperty = Microsoft.Maui.Controls.BindableProperty.Create(
                "JSDownCommand", typeof(global::System.Windows.Input.ICommand), typeof(SetMaxAngleControl), null, defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);
        
        public static readonly Microsoft.Maui.Controls.BindableProperty JSUpCommandProperty = Microsoft.Maui.Controls.BindableProperty.Create(
                "JSUpCommand", typeof(global::System.Windows.Input.ICommand), typeof(SetMaxAngleControl), null, defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);
        
        /// <summary>
        /// The angle properties are plain stored doubles with no callbacks, validation or coercion,
        /// so any value, including a negative one or NaN, is accepted as given.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DesiredMaxAngleProperty = Microsoft.Maui.Controls.BindableProperty.Create(
                "DesiredMaxAngle", typeof(double), typeof(SetMaxAngleControl), null, defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);
        
        public static readonly Microsoft.Maui.Controls.BindableProperty SetMaxCommandProperty = Microsoft.Maui.Controls.BindableProperty.Create(
                "SetMaxCommand", typeof(global::System.Windows.Input.ICommand), typeof(SetMaxAngleControl), null, defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);
        
        public static readonly Microsoft.Maui.Controls.BindableProperty AbsoluteAngleProperty = Microsoft.Maui.Controls.BindableProperty.Create(
                "AbsoluteAngle", typeof(double), typeof(SetMaxAngleControl), null, defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);
        
        /// <summary>
        /// InitializeComponent builds the XAML children, including JsButtonLabel and JSButton. It
        /// has to run before either change callback fires, because both callbacks dereference those
        /// children.
        /// </summary>
        public SetMaxAngleControl() {
            this.InitializeComponent();
        }
        
        public string JSLabel {
            get {
                return ((string)(this.GetValue(JSLabelProperty)));
            }
            set {
                this.SetValue(JSLabelProperty, value);
            }
        }
        
        /// <summary>
        /// The bindable is cast with 'as' and used at once. This works because the property is
        /// declared on this type and is normally set on an instance of it. The new value is cast to
        /// string, so a null value is written through as null text.
        /// </summary>
        private static void JSLabelPropertyChanged(Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue) {
            (bindable as SetMaxAngleControl).JsButtonLabel.Text = (string)newValue;
        }
        
        public Microsoft.Maui.Graphics.Color JSColor {
            get {
                return ((Microsoft.Maui.Graphics.Color)(this.GetValue(JSColorProperty)));
            }
            set {
                this.SetValue(JSColorProperty, value);
            }
        }
        
        /// <summary>
        /// The new value is cast to Color and assigned directly, so each change replaces the
        /// button's background immediately.
        /// </summary>
        private static void JSColorPropertyChanged(Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue) {
            (bindable as SetMaxAngleControl).JSButton.BackgroundColor = (Color)newValue;
        }
        
        public Microsoft.Maui.Graphics.Color JSLabelColor {
            get {
                return ((Microsoft.Maui.Graphics.Color)(this.GetValue(JSLabelColorProperty)));
            }
            set {
                this.SetValue(JSLabelColorProperty, value);
            }
        }
        
        public global::System.Windows.Input.ICommand JSDownCommand {
            get {
                return ((global::System.Windows.Input.ICommand)(this.GetValue(JSDownCommandProperty)));
            }
            set {
                this.SetValue(JSDownCommandProperty, value);
            }
        }
        
        public global::System.Windows.Input.ICommand JSUpCommand {
            get {
                return ((global::System.Windows.Input.ICommand)(this.GetValue(JSUpCommandProperty)));
            }
            set {
                this.SetValue(JSUpCommandProperty, value);
            }
        }
        
        /// <summary>
        /// The getter unboxes the stored object to double.
        /// </summary>
        public double DesiredMaxAngle {
            get {
                return ((double)(this.GetValue(DesiredMaxAngleProperty)));
            }
            set {
                this.SetValue(DesiredMaxAngleProperty, value);
            }
        }
        
        public global::System.Windows.Input.ICommand SetMaxCommand {
            get {
                return ((global::System.Windows.Input.ICommand)(this.GetValue(SetMaxCommandProperty)));
            }
            set {
                this.SetValue(SetMaxCommandProperty, value);
            }
        }
        
        /// <summary>
        /// AbsoluteAngle has the same storage and unboxing as DesiredMaxAngle. Nothing in this
        /// class links the two values or compares them.
        /// </summary>
        public double AbsoluteAngle {
            get {
                return ((double)(this.GetValue(AbsoluteAngleProperty)));
            }
            set {
                this.SetValue(AbsoluteAngleProperty, value);
            }
        }
    }
}

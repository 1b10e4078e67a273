/*
 * A content view that takes a command, a background colour and a caption from outside through
 * three bindable properties. Each wrapper property reads and writes the value held in its
 * BindableProperty, so bindings, styles and direct assignment all share one store.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using System.Windows.Input;

namespace TormeVan.Maui.UI.Controls.Shared
{
    public partial class FACaretDownButton : ContentView
    {
        public FACaretDownButton()
        {
            // Builds the elements declared in the XAML half of this partial class; without it the
            // view has no content.
            InitializeComponent();
        }

        public ICommand? ButtonCommand
        {
            get => (ICommand?)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        /// <summary>
        /// OneWay means a bound source pushes its command into the control, but values set here
        /// never flow back. The default is null, so without a binding there is no command.
        /// </summary>
        public static readonly BindableProperty ButtonCommandProperty =
            BindableProperty.Create("ButtonCommand", typeof(ICommand), typeof(FACaretDownButton), default(ICommand), BindingMode.OneWay, null, null, null, null);


        public Color? BackgroundColorValue
        {
            get => (Color?)GetValue(BackgroundColorValueProperty);
            set => SetValue(BackgroundColorValueProperty, value);
        }

        /// <summary>
        /// Color is a reference type in MAUI, so default(Color) is null until a value is bound or
        /// set.
        /// </summary>
        public static readonly BindableProperty BackgroundColorValueProperty =
            BindableProperty.Create("BackgroundColorValue", typeof(Color), typeof(FACaretDownButton), default(Color), BindingMode.OneWay, null, null, null, null);


        public string? ButtonText
        {
            get => (string?)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// Defaults to null, so the caption stays empty until text is bound or assigned.
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create("ButtonText", typeof(string), typeof(FACaretDownButton), default(string), BindingMode.OneWay, null, null, null, null);
    }
}

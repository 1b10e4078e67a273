using CommunityToolkit.Mvvm.ComponentModel;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// One row of the general settings list: its name, its current value (a number or a flag) and
    /// what tapping or toggling the row does.
    /// </summary>
    public partial class GeneralSettingItem : ObservableObject
    {
        [ObservableProperty] private string _name;

        [ObservableProperty] private object _value;

        public Action OnAction { get; set; }
    }
}

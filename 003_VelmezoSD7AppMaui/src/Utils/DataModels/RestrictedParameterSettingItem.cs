using System.ComponentModel;
using System.Reflection;
using RenviRio.Protocol;

namespace Velmezo.SD7.App.Maui.Utils.DataModels
{
    /// <summary>
    /// One writable value of a parameter container, shown as a row of the restricted parameters
    /// page: reading and writing Value goes through the container's own property, so a write is
    /// sent to the controller like any other.
    /// </summary>
    public class RestrictedParameterSettingItem : INotifyPropertyChanged
    {
        private readonly INotifyPropertyChanged _container;
        private readonly PropertyInfo _property;

        public RestrictedParameterSettingItem(INotifyPropertyChanged container, PropertyInfo property)
        {
            _container = container;
            _property = property;
            _container.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == _property.Name)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name => _property.Name;

        public ParameterType ParameterType => _property.PropertyType == typeof(bool) ? ParameterType.Bool : ParameterType.Integer;

        public object Value
        {
            get => _property.GetValue(_container);
            set
            {
                // Text that is no number of the property's type is not written.
                try
                {
                    _property.SetValue(_container, Convert.ChangeType(value, _property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                }
                catch (FormatException)
                {
                }
            }
        }
    }
}

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TormeVan.Farm.Common
{
    /// <summary>
    /// Change notification shared by the farm records and queued operations, so bound views see
    /// edits. It holds no serialized data: each record declares its own contract members.
    /// </summary>
    public abstract class FarmObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A member-wise copy that does not share the original's subscribers.
        /// </summary>
        protected T Copy<T>() where T : FarmObjectBase
        {
            var copy = (T)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }

        /// <summary>
        /// The object's Name where it has one: pickers without a display binding (the unload filter) show this.
        /// </summary>
        public override string ToString() => GetType().GetProperty("Name")?.GetValue(this) as string ?? base.ToString();

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}

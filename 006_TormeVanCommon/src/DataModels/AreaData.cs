/*
 * Keeps one acres value that protobuf-net stores as field 1 and that raises PropertyChanged only
 * when the new value differs from the current one.
 */
using System.ComponentModel;

namespace TormeVan.Common.DataModels
{
    /// <summary>
    /// SkipConstructor = true makes protobuf-net build instances without running constructors or
    /// field initializers during deserialization.
    /// </summary>
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class AreaData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _acres;
        [ProtoBuf.ProtoMember(1)]
        public double Acres { get => _acres; set { if (_acres == value) return; _acres = value; RaisePropertyChanged(); } }
    }
}

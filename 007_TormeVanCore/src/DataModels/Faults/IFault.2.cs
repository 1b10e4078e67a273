using System;
using System.ComponentModel;

namespace TormeVan.Core.DataModels.Faults
{
    /// <summary>
    /// A single fault shown to the user; Action runs when the fault's button is confirmed.
    /// </summary>
    public interface IFault: INotifyPropertyChanged
    {
        FaultLevel Level { get; }
        string Header { get; set; }
        string Detail { get; set; }
        bool Active { get; set; }
        Action Action { get; set; }
        string OkMessage { get; set; }
        string CancelMessage { get; set; }
        bool Raised { get; set; }
        string EquipmentName { get; set; }
    }
}

/*
 * Observable list of active faults, plus a command for fault button clicks and data for the case
 * with no faults.
 */
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using System.ComponentModel;

namespace TormeVan.Core.DataModels.Faults
{
    public interface IFaultCollectionProvider: INotifyPropertyChanged
    {
        List<IFault> ActiveFaults { get; }
        Command<IFault> FaultButtonClickedCommand { get; }

        NoFaults NoFaultsData { get; }
    }
}

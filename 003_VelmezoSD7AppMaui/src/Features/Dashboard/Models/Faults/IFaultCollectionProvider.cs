/*
 * Contract for a source of active faults plus a no-fault placeholder, refreshed by EvaluateFaults,
 * whose button command takes a concrete Fault rather than IFault.
 */
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults
{
	public interface IFaultCollectionProvider : System.ComponentModel.INotifyPropertyChanged
	{
		List<IFault> ActiveFaults { get; }

		NoFaults NoFaultsData { get; }

		IAsyncRelayCommand<Fault> FaultButtonClickedCommand { get; }

		void EvaluateFaults();
	}
}

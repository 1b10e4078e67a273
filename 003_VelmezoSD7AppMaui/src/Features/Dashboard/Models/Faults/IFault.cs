/*
 * Describes a dashboard fault that raises change notifications: severity, message and header text,
 * a settable active flag, and an optional callback with optional OK and cancel texts.
 */
using System;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults
{
	public interface IFault : System.ComponentModel.INotifyPropertyChanged
	{
		Level Level { get; }
		string Message { get; }

		string Header { get; }

		bool Active { get; set; }

		Action? Action { get; set; }

		string? OkMessage { get; set; }
		string? CancelMessage { get; set; }
	}
}

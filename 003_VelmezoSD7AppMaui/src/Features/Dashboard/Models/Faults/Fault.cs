/*
 * Base for every fault here: subclasses override Level and the three texts, while Active is the
 * only stored state and the only property that notifies listeners.
 */
using System;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public abstract class Fault : IFault, System.ComponentModel.INotifyPropertyChanged
{
    private bool _active;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies the calling property's name, so the call inside Active raises the
    /// event for "Active".
    /// </summary>
    protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

    public virtual Level Level => Level.Unknown;
    public virtual string Message => "Unknown Fault";
    public virtual string Header => "Unknown Fault";
    public virtual string Detail => "Unknown Fault";

    public virtual Action? Action { get; set; }

    public bool Active
    {
        get => _active;
        set
        {
            // Returning early on an unchanged value stops repeated writes from firing
            // PropertyChanged.
            if (_active == value)
            {
                return;
            }
            _active = value;
            RaisePropertyChanged();
        }
    }

    public virtual string OkMessage { get; set; } = "OK";
    public virtual string CancelMessage { get; set; } = "Cancel";
}

/*
 * Models a fault with a severity level, an attached action, active and raised flags, and display
 * text: header, detail, button captions and equipment name. The abstract base gives default text
 * and sends change notifications for Active and Raised only. Its other properties are plain
 * auto-properties, so setting them notifies no listener.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TormeVan.Core.DataModels.Faults
{
  public interface IFault: INotifyPropertyChanged
  {
    FaultLevel Level { get; set; }
    Action Action { get; set; }
    bool Active { get; set; }
    bool Raised { get; set; }
    string Header { get; set; }
    string Detail { get; set; }
    string OkMessage { get; set; }
    string CancelMessage { get; set; }
    string EquipmentName { get; set; }
  }

  public abstract class Fault : IFault, INotifyPropertyChanged
  {
    private bool _active;
    private bool _raised;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters can call this with no
    /// argument.
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual FaultLevel Level { get; set; }
    public virtual Action Action { get; set; }

    public bool Active
    {
      get { return _active; }
      set
      {
        // Setting the same value again returns early, so listeners hear only of real changes.
        if (_active == value)
        {
          return;
        }
        _active = value;
        RaisePropertyChanged();
      }
    }

    public bool Raised
    {
      get { return _raised; }
      set
      {
        if (_raised == value)
        {
          return;
        }
        _raised = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// These defaults hold until a subclass overrides the property or a caller assigns text.
    /// </summary>
    public virtual string Header { get; set; } = "Unknown Fault";
    public virtual string Detail { get; set; } = "Unknown Fault";
    public virtual string OkMessage { get; set; } = "OK";
    public virtual string CancelMessage { get; set; } = "Cancel";
    public virtual string EquipmentName { get; set; } = "Unknown";
  }
}

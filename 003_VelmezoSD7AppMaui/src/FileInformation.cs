/*
 * Bindable record of one file's name, timestamp, size and path. Each setter stores a new value and
 * raises PropertyChanged with its own property name, so bound views refresh per field.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velmezo.SD7.App.Maui;

public class FileInformation : INotifyPropertyChanged
{
    private string _name;
    private DateTime _dateTime;
    private long _size;
    private string _path;

    public String Name
    {
        get
        {
            return _name;
        }

        set
        {
            // Assigning an equal value raises nothing, so repeated refreshes with unchanged data
            // do not re-notify bindings. Strings compare by content here.
            if (_name != value)
            {
                _name = value;
                RaisePropertyChanged();
            }
        }
    }

    public DateTime DateTime
    {
        get
        {
            return _dateTime;
        }

        set
        {
            if (_dateTime != value)
            {
                _dateTime = value;
                RaisePropertyChanged();
            }
        }
    }

    public Int64 Size
    {
        get
        {
            return _size;
        }

        set
        {
            if (_size != value)
            {
                _size = value;
                RaisePropertyChanged();
            }
        }
    }

    public String Path
    {
        get
        {
            return _path;
        }

        set
        {
            if (_path != value)
            {
                _path = value;
                RaisePropertyChanged();
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills propertyName with the calling property, e.g. "Size" from the Size
    /// setter. When there are no subscribers, the null-conditional skips the invoke.
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/*
 * Groups the unloads of one truckload and exposes summary values for binding. SetUnloads sorts the
 * unloads newest first and recomputes names, ids, weight-weighted crop averages and the date from
 * them, taking most values from the newest unload. Totals, volume and calibration average are
 * computed on each read. Because of this, code that changes them sends PropertyChanged by name.
 * Enumerating a truckload walks its unloads in that sorted order.
 */
using System.Collections;
using System.ComponentModel;
using TormeVan.Common;
using TormeVan.Common.Converters;
using TormeVan.Farm.FarmObjects;
using Color = System.Drawing.Color;
using DateTime = System.DateTime;
using CallerMemberNameAttribute = System.Runtime.CompilerServices.CallerMemberNameAttribute;

namespace TormeVan.Core.DataModels
{
  public class Truckload : IEnumerable<ILoad>, INotifyPropertyChanged
  {
    /// <summary>
    /// Used only by AccumulatedVolume and assigned only by the two-argument constructor.
    /// </summary>
    private readonly IWeightConverter _weightConverter;

    /// <summary>
    /// Shown in place of a name when the unloads disagree.
    /// </summary>
    private static readonly string Mixed = "< " + ResourceStrings.Mixed + " >";
    private static readonly string Unknown = "< " + ResourceStrings.Unknown + " >";
    private static readonly DateTime InvalidDateTime = DateTime.MaxValue;

    private string _cropName;
    private string _fieldName;
    private string _truckName;
    private string _binName;

    private List<ILoad> _unloads = new List<ILoad>();
    /// <summary>
    /// Both constructors call SetUnloads, which replaces this with the newest end time or MinValue.
    /// </summary>
    private DateTime _dateTime = InvalidDateTime;
    private Guid _truckloadId;
    private Guid _truckId;
    private Guid? _parentId;

    public Truckload()
    {
      SetUnloads(new List<ILoad>());
    }

    /// <summary>
    /// SetUnloads runs before the converter is set. During construction no handler is attached yet,
    /// so its AccumulatedVolume notification reads no volume.
    /// </summary>
    public Truckload(List<ILoad> unloads, IWeightConverter weightConverter)
    {
      SetUnloads(unloads);
      this._weightConverter = weightConverter;
    }

    public void SetUnloads(List<ILoad> unloads)
    {
      // ToList builds a new list, so the caller's list is not reordered. The newest unload becomes
      // element 0, which the recompute treats as the representative load.
      Unloads = unloads.OrderByDescending(u => u.EndDateTime).ToList();
      UpdateTruckloadVariablesFromUnloads();
    }

    public void UpdateTruckloadVariablesFromUnloads()
    {
      var firstLoad = Unloads.FirstOrDefault();
      if (firstLoad != null)
      {
        TruckloadId = firstLoad.TruckloadId;
        // Example: crop ids A, A, B give the Mixed marker, while A, A, A give the newest unload's
        // crop name.
        CropName = Unloads.All(u => u.CropId == firstLoad.CropId) ? firstLoad.CropName : Mixed;
        FieldName = Unloads.All(u => u.FieldId == firstLoad.FieldId) ? firstLoad.FieldName : Mixed;
        BinName = Unloads.All(u => u.BinId == firstLoad.BinId) ? firstLoad.BinName : Mixed;
        TruckName = Unloads.All(u => u.TruckId == firstLoad.TruckId) ? firstLoad.TruckName : Mixed;
        // TruckId always comes from the newest unload, even when trucks differ.
        TruckId = firstLoad.TruckId;
        try
        {
          // Every branch below overwrites the TruckName set above, Mixed included. The other
          // branches leave ParentName, ParentId and CompartmentName at their earlier values. The
          // third branch writes null into the newest unload's own CompartmentName.
          if (firstLoad.ParentTruckId == EConstants.DefaultGuid)
          {
            TruckName = "Default Truck";
          }
          else if ((firstLoad.ParentTruckId != null) && (firstLoad.ParentTruckId != firstLoad.TruckId))
          {
            TruckName = firstLoad.ParentTruckName;
            ParentName = firstLoad.ParentTruckName;
            ParentId = firstLoad.ParentTruckId;
            CompartmentName = firstLoad.CompartmentName;
          }
          else
          {
            TruckName = firstLoad.TruckName;
            firstLoad.CompartmentName = null;
          }
        }
        catch (Exception)
        {
        }

        // Weighted means use only unloads with positive moisture. Example: weights 100 and 300
        // with moisture 10 and 20 give (1000 + 6000) / 400 = 17.5.
        var validAvgCrops = Unloads.Where(u => u.CropMoisture > 0).ToList();
        var sumWeightOfItemsWithSameCrop = validAvgCrops.Sum(u => u.Weight);

        // When no such weight exists, for example when every moisture is zero, an unweighted mean
        // of all unloads is used. Unloads is non-empty here, so Average has elements to work on.
        if (sumWeightOfItemsWithSameCrop > 0)
        {
          AvgCropDensity = validAvgCrops.Sum(u => u.CropDensity * u.Weight) / sumWeightOfItemsWithSameCrop;
          AvgCropTemperature = validAvgCrops.Sum(u => u.CropTemperature * u.Weight) / sumWeightOfItemsWithSameCrop;
          AvgCropMoisture = validAvgCrops.Sum(u => u.CropMoisture * u.Weight) / sumWeightOfItemsWithSameCrop;
        }
        else
        {
          //Protect against divide by zero
          AvgCropDensity = Unloads.Average(u => u.CropDensity);
          AvgCropTemperature = Unloads.Average(u => u.CropTemperature);
          AvgCropMoisture = Unloads.Average(u => u.CropMoisture);
        }

        // Because of the sort, this equals the newest unload's end time.
        DateTime = Unloads.Max(u => u.EndDateTime);
      }
      else
      {
        // An empty truckload leaves the averages, TruckId and parent fields as they were. MinValue
        // makes DateTimeString show "-".
        TruckloadId = EConstants.InvalidGuid;
        CropName = FieldName = BinName = TruckName = Unknown;
        DateTime = DateTime.MinValue;
      }

      // These are computed properties with no setters, so their dependents are notified here.
      RaisePropertyChanged("AccumulatedVolume");
      RaisePropertyChanged("TotalWeightKg");
      RaisePropertyChanged("DateTimeForOrdering");
    }

    private string LocalDateString
    {
      get
      {
        return DateTime.ToLocalTime().ToString("d MMM yy");
      }
    }

    private string LocalTimeString
    {
      get
      {
        return DateTime.ToLocalTime().ToString("h:mm tt");
      }
    }

    public string DateTimeString
    {
      get
      {
        // MinValue marks an empty truckload.
        return DateTime == DateTime.MinValue ? "-" : LocalDateString + ", " + LocalTimeString;
      }
    }

    public DateTime DateTime
    {
      get
      {
        return _dateTime;
      }

      // The date strings derive from this value, so their bindings are notified together with it.
      private set
      {
        if (_dateTime == value) { return; }
        _dateTime = value;
        RaisePropertyChanged();
        RaisePropertyChanged("LocalDateString");
        RaisePropertyChanged("DateTimeString");
        RaisePropertyChanged("LocalTimeString");
      }
    }

    public DateTime DateTimeForOrdering
    {
      get
      {
        var unloads = Unloads.ToList();
        // Unlike DateTime, which is MinValue for an empty truckload, this returns MaxValue, so
        // empty truckloads sort after all others in ascending order.
        return unloads.Any() ? unloads.Max(u => u.EndDateTime) : InvalidDateTime;
      }
    }

    public double TotalWeightKg
    {
      get
      {
        return Unloads.Sum(u => u.Weight);
      }
    }

    public double AccumulatedVolume
    {
      get
      {
        // Each unload is converted with its own crop density into the unit selected in
        // UnitSettings.Current at read time.
        return Unloads.Sum(u => _weightConverter.ConvertKgToSelectedVolumeUnit(u.Weight, UnitSettings.Current.VolumeUnit, u.CropDensity));
      }
    }

    public double AccumulatedVolumeBushels
    {
      get
      {
        // Converts from the selected volume unit, so the result tracks the current unit setting.
        return UnitManager.ConvertFromSelectedVolumeToBushels(AccumulatedVolume);
      }
    }

    public double AvgCalibrationFactor
    {
      get
      {
        // Zero factors are excluded. Example: 0, 1.2 and 1.0 average to 1.1, and no non-zero
        // factors give 0.
        return Unloads.Where(u => u.CalibrationFactor != 0).Select(u => u.CalibrationFactor).DefaultIfEmpty(0).Average();
      }
    }

    public List<ILoad> Unloads
    {
      get
      {
        return _unloads;
      }

      private set
      {
        // This compares references, so assigning the same list, or changing it in place, notifies
        // nothing.
        if (_unloads == value) { return; }
        _unloads = value;
        RaisePropertyChanged();
        RaisePropertyChanged("AccumulatedVolume");
        RaisePropertyChanged("TotalWeightKg");
        RaisePropertyChanged("LastModifiedDate");
      }
    }

    public string CropName
    {
      get
      {
        return _cropName;
      }

      private set
      {
        if (_cropName == value) { return; }
        _cropName = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// These auto-properties raise no notification when set. RaiseAllPropertiesChanged covers them.
    /// </summary>
    public double AvgCropDensity { get; set; }
    public double AvgCropTemperature { get; set; }
    public double AvgCropMoisture { get; set; }

    /// <summary>
    /// MinValue when Unloads is empty.
    /// </summary>
    public DateTime LastModifiedDate => Unloads.Select(unload => unload.LastModifiedDate).DefaultIfEmpty(DateTime.MinValue).Max();

    public string FieldName
    {
      get
      {
        return _fieldName;
      }

      private set
      {
        if (_fieldName == value) { return; }
        _fieldName = value;
        RaisePropertyChanged();
      }
    }

    public string TruckName
    {
      get
      {
        return _truckName;
      }

      set
      {
        if (_truckName == value) { return; }
        _truckName = value;
        RaisePropertyChanged();
      }
    }

    public string ParentName
    {
      get
      {
        return _parentName;
      }

      set
      {
        if (_parentName == value) { return; }
        _parentName = value;
        RaisePropertyChanged();
      }
    }

    public string CompartmentName
    {
      get
      {
        return _compartmentName;
      }

      set
      {
        if (_compartmentName == value) { return; }
        _compartmentName = value;
        RaisePropertyChanged();
      }
    }

    public Guid TruckId
    {
      get
      {
        return _truckId;
      }

      set
      {
        if (_truckId == value) { return; }
        _truckId = value;
        RaisePropertyChanged();
      }
    }

    public Guid? ParentId
    {
      get
      {
        return _parentId;
      }

      set
      {
        if (_parentId == value) { return; }
        _parentId = value;
        RaisePropertyChanged();
      }
    }

    public string BinName
    {
      get
      {
        return _binName;
      }

      private set
      {
        if (_binName == value) { return; }
        _binName = value;
        RaisePropertyChanged();
      }
    }


    public Guid TruckloadId
    {
      get
      {
        return _truckloadId;
      }

      private set
      {
        if (_truckloadId == value) { return; }
        _truckloadId = value;
        RaisePropertyChanged();
      }
    }

    private static readonly Color SelectedColor = EColors.Truck;
    private static readonly Color UnselectedColor = EColors.LighterGray;

    /// <summary>
    /// The Selected setter notifies this property, so its bindings refresh on selection.
    /// </summary>
    public Color SelectionColor
    {
      get
      {
        return Selected ? SelectedColor : UnselectedColor;
      }
    }

    private bool _selected;
    private string _parentName;
    private string _compartmentName;

    public bool Selected
    {
      get
      {
        return _selected;
      }

      set
      {
        if (_selected == value) { return; }
        _selected = value;
        RaisePropertyChanged();
        RaisePropertyChanged("SelectionColor");
      }
    }

    /// <summary>
    /// Sends a notification for every exposed name, the private date strings included, so bound
    /// views re-read everything.
    /// </summary>
    public void RaiseAllPropertiesChanged()
    {
      RaisePropertyChanged("AccumulatedVolume");
      RaisePropertyChanged("AccumulatedVolumeBushels");
      RaisePropertyChanged("AvgCalibrationFactor");
      RaisePropertyChanged("AvgCropDensity");
      RaisePropertyChanged("AvgCropMoisture");
      RaisePropertyChanged("AvgCropTemperature");
      RaisePropertyChanged("BinName");
      RaisePropertyChanged("CompartmentName");
      RaisePropertyChanged("CropName");
      RaisePropertyChanged("DateTimeForOrdering");
      RaisePropertyChanged("DateTimeString");
      RaisePropertyChanged("FieldName");
      RaisePropertyChanged("LastModifiedDate");
      RaisePropertyChanged("LocalDateString");
      RaisePropertyChanged("LocalTimeString");
      RaisePropertyChanged("ParentId");
      RaisePropertyChanged("ParentName");
      RaisePropertyChanged("SelectionColor");
      RaisePropertyChanged("Selected");
      RaisePropertyChanged("TruckId");
      RaisePropertyChanged("TruckName");
      RaisePropertyChanged("TruckloadId");
      RaisePropertyChanged("TotalWeightKg");
      RaisePropertyChanged("Unloads");
    }
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName]string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Yields unloads in the newest-first order set by SetUnloads.
    /// </summary>
    public IEnumerator<ILoad> GetEnumerator()
    {
      return Unloads.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}

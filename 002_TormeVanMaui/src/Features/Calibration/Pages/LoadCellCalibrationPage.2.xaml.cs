using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class LoadCellCalibrationPage
{
    #region Control up and down logic

    /// <summary>
    /// Every getter in this partial class reads through ViewModel with null-conditional access, so
    /// before ViewModel or MerlinWeightParameter is set the page shows 0 rather than throwing.
    /// </summary>
    private double CartWeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.CartWeight ?? default;
        }
    }

    /// <summary>
    /// All six CropDensityValue properties read and write the same ActiveCrop.Density, so a change
    /// made beside any one load cell is seen beside the cart and the other four.
    /// </summary>
    private double CropDensityValueCart
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            // With no ViewModel or no active crop the assignment is dropped without error, and the
            // getter then keeps returning 0.
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    /// <summary>
    /// The cart and every load cell share the single ViewModel.UnitSettings instance; this is null
    /// until a ViewModel is present.
    /// </summary>
    private IUnitSettings? UnitSettingsCart
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell1WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell1Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell1
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell1
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    /// <summary>
    /// Falls back to false when ViewModel is null, so the page shows the cell as not reversed
    /// before data arrives.
    /// </summary>
    private bool LoadCell1ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell1Reversed ?? default;
        }
        set
        {
            // Writes go straight to the ViewModel, and are lost if it is null at the time of the
            // write.
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell1Reversed = value;
            }
        }
    }

    /// <summary>
    /// Null when there is no ViewModel, so a control bound to it has no command to run.
    /// </summary>
    private IRelayCommand? LoadCell1ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell1ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell2WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell2Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell2
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell2
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell2ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell2Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell2Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell2ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell2ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell3WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell3Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell3
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell3
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell3ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell3Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell3Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell3ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell3ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell4WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell4Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell4
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell4
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell4ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell4Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell4Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell4ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell4ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell5WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell5Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell5
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell5
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell5ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell5Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell5Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell5ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell5ToggleCommand;
        }
    }
    #endregion Control up and down logic

    /// <summary>
    /// The flag and its IsEnabled partner below read the same Merlin1Online value, so the control
    /// is enabled exactly when it shows true and is disabled while it shows false.
    /// </summary>
    private bool SetMerlin1OnlineFlag
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin1Online ?? default;
        }
    }

    private bool SetMerlin1OnlineFlagIsEnabled
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin1Online ?? default;
        }
    }

    /// <summary>
    /// Same pairing as for Merlin1: shown value and enabled state both follow Merlin2Online and
    /// both fall back to false.
    /// </summary>
    private bool SetMerlin2OnlineFlag
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin2Online ?? default;
        }
    }

    private bool SetMerlin2OnlineFlagIsEnabled
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin2Online ?? default;
        }
    }

    /// <summary>
    /// Only Merlin1 exposes a command here; Merlin2 has the flag and enabled state but no command
    /// in this class.
    /// </summary>
    private IRelayCommand? SetMerlin1Command
    {
        get
        {
            return ViewModel?.SetMerlin1Command;
        }
    }
}

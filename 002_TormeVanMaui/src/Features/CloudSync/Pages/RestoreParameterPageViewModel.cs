/*
 * Loads a saved parameter set from the selected master data folder each time the page appears,
 * lists its writable entries for selection, and writes chosen entries back through the
 * stored-parameter control. A JSON file takes precedence over the restore file when both exist.
 * Select-all fills the selection, and the two commands walk it, validate each entry with the
 * user's help, and send accepted entries as either default or current values. After each command
 * the selection is replaced with an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Parameters.StoredParameters;
using Newtonsoft.Json;
using CloudStoredParameter = TormeVan.Cloud.Models.StoredParameter;

namespace TormeVan.Maui.Features.CloudSync.Pages;

public partial class RestoreParameterPageViewModel : BasePageViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly IStoredParameterControl _storedParameterControl;
    private readonly ITransformerService _transformerServices;
    private readonly IMasterDataFolder _masterDataFolder;
    private readonly ILocalFileIO _localFileIo;
    public ObservableCollection<StoredParameter> Parameters { get; set; }
    public ObservableCollection<object> SelectedParameters { get; set; }
    private readonly string _storedParametersFileName = "restore.parameters";
    private readonly string _storedParametersJsonFile = "parameters.json";
    /// <summary>
    /// Id of the stored parameter whose value is unpacked into VersionString during decoding.
    /// </summary>
    private const uint SoftwareVersion = 1001;

    [ObservableProperty] private bool _selectAll;

    [ObservableProperty] private string _versionString;

    [ObservableProperty] private bool _isSelected;

    public RestoreParameterPageViewModel(IUserDialogs userDialogs,
        IStoredParameterControl storedParameterControl, ITransformerService transformerServices, IMasterDataFolder masterDataFolder, ILocalFileIO localFileIo,
        BasePageService basePageService)
        : base(basePageService)
    {
        _userDialogs = userDialogs;
        _storedParameterControl = storedParameterControl;
        _transformerServices = transformerServices;
        _masterDataFolder = masterDataFolder;
        _localFileIo = localFileIo;
        Parameters = [];
        SelectedParameters = [];
    }

    public override Task OnAppearingAsync()
    {
        DecodeStoredParameters();
        return base.OnAppearingAsync();
    }

    /// <summary>
    /// Turning select-all on appends to the current selection without clearing it first. Turning it
    /// off assigns a new collection and raises the change notification by hand, because
    /// SelectedParameters is a plain auto-property that never notifies by itself.
    /// </summary>
    partial void OnSelectAllChanged(bool value)
    {
        if (value)
        {
            foreach (var storedParameter in Parameters.Where(item => !item.ReadOnly))
            {
                SelectedParameters.Add(storedParameter);
            }
        }
        else
        {
            SelectedParameters = [];
            OnPropertyChanged(nameof(SelectedParameters));
        }
    }

    [RelayCommand]
    private async Task SetDefault()
    {
        // The selection is copied to a list before any dialog is awaited, so the loop runs over a
        // fixed snapshot even if the selection changes meanwhile. Cast throws if the selection
        // holds anything other than StoredParameter.
        var storedParameters = SelectedParameters.Cast<StoredParameter>().ToList();
        foreach (var parameter in storedParameters)
        {
            if (await ValidateParameter(parameter, true))
            {
                _storedParameterControl.ConvertParameterToSend(parameter, true);
            }
        }
        SelectedParameters = [];
        OnPropertyChanged(nameof(SelectedParameters));
    }

    [RelayCommand]
    private async Task SetValue()
    {
        var storedParameters = SelectedParameters.Cast<StoredParameter>().ToList();
        foreach (var parameter in storedParameters)
        {
            if (await ValidateParameter(parameter, false))
            {
                _storedParameterControl.ConvertParameterToSend(parameter, false);
            }
        }
        SelectedParameters = [];
        OnPropertyChanged(nameof(SelectedParameters));
    }

    /// <summary>
    /// Returns true when both definition and range are valid, with no dialog shown. A definition
    /// mismatch with a valid range asks for confirmation, and pressing Restore makes the result
    /// true. An invalid range shows an alert and always returns false, whatever the definition
    /// result.
    /// </summary>
    public async Task<bool> ValidateParameter(StoredParameter storedParameter, bool validateDefault)
    {
        var (validDefinition, validRange, definitionMessage) = _storedParameterControl.ValidateParameterValue(storedParameter, validateDefault);

        switch (validDefinition)
        {
            case false when validRange:
            {
                var result = await _userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = ResourceStrings.ParameterDefinitionMismatch,
                    Message = string.Format(
                        ResourceStrings.ParameterDefinitionMismatchMessage,
                        storedParameter.Id,
                        storedParameter.Name,
                        definitionMessage),
                    OkText = ResourceStrings.Restore
                });
                if (result)
                {
                    validDefinition = true;
                }
                break;
            }
            // Catches every case where the range is invalid, with or without a definition
            // mismatch. The message shows the raw value divided by resolution, so a value of 250
            // with a resolution of 10 is displayed as 25.
            case var _ when !validRange:
                await _userDialogs.AlertAsync(new AlertConfig
                {
                    Title = ResourceStrings.InvalidParameterValue,
                    Message = string.Format(ResourceStrings.InvalidParameterValueMessage, storedParameter.Id,
                        storedParameter.Name, storedParameter.Value / storedParameter.Resolution)
                });
                break;
        }

        return validDefinition && validRange;
    }

    public void DecodeStoredParameters()
    {
        IList<StoredParameter> storedParameters = [];
        Parameters.Clear();
        // Both candidate files sit in the same folder: the master storage directory combined with
        // the currently selected master data folder.
        var jsonFile = Path.Combine(_localFileIo.GetStorageDirectory(DirectoryType.Master),
            _masterDataFolder.SelectedMasterDataFolder, _storedParametersJsonFile);
        var storedParametersFile = Path.Combine(_localFileIo.GetStorageDirectory(DirectoryType.Master),
            _masterDataFolder.SelectedMasterDataFolder, _storedParametersFileName);
        
        // If neither file exists, Parameters stays empty after the Clear above, and VersionString
        // keeps its previous value.
        if (File.Exists(jsonFile))
        {
            var stream = File.OpenRead(jsonFile);
            var streamReader = new StreamReader(stream);
            var text = streamReader.ReadToEnd();
            var storedFromJson = JsonConvert.DeserializeObject<IEnumerable<CloudStoredParameter>>(text);
            storedParameters = _transformerServices.ToStoredParametersFromJson(storedFromJson);
        }
        else if (File.Exists(storedParametersFile))
        {
            var fileStream = File.OpenRead(storedParametersFile);
            storedParameters = _storedParameterControl.DeserilizeStoredParametersFile(fileStream);
        }

        // Entries are sorted by Id. Read-only entries are left out of the visible list but are
        // still checked for the version id.
        foreach (var storedParameter in storedParameters.OrderBy(static storedParameter => storedParameter.Id))
        {
            if (!storedParameter.ReadOnly)
            {
                Parameters.Add(storedParameter);
            }

            if (storedParameter.Id == SoftwareVersion)
            {
                // BitConverter byte order follows the machine. On little-endian hardware,
                // 0x01020003 gives bytes [03,00,02,01], which produces "1.2.3"; byte 1 is not
                // used. Convert.ToUInt32 throws on negative or overflowing values.
                var versionArray = BitConverter.GetBytes(Convert.ToUInt32(storedParameter.Value));
                VersionString = $"{versionArray[3]}.{versionArray[2]}.{versionArray[0]}";
            }
        }
    }
}

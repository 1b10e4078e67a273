using RenviRio.FileOperations;

namespace TormeVan.Core.Master;

/// <summary>
/// A restore point: its folder and files. It is valid when it holds every restore config file
/// that a restore pushes to the controller.
/// </summary>
public class RestoreData
{
    public RestoreData(string restorePath, List<FileInformation> files, string displayName = null)
    {
        RestorePath = restorePath;
        Files = files;
        DisplayName = displayName ?? Path.GetFileName(restorePath);
    }

    public string RestorePath { get; }

    public List<FileInformation> Files { get; }

    public string DisplayName { get; }

    public bool IsValid => MasterDataFileIO.RestoreConfigFileNames.All(name => File.Exists(Path.Combine(RestorePath, name)));
}

namespace TormeVan.Core.Master;

/// <summary>
/// The master data syncer's state and status, raised on each state change.
/// </summary>
public class MasterDataEventArgs : EventArgs
{
    public MasterDataEventArgs(MasterDataState currentState, MasterDataStatusCode statusCode)
    {
        CurrentState = currentState;
        StatusCode = statusCode;
    }

    public MasterDataState CurrentState { get; }

    public MasterDataStatusCode StatusCode { get; }
}

/// <summary>
/// A master data file that was saved with a new CRC: its name and the temporary file it was written through.
/// </summary>
public class MasterdataCrcUpdatedEventArgs : EventArgs
{
    public MasterdataCrcUpdatedEventArgs(string fileName, string tempFileName)
    {
        FileName = fileName;
        TempFileName = tempFileName;
    }

    public string FileName { get; }

    public string TempFileName { get; }
}

// Stand-in for the CommunityToolkit.Maui package (not served here): FileSaver.Default.SaveAsync and
// FileSaverResult. A phone asks where to save; here files go to Downloads in the temp folder.
namespace CommunityToolkit.Maui.Storage;

public record FileSaverResult(string FilePath, Exception Exception)
{
    public bool IsSuccessful => Exception is null;
}

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public static class FileSaver
{
    public static IFileSaver Default { get; } = new FileSaverImplementation(Path.Combine(Path.GetTempPath(), "Downloads"));
}

public class FileSaverImplementation(string folder) : IFileSaver
{
    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Path.GetFileName(fileName));
            // The whole stream is saved, wherever its position was left.
            if (stream.CanSeek)
                stream.Position = 0;
            await using var file = File.Create(path);
            await stream.CopyToAsync(file, cancellationToken);
            return new FileSaverResult(path, null);
        }
        catch (Exception e)
        {
            return new FileSaverResult(null, e);
        }
    }
}

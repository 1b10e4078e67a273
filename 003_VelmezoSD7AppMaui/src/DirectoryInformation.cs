/*
 * Stores a path and its last '/'-separated segment as Name; a path ending in '/' gives an empty
 * Name.
 */
namespace Velmezo.SD7.App.Maui;

public class DirectoryInformation
{
    public string Path { get; private set; }
    public string Name { get; private set; }

    public DirectoryInformation(string _path)
    {
        Path = _path;
        Name = _path.Split('/').Last();
    }
}

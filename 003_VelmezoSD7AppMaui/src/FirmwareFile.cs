/*
 * Describes one firmware image embedded as a manifest resource, with its version parsed from a
 * MakeRegex match, and reads it back as a stream, memory stream or byte array.
 */
using RenviRio.Protocol;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Velmezo.SD7.App.Maui;

public class FirmwareFile
{
    /// <summary>
    /// Groups: 1 is the version text, 2–4 major/minor/patch, 5 the optional branch after '-', 6 the
    /// five-digit build; prefix "fw_" and suffix ".bin" parse "fw_1.2.3-rc+b00042.bin" as 1, 2, 3,
    /// "rc", 42.
    /// </summary>
    public static Regex MakeRegex(string prefix, string suffix, bool ignoreCase = true) =>
        new (Regex.Escape(prefix) + @"((\d+)\.(\d+)\.(\d+)(?:-(.*))?\+b(\d{5}))" + Regex.Escape(suffix) + "$", RegexOptions.CultureInvariant | (ignoreCase ? RegexOptions.IgnoreCase : 0));

    private readonly Assembly _resourceAssembly;
    private readonly string _resourceName;

    public FirmwareFile(Assembly resourceAssembly, string resourceName, Match match)
    {
        _resourceAssembly = resourceAssembly;
        _resourceName = resourceName;
        Name = match.Groups[0].Value;
        VersionText = match.Groups[1].Value;
        Version = new ()
        {
            Major = ushort.Parse(match.Groups[2].Value),
            Minor = ushort.Parse(match.Groups[3].Value),
            Patch = ushort.Parse(match.Groups[4].Value),
            Branch = match.Groups[5].Value,
            Build = ushort.Parse(match.Groups[6].Value),
        };
    }

    public string Name { get; }
    public string VersionText { get; }
    public SoftwareVersion Version { get; }

    public Stream GetStream() => _resourceAssembly.GetManifestResourceStream(_resourceName)!;
    public MemoryStream GetMemoryStream()
    {
        // After CopyTo the returned stream's Position sits at its end, so callers must rewind
        // before reading; GetBytes is unaffected since ToArray ignores Position.
        var result = new MemoryStream();
        GetStream().CopyTo(result);
        return result;
    }
    public byte[] GetBytes() => GetMemoryStream().ToArray();

    public override string ToString() => VersionText;
}

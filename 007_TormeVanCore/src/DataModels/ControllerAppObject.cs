using System;
using System.Text.RegularExpressions;
using Common.Logging;
using Common.Tools;
using TormeVan.Core.FileIO;
using TormeVan.Farm.FarmObjects;

using RenviRio.Communication;
using RenviRio.Protocol;
using RenviRio.Reprogramming;

namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// Matches a firmware file name with one of the known patterns and reads its version from the
    /// name. Instances sort newest version first.
    /// </summary>
    public class ControllerAppObject : IComparable<ControllerAppObject>
    {
        // Expected number of groups from regular expression
        private const int EXPECTED_GROUP_COUNT = 13;

        // Index of Major in groups from regex matches
        private const int MAJOR_INDEX = 2;

        // Index of Minor in groups from regex matches
        private const int MINOR_INDEX = 4;

        // Index of Patch in groups from regex matches
        private const int PATCH_INDEX = 6;

        // Index of Build in groups from regex matches
        private const int BUILD_INDEX = 11;

        private readonly ILogProvider _logProvider;
        private ILog log;

        /// <summary>
        /// All four patterns have 13 groups counting group 0. Groups 2, 4 and 6 hold major, minor
        /// and patch, and group 11 holds the five-digit build. Example:
        /// "p1-velmezo_syvofen_falcon_1.2.3+b00045.hex" gives 1.2.3 with build 45.
        /// </summary>
        static public readonly string FalconFirmwareRegex = @"(p1-velmezo_syvofen_falcon_)(\d+)(\.)(\d+)(\.)(\d+)((-)(.*))?(\+b)(\d{5})(.hex)";
        static public readonly string FalconPlusFirmwareRegex = @"(p17-velmezo_syvofen_falcon_plus_)(\d+)(\.)(\d+)(\.)(\d+)((-)(.*))?(\+b)(\d{5})(.hex)";
        static public readonly string VelmezoThrasherFirmwareRegex = @"(p6-velmezo_thrasher_)(\d+)(\.)(\d+)(\.)(\d+)((-)(.*))?(\+b)(\d{5})(.hex)";
        static public readonly string VelmezoThrasherPlusFirmwareRegex = @"(p19-velmezo_thrasher_plus_)(\d+)(\.)(\d+)(\.)(\d+)((-)(.*))?(\+b)(\d{5})(.hex)";

        public SoftwareVersion VersionInfo { get; private set; }
        public string VersionInfoString => VersionInfo.ToString();

        public byte[] Data { get; set; }

        public string FileName { get; private set; }

        public ControllerAppObject(ILogProvider logProvider, string fileName, byte[] data)
        {
            _logProvider = logProvider;
            log = _logProvider.GetLogger<ControllerAppObject>();

            Data = data;
            // Falcon is the default match. The Plus, Thrasher and Thrasher Plus patterns are
            // checked after it.
            Match match = Regex.Match(fileName, FalconFirmwareRegex);
            if (Regex.IsMatch(fileName, FalconPlusFirmwareRegex))
            {
                match = Regex.Match(fileName, FalconPlusFirmwareRegex);
            }
            else if (Regex.IsMatch(fileName, VelmezoThrasherFirmwareRegex))
            {
                match = Regex.Match(fileName, VelmezoThrasherFirmwareRegex);
            }
            else if (Regex.IsMatch(fileName, VelmezoThrasherPlusFirmwareRegex))
            {
                match = Regex.Match(fileName, VelmezoThrasherPlusFirmwareRegex);
            }

            // A failed Match still reports one group, so this count is what tells a real match
            // apart from no match. On no match, FileName and VersionInfo stay null.
            if (match.Groups.Count == EXPECTED_GROUP_COUNT)
            {
                FileName = match.Groups[0].Value;

                try
                {
                    ushort major = ushort.Parse(match.Groups[MAJOR_INDEX].Value);
                    ushort minor = ushort.Parse(match.Groups[MINOR_INDEX].Value);
                    ushort patch = ushort.Parse(match.Groups[PATCH_INDEX].Value);
                    // A build number above 65535 does not fit in a ushort, so it throws here.
                    ushort build = ushort.Parse(match.Groups[BUILD_INDEX].Value);
                    VersionInfo = new SoftwareVersion() { Major = major, Minor = minor, Patch = patch, Build = build };
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing fileName for Controller File Object", e);
                }

                log.Info($"ControllerAppObject created {FileName}");
            }
            else
            {
                log.Warn($"Controller File did not match expected pattern: {fileName}");
            }
        }

        public void ReprogramController(IDeviceConnection device, IReprogrammer reprogrammer)
        {
            if (reprogrammer != null)
            {
                // This call is not awaited, so reprogramming goes on after the method returns, and
                // its errors do not come back to this caller.
                reprogrammer.StartReprogramAsync(device, FileName, Data);
            }
        }

        #region Comparison methods

        /// <summary>
        /// The order is reversed because other is compared against this, which puts higher versions
        /// first. Major, minor, patch and build are compared as numbers, in that order.
        /// </summary>
        public int CompareTo(ControllerAppObject other)
        {
            // Compare each of the four version fields numerically
            int result = other.VersionInfo.Major.CompareTo(VersionInfo.Major);
            if (result == 0) result = other.VersionInfo.Minor.CompareTo(VersionInfo.Minor);
            if (result == 0) result = other.VersionInfo.Patch.CompareTo(VersionInfo.Patch);
            if (result == 0) result = other.VersionInfo.Build.CompareTo(VersionInfo.Build);
            return result;
        }

        #endregion Comparison methods
    }
}

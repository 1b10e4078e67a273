/*
 * Holds a controller's saved diagnostics state: when each kind of log download started, when an
 * email was last sent, and the list of files found on the controller. Each date setter raises
 * change notifications for its own property and for the display text built from it. That text
 * combines the date with successful and total file counts from ControllerFileInfoList. The list
 * setter raises no notification, so after replacing or editing the list, call
 * RaisePropertyChangedAllMessages to refresh bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using TormeVan.Common.Enums;
using Newtonsoft.Json;

namespace TormeVan.Common.SavedProperties
{
    public class DiagnosticsInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the date properties; each stays DateTime.MinValue until set, and the
        /// messages treat MinValue as "Never".
        /// </summary>
        private DateTime _lastDebugDownloadStartDate;
        private DateTime _lastUnloadsDownloadStartDate;
        private DateTime _lastWeightDownloadStartDate;
        private DateTime _lastAugerDownloadStartDate;
        private DateTime _lastDriveDownloadStartDate;
        private DateTime _lastGenericDownloadStartDate;
        private DateTime _lastEmailSendDate;

        public string CartSerialNumber { get; set; }
        public string FalconSerialNumber { get; set; }

        public DateTime LastDebugDownloadStartDate
        {
            get => _lastDebugDownloadStartDate;
            set
            {
                // The store happens before both notifications, so handlers reading the message
                // already see the new date.
                _lastDebugDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastDebugDownloadMessage));
            }
        }

        /// <summary>
        /// Unlike the other messages, this one has no MinValue check and prints the date with the
        /// current culture. For example, 3 of 5 debug files downloaded gives "&lt;date&gt; (3 /
        /// 5)".
        /// </summary>
        public string LastDebugDownloadMessage =>
            $"{LastDebugDownloadStartDate} ({SuccessfulFilesOfType(MasterDataFile.DebugLogs)} / " +
            $"{TotalFilesOfType(MasterDataFile.DebugLogs)})";

        public DateTime LastUnloadsDownloadStartDate
        {
            get => _lastUnloadsDownloadStartDate;
            set
            {
                _lastUnloadsDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastUnloadsDownloadMessage));
            }
        }

        /// <summary>
        /// Gives "Never (0 /0)" when no unload download has started and no files are listed; this
        /// message has no space after the slash.
        /// </summary>
        public string LastUnloadsDownloadMessage =>
            $"{(LastUnloadsDownloadStartDate == DateTime.MinValue
                ? "Never"
                : LastUnloadsDownloadStartDate.ToString(CultureInfo.InvariantCulture))} ({SuccessfulFilesOfType(MasterDataFile.UnloadLogs)} " +
            $"/{TotalFilesOfType(MasterDataFile.UnloadLogs)})";

        public DateTime LastWeightDownloadStartDate
        {
            get => _lastWeightDownloadStartDate;
            set
            {
                _lastWeightDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastWeightDownloadMessage));
            }
        }

        public string LastWeightDownloadMessage =>
            $"{(LastWeightDownloadStartDate == DateTime.MinValue
                ? "Never"
                : LastWeightDownloadStartDate.ToString(CultureInfo.InvariantCulture))} ({SuccessfulFilesOfType(MasterDataFile.WeightLogs)} " +
            $"/ {TotalFilesOfType(MasterDataFile.WeightLogs)})";

        public DateTime LastAugerDownloadStartDate
        {
            get => _lastAugerDownloadStartDate;
            set
            {
                _lastAugerDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastAugerDownloadMessage));
            }
        }

        public string LastAugerDownloadMessage =>
            $"{(LastAugerDownloadStartDate == DateTime.MinValue
                ? "Never"
                : LastAugerDownloadStartDate.ToString(CultureInfo.InvariantCulture))} ({SuccessfulFilesOfType(MasterDataFile.AugerLogs)} " +
            $"/ {TotalFilesOfType(MasterDataFile.AugerLogs)})";

        public DateTime LastDriveDownloadStartDate
        {
            get => _lastDriveDownloadStartDate;
            set
            {
                _lastDriveDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastDriveDownloadMessage));
            }
        }

        public string LastDriveDownloadMessage =>
            $"{(LastDriveDownloadStartDate == DateTime.MinValue
                ? "Never"
                : LastDriveDownloadStartDate.ToString(CultureInfo.InvariantCulture))} ({SuccessfulFilesOfType(MasterDataFile.DriveLogs)} " +
            $"/ {TotalFilesOfType(MasterDataFile.DriveLogs)})";

        public DateTime LastGenericDownloadStartDate
        {
            get => _lastGenericDownloadStartDate;
            set
            {
                _lastGenericDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastGenericDownloadMessage));
            }
        }

        /// <summary>
        /// Only this message and FilesNotDownloadedSeperatedString carry JsonIgnore; the other
        /// message properties have no attribute.
        /// </summary>
        [JsonIgnore]
        public string LastGenericDownloadMessage =>
            $"{(LastGenericDownloadStartDate == DateTime.MinValue
                ? "Never"
                : LastGenericDownloadStartDate.ToString(CultureInfo.InvariantCulture))} ({SuccessfulFilesOfType(MasterDataFile.GenericLogs)} " +
            $"/ {TotalFilesOfType(MasterDataFile.GenericLogs)})";

        public DateTime LastEmailSendDate
        {
            get => _lastEmailSendDate;
            set
            {
                _lastEmailSendDate = value;
                OnPropertyChanged();
                // This raises the not-downloaded file list rather than a date message, so views
                // showing that list refresh when an email is sent.
                OnPropertyChanged(nameof(FilesNotDownloadedSeperatedString));
            }
        }

        /// <summary>
        /// May be null; the counts then come back as 0 and FilesNotDownloadedSeperatedString
        /// returns null.
        /// </summary>
        public List<ControllerFileInfo> ControllerFileInfoList { get; set; }
        
        [JsonIgnore]
        public string FilesNotDownloadedSeperatedString =>
            ControllerFileInfoList
                ?
                .Where(f =>
                    f.NotDownloaded &&
                    !f.FileName.StartsWith("uef") &&
                    (f.FileName.EndsWith(".dl") || f.FileName.EndsWith(".log")))
                .Select(f => f.FileName)
                .DefaultIfEmpty(string.Empty)
                .Aggregate((a, b) => a + "<br>" + b);

        /// <summary>
        /// Maps the file type to a name prefix and counts matching entries in
        /// ControllerFileInfoList. Debug files are counted by prefix alone. The other types also
        /// need the name to end in "dl" with no dot required, so "unload3.log" is not counted.
        /// </summary>
        private int TotalFilesOfType(MasterDataFile fileType)
        {
            string fileStartsWith;
            switch (fileType)
            {
                case MasterDataFile.DebugLogs:
                    return ControllerFileInfoList?.Count(f => f.FileName.StartsWith("debug")) ?? 0;
                case MasterDataFile.UnloadLogs:
                    fileStartsWith = "unload";
                    break;
                case MasterDataFile.WeightLogs:
                    fileStartsWith = "weight";
                    break;
                case MasterDataFile.AugerLogs:
                    fileStartsWith = "auger";
                    break;
                case MasterDataFile.DriveLogs:
                    fileStartsWith = "drive";
                    break;
                case MasterDataFile.GenericLogs:
                    fileStartsWith = "generic";
                    break;
                default:
                {
                    // Reached by any enum value not handled above, so adding a MasterDataFile
                    // member needs a case here and in SuccessfulFilesOfType.
                    throw new ArgumentOutOfRangeException(nameof(fileType), fileType, null);
                }
            }

            return ControllerFileInfoList?.Count(f =>
                f.FileName.StartsWith(fileStartsWith) && f.FileName.EndsWith("dl")) ?? 0;
        }

        /// <summary>
        /// Uses the same prefix and extension rules as TotalFilesOfType and also requires
        /// NotDownloaded to be false. Its result can therefore never exceed the total for the same
        /// type.
        /// </summary>
        private int SuccessfulFilesOfType(MasterDataFile fileType)
        {
            string fileStartsWith;
            switch (fileType)
            {
                case MasterDataFile.UnloadLogs:
                    fileStartsWith = "unload";
                    break;
                case MasterDataFile.DebugLogs:
                    // Debug files again ignore the extension, matching the debug total.
                    return ControllerFileInfoList?.Count(f =>
                        f.FileName.StartsWith("debug") && !f.NotDownloaded) ?? 0;
                case MasterDataFile.WeightLogs:
                    fileStartsWith = "weight";
                    break;
                case MasterDataFile.AugerLogs:
                    fileStartsWith = "auger";
                    break;
                case MasterDataFile.DriveLogs:
                    fileStartsWith = "drive";
                    break;
                case MasterDataFile.GenericLogs:
                    fileStartsWith = "generic";
                    break;
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(fileType), fileType, null);
                }
            }

            return ControllerFileInfoList?.Count(f =>
                f.FileName.StartsWith(fileStartsWith) && f.FileName.EndsWith("dl") && !f.NotDownloaded) ?? 0;
        }

        /// <summary>
        /// Refreshes the six per-type download messages, whose counts depend on the list. It does
        /// not raise FilesNotDownloadedSeperatedString, which only LastEmailSendDate notifies.
        /// </summary>
        public void RaisePropertyChangedAllMessages()
        {
            OnPropertyChanged(nameof(LastDebugDownloadMessage));
            OnPropertyChanged(nameof(LastUnloadsDownloadMessage));
            OnPropertyChanged(nameof(LastWeightDownloadMessage));
            OnPropertyChanged(nameof(LastAugerDownloadMessage));
            OnPropertyChanged(nameof(LastDriveDownloadMessage));
            OnPropertyChanged(nameof(LastGenericDownloadMessage));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling property's name, so the setters
        /// raise their own name. The null-conditional call skips raising the event when nothing is
        /// subscribed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

/*
 * Holds saved details of one cart: its identifiers, network name, last connection time, and the
 * time and status of its last cloud sync.
 */
using System;

namespace TormeVan.Common.SavedProperties
{
    public class CartInformation
    {
        #region Properties

        public long CartGuid
        {
            get; set;
        }

        public string CartSerialNumber
        {
            get; set;
        }

        public string FalconSerialNumber
        {
            get; set;
        }

        public string SSID
        {
            get; set;
        }

        public string CartName
        {
            get; set;
        }

        public DateTime LastConnection
        {
            get; set;
        }

        public DateTime LastCloudSyncDateTime
        {
            get; set;
        }

        /// <summary>
        /// Converted on each read. A value of Unspecified kind is treated as local time, and a Utc
        /// value is returned unchanged.
        /// </summary>
        public DateTime LastCloudSyncDateTimeUTC
        {
            get { return this.LastCloudSyncDateTime.ToUniversalTime(); }
        }

        public string LastCloudSyncStatus
        {
            get; set;
        }
        #endregion
    }
}

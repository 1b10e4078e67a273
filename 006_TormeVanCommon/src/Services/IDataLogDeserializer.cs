/*
 * Reads data log entries from a stream into a list passed by ref, so an implementation may replace
 * the list.
 */
using TormeVan.Common.DataModels;
using System.Collections.Generic;
using System.IO;

namespace TormeVan.Common.Services
{
    public interface IDataLogDeserializer
    {
        bool DeserializeDataLogsFromStream(Stream dataLogStream, ref List<DataLogEntry> dataLogEntries);
    }
}

/*
 * Serializes objects with protobuf-net and reads data-log files made of length-prefixed protobuf
 * records. DeserializeDataLogsFromStream splits the stream into records and hands each one to
 * Deserialize. Deserialize turns any protobuf-net failure into a VelmezoDeserializationException,
 * so the loop can catch that one type, log through the logger made in the constructor, and stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Tools;
using TormeVan.Common.DataModels;
using ProtoBuf;
using ILogger =  Common.Logging.ILog;
using ILogProvider = Common.Tools.ILogProvider;

namespace TormeVan.Common.Services
{
    public class VelmezoSerializer : IVelmezoSerializer, IDataLogDeserializer
    {
        private readonly ILogger _logger;

        public VelmezoSerializer(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<VelmezoSerializer>();
        }

        public void Serialize<T>(Stream stream, T data)
        {
            Serializer.Serialize(stream, data);
        }

        /// <summary>
        /// Any exception from protobuf-net is rethrown wrapped, keeping the original as the inner
        /// exception.
        /// </summary>
        public T Deserialize<T>(Stream stream) where T : class
        {
            try
            {
                return Serializer.Deserialize<T>(stream);
            }
            catch (Exception ex)
            {
                throw new VelmezoDeserializationException($"Failed deserializing data stream for {typeof(T)}! ", ex);
            }
        }

        /// <summary>
        /// Appends records to the caller's list and returns true only if the last record read was
        /// parsed. A null stream or list returns false without reading, and an empty stream returns
        /// false because the loop never runs.
        /// </summary>
        public bool DeserializeDataLogsFromStream(Stream dataLogStream, ref List<DataLogEntry> dataLogEntries)
        {
            if (dataLogStream is null)
            {
                return false;
            }

            if (dataLogEntries is null)
            {
                return false;
            }

            var deserializedSuccess = false;

            // Reading Position and Length requires a seekable stream.
            while (dataLogStream.Position < dataLogStream.Length)
            {
                var messageSizeBytes = new byte[2];

                try
                {
                    dataLogStream.ReadExactly(messageSizeBytes, 0, 2);
                }
                catch (EndOfStreamException)
                {
                    _logger.Error("There was a problem Deserializing the DataLogEntry File!");

                    return false;
                }

                // BitConverter follows machine byte order, so on little-endian hardware the prefix
                // bytes 0x0A 0x00 give a 10-byte record. Two bytes cap one record at 65535 bytes.
                UInt16 msgSize = BitConverter.ToUInt16(messageSizeBytes, 0);

                var messageBytes = new byte[msgSize];

                // A size larger than the bytes left makes ReadExactly throw EndOfStreamException,
                // which ends the read with false.
                try
                {
                    dataLogStream.ReadExactly(messageBytes, 0, msgSize);
                }
                catch (EndOfStreamException)
                {
                    _logger.Error("There was a problem Deserializing the DataLogEntry File!");

                    return false;
                }

                using (var memoryStream = new MemoryStream(messageBytes))
                {
                    try
                    {
                        var dataLogMessage = Deserialize<DataLogEntry>(memoryStream);

                        dataLogEntries.Add(dataLogMessage);

                        deserializedSuccess = true;
                    }
                    catch (Exception ex) when (ex is VelmezoDeserializationException)
                    {
                        _logger.Error("There was a problem Deserializing the DataLogEntry File!");

                        // Records parsed before the failing one stay in the list even though the
                        // result is false.
                        deserializedSuccess = false;

                        break;
                    }
                }
            }

            return deserializedSuccess;
        }
    }
}

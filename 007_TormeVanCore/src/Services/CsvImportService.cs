/*
 * Reads a CSV stream with client, farm, field and area columns into a client → farm → field tree,
 * then flattens that tree into Field objects, each linked to its Farm and Client. Header names are
 * matched after trimming and lowercasing against resource strings. If any of the four columns is
 * missing, an InvalidCsvImportHeaderException is thrown before any data row is read. Rows are
 * grouped by their trimmed client and farm names, and when a field name repeats within a farm only
 * the first row is kept.
 */
using Common.Logging;
using Common.Tools;
using CsvHelper;
using CsvHelper.Configuration;
using TormeVan.Common;
using TormeVan.Core.Exceptions;
using TormeVan.Core.Integrations.Csv;
using TormeVan.Farm.FarmObjects.ImportObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TormeVan.Core.Services
{
    public class CsvImportService : IImportService
    {
        private readonly ILog _logger;

        public CsvImportService(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<CsvImportService>();
        }

        /// <inheritdoc />
        public IEnumerable<Field> GetFieldsWithFarmAndClient(Stream stream)
        {
            // ReadData runs at once as the argument, so the whole stream is read, and disposed
            // with the StreamReader, before this returns. Only the conversion to Field objects is
            // deferred until the result is enumerated, and enumerating it twice builds new Client
            // and Farm objects each time.
            return ConvertToFields(ReadData(stream));
        }

        /// <summary>
        /// Returns the tree keyed by client name; the dictionary's default comparer makes client
        /// grouping case-sensitive, so "Smith" and "smith" become two clients.
        /// </summary>
        private IDictionary<string, ImportClient> ReadData(Stream stream)
        {
            // An empty value means the column was not found, which HeadersAreOkay treats as
            // missing.
            var clientHeader = string.Empty;
            var farmHeader = string.Empty;
            var fieldHeader =  string.Empty;
            var areaHeader =  string.Empty;
            var clients = new Dictionary<string, ImportClient>();
            using (var reader = new StreamReader(stream))
            {
                // Lowercase to allow for case-insensitive header columns.
                var clientHeaderLower = ResourceStrings.CsvHeaderClient.ToLower();
                var farmHeaderLower = ResourceStrings.CsvHeaderFarm.ToLower();
                var fieldHeaderLower = ResourceStrings.CsvHeaderField.ToLower();
                var areaHeaderLower = ResourceStrings.CsvHeaderArea.ToLower();

                var config = new CsvConfiguration(CultureInfo.InvariantCulture);
                config.HasHeaderRecord = true;

                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                {
                    // CsvHelper needs Read to load the first row before ReadHeader can take it as
                    // the header.
                    csv.Read();
                    csv.ReadHeader(); // Read headers
                    // With an empty file HeaderRecord can be null; the loop then does nothing and
                    // HeadersAreOkay throws for the client column.
                    foreach(var header in csv.HeaderRecord ?? new string[0])
                    {
                        // The original header text, not the lowercased one, is stored, because
                        // GetField below looks columns up by their exact name. If two columns
                        // match the same name, the later one wins.
                        var lower = header.Trim().ToLower();
                        if (lower.Equals(clientHeaderLower))
                        {
                            clientHeader = header;
                        }
                        if (lower.Equals(farmHeaderLower))
                        {
                            farmHeader = header;
                        }
                        if (lower.Equals(fieldHeaderLower))
                        {
                            fieldHeader = header;
                        }
                        if (lower.Equals(areaHeaderLower))
                        {
                            areaHeader = header;
                        }
                    }

                    // HeadersAreOkay either returns true or throws, so a bad header leaves through
                    // the exception after both readers are disposed.
                    if (HeadersAreOkay(
                        clientHeader: clientHeader,
                        farmHeader: farmHeader,
                        fieldHeader: fieldHeader,
                        areaHeader: areaHeader))
                    {
                        // convert
                        _logger.Debug("reading file");
                        // Each remaining row adds its client and farm if they are new, then adds
                        // its field under that farm.
                        while (csv.Read())
                        {
                            // trimming removes any unnecessary whitespace
                            string client = csv.GetField(clientHeader)?.Trim();
                            string farm = csv.GetField(farmHeader)?.Trim();
                            string field = csv.GetField(fieldHeader)?.Trim();
                            string areaString = csv.GetField(areaHeader)?.Trim();
                            ulong area = 1;

                            if (!UInt64.TryParse(areaString, out area))
                            {
                                _logger.Debug("Unable to convert " + areaString + " to an integer. Using one instead");
                            }

                            ImportClient importClient = null;
                            if (clients.ContainsKey(client))
                            {
                                importClient = clients[client];
                            }
                            else
                            {
                                importClient = new ImportClient(client);
                                clients.Add(client, importClient);
                            }
                            
                            ImportFarm importFarm = null;
                            if (importClient.Children.ContainsKey(farm))
                            {
                                importFarm = importClient.Children[farm];
                            }
                            else
                            {
                                importFarm = new ImportFarm(farm);
                                importClient.Children.Add(farm, importFarm);
                            }

                            // For a repeated field name within a farm, the first row's area is
                            // kept and the later row is dropped.
                            if (importFarm.Children.ContainsKey(field))
                            {
                                _logger.Debug("Farm info was not added due to duplicate row.");
                            }
                            else
                            {
                                importFarm.Children.Add(field, new ImportField(field, area));
                                _logger.Debug($"Created field with name: {field}, area {area}, belonging to {importFarm.Name}, {importClient.Name}");
                            }
                        }   
                    }
                }
            }
            return clients;
        }

        /// <summary>
        /// Creates one Client object per client key, shared by all of its farms, and one Farm
        /// object per farm, shared by all of its fields. Fields are yielded in dictionary
        /// enumeration order.
        /// </summary>
        private IEnumerable<Field> ConvertToFields(IDictionary<string, ImportClient> clients)
        {
            foreach (var clientPair in clients)
            {
                Client newClient = new Client
                {
                    Name = clientPair.Key,
                };

                foreach (var farmPair in clientPair.Value.Children)
                {
                    Integrations.Csv.Farm newFarm = new Integrations.Csv.Farm
                    {
                        Name = farmPair.Key,
                        Client = newClient,
                    };

                    foreach (var fieldPair in farmPair.Value.Children)
                    {
                        Field newField = new Field
                        {
                            Name = fieldPair.Value.Name,
                            Acres = fieldPair.Value.Area,
                            Farm = newFarm,
                        };

                        yield return newField;
                    }
                }
            }
        }

        /// <summary>
        /// Checks client, farm, field and area in that order and throws for the first one missing,
        /// so only one missing column is reported at a time.
        /// </summary>
        private bool HeadersAreOkay(
            string clientHeader, 
            string farmHeader, 
            string fieldHeader, 
            string areaHeader)
        {
            if (string.IsNullOrEmpty(clientHeader))
            {
                throw new InvalidCsvImportHeaderException("Could not find a column with client name information.  The column's name must be exactly '"
                   + ResourceStrings.CsvHeaderClient
                   + "'. ");
            }
            if (string.IsNullOrEmpty(farmHeader))
            {
                throw new InvalidCsvImportHeaderException("Could not find a column with farm name information.  The column's name must be exactly '"
                   + ResourceStrings.CsvHeaderFarm
                   + "'. ");
            }
            if (string.IsNullOrEmpty(fieldHeader))
            {
                throw new InvalidCsvImportHeaderException("Could not find a column with field name information.  The column's name must be exactly '"
                   + ResourceStrings.CsvHeaderField
                   + "'. ");
            }
            if (string.IsNullOrEmpty(areaHeader))
            {
                throw new InvalidCsvImportHeaderException("Could not find a column with field area information.  The column's name must be exactly '"
                   + ResourceStrings.CsvHeaderArea
                   + "'. ");
            }
            return true;
        }

    }
}

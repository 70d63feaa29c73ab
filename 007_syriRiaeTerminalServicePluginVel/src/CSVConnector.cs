/*
 * Writes statistics entries as semicolon-delimited rows to a CSV file in a configured folder. Both
 * public send methods turn their log entry into a CSVEntry and pass it to HandleCSVEntry. That
 * method makes sure the folder exists, picks the file path, then appends the row. With splitting
 * on, the file name carries the current local date, so each calendar day gets its own file;
 * otherwise every row goes to one stats.csv. Each call opens and closes the file itself, and the
 * fields do not change after construction.
 */
using System;
using System.Globalization;
using System.IO;
using CsvHelper.Configuration.Attributes;
using CsvHelper.Configuration;
using CsvHelper;
using syriRia.eTerminalService.ExternalAPI;

namespace syriRia.eTerminalService.Plugin.Stats.VelteLio
{
    public class CSVConnector
    {
        private readonly IPluginLogger _Logger;
        private readonly string _TargetFolder;
        private readonly bool _SplitCSV;

        public CSVConnector(IPluginLogger? logger, string? targetFolder, bool splitCSV)
        {
            _Logger = logger;
            _TargetFolder = targetFolder;
            _SplitCSV = splitCSV;
        }
        public void SendStatsEntry(ETerminalLogEntry entry)
        {
            var csvEntry = CSVEntry.CreateFrom(entry);
            HandleCSVEntry(csvEntry);
        }
        public void SendInterruptedStatsEntry(ETerminalInterruptedLogEntry entry)
        {
            var csvEntry = CSVEntry.CreateFrom(entry);
            HandleCSVEntry(csvEntry);
        }
        private void HandleCSVEntry(CSVEntry entry)
        {
            var rootDirectory = GetRootDirectory();
            var filePath = GetFilePath(rootDirectory);

            WriteOrAppendEntry(filePath, entry);

        }
        private string GetRootDirectory()
        {
            _Logger.LogInformation($"SF: TargetFolder -> {_TargetFolder} ");
            // A relative target folder is resolved against the process's current directory.
            string? filePath = Path.GetFullPath(_TargetFolder);
            _Logger.LogInformation($"SF_FP: {filePath}");

            // Directory.CreateDirectory also creates any missing parent folders, so a nested
            // target path works on first use.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            return filePath;
        }
        private string GetFilePath(string rootDir)
        {
            _Logger.LogInformation($"SF: SplitCSV -> {_SplitCSV} ");
            var fileName = $"stats";
            var fileEnding = ".csv";
            string? filePath;
            if (_SplitCSV == false)
            {
                filePath = Path.Combine(rootDir, fileName + fileEnding);
            }
            else
            {
                // The yyyyMMdd format gives an eight-digit local date, so names look like
                // yyyyMMdd_stats.csv. The first row written after local midnight starts a new
                // file, which gets its own header.
                var dateFileName = DateTime.Now.ToString("yyyyMMdd");

                filePath = Path.Combine(rootDir, dateFileName + "_" + fileName + fileEnding);
            }
            _Logger.LogInformation($"SF_FP: {filePath}");

            return filePath;
        }
        private void WriteOrAppendEntry(string filePath, CSVEntry entry)
        {
            // Existence must be checked before opening, because FileMode.Append creates a missing
            // file. After that point the file would always exist, and this flag alone decides
            // whether a header is written.
            var emptyFile = !File.Exists(filePath);
            // Create Configuration
            CsvConfiguration csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = ";"
            };

            // Append positions the stream at the end and creates the file if it is absent, so
            // earlier rows are never overwritten.
            using (FileStream stream = File.Open(filePath, FileMode.Append))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    using (CsvWriter csv = new CsvWriter(writer, csvConfiguration, false))
                    {
                        if (emptyFile)
                        {
                            // Header and record both follow the Index and Name attributes on
                            // CSVEntry, so column order and headings stay aligned.
                            csv.WriteHeader<CSVEntry>();
                            csv.NextRecord();
                        }

                        csv.WriteRecord<CSVEntry>(entry);
                        csv.NextRecord();
                    }
                }
            }
        }


    }
}

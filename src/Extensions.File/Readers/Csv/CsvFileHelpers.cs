/*
 * Opens a CSV file only long enough to parse its first row as a header and returns those fields,
 * closing the file afterwards.
 */
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace BRASATEC.Files.Readers.Csv
{
    public static class CsvFileHelpers
    {
        public static string[] GetFirstRow(string file, CultureInfo locale = null)
        {
            var inputConfig = new CsvConfiguration(locale ?? CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true
            };

            using (var sr = new StreamReader(file))
            using (var csv = new CsvReader(sr, inputConfig, false))
            {
                // Read moves to the first row, and ReadHeader then turns it into HeaderRecord.
                csv.Read();
                csv.ReadHeader();

                return csv.HeaderRecord;
            }
        }
    }
}

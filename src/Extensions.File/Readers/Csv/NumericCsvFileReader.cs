using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using BRASATEC.Extensions.File.Core;

namespace BRASATEC.Files.Readers.Csv
{
    /*
     * The whole point of this class is to determine
     * whether there is a header row or not. The way this class
     * functions is by collecting the first of the CSV file
     * and determining whether it contains only numeric values.
     * If it does, then it isn't a header row.
     */
    public class NumericCsvFileReader : CsvFileReader
    {
        /// <summary>
        /// Decides whether the file has a header by checking if the first row is all numeric.
        /// </summary>
        public bool HasHeader { get; private set; }

        /// <summary>
        /// Set once in the constructor. It replaces Reader.HeaderRecord so the generated names are
        /// available when there is no header.
        /// </summary>
        public override string[] ColumnLabels { get; }

        /// <summary>
        /// columnsWithAlphanumeric holds zero-based column indices that are left out of the numeric
        /// test.
        /// </summary>
        public NumericCsvFileReader(string file, CultureInfo locale, params int[] columnsWithAlphanumeric)
        {
            if (!System.IO.File.Exists(file))
            {
                throw new FileNotFoundException();
            }

            if (!FileHelpers.ContainsData(file))
            {
                throw new Exception("The file contains no data.");
            }

            var hasHeader = false;
            var firstRow = CsvFileHelpers.GetFirstRow(file, locale);

            if (firstRow != null)
            {
                for (var i = 0; i < firstRow.Length; i++)
                {
                    /*
                     * This section checks to see whether the first row contains a header row or records by seeing whether the items in the array cast
                     * to a <code>double</code>. If they do cast, then we can assume that the item is part of the record set (since headers aren't
                     * numeric).
                     */
                    if (columnsWithAlphanumeric != null && columnsWithAlphanumeric.Contains(i))
                    {
                        continue; /* This should be considered alphanumeric */
                    }

                    double parsedNumeric;
                    // Blank cells are ignored. A single other cell that fails to parse marks the
                    // row as a header. For example, "x,2" has a header, while "1,,3" does not.
                    if (!String.IsNullOrWhiteSpace(firstRow[i]) &&
                        !double.TryParse(firstRow[i], NumberStyles.Float | NumberStyles.AllowThousands, locale, out parsedNumeric))
                    {
                        hasHeader = true;
                    }
                }
            }

            if (!hasHeader)
            {
                // Three fields become "Column 1", "Column 2" and "Column 3". The values are
                // overwritten only in this array, and the file is reread from the start.
                for (var i = 0; i < firstRow.Length; i++)
                {
                    firstRow[i] = string.Format("Column {0}", i + 1);
                }
            }

            // Filename is needed for SeekToBegin to reopen the file.
            Filename = file;

            Reader = new CsvReader(new StreamReader(file),
                new CsvConfiguration(locale)
                {
                    HasHeaderRecord = hasHeader
                }, false);

            HasHeader = hasHeader;
            ColumnLabels = firstRow;

            // The header row is consumed here so that the first ReadRecord returns data.
            if (hasHeader)
            {
                Reader.Read();
                Reader.ReadHeader();
            }
        }
    }
}

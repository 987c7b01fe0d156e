/*
 * Reads CSV records from a named file using CsvStreamReader's parsing. It keeps the file name so
 * SeekToBegin can reopen the file and restart with the same culture and header setting.
 */
using System;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;
using BRASATEC.Extensions.File.Core;

namespace BRASATEC.Files.Readers.Csv
{
    public class CsvFileReader : CsvStreamReader
    {
        protected string Filename;

        /// <summary>
        /// Lets subclasses check the file and set Filename and Reader themselves.
        /// </summary>
        protected CsvFileReader()
        {
        }

        public CsvFileReader(string file, bool hasHeader = false, CultureInfo locale = null)
        {
            if (!System.IO.File.Exists(file))
            {
                throw new FileNotFoundException();
            }

            if (!FileHelpers.ContainsData(file))
            {
                throw new Exception("The file contains no data.");
            }

            Filename = file;

            // The false argument makes the CsvReader own the StreamReader, so disposing the
            // CsvReader also closes the file.
            Reader = new CsvReader(new StreamReader(file),
                new CsvConfiguration(locale ?? CultureInfo.InvariantCulture)
                {
                    HasHeaderRecord = hasHeader
                }, false);

            if (hasHeader)
            {
                Reader.Read();
                Reader.ReadHeader();
            }
        }

        public void SeekToBegin()
        {
            if (Reader != null)
            {
                var wasHeaderRecord = Reader.Configuration.HasHeaderRecord; /* Store this value before we close the file */
                // Locale reads through Reader, so it must also be captured before Dispose.
                var locale = Locale;

                Reader.Dispose();

                Reader = new CsvReader(new StreamReader(Filename),
                    new CsvConfiguration(locale)
                    {
                        HasHeaderRecord = wasHeaderRecord
                    }, false);

                // Skip the header again so the next ReadRecord returns the first data row.
                if (wasHeaderRecord)
                {
                    Reader.Read();
                    Reader.ReadHeader();
                }
            }
        }
    }
}

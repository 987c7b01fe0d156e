/*
 * Wraps a CsvHelper reader over a text reader and hands out records one at a time, as string
 * arrays, as dictionaries keyed by header labels, or lazily through enumeration. When a header is
 * requested, the constructor consumes it at once, so the first read returns data. Disposal goes
 * through Close, which releases the reader only when the instance was told to close the stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace BRASATEC.Files.Readers.Csv
{
    public class CsvStreamReader : IEnumerable<string[]>, IDisposable
    {
        protected CsvReader Reader;
        /// <summary>
        /// Defaults to true so subclass constructors that never set it still close their stream.
        /// </summary>
        private readonly bool _closeStream = true;

        protected CsvStreamReader()
        {
        }

        public CsvStreamReader(TextReader stream, bool hasHeader = false, bool closeStream = true, CultureInfo locale = null)
        {
            _closeStream = closeStream;

            Reader = new CsvReader(stream,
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

        public CultureInfo Locale
        {
            get { return Reader.Configuration.CultureInfo; }
        }

        public int ColumnCount
        {
            get
            {
                // Zero when no header was read, because HeaderRecord is then null.
                return ColumnLabels?.Length ?? 0;
            }
        }

        public virtual string[] ColumnLabels
        {
            get { return Reader.HeaderRecord; }
        }

        public int Line
        {
            // Taken from the parser's raw row counter, so a consumed header row is counted too.
            get { return Reader.Context.Parser.RawRow; }
        }

        public string[] ReadRecord()
        {
            // Returns null at the end of input, and GetEnumerator relies on that null to stop.
            if (!Reader.Read())
            {
                return null;
            }

            var values = new List<string>();
            for (var i = 0; i < Reader.Context.Parser.Record.Length; i++)
            {
                var s = Reader[i];
                if (s != null)
                {
                    values.Add(s);
                }
                else
                {
                    values.Add(Reader[i].ToString(Locale));
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Needs a header, because keys come from ColumnLabels by position. Duplicate labels make
        /// Add throw, and a null comparer gives the default ordinal string comparison.
        /// </summary>
        public Dictionary<string, string> ReadRecordAsDictionary(IEqualityComparer<string> keyComparer = null)
        {
            if (!Reader.Read())
            {
                return null;
            }

            var values = new Dictionary<string, string>(keyComparer);
            for (var i = 0; i < Reader.Context.Parser.Record.Length; i++)
            {
                var s = Reader[i];
                if (s != null)
                {
                    values.Add(ColumnLabels[i], s);
                }
                else
                {
                    values.Add(ColumnLabels[i], Reader[i].ToString(Locale));
                }
            }

            return values;
        }

        public void Close()
        {
            if (_closeStream)
            {
                // With closeStream false the reader is left alone, so the caller keeps ownership
                // of the TextReader.
                Reader?.Dispose();
                Reader = null;
            }
        }

        #region IEnumerable

        /// <summary>
        /// Each step reads the next record from the current position, so a second enumeration
        /// continues from there instead of restarting.
        /// </summary>
        public IEnumerator<string[]> GetEnumerator()
        {
            var data = ReadRecord();
            while (data != null)
            {
                yield return data;
                data = ReadRecord();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public void Dispose()
        {
            Close();
        }
    }
}

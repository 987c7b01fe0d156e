/*
 * Uses xUnit to test the CSV readers: a stream reader over in-memory text, a file reader over
 * temporary files, a numeric reader that decides whether the first row is a header, and a helper
 * that returns a file's first row. Most tests start from the shared People sample or a small
 * literal and check labels, column counts, records, dictionaries, stream closing and error cases.
 * Temporary files come from Write, which returns the path of a new file holding the given text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BRASATEC.Files.Readers.Csv;
using CsvHelper;
using Xunit;

namespace BRASATEC.Extensions.File.Tests
{
    public class CsvReaderTests
    {
        /// <summary>
        /// A header row and two records, used by most tests below.
        /// </summary>
        private const string People = "name,age\nann,31\nbob,42\n";

        private static string Write(string text)
        {
            // GetTempFileName creates an empty file with a unique name, so each call writes to its
            // own file.
            var path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void StreamReaderReadsHeaderAndRecords()
        {
            // Passing true makes the first row the header, so ColumnLabels is taken from it and
            // ReadRecord starts at ann.
            using (var reader = new CsvStreamReader(new StringReader(People), true))
            {
                Assert.Equal(new[] { "name", "age" }, reader.ColumnLabels);
                Assert.Equal(2, reader.ColumnCount);
                Assert.Equal(new[] { "ann", "31" }, reader.ReadRecord());
                // Enumeration continues from the current position, so only bob remains after ann,
                // and ReadRecord then returns null at the end of input.
                Assert.Equal(new[] { new[] { "bob", "42" } }, reader.ToList());
                Assert.Null(reader.ReadRecord());
            }

            // Without the header flag, the first row comes back as an ordinary record.
            using (var reader = new CsvStreamReader(new StringReader(People)))
            {
                Assert.Equal(new[] { "name", "age" }, reader.ReadRecord());
            }

            // Both the enumerator and the dictionary read must throw CsvHelper's BadDataException
            // when a quote closes in the middle of a field, as in "b"o.
            foreach (var read in new Func<CsvStreamReader, object>[] { r => r.ToList(), r => r.ReadRecordAsDictionary() })
            {
                using (var reader = new CsvStreamReader(new StringReader("name\n\"b\"o\n"), true))
                {
                    Assert.Throws<BadDataException>(() => read(reader));
                }
            }
        }

        [Fact]
        public void ReadRecordAsDictionaryKeysByLabels()
        {
            using (var reader = new CsvStreamReader(new StringReader(People), true))
            {
                Assert.Equal(new Dictionary<string, string> { ["name"] = "ann", ["age"] = "31" }, reader.ReadRecordAsDictionary());
                // The comparer passed in controls key matching, so NAME finds the name column.
                Assert.Equal("bob", reader.ReadRecordAsDictionary(StringComparer.OrdinalIgnoreCase)["NAME"]);
            }
        }

        [Fact]
        public void CloseClosesTheStreamOnlyWhenAsked()
        {
            var kept = new StringReader(People);
            // With closeStream false the StringReader stays open and the header line can still be
            // read; by default Close also closes it, and later reads throw.
            new CsvStreamReader(kept, closeStream: false).Close();
            Assert.Equal("name,age", kept.ReadLine());

            var closed = new StringReader(People);
            new CsvStreamReader(closed).Close();
            Assert.Throws<ObjectDisposedException>(() => closed.ReadLine());
        }

        [Fact]
        public void LocaleGivesTheDelimiter()
        {
            // German culture uses the comma as its decimal separator, so the test expects a
            // semicolon delimiter and keeps 1,5 as one field.
            using (var reader = new CsvStreamReader(new StringReader("1,5;2\n"), locale: new CultureInfo("de-DE")))
            {
                Assert.Equal(new[] { "1,5", "2" }, reader.ReadRecord());
            }
        }

        [Fact]
        public void FileReaderReadsAFileAndRefusesMissingOrEmptyOnes()
        {
            using (var reader = new CsvFileReader(Write(People), true))
            {
                Assert.Equal(new[] { new[] { "ann", "31" }, new[] { "bob", "42" } }, reader.ToList());
            }

            // A random GUID name inside the temp folder gives a path that does not exist.
            Assert.Throws<FileNotFoundException>(() => new CsvFileReader(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            // An empty file and a file with only newlines and spaces must both be rejected with
            // the same message by both file readers.
            foreach (var text in new[] { "", "\n  \n\n" })
            {
                Assert.Equal("The file contains no data.", Assert.Throws<Exception>(() => new CsvFileReader(Write(text))).Message);
                Assert.Equal("The file contains no data.", Assert.Throws<Exception>(() => new NumericCsvFileReader(Write(text), CultureInfo.InvariantCulture)).Message);
            }
        }

        [Fact]
        public void SeekToBeginReadsTheHeaderAgain()
        {
            using (var reader = new CsvFileReader(Write(People), true))
            {
                // Reading to the end first shows that SeekToBegin rewinds fully and reads the
                // header again before the records.
                reader.ToList();
                reader.SeekToBegin();
                Assert.Equal(new[] { "name", "age" }, reader.ColumnLabels);
                Assert.Equal(new[] { "ann", "31" }, reader.ReadRecord());
            }
        }

        [Fact]
        public void NumericReaderFindsTheHeader()
        {
            // With no extra argument the reader decides for itself, and the text row name,age
            // above numeric rows is taken as the header.
            using (var reader = new NumericCsvFileReader(Write(People), CultureInfo.InvariantCulture))
            {
                Assert.True(reader.HasHeader);
                Assert.Equal(new[] { "name", "age" }, reader.ColumnLabels);
                Assert.Equal(new[] { "ann", "31" }, reader.ReadRecord());
            }

            // With the extra argument 0 the test expects no header, so id,1 comes back as the
            // first record.
            using (var reader = new NumericCsvFileReader(Write("id,1\n2,3\n"), CultureInfo.InvariantCulture, 0))
            {
                Assert.False(reader.HasHeader);
                Assert.Equal(new[] { "id", "1" }, reader.ReadRecord());
            }

            // Under de-DE, 2.000,5 parses as 2000.5, so the first row counts as data, not a
            // header.
            using (var reader = new NumericCsvFileReader(Write("2.000,5;3\n4;5\n"), new CultureInfo("de-DE")))
            {
                Assert.False(reader.HasHeader);
            }
        }

        [Fact]
        public void NumericReaderLabelsColumnsOfANumericFirstRow()
        {
            // Declared as the base type so the numeric reader is checked through the CsvFileReader
            // members.
            CsvFileReader reader = new NumericCsvFileReader(Write("1,2.5\n3,4\n"), CultureInfo.InvariantCulture);
            using (reader)
            {
                Assert.False(((NumericCsvFileReader)reader).HasHeader);
                // A numeric first row gets generated labels numbered from 1 and is still returned
                // as the first record.
                Assert.Equal(new[] { "Column 1", "Column 2" }, reader.ColumnLabels);
                Assert.Equal(2, reader.ColumnCount);
                Assert.Equal(new Dictionary<string, string> { ["Column 1"] = "1", ["Column 2"] = "2.5" }, reader.ReadRecordAsDictionary());
                Assert.Equal(new[] { "3", "4" }, reader.ReadRecord());
            }
        }

        [Fact]
        public void GetFirstRowReadsTheFirstRow()
        {
            // GetFirstRow takes a file path and returns the fields of its first row.
            Assert.Equal(new[] { "name", "age" }, CsvFileHelpers.GetFirstRow(Write(People)));
        }
    }
}

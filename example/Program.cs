/*
 * Reads the CSV file named by the first argument using invariant culture, then prints whether a
 * header was found, the quoted labels and each record.
 */
using System;
using System.Globalization;
using BRASATEC.Files.Readers.Csv;

using (var reader = new NumericCsvFileReader(args[0], CultureInfo.InvariantCulture))
{
    Console.WriteLine(reader.HasHeader ? "header found" : "no header");
    Console.WriteLine("labels: \"" + string.Join("\",\"", reader.ColumnLabels) + "\"");
    foreach (var record in reader)
    {
        Console.WriteLine(string.Join(" | ", record));
    }
}

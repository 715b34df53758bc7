/*
 * Reads CSV files through CsvReader. OpenReader first reads only the header line via ReadHeader to
 * build a DataFileSchema of string fields, then opens the file again and returns a CsvReader that
 * starts from the top and skips the header when hasHeader is set. EnumerateRecords and
 * EnumerateValues wrap OpenReader in iterators that dispose the reader when enumeration ends.
 * Encoding defaults to UTF-8 when none is given.
 */
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using DataFileTools.New;
using Utils.Parsing;

namespace TextProcessing;

public static class CsvFile
{
    public static IEnumerable<IDataFileRecord> EnumerateRecords(
        string path,
        bool hasHeader = true,
        int numberOfColumns = int.MaxValue, // Akzeptiert und leitet weiter
        char separator = ',',
        char quote = '"',
        Encoding? encoding = null)
    {
        // Because the method is an iterator, the reader is disposed when the caller finishes or
        // abandons the foreach, not when this method is called.
        using var reader = OpenReader(path, hasHeader, numberOfColumns, separator, quote, encoding);
        foreach (var record in reader) {
            // CsvReader hands back one shared Record whose values change on each step, so each
            // yield wraps it together with the schema instead of returning it directly.
            yield return new CopiedDataRecord(record, reader.Schema); // Kopiere das Record-Objekt
        }
    }
    
    public static IEnumerable<string[]> EnumerateValues(
        string path,
        bool hasHeader = true,
        int numberOfColumns = int.MaxValue, // Akzeptiert und leitet weiter
        char separator = ',',
        char quote = '"',
        Encoding? encoding = null)
    {
        using var reader = OpenReader(path, hasHeader, numberOfColumns, separator, quote, encoding);
        foreach (var record in reader) {
            // The array is taken before the next line replaces the shared record's values.
            yield return record.ToArray(); // Kopiere das Array
        }
    }
    
    /// <summary>
    /// Reads only the header line and returns the column captions.
    /// </summary>
    public static String[] ReadHeader (
        String path,
        Char separator = ',',
        Char quote = '"',
        Encoding? encoding = null)
    {
        { if (encoding is null) { encoding = Encoding.UTF8; } }
        
        // Only the first line is read; an empty file yields null and so an empty array.
        var firstLine = File.ReadLines(path, encoding).FirstOrDefault();
        return (firstLine is null
                   ? null
                   : Utils.Parsing.Csv.CsvSplit(firstLine, separator, quote, int.MaxValue, CsvThreadSafetyMode.None)
                       ?.ToArray()) ??
               Array.Empty<string>();
    }
    
    /// <summary>
    /// Opens a CSV file and provides sequential access via <see cref="CsvReader"/> which implements
    /// <see cref="IDataFileReader"/>. The caller is responsible for disposing the reader.
    /// </summary>
    public static IDataFileReader OpenReader(
        string path,
        bool hasHeader = true,
        int numberOfColumns = int.MaxValue,
        char separator = ',',
        char quote = '"',
        Encoding? encoding = null)
    {
        { if (encoding is null) { encoding = Encoding.UTF8; } }

        var actualFields = new List<DataField>();
        var headerValues = ReadHeader(path, separator, quote, encoding);

        for (int i = 0; i < headerValues.Length; i++) {
            // Without a header, the first line still sets the column count, and names are numbered
            // from one: a first line with three values gives Column_1 to Column_3.
            string name = hasHeader ? headerValues[i].Trim() : $"Column_{i + 1}";
            actualFields.Add(new DataField(name, DataType.String, 0, 0, 0, i));
        }
        
        var finalSchema = new DataFileSchema(
            DataFileType.CSV,
            false,
            path,
            hasHeader,
            actualFields!,
            encoding);
            
        // The file is opened a second time here, apart from the ReadLines pass above;
        // FileShare.Read lets other readers open it as well.
        var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        var textReader = new StreamReader(stream, encoding);
        
        // With leaveOpen set to false, disposing the CsvReader disposes the StreamReader and,
        // through it, the FileStream.
        return new CsvReader(textReader, finalSchema, separator, quote, numberOfColumns, leaveOpen: false);
    }
}

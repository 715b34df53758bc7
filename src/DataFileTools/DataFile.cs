using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using MiscUtils;
using Utils.Parsing;

namespace DataFileTools
{
    /// <summary>
    /// Represents the attributes of a data file, including its file type, compression status, file name, header presence, and field definitions.
    /// </summary>
    /// <remarks>The <see cref="DataFile"/> class encapsulates metadata and structure information for a
    /// data file. It is immutable, with all properties being set during construction and guaranteed to be non-null.
    /// Use this class to provide a structured representation of a data file, such as its type, compression status, and
    /// field definitions.</remarks>
    public sealed class DataFile
    {
        /// <summary>
        /// Represents a field with its associated metadata and JSON serialization attributes.
        /// </summary>
        /// <param name="Name">The name of the field.</param>
        /// <param name="DataType">The data type of the field.</param>
        /// <param name="minWidth">The minimum width of the field</param>
        /// <param name="MaxWidth">The maximum width of the field</param>
        /// <param name="MaxPrec">The maximum precision of the field.</param> 
        /// <param name="FirstLine">The first line of data from the corresponding data file column</param>
        /// <param name="Index"> The zero based field Index</param>
        public struct Field(string name, DataType dataType, int minWidth, int maxWidth, int maxPrec, string firstLine, int index)
        {
            /// <summary>
            /// The name of the field.
            /// </summary>
            [JsonInclude] public string name = name;

            /// <summary>
            /// The data type of the field.
            /// </summary>
            [JsonInclude] public DataType dataType = dataType;

            /// <summary>
            /// The minimum width of the field.
            /// </summary>
            [JsonInclude] public int minWidth = minWidth;
            
            /// <summary>
            /// The maximum width of the field.
            /// </summary>
            [JsonInclude] public int maxWidth = maxWidth;

            /// <summary>
            /// The maximum precision of the field.
            /// </summary>
            [JsonInclude] public int maxPrec = maxPrec;
            
            /// <summary>
            /// The first line of data from the corresponding data file column
            /// </summary>
            [JsonIgnore] public string firstLine = firstLine;
            
            /// <summary>
            /// The zero based field Index
            /// </summary>
            [JsonInclude] public int index = index;

            /// <summary>
            /// Deconstructs the <see cref="Field"/> instance into its components.
            /// </summary>
            /// <remarks>This method allows the <see cref="Field"/> instance to be deconstructed into its
            /// constituent properties, which can be useful for pattern matching or tuple-like operations.</remarks>
            /// <param name="name">When this method returns, contains the name of the field.</param>
            /// <param name="dataType">When this method returns, contains the data type of the field.</param>
            /// <param name="minWidth">When this method returns, contains the minimum width of the field.</param>
            /// <param name="maxWidth">When this method returns, contains the maximum width of the field.</param>
            /// <param name="maxPrec">When this method returns, contains the maximum precision of the field.</param>
            /// <param name="firstLine">When this method returns, contains the first line of the field.</param>
            /// <param name="index">When this method returns, contains the zero-based index of the field.</param>
            public void Deconstruct(out string name, out DataType dataType, out int minWidth, out int maxWidth, out int maxPrec, out string firstLine, out int index)
            {
                name = this.name;
                dataType = this.dataType;
                minWidth = this.minWidth;
                maxWidth = this.maxWidth;
                maxPrec = this.maxPrec;
                firstLine = this.firstLine;
                index = this.index;
            }

            /// <summary>
            /// Merges the current <see cref="Field"/> with the specified <see cref="Field"/> and returns a new <see
            /// cref="Field"/>.
            /// </summary>
            /// <param name="other">The other <see cref="Field"/> to merge with the current field.</param>
            /// <returns>A new <see cref="Field"/> that represents the result of merging the current field with the specified other
            /// field.</returns>
            public Field Merge(Field other)
            {
                return Merge(this, other);
            }

            /// <summary>
            /// Merges two <see cref="Field"/> objects into a single <see cref="Field"/> by combining their
            /// metadata.
            /// </summary>
            /// <remarks>The merged <see cref="Field"/> retains the <paramref name="a"/>'s index and first line while combining the data types and
            /// width constraints of both fields.</remarks>
            /// <param name="a">The first <see cref="Field"/> to merge. This field provides the name, index, and first line of the merged
            /// field.</param>
            /// <param name="b">The second <see cref="Field"/> to merge. This field contributes precedence to the data type and width
            /// calculations.</param>
            /// <returns>A new <see cref="Field"/> that represents the result of merging the properties of <paramref name="a"/> and
            /// <paramref name="b"/>. The resulting field includes the name, index, and first line from <paramref name="a"/>, 
            /// and combines the data types, maximum precision, maximum width, and minimum width from both fields.</returns>
            public static Field Merge(Field a, Field b)
            {
                // The merge keeps the wider of the two types by enum order, so it relies on
                // DataType values being ordered from narrowest to widest; the widths widen in both
                // directions, e.g. minWidth 2 and 5 with maxWidth 4 and 9 give 2 and 9.
                return new Field()
                {
                    firstLine = a.firstLine,
                    index = a.index,
                    name = a.name,
                    dataType = (DataType)Math.Max((int)a.dataType, (int)b.dataType),
                    maxPrec = Math.Max(a.maxPrec, b.maxPrec),
                    maxWidth = Math.Max(a.maxWidth, b.maxWidth),
                    minWidth = Math.Min(a.minWidth, b.minWidth),
                };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFile"/> class with the specified file type, compression
        /// status, file name, header presence, and field definitions.
        /// </summary>
        /// <param name="fileType">The <see cref="DataFileType"/> representing the type of the data file.</param>
        /// <param name="isCompressed">A value indicating whether the data file is compressed.
        /// <see langword="true"/> if the file is compressed; otherwise, <see langword="false"/>.</param>
        /// <param name="fileName">The name of the data file. Cannot be <see langword="null"/>.</param>
        /// <param name="header">A value indicating whether the data file includes a header. 
        /// <see langword="true"/> if the file includes a header; otherwise, <see langword="false"/>.</param>
        /// <param name="fields">An array of <see cref="Field"/> objects representing the fields in the data file. Cannot be <see
        /// langword="null"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="fileName"/> or <paramref name="fields"/> is <see langword="null"/>.</exception>
        public DataFile(DataFileType fileType, bool isCompressed, string fileName, bool header, Field[] fields)
        {
            FileType = fileType;
            IsCompressed = isCompressed;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Header = header;
            Fields = fields ?? throw new ArgumentNullException(nameof(fields));
        }

        /// <summary>
        /// Gets the type of the data file being analyzed.
        /// </summary>
        public DataFileType FileType { get; private set; }

        /// <summary>
        /// Gets the name of the file associated with this instance.
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the data file includes a header.
        /// </summary>
        public bool Header { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the data file is compressed.
        /// </summary>
        public bool IsCompressed { get; private set; }
        
        /// <summary>
        /// Gets the collection of fields in this instance.
        /// </summary>
        public Field[] Fields { get; private set; }

        /// <summary>
        /// Enumerates all records of the specified data file type. 
        /// </summary>
        /// <remarks>The method processes the file according to the specified <paramref name="fileType"/>
        /// and yields each record alongside a progress indicator. The progress value represents the fraction of the file
        /// processed, ranging from 0.0 (start) to 1.0 (complete).</remarks>
        /// <param name="fileName">The path to the file containing the records to be enumerated. The file must exist and be accessible.</param>
        /// <param name="fileType">The type of the file, which determines how the records are parsed.</param>
        /// <param name="skipHeader">A value indicating whether to skip the first line of the file, assuming it contains headers. <see
        /// langword="true"/> to skip the header; otherwise, <see langword="false"/>.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of tuples, where each tuple contains:  <list type="bullet"> <item><description>
        /// A <see cref="string"/> array representing the fields of the record.</description></item> <item><description>
        /// A <see cref="float"/> value indicating the progress of the enumeration, ranging from 0.0 to 1.0.</description></item></list>
        /// </returns>
        public static IEnumerable<(string[], float)> Records(string fileName, DataFileType fileType, bool skipHeader)
        {
            switch (fileType)
            {
                case DataFileType.DBF:
                    // Progress is one past the current record over the record count, so the last
                    // of 200 records reports 200 / 200 = 1.0.
                    return DBase.DbfIn.Records(fileName).Select(x => (x.Item2, (x.Item1.CurrentRecord + 1f) / x.Item1.RecordCount));
                default:
                {
                    // The header line is skipped before splitting, and every value is trimmed in
                    // place before the row and its progress are yielded.
                    return ReadLines(fileName).Skip(skipHeader ? 1 : 0).Select(row =>
                        (fileType == DataFileType.CSV ? row.Item1.CsvSplit().ToArray() : row.Item1.Split('\t'), row.Item2)).Select(row =>
                        {
                            for (var n = 0; n < row.Item1.Length; n++)
                            {
                                row.Item1[n] = row.Item1[n].Trim();
                            }

                            return (row.Item1, row.Item2);
                        });
                }
            }
        }

        static IEnumerable<(string, float)> ReadLines(string fileName)
        {
            // The length is held as a float so the division below gives a fraction rather than an
            // integer quotient.
            float length = new FileInfo(fileName).Length;

            using var streamReader = new StreamReader(File.OpenRead(fileName));
            while (streamReader.ReadLine() is { } line)
            {
                // The position is that of the underlying stream, which reads ahead in buffered
                // blocks, so the fraction advances in steps and can reach 1.0 before the last
                // lines are yielded.
                yield return (line, streamReader.BaseStream.Position / length);
            }
        }
        
        /// <summary>
        /// Analyzes a data file and returns a <see cref="DataFile"/> object that encapsulates the structure and
        /// metadata of the file.
        /// </summary>
        /// <remarks>If a format file with the same name as <paramref name="fileName"/> but with a &quot;.json&quot;
        /// extension exists  and is more recent than the data file, the format file is used instead of analyzing the data
        /// file directly.  If such a format file does not exist or is outdated,  the data file is analyzed, and a new
        /// format file is saved for future use.</remarks>
        /// <param name="fileName">The path to the data file to analyze. The file must exist.</param>
        /// <param name="fileType">The type of the data file. If set to <see cref="DataFileType.NONE"/>, the file type is auto-detected.</param>
        /// <param name="hasHeader">A value indicating whether the file contains a header row. If <see langword="null"/>, the presence of a header is
        /// auto-detected.</param>
        /// <param name="nullValues">An optional array of strings representing values that should be treated as null or missing during analysis.</param>
        /// <param name="nRows">The number of rows to read from the file for analysis.</param>
        /// <param name="disableFormatFileUsage">A value indicating whether to disable the use of a format file. Set to <see langword="true"/> to force
        /// analysis of the data file.</param>
        /// <returns>A <see cref="DataFile"/> object containing the structure and metadata of the analyzed file.</returns>
        /// <exception cref="FileNotFoundException">Thrown if the specified file does not exist.</exception>
        /// <exception cref="Exception">Thrown if the analysis process fails due to an unexpected error.</exception>
        public static DataFile Analyze(string fileName, DataFileType fileType = DataFileType.NONE, bool? hasHeader = null, string[] nullValues = null, int nRows = 100, bool disableFormatFileUsage = false)
        {
            if (!File.Exists(fileName))
            {
                // The check comes first so that a missing file is reported as such rather than as
                // a failed analysis.
                throw new FileNotFoundException(null, fileName);
            }

            var jsonFile = Path.ChangeExtension(fileName, ".json");
            
            // The cached description is used only when it is newer than the data file; DBF files
            // always skip it and are analyzed from their own field definitions.
            var canUseJsonFile = !disableFormatFileUsage && Path.GetExtension(fileName.ToLowerInvariant()) != ".dbf" &&
                                    File.Exists(jsonFile) &&
                                    File.GetLastWriteTimeUtc(jsonFile) > File.GetLastWriteTimeUtc(fileName);

            var formatAndFieldDescriptor = canUseJsonFile?
                Load(jsonFile) : 
                DoAnalyze(fileName, fileType, hasHeader, nullValues, nRows);

            if (formatAndFieldDescriptor == null)
            {
                // DoAnalyze returns null for every failure, including empty files, unknown formats
                // and exceptions, so this is the one place a failure surfaces.
                throw new Exception();
            }

            // A description is written only when it was freshly analyzed, so a cached one is not
            // rewritten with a newer time stamp.
            if (!canUseJsonFile && !disableFormatFileUsage)
            {
                formatAndFieldDescriptor.Save(jsonFile);
            }
            
            return formatAndFieldDescriptor;
        }

        private static DataFile DoAnalyze(string fileName, DataFileType fileType, bool? hasHeader, string[] nullValues, int nRows)
        {
            string tempFile = null;
            var inputFileName = fileName;

            try
            {
                // A zip is read through its first entry with a .dbf extension, which is copied to
                // a temporary file; a zip without such an entry is analyzed as it stands.
                if (Path.GetExtension(fileName).ToLowerInvariant() == ".zip")
                {
                    using var zipFile = ZipFile.OpenRead(fileName);
                    var entry = zipFile.Entries.FirstOrDefault(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".dbf");

                    if (entry != null)
                    {
                        tempFile = Path.GetTempFileName();
                        fileName = tempFile;
                        entry.ExtractToFile(tempFile, true);
                    }
                }

                if (fileType == DataFileType.NONE)
                {
                    // Only the first 64 KB are inspected when guessing the format.
                    const int sampleSize = 64 * 1024;
                    var buffer = new byte[sampleSize];
                    int bytesRead = 0;

                    using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            // An empty file has no format to detect.
                            return null;
                        }
                    }
                    
                    // A control byte other than tab, line feed or carriage return means the file
                    // is not text, so only the DBF reader is tried.
                    if (buffer.Take(bytesRead).Any(b => b < 32 && b != '\t' && b != '\n' && b != '\r'))
                    {
                        if (DBase.DbfIn.IsDbf(fileName))
                        {
                            fileType = DataFileType.DBF;
                            goto AnalyzeProperFileType;
                        }
                            
                        return null;
                    }

                    var lines = File.ReadLines(fileName).Take(2).ToArray();

                    // At least two lines are needed so the field counts of two rows can be
                    // compared.
                    if (lines is not [{ } firstLine, { } secondLine])
                    {
                        return null;
                    }

                    var tabs1 = firstLine.Count(ch => ch == '\t');
                    var tabs2 = 0;
                    
                    if (tabs1 > 0)
                    {
                        // Equal non-zero tab counts on the first two lines are taken as
                        // tab-separated; tabs2 stays 0 when the first line has no tabs.
                        if (tabs1 == (tabs2 = secondLine.Count(ch => ch == '\t')))
                        {
                            fileType = DataFileType.TAB;
                            goto AnalyzeProperFileType;
                        }
                    }

                    // if here, try with CSV
                    if (firstLine.CsvSplit().Count == secondLine.CsvSplit().Count)
                    {
                        fileType = DataFileType.CSV;
                    }
                    else if (tabs1 == 0 && tabs2 == 0)
                    {
                        // Lines without tabs whose CSV split counts differ are read as
                        // single-column tab-separated text.
                        fileType = DataFileType.TAB;
                    }
                    else
                    {
                        return null;
                    }
                }

                AnalyzeProperFileType:

                switch (fileType)
                {
                    case DataFileType.DBF:
                        using (var dbf = new DBase.DbfIn(fileName))
                        {
                            // The first record supplies the sample value shown for each field.
                            dbf.MoveTo(0);
                            var values = dbf.Fields();

                            return new DataFile(DataFileType.DBF, tempFile != null, inputFileName, header: true, Enumerable.Range(0, (int)dbf.ColumnCount).Select(n =>
                            {
                                dbf.GetColumn(n, out string name, out byte type, out _, out int width, out int prec);
                                // Only 'N' columns are typed as Double; every other DBF column
                                // type is read as String.
                                return new Field(name, type == 'N'? DataType.Double : DataType.String, width, width, prec, values[n], n);
                            }).ToArray());
                        }
                    case DataFileType.CSV:
                    case DataFileType.TAB:
                    {
                        // The first line is left out of the sample because it may be a header; it
                        // is judged separately below.
                        var lines = File.ReadLines(fileName).Skip(1).Take(nRows);
                        var sampleRows = fileType == DataFileType.CSV
                            ? lines.Select(line => line.CsvSplit().ToArray())
                            : lines.Select(line => line.Split('\t'));

                        var headerValues = File.ReadLines(fileName).First().Transform(line =>
                            fileType == DataFileType.CSV ? line.CsvSplit().ToArray() : line.Split('\t'));

                        var firstLineValues = File.ReadLines(fileName).Skip(1).FirstOrDefault()
                            ?.Transform(line => fileType == DataFileType.CSV
                                ? line.CsvSplit().ToArray()
                                : line.Split('\t')) ?? Enumerable.Repeat(string.Empty, headerValues.Length).ToArray();
                        
                        // The field count comes from the first line; later rows with more values
                        // have their extra values ignored.
                        var fieldCount = headerValues.Length;
                        var headerTypes = Enumerable.Range(0, fieldCount).Select(n => new DataTypeDesc(headerValues[n], nullValues)).ToArray();
                        var types = Enumerable.Range(0, fieldCount).Select(n => new DataTypeDesc()).ToArray();
                        
                        foreach (var values in sampleRows)
                        {
                            for (var f = 0; f < fieldCount; f++)
                            {
                                // A row shorter than the header just contributes no sample for its
                                // missing fields.
                                values.At(f)?.Callback(v => types[f].ApplySample(v.Trim(), nullValues));
                            }
                        }
                        
                        // A header is assumed when some first-line value reads as a string while
                        // the sampled data for that column is narrower, such as a name above a
                        // column of numbers.
                        var header = hasHeader ?? Enumerable.Range(0, fieldCount).Any(n => headerTypes[n].DataType == DataType.String && headerTypes[n].DataType > types[n].DataType);
                        
                        if (!header)
                        {
                            // Without a header, the first line is real data and is folded into the
                            // column types, without null values applied.
                            Enumerable.Range(0, fieldCount).ForEach(n => types[n].ApplySample(headerValues[n].Trim(), null));
                        }

                        return new DataFile(fileType, tempFile != null, inputFileName, header, Enumerable.Range(0, fieldCount).Select(n =>
                        {
                            // Fields have no name when the file has no header.
                            var fieldName = header? headerValues[n].Trim():  null;
                            var dataType = types[n];
                            // Without a header, the first line itself is the first data row.
                            var firstLine = header ? firstLineValues[n] : headerValues[n];
                            return (fieldName, dataType, firstLine?.Trim() ?? string.Empty, n);
                        }).Select(rec => new Field(rec.fieldName, rec.dataType.DataType, rec.dataType.MinWidth, rec.dataType.MaxWidth, rec.dataType.MaxPrec, rec.Item3, rec.n)).ToArray());
                    }
                    default:
                        return null;
                }
            }
            catch
            {
                // Any exception during analysis is reported as null, which Analyze turns into an
                // exception.
                return null;
            }
            finally
            {
                if (tempFile != null)
                {
                    // The extracted temporary copy is deleted on every path, including early
                    // returns and exceptions.
                    File.Delete(tempFile);
                }
            }
        }

        /// <summary>
        /// Enumerates the values of a data file based on the configuration of the current <see cref="DataFile"/>
        /// instance. 
        /// </summary>
        /// <remarks>This method supports multiple file types, including DBF, CSV, and TAB. If the file
        /// is compressed, the method will handle decompression automatically. The enumeration yields each row as an array
        /// of strings, where each string represents a value in the row.</remarks>
        /// <returns>An <see cref="IEnumerable{T}"/> where each element is an array of strings representing the values of a single
        /// row in the data file.</returns>
        public IEnumerable<string[]> EnumerateValues() => EnumerateValues(FileName);
        
        /// <summary>
        /// Enumerates the values of records from the specified data file, providing access to the underlying data
        /// structure.
        /// </summary>
        /// <remarks>For DBF files, records are read from the file or from the first DBF entry of a zipped file.
        /// For CSV and TAB files, the method uses custom parsing logic to handle delimiters and headers.</remarks>
        /// <param name="fileName">The path to the file to be enumerated. The file must exist and be of a supported type.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> where each element represents a record from the file as a
        /// sequence of string values.</returns>
        /// <exception cref="Exception">Thrown if the file type is not supported.</exception>
        public IEnumerable<string[]> EnumerateValues(string fileName)
        {
            switch (FileType)
            {
                case DataFileType.DBF:
                    // A zipped DBF is read from its entry in place, without extracting it to disk.
                    return IsCompressed ? ReadFirstZippedDbfEntry(fileName) : DBase.DbfIn.Records(fileName).Select(t => t.Item2);
                case DataFileType.CSV:
                    return TextProcessing.CsvFile.EnumerateValues(fileName, Header, int.MaxValue, ',');
                case DataFileType.TAB:
                    return File.ReadLines(fileName).Skip(Header ? 1 : 0).Select(line => line.Split('\t'));
                default:
                    throw new Exception();
            }

            IEnumerable<string[]> ReadFirstZippedDbfEntry(string fileName)
            {
                using var zipFile = ZipFile.OpenRead(fileName);
                var entry = zipFile.Entries.First(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".dbf");
                // The entry name is passed with the entry stream, and the stream and zip stay open
                // until enumeration ends or is disposed.
                using var dbfStream = new DBase.DbfIn(entry.Name, entry.Open(), false);

                foreach (var fields in dbfStream.Records())
                {
                    yield return fields;
                }
            }
        }
        
        /// <summary>
        /// Loads a <see cref="DataFile"/> instance from a JSON file.
        /// </summary>
        /// <remarks>The JSON 
        /// file must represent a valid serialized form of a <see cref="DataFile"/> object. The method ensures that the
        /// file's format matches the expected structure of the <see cref="DataFile"/> class.</remarks>
        /// <param name="fileName">The path to the JSON file containing the serialized <see cref="DataFile"/> data. The file must exist and
        /// contain valid JSON.</param>
        /// <returns>A new <see cref="DataFile"/> instance populated with the data deserialized from the specified file.</returns>
        public static DataFile Load(string fileName)
        {
            return JsonSerializer.Deserialize<DataFile>(File.ReadAllText(fileName));
        }

        /// <summary>
        /// Saves the current <see cref="DataFile"/> to disk using JSON format.
        /// </summary>
        /// <remarks>The file is written using the current serialization settings.  If the specified file
        /// already exists, it will be overwritten.</remarks>
        /// <param name="fileName">The path where the <see cref="DataFile"/> will be saved.  The file name must be valid and accessible.</param>
        public void Save(string fileName)
        {
            File.WriteAllText(fileName, JsonSerializer.Serialize(this));
        }

        /// <summary>
        /// Enumerates the values of a file as a sequence of string arrays. 
        /// </summary>
        /// <remarks>This method determines the file type based on the specified <paramref
        /// name="fileType"/>.  If the file type cannot be determined, the method throws an exception.</remarks>
        /// <param name="file">The path to the file to be analyzed.</param>
        /// <param name="fileType">The type of the file.  If set to <see cref="DataFileType.NONE"/>,  the method attempts to infer the type
        /// based on the file's contents.</param>
        /// <param name="hasHeader">Indicates whether the file has a header row.  If <see langword="null"/>, the method attempts to infer the
        /// presence of a header.</param>
        /// <param name="nullValues">An array of strings representing values that should be treated as null.</param>
        /// <param name="nRows">The maximum number of rows to read from the file.  Defaults to <see cref="int.MaxValue"/>.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of string arrays, where each array represents a row of values from the file.</returns>
        /// <exception cref="Exception">Thrown if the file cannot be analyzed or its type cannot be determined.</exception>
        public static IEnumerable<string[]> EnumerateValues(string file, DataFileType fileType = DataFileType.NONE,
            bool? hasHeader = null,
            string[] nullValues = null,
            int nRows = int.MaxValue)
        {
            var analysis = Analyze(file, fileType, hasHeader, nullValues, nRows);

            // Analyze throws rather than returning null, so the null check here is a second guard.
            return analysis?.EnumerateValues() ?? throw new Exception();
        }
    }
}

/*
 * Exports a sequence of rows through fixed steps that subclasses fill in. Export calls Preprocess,
 * WriteHeader, WriteRowData once per row, WriteFooter and Postprocess in that order, and reports
 * percent progress to an optional callback. Three sealed exporters plug into it: a comma-separated
 * text writer over a StreamWriter, a DBF writer over DBase.DbfOut, and a shapefile writer that
 * pairs a DbfOut attribute table with a Spatial.ShapeWriter. Each exporter owns the streams it
 * wraps and releases them only in Dispose, so callers dispose it after Export.
 */
using System.Diagnostics.CodeAnalysis;
using MiscUtils;

namespace DataExport;

//--------------------------------
/// <summary>
/// 数据导出器基类 . TColDef - 列定义类型,  TRowData - 行数据类型
/// </summary>
/// <typeparam name="TColDef"></typeparam>
/// <typeparam name="TRowData"></typeparam>
public abstract class DataExportBase<TColDef, TRowData>(TColDef[] columns) : IDisposable
{
    /// <summary>
    /// Called once per element of the rows passed to Export, in enumeration order, between
    /// WriteHeader and WriteFooter.
    /// </summary>
    protected abstract void WriteRowData([NotNull] TRowData rowData);
    public abstract void Dispose();

    #region 属性

    /// <summary>
    /// The base class only stores the column definitions; each subclass decides how they reach the
    /// output.
    /// </summary>
    protected TColDef[] Columns { get; } = columns;

    #endregion

    #region 方法

    /// <summary>
    /// The hooks default to doing nothing, so an exporter overrides only the stages its format
    /// needs.
    /// </summary>
    protected virtual void WriteHeader() { }

    protected virtual void WriteFooter() { }

    protected virtual void Preprocess() { }

    protected virtual void Postprocess() { }

    /// <summary>导出全部行数据,并通过回调报告进度</summary>
    public void Export(IEnumerable<TRowData>/*!*/rows, int totalRows = -1, Action<int> progressCallback = null)
    {
        // Starts at -1 so that the first SetProgress(0) counts as a change and the callback
        // receives 0 before any row is written.
        var progress = -1;
        SetProgress(0);

        Preprocess();

        WriteHeader();
        var currentRows = 0;
        //每写完一行立即发出当前进度(每行数比100多时<进度前进>就不会均匀)
        foreach (var row in rows)
        {
            // Without a positive totalRows no per-row percentage is computed, so the callback sees
            // only 0 and 100.
            if (totalRows > 0)
            {
                // The percentage is taken before the row is written and counts only rows already
                // finished. With totalRows = 200, the fourth row (currentRows 3) reports floor(300
                // / 200) = 1.
                SetProgress((int)Math.Floor(currentRows++ * 100d / totalRows));
            }
            WriteRowData(row);
        }
        WriteFooter();

        Postprocess();

        // 100 is reported after Postprocess, whether or not the row count matched totalRows.
        SetProgress(100);

        void SetProgress(int newProgress)
        {
            // Repeated values are suppressed, so the callback fires only when the percentage
            // changes.
            if (progress != newProgress)
            {
                progress = newProgress;
                progressCallback?.Invoke(progress);
            }
        }
    }
    #endregion
}
//--------------------------------
/// <summary>
/// 采用可读文本格式导出数据的主要流程
/// </summary>
public sealed class DataExportCsv : DataExportBase<string, string[]>
{
    private readonly TextWriter writer;
    private readonly bool writeHeaderLineFlag;

    //--------------------------------
    /// <param name="fileName">打开输出的文件名</param>
    /// <param name="columns">首行的标签列</param>
    /// <param name="header">指示是否输出首行列名</param>
    /// <param name="encoding">文本文件的文本编码. null 表示 <see cref="System.Text.UTF8Encoding" /> 但不输出字节序标志</param>
    public DataExportCsv(string fileName, string[] columns, bool header = true, System.Text.Encoding encoding = null) : this(File.Create(fileName), columns, header, encoding) { }

    //--------------------------------
    /// <summary>
    /// 输出到已打开的流, 其余参数与 <see cref="DataExportCsv.DataExportCsv(string, string[], bool, System.Text.Encoding)"/> 一致
    /// </summary>
    /// <param name="stream">输出流</param>
    /// <param name="columns">首行的标签列</param>
    /// <param name="header">指示是否输出首行列名</param>
    /// <param name="encoding">文本文件的文本编码. null 表示 <see cref="System.Text.UTF8Encoding" /> 但不输出字节序标志</param>
    public DataExportCsv(Stream stream, string[] columns, bool header = true, System.Text.Encoding encoding = null) : base(columns)
    {
        // A null encoding becomes UTF-8 with no byte order mark and no exception on invalid bytes.
        // The StreamWriter owns the stream, so disposing the exporter closes it.
        writer = new StreamWriter(stream, encoding ?? new System.Text.UTF8Encoding(false, false));
        writeHeaderLineFlag = header;
    }

    //--------------------------------
    public override void Dispose() => writer.Dispose();

    //--------------------------------
    protected override void WriteHeader()
    {
        if (writeHeaderLineFlag)
        {
            // Column names are joined with commas as they are, while row cells pass through Quote.
            writer.WriteLine(string.Join(",", Columns)); //输出首行
        }
    }

    //--------------------------------
    protected override void WriteRowData(string[] rowData) => writer.WriteLine(string.Join(",", rowData.Select(s => s.Quote(',', '"'))));
}

//--------------------------------
/// <summary>
/// DBF 文件写作器.
/// </summary>
public sealed class DataExportDbf : DataExportBase<(string name, bool strType, int width, int decCount), string[]>
{
    private readonly DBase.DbfOut dbf;

    public DataExportDbf(string fileName, (string name, bool isNumeric, int width, int decCount)[] columns) : this(File.Create(fileName), columns) { }

    public DataExportDbf(Stream s, (string name, bool isNumeric, int width, int decCount)[] columns) : base(columns)
    {
        dbf = new DBase.DbfOut(s, false, null);
        foreach (var (name, isNumeric, width, decCount) in columns)
        {
            // Columns are registered in array order, so the cells of every row written later must
            // follow the same order.
            dbf.AddColumn(name, isNumeric, width, decCount);
        }
    }

    public override void Dispose() => dbf.Dispose();

    /// <summary>
    /// Each row's string cells are handed straight to DbfOut.Write.
    /// </summary>
    protected override void WriteRowData(string[] rowData) => dbf.Write(rowData);
}

//--------------------------------
/// <summary>
/// Shapefile格式数据输出器
/// </summary>
public sealed class DataExportShapefile : DataExportBase<(string name, bool isNumeric, int width, int decCount), (string[] cols, Spatial.IShape geo)>
{
    private readonly Spatial.ShapeWriter/*!*/ shp;
    private readonly DBase.DbfOut/*!*/ dbf;

    public DataExportShapefile(string dbfFileName, string shpFileName, string shxFileName, Spatial.ShapeTypes shapeType, (string name, bool isNumeric, int width, int decCount)[] columns)
        : this(File.Create(dbfFileName), File.Create(shpFileName), File.Create(shxFileName), shapeType, columns) { }

    public DataExportShapefile(Stream sdbf, Stream sshp, Stream sshx, Spatial.ShapeTypes shapeType, (string name, bool isNumeric, int width, int decCount)[] columns) : base(columns)
    {
        dbf = new DBase.DbfOut(sdbf, false, null);
        // A single shape type applies to the whole file; the attribute table gets one column per
        // definition below.
        shp = new Spatial.ShapeWriter(sshp, sshx, shapeType, false);
        foreach (var (name, isNumeric, width, decCount) in columns)
        {
            dbf.AddColumn(name, isNumeric, width, decCount);
        }
    }

    public override void Dispose()
    {
        // Both writers are disposed, the attribute table first.
        dbf.Dispose();
        shp.Dispose();
    }

    protected override void WriteRowData((string[] cols, Spatial.IShape geo) rowData)
    {
        // Attributes and geometry are written together for each row, so the nth DBF record stays
        // paired with the nth shape.
        dbf.Write(rowData.cols);
        shp.WriteShape(rowData.geo);
    }
}

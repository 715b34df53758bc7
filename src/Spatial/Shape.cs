/*
 * Reads shapefile geometry together with its dBASE attribute table, from loose .shp/.shx/.dbf
 * files, from streams, or from zip archives that are either extracted to temporary files or opened
 * entry by entry. Every public entry point ends up constructing the private ShapeReader, which
 * reads the .shp header, optionally loads the .shx offset index, wraps the .dbf in a DbfIn and
 * yields each geometry paired with that DbfIn positioned on the matching record. Key and name
 * strings come from caller delegates, and the string-based overloads build delegates that cache
 * column indices in captured locals. The init callback runs when a reader is constructed and again
 * whenever enumeration starts, and the cleanup callback runs on Dispose after the streams are
 * closed, which is how extracted temporary files get deleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DBase;
using MiscUtils;
using static MiscUtils.Util;

namespace Spatial
  {
  // (Format described at http://www.esri.com/library/whitepapers/pdfs/shapefile.pdf)

  public static class Shape
    {
    /// <summary>
    /// Turns column names into key and name delegates. The indices are not looked up here but
    /// inside the init delegate, which ShapeReader runs against the open DbfIn, so they are set
    /// before any record is read.
    /// </summary>
    public static IShapeReader? ReadShapes( string fileNameShp , string? fileNameShx , string fileNameDbf , string keyFieldName , string nameFieldName ,
                                            Action<DbfIn>? init = null , Action? cleanup = null )
      {
      // -1 means "no column", so the delegates return null and ShapeReader falls back to the
      // record number as the key.
      int keyColIdx = -1;
      int nameColIdx = -1;
      return ReadShapes(fileNameShp , fileNameShx , fileNameDbf ,
                        dbf => keyColIdx >= 0 ? dbf.Field(keyColIdx) : null ,
                        dbf => nameColIdx >= 0 ? dbf.Field(nameColIdx) : null ,
                        dbf =>
                          {
                          // A null name skips the lookup. Any negative result from FindColumn is
                          // treated by the delegates above as "column absent".
                          keyColIdx = keyFieldName == null ? -1 : dbf.FindColumn(keyFieldName);
                          nameColIdx = nameFieldName == null ? -1 : dbf.FindColumn(nameFieldName);
                          init?.Invoke(dbf);
                          } , cleanup);
      }

    /// <summary>
    /// Opens the files read-only with FileShare.Read. The returned reader owns these streams and
    /// closes them in Dispose or DisposeStreams. Without an .shx name there is no index, so only
    /// enumeration works and Count and the indexer throw.
    /// </summary>
    public static IShapeReader? ReadShapes( string fileNameShp , string? fileNameShx , string fileNameDbf ,
                                            Func<DbfIn,string>? getKey , Func<DbfIn,string?>? getName ,
                                            Action<DbfIn>? init = null , Action? cleanup = null )
      {
      FileStream str = new FileStream(fileNameShp , FileMode.Open , FileAccess.Read , FileShare.Read);
      FileStream dbf = new FileStream(fileNameDbf , FileMode.Open , FileAccess.Read , FileShare.Read);
      Stream? shx = fileNameShx != null ? Util.Transform(fileNameShx , s => new FileStream(s , FileMode.Open , FileAccess.Read , FileShare.Read)) : null;

      return new ShapeReader(str , shx , dbf , getKey , getName , init , cleanup);
      }

    /// <summary>
    /// The archive must contain exactly one .dbf, one .shp and one .shx entry. Single throws for
    /// zero or several matches, after the temporary file names have already been created.
    /// </summary>
    public static IShapeReader? ReadShapes( string fileNameZip , string keyFieldName , string nameFieldName , Action<DbfIn>? init = null , Action? cleanup = null )
      {
      // Path.GetTempFileName creates an empty file on disk, which is why ExtractToFile below is
      // called with overwrite set to true.
      string tmpDbf = Path.GetTempFileName();
      string tmpShp = Path.GetTempFileName();
      string tmpShx = Path.GetTempFileName();

      using ( ZipArchive zip = ZipFile.OpenRead(fileNameZip) )
        {
        ZipArchiveEntry   eDbf = zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".dbf").Single();
        ZipArchiveEntry   eShp = zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".shp").Single();
        ZipArchiveEntry   eShx = zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".shx").Single();

        // The files persist after the archive is closed on return. They are removed only by the
        // cleanup delegate, so the caller must dispose the returned reader.
        eDbf.ExtractToFile(tmpDbf , true);
        eShp.ExtractToFile(tmpShp , true);
        eShx.ExtractToFile(tmpShx , true);

        // The combined cleanup runs from ShapeReader.Dispose after its streams are closed, so the
        // files are no longer open when they are deleted. The caller's own cleanup runs last.
        return ReadShapes(tmpShp , tmpShx , tmpDbf , keyFieldName , nameFieldName , init , () =>
                                                                                           {
                                                                                           File.Delete(tmpDbf);
                                                                                           File.Delete(tmpDbf);
                                                                                           File.Delete(tmpShp);
                                                                                           File.Delete(tmpShx);

                                                                                           cleanup?.Invoke();
                                                                                           });
        }
      }

    /// <summary>
    /// Streams version with lazily resolved columns. The reader is enumerated directly, so each
    /// item's Attributes is the same DbfIn instance, moved to the next record on every step.
    /// </summary>
    public static IEnumerable<(IShape?Shape , DbfIn Attributes)> EnumShapes( Stream sShp , Stream? sShx , Stream sDbf , string? keyFieldName , string? nameFieldName = null ,
                                                                             Action<DbfIn>? init = null )
      {
      int keyColIdx = -1;
      // -2 marks the name column as not yet looked up, so a negative FindColumn result is
      // remembered and the lookup is not repeated for every record.
      int nameColIdx = -2;
      foreach ( var rec in new ShapeReader(sShp ,
                                           sShx ,
                                           sDbf ,
                                           _ =>
                                             {
                                             // The key column is looked up on the first record
                                             // only. A missing key column throws, unlike the name
                                             // column, which just yields null.
                                             if ( keyColIdx == -1 )
                                               if ( (keyColIdx = _.FindColumn(keyFieldName)) < 0 )
                                                 throw new Exception();
                                             return _.Field(keyColIdx);
                                             } ,
                                           _ =>
                                             {
                                             if ( nameColIdx == -2 )
                                               nameColIdx = _.FindColumn(nameFieldName);
                                             return nameColIdx >= 0 ? _.Field(nameColIdx) : null;
                                             } , init) )
        yield return rec;
      }

    /// <summary>
    /// The captured indices live for the whole sequence, so the column positions found in the first
    /// file are reused for every later file in files.
    /// </summary>
    public static IEnumerable<(IShape? Shape , DbfIn Attributes)> EnumShapes( IEnumerable<string> files , string keyFieldName , string? nameFieldName = null ,
                                                                              Action<DbfIn>? init = null )
      {
      // When a key name is given, -1 triggers a single lookup on the first record, and a missing
      // column then throws with a message.
      int keyColIdx = keyFieldName == null ? -2 : -1;
      int nameColIdx = -2;

      return EnumShapes(files , delegate (DbfIn dbf)
                                  {
                                  if ( keyColIdx == -1 )
                                    if ( (keyColIdx = dbf.FindColumn(keyFieldName)) < 0 )
                                      throw new Exception("Could not find key column.");
                                  return dbf.Field(keyColIdx) ?? string.Empty;
                                  } ,
                        dbf =>
                          {
                          if ( nameColIdx == -2 )
                            nameColIdx = dbf.FindColumn(nameFieldName);
                          return dbf.Field(nameColIdx) ?? string.Empty;
                          } , init);
      }

    /// <summary>
    /// Stream-based reader. The reader takes the streams as given and closes them on Dispose, and
    /// no cleanup is attached.
    /// </summary>
    public static IShapeReader? ReadShapes( Stream sShp , Stream? sShx , Stream sDbf , Func<DbfIn,string>? getKey , Func<DbfIn,string?>? getName , Action<DbfIn>? init = null )
      => new ShapeReader(sShp , sShx , sDbf , getKey , getName , init);

    /// <summary>
    /// The argument may be a directory, in which case every *.zip in it is read, or a single
    /// existing file, which is matched by its own name as the filter. Any other path yields an
    /// empty sequence.
    /// </summary>
    public static IEnumerable<(IShape?Shape , DbfIn Attributes)> EnumShapes( string zipFileNameOrDir , string? keyFieldName , string? nameFieldName = null , Action<DbfIn>? init = null )
      {
      string path;
      string filter;

      if ( Directory.Exists(zipFileNameOrDir) )
        {
        path = zipFileNameOrDir;
        filter = "*.zip";
        }
      else if ( File.Exists(zipFileNameOrDir) )
        {
        // GetFullPath ensures a bare file name still yields a directory to enumerate.
        path = Path.GetDirectoryName(Path.GetFullPath(zipFileNameOrDir));
        filter = Path.GetFileName(zipFileNameOrDir);
        }
      else
        {
        yield break;
        }

      // One pair of temporary files is created per archive and reused for every .shp entry in it.
      // ExtractToFile recreates them after the previous reader's cleanup has deleted them.
      foreach ( string fileName in Directory.EnumerateFiles(path , filter) )
        {
        string tShp = Path.GetTempFileName();
        string tDbf = Path.GetTempFileName();

        using ( ZipArchive zip = ZipFile.OpenRead(fileName) )
          {
          foreach ( ZipArchiveEntry shpEntry in zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".shp") )
            {
            // The .dbf partner must share the .shp entry's full path apart from the extension,
            // compared without regard to case. For example a/roads.SHP pairs with a/ROADS.dbf, and
            // a .shp without a partner is skipped.
            string? dbfName = Path.ChangeExtension(shpEntry.FullName , ".dbf");
            ZipArchiveEntry? dbfEntry = zip.Entries.Where(e => StringComparer.OrdinalIgnoreCase.Compare(e.FullName , dbfName) == 0).FirstOrDefault();
            if ( dbfEntry == null )
              continue;

            shpEntry.ExtractToFile(tShp , true);
            dbfEntry.ExtractToFile(tDbf , true);

            // No .shx is passed, so this reader supports only sequential enumeration. The using
            // block disposes it when its records are exhausted or the caller stops early, and that
            // dispose deletes the temporary files.
            using ( IShapeReader? recs = ReadShapes(tShp , null , tDbf , keyFieldName , nameFieldName , init , () =>
                                                                                                                {
                                                                                                                File.Delete(tShp);
                                                                                                                File.Delete(tDbf);
                                                                                                                }) )
              foreach ( var rec in recs )
                yield return rec;
            }
          }
        }
      }

    /// <summary>
    /// Public form without an init callback. path may be a directory searched with filter, or one
    /// existing file.
    /// </summary>
    public static IEnumerable<(IShape?Shape , DbfIn Attributes)> EnumShapes( string path , string filter , Func<DbfIn,string> getKey , Func<DbfIn,string> getName ,
                                                                             Action<string>? newFileHandler = null )
      => EnumShapes(path , filter , getKey , getName , null , newFileHandler);

    private static IEnumerable<(IShape? Shape , DbfIn Attributes)> EnumShapes( string path , string filter , Func<DbfIn,string> getKey , Func<DbfIn,string> getName ,
                                                                               Action<DbfIn>? init , Action<string>? newFileHandler = null )
      {
      // An existing file is split into its directory and its file name, and the name becomes an
      // exact-match filter. For example C:\data\x.zip becomes directory C:\data with filter x.zip.
      if ( File.Exists(path) )
        {
        filter = Path.GetFileName(path);
        path = Path.GetDirectoryName(Path.GetFullPath(path));
        }

      return EnumShapes(Directory.EnumerateFiles(path , filter) , getKey , getName , init , newFileHandler);
      }

    public static IEnumerable<(IShape? Shape , DbfIn Attributes)> EnumShapes( IEnumerable<string> files , Func<DbfIn , string> getKey , Func<DbfIn , string> getName ,
                                                                              Action<string>? newFileHandler = null )
      => EnumShapes(files , getKey , getName , null , newFileHandler);

    /// <summary>
    /// Reads each archive's entries directly from the zip streams without extracting them. Each
    /// archive must contain exactly one .dbf and one .shp entry, or Single throws.
    /// </summary>
    private static IEnumerable<(IShape? Shape , DbfIn Attributes)> EnumShapes( IEnumerable<string> files , Func<DbfIn , string> getKey , Func<DbfIn , string> getName ,
                                                                               Action<DbfIn>? init , Action<string>? newFileHandler = null )
      {
      foreach ( string fileName in files )
        {
        // Called before the archive is opened, so the handler learns which file is being processed
        // even if opening it fails.
        newFileHandler?.Invoke(fileName);
        // All four disposables stay open until iteration moves past this file. Zip entry streams
        // cannot seek, so the reader relies on its sequential path, and the header read in its
        // constructor leaves the .shp stream right after the header.
        using ( ZipArchive zip = ZipFile.Open(fileName , ZipArchiveMode.Read) )
        using ( Stream eDbf = zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".dbf").Single().Open() )
        using ( Stream eShp = zip.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == ".shp").Single().Open() )
        using ( IShapeReader recs = ReadShapes(eShp , null , eDbf , getKey , getName , init) )
          {
          foreach ( var rec in recs )
            yield return rec;
          }
        }
      }

    /// <summary>
    /// Name-based wrapper that builds lazily caching key and name delegates and forwards to the
    /// delegate-based overload below.
    /// </summary>
    public static IEnumerable<(IShape?Shape , uint Record , string[] Values)> EnumShapesWithData( string path , string filter , string keyFieldName ,
                                                                                                  string nameFieldName , string[] colNames , Action<string>? newFileHandler = null )
      {
      int keyColIdx = -1;
      // -2 marks the name column as not yet resolved. The resolved index is cached, and Field's
      // null result is replaced with an empty string.
      int nameColIdx = -2;
      return EnumShapesWithData(path , filter ,
                                _ =>
                                  {
                                  if ( keyColIdx == -1 )
                                    if ( (keyColIdx = _.FindColumn(keyFieldName)) < 0 )
                                      throw new Exception("Could not find key column.");

                                  return _.Field(keyColIdx) ?? string.Empty;
                                  } ,
                                _ =>
                                  {
                                  if ( nameColIdx == -2 )
                                    nameColIdx = _.FindColumn(nameFieldName);
                                  return _.Field(nameColIdx) ?? string.Empty;
                                  } , colNames , newFileHandler);
      }

    /// <summary>
    /// Adds selected attribute values to each shape. The init delegate resolves the column
    /// positions once per reader, and each item then copies the current record's fields into
    /// values.
    /// </summary>
    public static IEnumerable<(IShape?Shape , uint Record , string[] Values)> EnumShapesWithData( string path , string filter , Func<DbfIn,string> getKey , Func<DbfIn,string> getName ,
                                                                                                  string[]? colNames = null , Action<string>? newFileHandler = null )
      {
      int[] colIndices = null!;
      string[] values = null!;

      // init runs in the ShapeReader constructor and again when enumeration starts, so colIndices
      // and values are always set before the Select projection first touches them.
      return EnumShapes(path , filter , getKey , getName , dbf =>
                                                             {
                                                             // A null colNames selects every column in order. For
                                                             // example, a table with 3 columns gives indices 0,
                                                             // 1, 2.
                                                             colIndices = colNames?.Select(colName => dbf.FindColumn(colName)).ToArray() ?? Enumerable.Range(0 , (int) dbf.ColumnCount).ToArray();
                                                             values = new string[colIndices.Length];
                                                             } , newFileHandler).Select(t =>
                                                                                          {
                                                                                          // Fields read as null become empty strings. The same
                                                                                          // values array is filled for every record and
                                                                                          // returned each time, so a consumer that keeps
                                                                                          // results must copy the array.
                                                                                          Util.ForEach(Enumerable.Range(0 , colIndices.Length) , n => values[n] = t.Attributes.Field(colIndices[n]) ?? string.Empty);
                                                                                          // Record is the DbfIn's CurrentRecord after the
                                                                                          // reader moved it to this shape's row.
                                                                                          return (t.Shape , t.Attributes.CurrentRecord , values);
                                                                                          });
      }

    /// <summary>
    /// Same lazy, cached column resolution as the path-based overload, applied to an explicit list
    /// of archive files.
    /// </summary>
    public static IEnumerable<(IShape?Shape , uint Record , string[] Values)> EnumShapesWithData( IEnumerable<string> files , string keyFieldName , string nameFieldName , string[] colNames ,
                                                                                                  Action<string>? newFileHandler = null )
      {
      int keyColIdx = -1;
      int nameColIdx = -2;
      return EnumShapesWithData(files ,
                                _ =>
                                  {
                                  if ( keyColIdx == -1 )
                                    if ( (keyColIdx = _.FindColumn(keyFieldName)) < 0 )
                                      throw new Exception("Could not find key column.");

                                  return _.Field(keyColIdx) ?? string.Empty;
                                  } ,
                                _ =>
                                  {
                                  if ( nameColIdx == -2 )
                                    nameColIdx = _.FindColumn(nameFieldName);
                                  return _.Field(nameColIdx) ?? string.Empty;
                                  } , colNames , newFileHandler);
      }

    /// <summary>
    /// File-list counterpart of the path-based overload. Column indices are recomputed per archive
    /// because init runs for every new reader.
    /// </summary>
    public static IEnumerable<(IShape?Shape , uint Record , string[] Values)> EnumShapesWithData( IEnumerable<string> files , Func<DbfIn,string> getKey , Func<DbfIn,string> getName , string[]? colNames = null ,
                                                                                                  Action<string>? newFileHandler = null )
      {
      int[] colIndices = null!;
      string[] values = null!;

      return EnumShapes(files , getKey , getName , dbf =>
                                                      {
                                                      // A null colNames selects all columns of the current
                                                      // file's table.
                                                      colIndices = colNames?.Select(colName => dbf.FindColumn(colName)).ToArray() ?? Enumerable.Range(0 , (int) dbf.ColumnCount).ToArray();
                                                      values = new string[colIndices.Length];
                                                      } , newFileHandler).Select(t =>
                                                                                   {
                                                                                   Util.ForEach(Enumerable.Range(0 , colIndices.Length) , n => values[n] = t.Attributes.Field(colIndices[n]) ?? string.Empty);
                                                                                   return (t.Shape , t.Attributes.CurrentRecord , values);
                                                                                   });
      }

    /// <summary>
    /// With no key or name delegates, keys fall back to record numbers and polygons receive no
    /// name.
    /// </summary>
    public static IEnumerable<(IShape?Shape , uint Record , string[] Values)> EnumShapesWithData( IEnumerable<string> files , string[]? colNames = null , Action<string>? newFileHandler = null )
      => EnumShapesWithData(files , getKey: null , getName: null , colNames , newFileHandler);

    /// <summary>
    /// Random access through the list indexer and Count works only when an .shx index was supplied.
    /// Enumeration works either way.
    /// </summary>
    public interface IShapeReader : IDisposable , IReadOnlyList<(IShape? Shape , DbfIn Attributes)>
      {
      /// <summary>
      /// Closes the underlying streams without running the cleanup callback, unlike Dispose.
      /// </summary>
      void DisposeStreams();
      }

    /// <summary>
    /// Reads one shapefile from its streams. Shared state is the .shp reader position and the
    /// DbfIn's current record, and both the indexer and the enumerator move them, so they must not
    /// be interleaved.
    /// </summary>
    private sealed class ShapeReader : IShapeReader
      {
      /// <summary>
      /// Size in bytes of the fixed header at the start of both the .shp and the .shx file.
      /// </summary>
      private const int HEADER_SIZE = 100;

      private readonly Stream shp;
      private readonly Stream sdbf;
      private readonly Stream? shx;
      private readonly Func<DbfIn , string>? getKey;
      private readonly Func<DbfIn , string?>? getName;
      private readonly Action<DbfIn>? init;
      private readonly Action? cleanup;
      private readonly DbfIn dbf;
      private readonly ShapeTypes fileType;
      /// <summary>
      /// Byte offset and content length of each record from the .shx file, already converted from
      /// 16-bit words. It stays null when no .shx stream was given.
      /// </summary>
      private (int Offset , int Length)[] shapeIndex;
      /// <summary>
      /// Long-lived reader over shp that is positioned by seeking and advanced by every record
      /// read.
      /// </summary>
      private readonly BinaryReader shpReader;

      /// <summary>
      /// The header is validated before the index, because ReadIndex compares the .shx shape type
      /// with fileType. The DbfIn and shpReader are created before init runs, so init can inspect
      /// the table.
      /// </summary>
      internal ShapeReader( Stream shp , Stream? shx , Stream sdbf , Func<DbfIn , string>? getKey , Func<DbfIn , string?>? getName , Action<DbfIn>? init , Action? cleanup = null )
        {
        this.shp = shp ?? throw new ArgumentNullException(nameof(shp));
        this.sdbf = sdbf ?? throw new ArgumentNullException(nameof(sdbf));
        this.shx = shx;
        this.getKey = getKey;
        this.getName = getName;
        this.init = init;
        this.cleanup = cleanup;

        // Seeks only when the stream supports it. A non-seekable stream is assumed to be at its
        // start.
        SeekStream(shp , 0);
        SeekStream(sdbf , 0);

        // leaveOpen is true, so disposing this temporary reader does not close shp. The encoding
        // is irrelevant because only binary numbers are read.
        using ( BinaryReader r = new BinaryReader(shp , Encoding.Unicode , true) )
          {
          this.fileType = ReadHeader(r).fileType;
          this.ReadIndex(shx);
          // The .dbf file name is passed only when the stream is a FileStream. Otherwise it is
          // null.
          this.dbf = new DbfIn((sdbf as FileStream)?.Name , sdbf , true);
          this.shpReader = new BinaryReader(shp , Encoding.Unicode , true);
          init?.Invoke(dbf);
          }
        }

      /// <summary>
      /// Disposes the DbfIn and closes all three streams, but not the cleanup callback's files.
      /// </summary>
      public void DisposeStreams()
        {
        dbf.Dispose();
        shp.Close();
        sdbf.Close();
        shx?.Close();
        }

      /// <summary>
      /// Builds shapeIndex from the .shx file. Without an .shx stream the index stays null and
      /// random access is unavailable.
      /// </summary>
      private void ReadIndex( Stream? shx )
        {
        if ( shx != null )
          {
          SeekStream(shx , 0);

          using ( BinaryReader r = new BinaryReader(shx , Encoding.Unicode , true) )
            {
            var hdr = ReadHeader(r);
            // The .shx header must declare the same shape type as the .shp and a file length in
            // 16-bit words equal to the actual byte length. For example, a 140-byte file must
            // declare 70.
            if ( hdr.fileType != this.fileType || (ulong) shx.Length != hdr.fileLength * 2 )
              throw new InvalidDataException();

            // Each index entry is 8 bytes following the header. For example, a 140-byte file gives
            // (140 - 100) / 8 = 5 entries.
            int offCount = ((int) shx.Length - HEADER_SIZE) / 8;
            // Offset and length are stored big-endian in 16-bit words and are doubled to bytes.
            // For example, an offset of 50 becomes byte 100, the first byte after the header.
            shapeIndex = Enumerable.Range(0 , offCount).Select(n => (offset:SpatialUtils.Reverse(r.ReadInt32()) * 2 , length:SpatialUtils.Reverse(r.ReadInt32()) * 2)).ToArray();
            }
          }
        }

      /// <summary>
      /// A no-op on non-seekable streams, which then must already be at the right position.
      /// </summary>
      private static void SeekStream( Stream str , long offset )
        {
        if ( str.CanSeek )
          str.Seek(offset , SeekOrigin.Begin);
        }

      /// <summary>
      /// Throws when the reader was built without an .shx index.
      /// </summary>
      public int Count => (shapeIndex ?? throw new InvalidOperationException()).Length;

      /// <summary>
      /// Random access to record index, starting from 0. It repositions both the .shp reader and
      /// the DbfIn, so it also changes what a running enumerator would read next.
      /// </summary>
      public (IShape?Shape , DbfIn Attributes) this[int index]
        {
        get
          {
          if ( shapeIndex == null )
            throw new InvalidOperationException();

          (int offset , int length) = shapeIndex[index];
          // The offset points at the record header, which is read and checked before the shape
          // content.
          SeekStream(shp , offset);
          dbf.MoveTo((uint) index);
          // The record header holds the record number and content length, stored big-endian, and
          // the length is converted from words to bytes.
          uint recNo = SpatialUtils.Reverse(shpReader.ReadUInt32());
          uint lengthInWords = SpatialUtils.Reverse(shpReader.ReadUInt32()) * 2;
          // Record numbers start at 1, so index 0 must hold record 1, and the length must agree
          // with the .shx entry. Any mismatch is reported as corrupt data.
          if ( recNo != ((uint) index) + 1 || lengthInWords != length )
            throw new InvalidDataException();

          // Without getKey, or when it returns null, the key is the index starting at 0, so the
          // first record gets "0", whereas enumeration gives it "1".
          return (ReadShape(getKey?.Invoke(dbf) ?? index.ToString()) , dbf);
          }
        }

      /// <summary>
      /// Sequential read that needs no .shx. The number of records comes from the .dbf, so each
      /// dBASE row is paired with the next .shp record in file order.
      /// </summary>
      public IEnumerator<(IShape? Shape , DbfIn Attributes)> GetEnumerator()
        {
        // Skips the 100-byte header when seekable. On non-seekable streams this works only on the
        // first pass, because the constructor has already consumed the header.
        SeekStream(shp , HEADER_SIZE);
        SeekStream(sdbf , 0);
        // Rerunning init lets callers reset per-pass state such as cached column indices before
        // the first record.
        init?.Invoke(dbf);

        uint row = 0;
        while ( row < dbf.RecordCount )
          {
          // Skips the 8-byte record header without checking it, leaving the reader at the shape
          // type field.
          shpReader.ReadInt64();

          dbf.MoveTo(row++);
          // row has already been incremented here, so the fallback key counts from 1. The yielded
          // DbfIn is the shared instance, valid only until the next step.
          yield return (ReadShape(getKey?.Invoke(dbf) ?? row.ToString()) , dbf);
          }
        }

      /// <summary>
      /// Expects shpReader to be at the shape type field of a record whose dBASE row is current.
      /// Null shapes yield null, and other records dispatch on the file's shape type.
      /// </summary>
      private IShape? ReadShape( string key )
        {
        // The shape receives a new array holding the first RecordSize bytes of the current row's
        // raw data.
        byte[] allData = dbf.RawData();
        byte[] data = new byte[dbf.RecordSize];
        Array.Copy(allData , 0 , data , 0 , dbf.RecordSize);

        // The shape type in each record is little-endian, unlike the big-endian record header.
        ShapeTypes type = (ShapeTypes) shpReader.ReadInt32();
        if ( type == ShapeTypes.NullShape )
          return null;
        // Apart from null shapes, every record must have the file header's shape type.
        if ( fileType != type )
          throw new Exception();

        switch ( fileType )
          {
          case ShapeTypes.Point: return ReadPoint(shpReader , data , key);
          case ShapeTypes.Polyline: return ReadPolyLine(shpReader , data , key);
          // Only polygons get a name, taken from getName on the current row, and it is null when
          // no getName was supplied.
          case ShapeTypes.Polygon: return ReadGeography(shpReader , data , key , getName?.Invoke(dbf));
          case ShapeTypes.MultiPoint: return ReadMultiPoint(shpReader , data , key);
          default: throw new NotSupportedException("Shape type isn't supported.");
          }
        }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

      private PointShape ReadPoint( BinaryReader r , byte[] data , string key )
        {
        ReadShapeData(r , out double x , out double y);
        return new PointShape(key , data , x , y);
        }

      private MultiPoint ReadMultiPoint( BinaryReader r , byte[] data , string key )
        {
        ReadShapeData(r , out Point[] points);

        return new MultiPoint(key , data , points);
        }

      private PolyLine ReadPolyLine( BinaryReader r , byte[] data , string key )
        {
        ReadShapeData(r , out double xMin , out double yMin , out double xMax , out double yMax , out int[] parts , out Point[] points);

        return new PolyLine(key , data , (xMin , yMin , xMax , yMax) , parts , points);
        }

      private Geography ReadGeography( BinaryReader r , byte[] data , string key , string? name )
        {
        ReadShapeData(r , out double xMin , out double yMin , out double xMax , out double yMax , out int[] parts , out Point[] points);
        // A polygon with no points maps to the shared Geography.Empty instead of a new object, and
        // its key and name are dropped.
        return points.Length > 0 ? new Geography(key , name , data , (xMin , yMin , xMax , yMax) , parts , points) : Geography.Empty;
        }

      /// <summary>
      /// Multipoint layout: a 32-byte bounding box, a point count, then 16 bytes per point.
      /// </summary>
      private void ReadShapeData( BinaryReader r , out Point[] points )
        {
        // The record's bounding box (four doubles) comes before the point count.
        r.ReadBytes(32);
        uint numberOfPoints = r.ReadUInt32();
        points = ReadArray(r , numberOfPoints , 16 , rd => new Point(rd.ReadDouble() , rd.ReadDouble()));
        }

      /// <summary>
      /// Reads count fixed-size items. When the stream can seek, a count that would need more bytes
      /// than remain is rejected first. For example, 1,000,000 points need 16,000,000 bytes.
      /// </summary>
      private static T[] ReadArray<T>( BinaryReader r , uint count , int itemSize , Func<BinaryReader , T> read )
        {
        Stream s = r.BaseStream;
        if ( s.CanSeek && (ulong) count * (ulong) itemSize > (ulong) Math.Max(0L , s.Length - s.Position) )
          throw new InvalidDataException();

        // The initial capacity is capped at 4096, so a large count from a non-seekable stream does
        // not reserve memory up front. The list still grows as items are actually read.
        List<T> items = new List<T>((int) Math.Min(count , 4096u));
        for ( uint n = 0 ; n < count ; n++ )
          items.Add(read(r));
        return items.ToArray();
        }

      private void ReadShapeData( BinaryReader r , out double x , out double y )
        {
        x = r.ReadDouble();
        y = r.ReadDouble();
        }

      /// <summary>
      /// Polyline and polygon layout: a bounding box of four doubles, part and point counts, part
      /// start indices as Int32 values, then X and Y pairs for the points.
      /// </summary>
      private void ReadShapeData( BinaryReader r , out double xMin , out double yMin , out double xMax , out double yMax , out int[] parts , out Point[] points )
        {
        xMin = r.ReadDouble();
        yMin = r.ReadDouble();
        xMax = r.ReadDouble();
        yMax = r.ReadDouble();

        // Both counts are read before either array, because the part indices come first in the
        // record.
        uint nParts = r.ReadUInt32();
        uint nPoints = r.ReadUInt32();

        parts = ReadArray(r , nParts , 4 , rd => rd.ReadInt32());

        points = ReadArray(r , nPoints , 16 , rd => new Point(rd.ReadDouble() , rd.ReadDouble()));
        }


      /// <summary>
      /// Reads and checks the 100-byte header shared by .shp and .shx. The stream must be at offset
      /// 0, and each failed check throws.
      /// </summary>
      private (uint fileLength , ShapeTypes fileType , double Xmin , double Ymin , double Zmin , double Mmin , double Xmax , double Ymax , double Zmax , double Mmax) ReadHeader( BinaryReader r )
        {
        // The file code is big-endian and must be 9994. The five integers after it must be zero.
        if ( SpatialUtils.Reverse(r.ReadInt32()) != 9994 )
          throw new Exception();
        for ( int n = 0 ; n < 5 ; n++ )
          if ( r.ReadInt32() != 0 )
            throw new Exception();

        // The file length is stored big-endian in 16-bit words, not bytes.
        uint fileLength = SpatialUtils.Reverse(r.ReadUInt32());

        if ( r.ReadInt32() != 1000 )
          throw new Exception();
        ShapeTypes shapeType = (ShapeTypes) r.ReadInt32();

        // Values are read in file order (X, Y ranges, then Z, then M), while the returned tuple
        // orders them differently, so callers should use the element names.
        double xMin = r.ReadDouble();
        double yMin = r.ReadDouble();
        double xMax = r.ReadDouble();
        double yMax = r.ReadDouble();
        double zMin = r.ReadDouble();
        double zMax = r.ReadDouble();
        double mMin = r.ReadDouble();
        double mMax = r.ReadDouble();
        return (fileLength , shapeType , xMin , yMin , zMin , mMin , xMax , yMax , zMax , mMax);
        }

      /// <summary>
      /// Streams are closed before cleanup runs, so cleanup can delete the files they were reading.
      /// </summary>
      public void Dispose()
        {
        DisposeStreams();
        cleanup?.Invoke();
        }
      }
    }
  }

/*
 * A reader exposes its schema, yields records one by one when enumerated, and is disposed after
 * use.
 */
using System.Collections.Generic;

namespace DataFileTools.New;

public interface IDataFileReader : IEnumerable<IDataFileRecord>, IDisposable
{
    DataFileSchema Schema { get; }
}

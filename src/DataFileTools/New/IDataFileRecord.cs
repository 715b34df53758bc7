/*
 * A record gives its raw line and its field strings by position or by name.
 */
namespace DataFileTools.New;

public interface IDataFileRecord
{
    string Line { get; }

    string this[int index] { get; }
    string this[string fieldName] { get; }
    string[] ToArray();
    int Count { get; }
}

/*
 * File formats and field types, each type pinned to a fixed value from Null (0) to DateTime (9).
 */
namespace DataFileTools.New;

public enum DataFileType
{
    DBF,
    CSV,
    TAB,
    Unknown
}

public enum DataType
{
    Null = 0,
    Byte = 1,
    Short = 2,
    Int = 3,
    Long = 4,
    Float = 5,
    Double = 6,
    String = 7,
    Boolean = 8,
    DateTime = 9
}

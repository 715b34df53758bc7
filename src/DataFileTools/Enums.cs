/*
 * Field value types, with Null as zero, and data file formats.
 */
namespace DataFileTools;



public enum DataType
{
    Null = 0,
    Byte,
    Short,
    Int,
    Long,
    Float,
    Double,
    String
}

public enum DataFileType
{
    DBF,
    CSV,
    TAB,
    NONE
}

/*
 * Maps the fixed 32-byte file header and the 32-byte column descriptors of a DBF table to and from
 * byte arrays. DbfIn reads the header and then one descriptor per column. Column.Read passes a
 * running offset from one column to the next, so each column learns where its bytes sit in a
 * record. DbfOut fills both structs and has them write into its header buffer.
 */
using System;
using System.Text;

namespace DBase
{
    public abstract partial class DbfBase
    {
        protected struct Header
        {
            internal byte version;
            internal byte year;
            internal byte month;
            internal byte day;
            internal uint recordCount;
            internal ushort headerSize;
            internal ushort recordSize;
            internal byte incompleteTransactionFlag;
            internal byte encryptionFlag;
            internal byte productionMdxFileFlag;
            internal byte languageDriverId;

            /// <summary>
            /// Reads each field at its fixed byte offset from the start of the array, so the array
            /// needs at least 30 bytes. The multi-byte counts use BitConverter, which follows the
            /// machine byte order.
            /// </summary>
            internal void Read(byte[] buffer)
            {
                version = buffer[0];
                year = buffer[1];
                month = buffer[2];
                day = buffer[3];
                recordCount = BitConverter.ToUInt32(buffer, 4);
                headerSize = BitConverter.ToUInt16(buffer, 8);
                recordSize = BitConverter.ToUInt16(buffer, 10);
                incompleteTransactionFlag = buffer[14];
                encryptionFlag = buffer[15];
                productionMdxFileFlag = buffer[28];
                languageDriverId = buffer[29];
            }

            internal void Write(byte[] buffer, int offset)
            {
                // Clears the whole 32-byte slot first, so the flag and language fields kept by
                // Read come out as zero. Only the version, date, record count and the two sizes
                // are written.
                for (int i = 0; i < 32; i++)
                    buffer[offset + i] = 0;
                buffer[offset] = version;
                buffer[offset + 1] = year;
                buffer[offset + 2] = month;
                buffer[offset + 3] = day;
                Array.Copy(BitConverter.GetBytes(recordCount), 0, buffer, offset + 4, 4);
                Array.Copy(BitConverter.GetBytes(headerSize), 0, buffer, offset + 8, 2);
                Array.Copy(BitConverter.GetBytes(recordSize), 0, buffer, offset + 10, 2);
            }
        }

        protected struct Column
        {
            internal string name;
            internal byte fieldType;
            internal ushort fieldStart;
            internal byte fieldWidth;
            internal byte fieldPrecision;
            internal ushort workAreaID;
            internal byte example;
            internal byte productionMdxFieldFlag;

            /// <summary>
            /// fieldStart is the running record offset: this column takes its current value, then
            /// the offset advances by the width. Widths 10 and 5, starting at 1, give starts 1 and
            /// 11 and leave 16.
            /// </summary>
            internal void Read(byte[] buffer, ref ushort fieldStart)
            {
                // The name ends at the first zero byte found anywhere in the array, capped at 10
                // bytes. With no zero byte, IndexOf gives -1 and the name is empty.
                name = Encoding.ASCII.GetString(buffer, 0, Math.Max(0, Math.Min(10, Array.IndexOf(buffer, (byte)0)))); // cut off at 0x00
                fieldType = buffer[11];
                this.fieldStart = fieldStart;
                fieldWidth = buffer[16];
                fieldPrecision = buffer[17];
                workAreaID = BitConverter.ToUInt16(buffer, 18);
                example = buffer[20];
                productionMdxFieldFlag = buffer[31];
                fieldStart += fieldWidth;
            }

            internal void Write(byte[] buffer, int offset)
            {
                for (int i = 0; i < 32; i++)
                    buffer[offset + i] = 0;
                // Names longer than 10 bytes are cut, and byte 10 stays zero from the clearing
                // loop, which ends the name.
                var nameBytes = Encoding.ASCII.GetBytes(name);
                Array.Copy(nameBytes, 0, buffer, offset, Math.Min(nameBytes.Length, 10));
                buffer[offset + 11] = fieldType;
                buffer[offset + 16] = fieldWidth;
                buffer[offset + 17] = fieldPrecision;
            }
        }
    }
}

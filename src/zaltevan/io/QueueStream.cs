/*
 * Acts as a fixed-size ring buffer through which one thread writes bytes while another reads them,
 * each side blocking on ManualResetEvents. _ptr counts bytes consumed so far and _size the bytes
 * waiting, so readable data starts at _ptr modulo the buffer length and may wrap. Read waits for
 * data, end of data or closing; Write waits for space or closing. The writer marks end of data by
 * calling SetLength with the current Length, after which reads drain what is left and then return
 * 0. Close or Dispose wakes both sides.
 */
using System.Diagnostics;

namespace zaltevan.io;
//------------------------------------------------------------------------------
/// <summary>
/// 利用内存缓冲区,用以为生产者线程(写线程)和消费者线程(读线程)交换数据.<br />
/// 它与网络流(<see cref="T:System.Net.Sockets.NetworkStream" /> 和 <see cref="T:System.Net.Security.SslStream" />)类似,但效率更高,并且更有用,因为网络流实际上只是对特定的操作系统API(Socket)的包装.<br />
/// 与 <see cref="T:System.IO.MemoryStream" /> 类型类似, 但如果缓冲区被写满,或所有数据全部读完:<br />
///  读时, 将阻塞(<see cref="System.Threading.WaitHandle.WaitAny(System.Threading.WaitHandle[])" />)调用线程 ;<br />
///  写时, 将阻塞调用线程 ;
/// </summary>
/// <remarks>
/// 缓冲区可能在构造函数中分配,所以它应该是一个足够大的值.<br />
/// 请小心处理这些线程间的信号 : 向生产者发出停止的最简单方法是调用 <see cref="M:System.Diagnostics.Process.Kill" /> 或 <see cref="M:System.Threading.Thread.Interrupt" />; <br />
/// 向消费者发出停止的最简单方法是关闭消费读流.
/// </remarks>
public class QueueStream : Stream
{
    private readonly byte[]/*!*/_buffer;
    /// <summary>
    /// Total bytes read since creation. It only grows, so Length (_ptr + _size) is the total ever
    /// written and Position the total read.
    /// </summary>
    private long _ptr;
    private int _size;
    private readonly ManualResetEvent _bufferHasData = new(false);
    private readonly ManualResetEvent _bufferHasSpace = new(true);
    private readonly ManualResetEvent _eofSet = new(false);
    private readonly ManualResetEvent _streamClosed = new(false);
    /// <summary>
    /// Order matters here: WaitAny returns the lowest signaled index, so Read prefers data over end
    /// of data, and both sides prefer their work over closing.
    /// </summary>
    private readonly WaitHandle[]/*!*/_readWaiters;
    private readonly WaitHandle[]/*!*/_writeWaiters;
    private bool _eof;

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length { get { lock (_buffer) return _ptr + _size; } }

    public override long Position
    {
        get => _ptr;
        set => throw new NotSupportedException();
    }

    public QueueStream(int size = 64 * 1024)
    {
        _buffer = new byte[size];
        _readWaiters = [_bufferHasData, _eofSet, _streamClosed];
        _writeWaiters = [_bufferHasSpace, _streamClosed];
    }

    public override void Flush() { }

    public override int Read(byte[]/*!*/buffer, int offset, int count)
    {
        var ret = 0;
        if (count == 0)
        {
            return ret;
        }
        if (count < 0 || offset + count > buffer.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(count));
        }
        while (true)
        {
            // Index 0 or 1 means data or end of data. Index 2 means the stream was closed, and the
            // call returns whatever it has copied so far.
            var i = WaitHandle.WaitAny(_readWaiters);
            if (i > 1)
            {
                break;
            }
            lock (_buffer)
            {
                // 保证 Read 该函数的返回值是真实读到的记录数量，否则返回值用来在调用循环中判断是否 EoF 是不安全的：https://msdn.microsoft.com/zh-cn/library/dd782970.aspx
                var toCopy = Math.Min(_size, count);
                // Wrap example: with an 8-byte buffer, _ptr 14 and _size 4, reading starts at
                // index 6. Since 6 + 4 exceeds 8, bytes 6-7 are copied first, then 0-1.
                var startIndex = (int)(_ptr % _buffer.Length);
                if (startIndex + toCopy <= _buffer.Length)
                {
                    Buffer.BlockCopy(_buffer, startIndex, buffer, offset, toCopy);
                }
                else
                {
                    var chunk1 = _buffer.Length - startIndex;
                    Buffer.BlockCopy(_buffer, startIndex, buffer, offset, chunk1);
                    Buffer.BlockCopy(_buffer, 0, buffer, offset + chunk1, toCopy - chunk1);
                }
                count -= toCopy;
                offset += toCopy;
                _ptr += toCopy;
                _size -= toCopy;
                ret += toCopy;
                // Events are updated inside the lock so they match _size before another thread can
                // enter.
                if (_size == 0)
                {
                    _bufferHasData.Reset();
                }
                if (_size < _buffer.Length)
                {
                    _bufferHasSpace.Set();
                }
                // Returns once the request is filled, or once end of data is marked and the buffer
                // is empty. Otherwise it waits again, so one read can span several writes.
                if (count == 0 || (_size == 0 && _eof))
                {
                    return ret;
                }
            }
        }
        return ret;
    }

    public override void Write(byte[]/*!*/buffer, int offset, int count)
    {
        if (count == 0)
        {
            return;
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(count));
        }
        while (true)
        {
            var i = WaitHandle.WaitAny(_writeWaiters);
            // Only index 0 means free space. Closing ends the call, and the part of the request
            // not yet copied is not written.
            if (i != 0)
            {
                break;
            }
            lock (_buffer)
            {
                // Writing after SetLength has marked end of data throws.
                if (_eof)
                {
                    throw new InvalidOperationException();
                }
                var toCopy = Math.Min(count, _buffer.Length - _size);
                // Free space begins right after the waiting bytes and wraps the same way as in
                // Read.
                var endIndex = (int)((_ptr + _size) % _buffer.Length);
                if (endIndex + toCopy <= _buffer.Length)
                {
                    Buffer.BlockCopy(buffer, offset, _buffer, endIndex, toCopy);
                }
                else
                {
                    var chunk1 = _buffer.Length - endIndex;
                    Buffer.BlockCopy(buffer, offset, _buffer, endIndex, chunk1);
                    Buffer.BlockCopy(buffer, offset + chunk1, _buffer, 0, toCopy - chunk1);
                }
                _size += toCopy;
                offset += toCopy;
                count -= toCopy;
                if (_size > 0)
                {
                    _bufferHasData.Set();
                }
                if (_size == _buffer.Length)
                {
                    _bufferHasSpace.Reset();
                }
                if (count == 0)
                {
                    return;
                }
            }
        }
        return;
    }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    /// <summary>
    /// Marks end of data only when value equals Length, the total written so far, and only once;
    /// any other value or a second call throws.
    /// </summary>
    public override void SetLength(long value)
    {
        if (!_eof && value == Length)
        {
            _eof = true;
            _eofSet.Set();
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    public override void Close()
    {
        base.Close();
        // Signals closing after base cleanup so blocked Read and Write calls stop waiting.
        _streamClosed.Set();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        _streamClosed.Set();
    }
}

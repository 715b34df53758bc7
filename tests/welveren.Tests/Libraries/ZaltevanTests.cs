/*
 * Tests a blocking byte queue stream: a writer task pushes 100,000 bytes in 3000-byte chunks
 * through a 1024-byte queue while the test thread drains it in 700-byte reads until Read returns
 * 0, and a second test checks how Read bounds offset plus count.
 */
using zaltevan.io;
using Xunit;

namespace welveren.Tests.Libraries;

public class ZaltevanTests
{
	[Fact]
	public void QueueStream_CarriesDataFromProducerToConsumer()
	{
		var data = Enumerable.Range(0, 100_000).Select(i => (byte)(i * 7)).ToArray();
		using var q = new QueueStream(1024);
		var producer = Task.Run(() =>
		{
			for (var off = 0; off < data.Length; off += 3000)
				q.Write(data, off, Math.Min(3000, data.Length - off));
			q.SetLength(q.Length);   // end of stream
		});
		var received = new MemoryStream();
		var buffer = new byte[700];
		int n;
		while ((n = q.Read(buffer, 0, buffer.Length)) > 0)
			received.Write(buffer, 0, n);
		Assert.True(producer.Wait(5000));
		Assert.Equal(data, received.ToArray());
		Assert.Throws<InvalidOperationException>(() => q.Write(data, 0, 1));
	}

	[Fact]
	public void QueueStream_ReadChecksOffsetPlusCount()
	{
		using var q = new QueueStream(16);
		q.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
		var buffer = new byte[10];
		// 8 + 4 = 12 overruns the 10-byte buffer, while 6 + 4 = 10 ends exactly at its last byte.
		Assert.Throws<ArgumentOutOfRangeException>(() => q.Read(buffer, 8, 4));
		Assert.Equal(4, q.Read(buffer, 6, 4));
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, buffer.Skip(6));
	}
}

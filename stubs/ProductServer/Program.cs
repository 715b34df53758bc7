// A stand-in written for this project: the maker's product server can't be had; this starts the
// stand-in from the command line:
//   mono ProductServer.exe --port 8765 [--content DIR] [--current-version X] [--revision N]
// then run the program with TORNEREN_SERVER=http://127.0.0.1:8765/ . Ctrl+C stops it.

namespace ProductServer;

internal static class Program
{
    private static int Main(string[] args)
    {
        int port = 8765, revision = 0;
        string? content = null, currentVersion = null;
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value.");
                switch (args[i])
                {
                    case "--port": port = int.Parse(Next()); break;
                    case "--content": content = Next(); break;
                    case "--current-version": currentVersion = Next(); break;
                    case "--revision": revision = int.Parse(Next()) is int r and >= 0 ? r : throw new ArgumentException("A revision is 0 or more."); break;
                    default: throw new ArgumentException($"Unknown option {args[i]}.");
                }
            }
        }
        catch (Exception ex) when (ex is ArgumentException or FormatException)
        {
            Console.Error.WriteLine(ex.Message);
            Console.Error.WriteLine("Usage: ProductServer.exe --port N [--content DIR] [--current-version X] [--revision N]");
            return 2;
        }

        using var server = new Server(port, content) { CurrentVersion = currentVersion, Revision = revision, Log = Console.Out };
        server.Start();
        Console.WriteLine($"Serving {server.ContentDirectory} at {server.BaseAddress} (revision {revision}"
            + (currentVersion is null ? ")" : $", current version {currentVersion})") + "; Ctrl+C stops.");
        using var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.WaitOne();
        return 0;
    }
}

/*
 * Line-based file helpers. Lines reads a file lazily and can skip a header line.
 * SkipDuplicateLines moves the file to a .bak copy through Backup, rewrites the original from that
 * copy while dropping lines equal to the one just written, then deletes the copy. The RegexReplace
 * extensions pass straight to Regex.Replace.
 */
using System.Text.RegularExpressions;


namespace TextProcessing;

/// <summary>
/// Read CSV 専用
/// </summary>
public static class TextFile
{
	private const string FILEEXT_BAK = ".bak";

	public static IEnumerable<string> Lines(string fileName, bool header)
	{
		if (!header)
			return File.ReadLines(fileName);

		return File.ReadLines(fileName).Skip(1);
	}

	/// <summary>
	/// 同じファイルをreadとwriteを同時に開くことは出来ないので、ファイルは分ける。
	/// バックアップファイルを別途作るようにしている。
	/// </summary>
	/// <param name="srcFile"></param>
	/// <param name="cmp"></param>
	public static void SkipDuplicateLines(string srcFile, bool header, Func<string, string, int> cmp = null)
	{
		string lastLine = null;
		string backupFile = Backup(srcFile);

		cmp ??= StringComparer.Ordinal.Compare;

		using (var writer = new StreamWriter(srcFile))
		{
			if (header)
			{
				writer.WriteLine(File.ReadLines(backupFile).First());
			}

			foreach (var line in Lines(backupFile, header))
			{
				// Only adjacent duplicates are removed, so "a,a,b,a" keeps "a,b,a"; cmp defaults
				// to ordinal comparison.
				if (lastLine == null || cmp(lastLine, line) != 0)
				{
					lastLine = line;
					writer.WriteLine(line);
				}
			}
		}

		// バックアップファイルは陳腐化しているので削除しておきましょう。
		File.Delete(backupFile);
	}

	/// <summary>
	/// ファイルを拡張子 .bak のファイルへ移動し、そのパスを返します。
	/// </summary>
	public static string Backup(string srcFile)
	{
		// ChangeExtension replaces the existing extension, so data.csv becomes data.bak.
		string backupFile = Path.ChangeExtension(srcFile, FILEEXT_BAK);

		File.Delete(backupFile);
		File.Move(srcFile, backupFile);

		return backupFile;
	}

	public static string RegexReplace(this string s, string pattern, string replacement)
	{
		return Regex.Replace(s, pattern, replacement);
	}

	public static string RegexReplace(this string s, string pattern, MatchEvaluator evaluator)
	{
		return Regex.Replace(s, pattern, evaluator);
	}
}

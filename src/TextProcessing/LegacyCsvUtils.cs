/*
 * Rewrites a CSV in place so that only columns with at least one non-empty value remain, or
 * deletes the file when fewer than two such columns exist. It first analyzes the columns, then
 * renames the file to a .bak copy, filters from that copy back to the original name, and restores
 * the copy if filtering throws.
 */
using Utils;
using Utils.Parsing;
using static Utils.Parsing.Csv;


namespace TextProcessing;

public static class LegacyCsvUtils
{
	/// <summary>
	/// 指定されたCSVファイルから空のカウントを削除し、
	/// 非空のカウントが2未満の場合にはファイルを削除します。
	/// </summary>
	/// <param name="fileName">処理対象のCSVファイル名</param>
	/// <param name="separator">CSVの区切り文字（デフォルト: ','）</param>
	/// <param name="quote">CSVの引用符（デフォルト: '"'）</param>
	/// <returns>
	/// 処理が成功した場合はファイルが修正されtrueを返し、
	/// ファイルが削除された場合もtrueを返します。それ以外の場合はfalseを返します。
	/// </returns>
	public static bool DiscardEmptyCounts(string fileName, char separator = ',', char quote = '"')
	{
		var analysisResult = CsvToolkit.AnalyzeColumns(fileName, separator, quote);
		if (analysisResult == null)
			return false;

		// The header counts too: three columns where only column 0 is named and no row fills the
		// others give a count of 1, so the file is deleted.
		if (analysisResult.NonEmptyCount < 2)
		{
			File.Delete(fileName);
			return true;
		}

		// Every column already has data, so nothing is rewritten and false is returned.
		if (analysisResult.NonEmptyCount >= analysisResult.TotalColumns) return false;
		
		// ファイル処理をバックアップファイルを用いて実施
		var backupFileName = fileName + ".bak";

		// バックアップファイルが存在する場合は削除
		if (File.Exists(backupFileName))
			File.Delete(backupFileName);

		bool success;
		try
		{
			// 現在のファイルをバックアップファイル名にリネーム
			File.Move(fileName, backupFileName);
			// バックアップファイルを読み込み、元のファイル名で書き込み（非空カウントのみ残す）
			CsvToolkit.FilterColumns(backupFileName, fileName, analysisResult.NonEmptyIndexes, separator, quote);
			// 処理完了後、バックアップファイルを削除
			File.Delete(backupFileName);
			success = true;
		}
		catch
		{
			// エラー時は復元を試みる
			try
			{
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}

				File.Move(backupFileName, fileName);
			}
			catch
			{
				// 復元に失敗しても無視し、元の例外を再スローしてハンドリングは外部に任せる
			}

			// The original exception propagates even when the restore succeeds.
			throw;
		}

		return success;
	}

}

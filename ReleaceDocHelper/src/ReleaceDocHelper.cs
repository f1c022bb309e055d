/*
 * Updates release documents in place: for each target path after two version strings, it copies
 * every line holding the current version number, places the copy with the new number and today's
 * date above the original line, and writes the file back. A file that already holds the new number
 * is left untouched. Read or write failures set exit code 1, which Main checks before it reports
 * success.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

// Usage: ReleaceDocHelper.exe CurrentVersionNo, NewVersionNo, TargetFilePath, ...

namespace ReleaceDocHelper
{
	/// <summary>
	/// Buffers the entire edited text in memory, so the output can overwrite the same file only
	/// after the reader is closed.
	/// </summary>
	public class NewVersionInserter
	{
		// 変更履歴ページのリリース日付の正規表現
		private readonly Regex _regReleaceDate = new Regex("[1-2][0-9]{3}/(0[1-9]|1[0-2])/(0[0-9]|1[0-9]|2[0-9]|3[0-1])");

		//*************
		// Properties:
		//*************
		public string CurrentVersionNo { get; set; }
		public string NewVersionNo { get; set; }
		public string TargetDocumentPath { get; set; }

		//************
		// Functions:
		//************

		public NewVersionInserter(
			string currentVersionNo,
			string newVersionNo,
			string targetDocumentPath)
		{
			this.CurrentVersionNo = currentVersionNo;
			this.NewVersionNo = newVersionNo;
			this.TargetDocumentPath = targetDocumentPath;
		}


		public void InsertNewVersionNo(string outputPath)
		{
			var sb = new StringBuilder();
			try
			{
				// 編集対象のファイルを行単位で読み取る
				using (var reader = new StreamReader(this.TargetDocumentPath))
				{
					while (!reader.EndOfStream)
					{
						var line = reader.ReadLine();

						// 編集対象のファイルが、すでに新しいバージョン番号を記載していたら処理を終了する
						if (line.Contains(this.NewVersionNo))
						{
							// Returns before any write, so the file is left unchanged even if
							// earlier lines matched; this check runs before the current-version
							// check on each line.
							Console.WriteLine("New version no ({0}) has already written.", this.NewVersionNo);
							return;
						}
						else if (line.Contains(this.CurrentVersionNo))
						{
							var newVersionLine = line.Replace(this.CurrentVersionNo, this.NewVersionNo);
							// Every date on the line that matches the pattern is replaced; e.g.
							// current 1.2 and new 1.3 turn "1.2 2020/01/05" into "1.3 " followed
							// by today's date.
							var newestLine = _regReleaceDate.Replace(newVersionLine, DateTime.Now.ToString("yyyy/MM/dd"));
							sb.AppendLine(newestLine);
						}
						// The original line is always kept, so a matched line ends up below its
						// edited copy.
						sb.AppendLine(line);
					}
				}
			}
			catch(Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Console.WriteLine(
					"編集対象のファイル({0})を読み込み中にエラーが発生しました。\nexception = [{1}], message = [{2}], stackTrace = [{3}]",
					this.TargetDocumentPath,
					e.GetType().Name,
					e.Message,
					e.StackTrace);
				Environment.ExitCode = 1;
				// Skips the write so a partly read file cannot truncate the target.
				return;
			}

			try
			{
				// すべての行に新しいバージョンのタグを付加したら、ファイルを更新する
				using (var writer = new StreamWriter(outputPath, false))
				{
					writer.Write(sb.ToString());
					writer.Flush();
				}

			}
			catch(Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Console.WriteLine(
					"編集したファイル({0})を書き込み中にエラーが発生しました。\nexception = [{1}], message = [{2}], stackTrace = [{3}]",
					outputPath,
					e.GetType().Name,
					e.Message,
					e.StackTrace);
				Environment.ExitCode = 1;
			}
		}

	}

	class Program
	{
		private const int CURRENT_VERSION_NO = 0;
		private const int NEW_VERSION_NO = 1;
		private const int TARGET_FILE = 2;
		
		static void Main(string[] args)
		{
			// At least three arguments are required: two version numbers and one or more paths.
			if(args.Length <= TARGET_FILE)
			{
				Console.WriteLine("USAGE: CurrentVersionNo, NewVersionNo, TargetPath1, TargetPath2,....");
				return;
			}


			var currentVersionNo = args[CURRENT_VERSION_NO];
			var newVersionNo = args[NEW_VERSION_NO];

			for(int i = TARGET_FILE; i < args.Length; i++)
			{
				var targetPath = args[i];
				Console.WriteLine("target = {0}", targetPath);
				var newVersionEditor = new NewVersionInserter(currentVersionNo, newVersionNo, targetPath);
				// The target path is also the output path, so each file is rewritten in place.
				newVersionEditor.InsertNewVersionNo(targetPath);
			}
			// A file that failed to read or write has set a failing exit code, so success is not reported.
			if(Environment.ExitCode == 0)
			{
				Console.WriteLine("Inserting new version no is successful.");
			}
		}
	}
}

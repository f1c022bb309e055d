/*
 * Replaces one version string with another in AssemblyInfo.cs files: UpdateAssemblies picks every
 * such file under a folder, or a single given file, and UpdateAssembly reads each one whole,
 * replaces all matches and rewrites it in place. A path that is neither a folder nor a file is
 * ignored.
 */
using System;
using System.IO;
using System.Text;

namespace AssemblyUpdater
{
    public class AssemblyUpdater
    {
        public static void UpdateAssemblies(string targetPath, string currentVersionNo, string newVersionNo)
        {
            if (Directory.Exists(targetPath))
            {//フォルダが指定された場合は再帰的に探索して指定したバージョンに置換
                // Matches AssemblyInfo.cs at any depth below the folder; a file given directly is
                // updated whatever its name.
                string[] files = Directory.GetFiles(targetPath, "AssemblyInfo.cs", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    Console.WriteLine(file);
                    UpdateAssembly(file, currentVersionNo, newVersionNo);
                }
            }
            else if (File.Exists(targetPath))
            {//ファイルが指定された場合は指定したバージョンに置換
                Console.WriteLine(targetPath);
                UpdateAssembly(targetPath, currentVersionNo, newVersionNo);
            }
        }

        private static void UpdateAssembly(string targetPath, string currentVersionNo, string newVersionNo)
        {
            // Reading finishes before the writer opens, since opening it truncates the file; on a
            // read failure the method returns so the file stays unchanged.
            string writeBuffer = string.Empty;

            //ファイルを読込みしてバージョン番号を置換してバッファにつめていく
            try
            {
                using (StreamReader sr = new StreamReader(targetPath, Encoding.Default))
                {
                    string readBuffer = sr.ReadToEnd();
                    // Plain substring replacement of every match, so replacing "1.0" with "2.0"
                    // also turns "11.0" into "12.0".
                    writeBuffer = readBuffer.Replace(currentVersionNo, newVersionNo);
                }
            }
            catch (IOException ioe)
            {
                Console.WriteLine("({0})の読み込み中にエラーが発生しました。\nexception={1},message={2},stackTrace={3}", targetPath, ioe.GetType().Name, ioe.Message, ioe.StackTrace);
                return;
            }

            //bufferに詰めこんだ置換後の文字列を出力
            try
            {
                // The file is rewritten even when nothing matched, in the same encoding it was
                // read with.
                using (StreamWriter sw = new StreamWriter(targetPath, false, Encoding.Default))
                {
                    sw.Write(writeBuffer);
                    sw.Flush();
                }
            }
            catch (IOException ioe)
            {
                Console.WriteLine("({0})の書き込み中にエラーが発生しました。\nexception={1},message={2},stackTrace={3}", targetPath, ioe.GetType().Name, ioe.Message, ioe.StackTrace);
            }
        }
    }
}

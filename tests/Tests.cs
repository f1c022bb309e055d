/*
 * Drives two console programs by invoking their entry points with argument arrays, capturing what
 * they print, and checking the files they edit under a temporary folder. xUnit builds a new
 * instance for each test, so each test gets its own folder, which Dispose deletes. Run resets the
 * shared console and exit code before every call.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    // Console In/Out are process-wide, so every test that swaps them stays in this one class.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Created when the instance is constructed, so no test sees another test's files.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Empty stdin makes any line read return end of input instead of blocking. ExitCode is
        /// reset so a test reads only this run's value. Out is restored in finally even if the
        /// entry point throws.
        /// </summary>
        private static string Run(Assembly program, params string[] args)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Empty));
            Environment.ExitCode = 0;
            try
            {
                // The static entry point takes a null target, and args is wrapped so the whole
                // string[] becomes its single parameter rather than being spread.
                program.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        /// <summary>
        /// Each program's assembly is reached through one of its types.
        /// </summary>
        private static readonly Assembly Updater = typeof(AssemblyUpdater.AssemblyUpdater).Assembly;
        private static readonly Assembly DocHelper = typeof(ReleaceDocHelper.NewVersionInserter).Assembly;

        /// <summary>
        /// Creates missing parent folders and returns the full path, which tests use both to read
        /// back and to match printed output.
        /// </summary>
        private string Write(string relativePath, string text)
        {
            var path = Path.Combine(_dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The version appears twice, so Replace gives the expected text with every occurrence
        /// rewritten.
        /// </summary>
        private const string Info = "[assembly: AssemblyVersion(\"1.2.3\")]\n[assembly: AssemblyFileVersion(\"1.2.3\")]\n";

        [Fact]
        public void AssemblyUpdaterRewritesEveryAssemblyInfoBelowAFolder()
        {
            // Other.cs has the same text but stays unchanged, so files are picked by name; nesting
            // depth does not matter.
            var top = Write("A/Properties/AssemblyInfo.cs", Info);
            var deep = Write("B/C/D/AssemblyInfo.cs", Info);
            var other = Write("A/Other.cs", Info);

            var output = Run(Updater, _dir, "1.2.3", "1.3.0");

            Assert.Equal(Info.Replace("1.2.3", "1.3.0"), File.ReadAllText(top));
            Assert.Equal(Info.Replace("1.2.3", "1.3.0"), File.ReadAllText(deep));
            Assert.Equal(Info, File.ReadAllText(other));
            Assert.Contains(top, output);
            Assert.Contains(deep, output);
        }

        [Fact]
        public void AssemblyUpdaterRewritesOneFile()
        {
            // A single file is rewritten even though it is not named AssemblyInfo.cs.
            var file = Write("Version.cs", Info);

            Run(Updater, file, "1.2.3", "2.0.0");

            Assert.Equal(Info.Replace("1.2.3", "2.0.0"), File.ReadAllText(file));
        }

        [Fact]
        public void AssemblyUpdaterWithTwoArgumentsPrintsUsage()
        {
            var file = Write("AssemblyInfo.cs", Info);

            var output = Run(Updater, _dir, "1.2.3");

            Assert.Contains("USAGE: targetPath, currentVersionNo, newVersionNo", output);
            Assert.Equal(Info, File.ReadAllText(file));
        }

        private const string History = "<tr><td>1.0.1</td><td>2015/03/09</td></tr>\n<tr><td>1.0.0</td><td>2015/01/05</td></tr>\n";

        [Fact]
        public void ReleaceDocHelperInsertsNewVersionLineInEachDocument()
        {
            // Rows are newest first; the new row must go above 1.0.1 with today's date.
            var first = Write("first.html", History);
            var second = Write("second.html", History);

            Run(DocHelper, "1.0.1", "1.0.2", first, second);

            var today = DateTime.Now.ToString("yyyy/MM/dd");
            foreach (var doc in new[] { first, second })
            {
                Assert.Equal(new[]
                {
                    "<tr><td>1.0.2</td><td>" + today + "</td></tr>",
                    "<tr><td>1.0.1</td><td>2015/03/09</td></tr>",
                    "<tr><td>1.0.0</td><td>2015/01/05</td></tr>",
                }, File.ReadAllLines(doc));
            }
        }

        [Fact]
        public void ReleaceDocHelperSkipsDocumentsItCannotOrNeedNotEdit()
        {
            var done = Write("done.html", History);
            // The new version 1.0.1 is already listed, so the file is left unchanged.
            Run(DocHelper, "1.0.0", "1.0.1", done);
            Assert.Equal(History, File.ReadAllText(done));

            var missing = Path.Combine(_dir, "missing.html");
            var next = Write("next.html", History);
            // The missing file and the folder are reported in parentheses, yet next.html is still
            // edited. No success message is printed, and the exit code is 1.
            var output = Run(DocHelper, "1.0.1", "1.0.2", missing, _dir, next);
            Assert.Contains("(" + missing + ")", output);
            Assert.Contains("(" + _dir + ")", output);
            Assert.Contains("1.0.2", File.ReadAllText(next));
            Assert.DoesNotContain("successful", output);
            Assert.Equal(1, Environment.ExitCode);

            output = Run(DocHelper, "1.0.1", "1.0.2");
            Assert.Contains("USAGE: CurrentVersionNo, NewVersionNo, TargetPath1", output);
        }
    }
}

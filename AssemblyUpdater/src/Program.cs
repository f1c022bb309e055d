/*
 * Command-line entry point that takes a target path, the current version and the new version as
 * three positional arguments and passes them to UpdateAssemblies between start and end messages.
 */
using System;

namespace AssemblyUpdater
{
    class Program
    {
        private const int TARGET_PATH = 0;
        private const int CURRENT_VERSION_NO = 1;
        private const int NEW_VERSION_NO = 2;

        static void Main(string[] args)
        {
            // With fewer than three arguments it prints usage and waits for Enter before exiting;
            // any extra arguments are ignored.
            if (args.Length <= NEW_VERSION_NO)
            {
                Console.WriteLine("USAGE: targetPath, currentVersionNo, newVersionNo");
                Console.ReadLine();
                return;
            }

            string target = args[TARGET_PATH];
            string currentVersionNo = args[CURRENT_VERSION_NO];
            string newVersionNo = args[NEW_VERSION_NO];

            Console.WriteLine("アセンブリファイルのバージョン番号更新開始({0} -> {1})", currentVersionNo, newVersionNo);
            AssemblyUpdater.UpdateAssemblies(target, currentVersionNo, newVersionNo);
            Console.WriteLine("アセンブリファイルのバージョン番号更新終了");
        }
    }
}

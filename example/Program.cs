using System;
using System.IO;
using ValvoVel;

namespace ValvoVel.Example
{
    /// <summary>
    /// Zips a folder with a password, unzips it into a second folder and prints what came out.
    /// Usage: Example.exe inputFolder outputFolder
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: Example.exe inputFolder outputFolder");
                return 1;
            }

            string zip = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            ZipUtil.ZipFiles(args[0], zip, "secret");
            ZipUtil.UnZipFiles(zip, args[1], "secret", true);

            foreach (string file in Directory.GetFiles(args[1], "*", SearchOption.AllDirectories))
                Console.WriteLine("extracted: " + file);

            Console.WriteLine("today: " + StringUtil.GetStringDate(StringUtil.DateFormat.Year_Month_Day, "-"));
            Console.WriteLine("next name: " + StringUtil.IncreaseLastInteger("backup9.zip", 1));
            return 0;
        }
    }
}

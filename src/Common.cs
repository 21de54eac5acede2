/*
 * Holds small shared helpers: null and DBNull tests, percentage arithmetic, a thread-finished
 * check, and zip packing and unpacking built on SharpZipLib streams. Zipping a folder first walks
 * its tree into a flat list of file paths, with a trailing "/" marking an empty folder, and then
 * writes each path as one entry. Unzipping reads entries in order from a ZipInputStream and writes
 * each file under the output folder, skipping any entry whose resolved path falls outside it.
 */
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System;

namespace ValvoVel
{
    public static class Common
    {
        /// <summary>
        /// True for both a plain null and DBNull.Value, so values read from a data row can be
        /// tested the same way as ordinary references.
        /// </summary>
        public static bool IsNull(object obj)
        {
            if (obj == System.DBNull.Value) return true;
            if (obj == null) return true;

            return false;
        }

        /// <summary>
        /// Rounds a as a share of b to the nearest whole percent; for example 1 of 3 gives 33.33,
        /// rounded to 33.
        /// </summary>
        public static int GetPercentage(double a, double b)
        {
            return (int)System.Math.Round(a / b * 100, 0);
        }

        /// <summary>
        /// Same ratio kept to two decimals, so 1 of 3 gives 33.33.
        /// </summary>
        public static double GetPercentageDouble(double a, double b)
        {
            return System.Math.Round(a / b * 100, 2);
        }

        public static string GetPercentageString(double a, double b)
        {
            return GetPercentage(a, b) + "%";
        }

        /// <summary>
        /// Counts a-1 whole steps out of b and adds the fraction c/d of one more step: a=3, b=10,
        /// c=1, d=2 gives 2/10*100 + 0.5/10*100 = 20 + 5, written as "25%".
        /// </summary>
        public static string GetPercentageString(double a, double b, double c, double d)
        {
            return System.Math.Round((a - 1) / b * 100 + c / d / b * 100, 0) + "%";
        }

        /// <summary>
        /// A null thread counts as finished. The state flags are tested, so combined states such as
        /// Stopped together with Background, or Stopped with AbortRequested under Mono, count too.
        /// </summary>
        public static bool IsStoppedOrAborted(Thread thread)
        {
            if (thread == null) return true;

            return (thread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted)) != 0;
        }
    }

    public static class ZipUtil
    {
        /// <summary>
        /// Each path becomes one entry named by its bare file name, so the folder structure is not
        /// kept in the archive. Compression level 5 is used, and a password is set only when a
        /// non-empty one is given.
        /// </summary>
        public static void ZipFiles(ICollection<string> fileList, string outputFile, string password)
        {
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(outputFile)))
            {
                if (!string.IsNullOrEmpty(password)) zipOutputStream.Password = password;
                zipOutputStream.SetLevel(5);

                foreach (string fileName in fileList)
                {
                    // An empty folder is stored under its own name with a trailing "/".
                    string entryName = fileName.EndsWith("/") ? new DirectoryInfo(fileName).Name + "/" : new FileInfo(fileName).Name;
                    ZipEntry entry = new ZipEntry(entryName);

                    zipOutputStream.PutNextEntry(entry);

                    if (!fileName.EndsWith("/"))
                    {
                        using (FileStream fileStream = File.OpenRead(fileName))
                        {
                            // The whole file is read into one buffer of its full length before
                            // being written to the entry.
                            byte[] buffer = new byte[fileStream.Length];
                            fileStream.Read(buffer, 0, buffer.Length);
                            zipOutputStream.Write(buffer, 0, buffer.Length);
                        }
                    }
                }

                // Finish writes the archive's closing records before the stream is closed.
                zipOutputStream.Finish();
                zipOutputStream.Close();
            }
        }

        public static void ZipFiles(string inputFolderPath, string outputPathAndFile, string password)
        {
            ICollection<string> fileList = GenerateFileList(inputFolderPath);
            ZipFiles(fileList, outputPathAndFile, password);
        }

        /// <summary>
        /// Lists a folder's files first, then recurses into each subfolder. A folder with neither
        /// files nor subfolders is added as Dir + "/" so it is kept as an empty entry; a folder
        /// with no files but some subfolders adds only what its subfolders hold.
        /// </summary>
        private static ICollection<string> GenerateFileList(string Dir)
        {
            List<string> fileList = new List<string>();

            bool isEmpty = true;

            foreach (string file in Directory.GetFiles(Dir))
            {
                fileList.Add(file);
                isEmpty = false;
            }

            if (isEmpty)
            {
                if (Directory.GetDirectories(Dir).Length == 0)
                {
                    fileList.Add(Dir + "/");
                }
            }

            foreach (string dirs in Directory.GetDirectories(Dir))
            {
                foreach (string obj in GenerateFileList(dirs))
                {
                    fileList.Add(obj);
                }
            }

            return fileList;
        }

        /// <summary>
        /// Writes each entry that has a file name and whose name does not contain ".ini" to
        /// outputFolder joined with the entry's relative name; entries with no file name, such as
        /// folder entries, are passed over. When deleteZipFile is set, the archive is deleted after
        /// the reading stream is closed.
        /// </summary>
        public static void UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile)
        {
            ZipInputStream s = new ZipInputStream(File.OpenRead(zipPathAndFile));

            if (password != null && password != String.Empty)
                s.Password = password;

            ZipEntry theEntry;

            using (s)
            while ((theEntry = s.GetNextEntry()) != null)
            {
                string directoryName = outputFolder;
                string fileName = Path.GetFileName(theEntry.Name);

                // create directory
                if (directoryName != "")
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (fileName != String.Empty)
                {
                    if (theEntry.Name.IndexOf(".ini") < 0)
                    {
                        string fullPath = directoryName + Path.DirectorySeparatorChar + theEntry.Name;
                        // A separator followed by a space becomes a bare separator, so a path
                        // segment starting with one space loses it.
                        fullPath = fullPath.Replace(Path.DirectorySeparatorChar + " ", Path.DirectorySeparatorChar.ToString());
                        // Entries whose full path resolves outside outputFolder, for example
                        // through "..", are skipped.
                        if (!IsInsideFolder(fullPath, directoryName)) continue;
                        string fullDirPath = Path.GetDirectoryName(fullPath);
                        if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath);

                        FileStream streamWriter = File.Create(fullPath);

                        int size = 2048;
                        byte[] data = new byte[2048];
                        using (streamWriter)
                        while (true)
                        {
                            // Copies in 2048-byte blocks until Read returns 0 at the end of the
                            // current entry.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (deleteZipFile) File.Delete(zipPathAndFile);
        }

        /// <summary>
        /// Resolves both paths to absolute form and compares the prefix case-insensitively. The
        /// trailing separator on the base means a folder "out" does not accept a sibling such as
        /// "output".
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string basePath = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(path);
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}

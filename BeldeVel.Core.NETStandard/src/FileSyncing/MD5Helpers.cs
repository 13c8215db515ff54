/*
 * Helpers over the MD5Directory/MD5File manifest model. They count the files in a tree, run linear
 * name lookups used when deciding what to delete, and checksum a local file only when it can be
 * opened for read/write, returning an empty string otherwise.
 */
using BeldeVel.Core.NETFramework.Helpers;
using BeldeVel.Core.NETStandard.Helpers;
using System.Collections.Generic;
using System.IO;

namespace BeldeVel.Core.NETStandard.FileSyncing
{
    public static class MD5Helpers
    {
        /// <summary>
        /// Recursive total over the whole tree; empty folders add 0.
        /// </summary>
        public static int CountNumberOfFiles(MD5Directory aDirectory)
        {
            int total = 0;
            foreach (var dir in aDirectory.ChildDirectories)
            {
                total += CountNumberOfFiles(dir);
            }
            total += aDirectory.ChildFiles.Count;
            return total;
        }

        /// <summary>
        /// Returns "" for a missing or locked file, so a comparison with a manifest checksum sees a
        /// difference and GetMd5FileObject yields no entry.
        /// </summary>
        public static string GetFileMD5CheckSum(string aFilePath)
        {
            if (!FileCanBeOpenedForWrite(aFilePath))
            {
                return "";
            }
            return Md5FileSync.GetMd5HashOfFile(aFilePath);
        }

        /// <summary>
        /// Exact, case-sensitive name match; an empty list gives false.
        /// </summary>
        public static bool FileExistsInList(string aFileName, List<MD5File> aList)
        {
            foreach (var file in aList)
            {
                if (file.FileName == aFileName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first directory whose name matches exactly, or null when none does.
        /// </summary>
        public static MD5Directory GetDirectoryFromList(string aDirName, List<MD5Directory> alist)
        {
            foreach (var dir in alist)
            {
                if (dir.DirectoryName == aDirName)
                {
                    return dir;
                }
            }
            return null;
        }

        private static bool FileCanBeOpenedForWrite(string aFileName)
        {
            return File.Exists(aFileName) && (IsFileInUse_Write(aFileName) == false);
        }

        /// <summary>
        /// Opening with ReadWrite access while sharing ReadWrite fails when another handle refuses
        /// that sharing or write permission is lacking. Any such exception is reported as in use,
        /// and a missing file gives false.
        /// </summary>
        private static bool IsFileInUse_Write(string aFileName)
        {
            if (File.Exists(aFileName))
            {
                try
                {
                    using (var fs = new FileInfo(aFileName)
                        .Open(FileMode.Open, FileAccess.ReadWrite,
                            FileShare.ReadWrite))
                    {
                        fs.Close();
                    }
                }
                catch //It has to be an error because we could not open it for full rights, so an error occurred.
                {
                    //could be also for read 
                    //ex. COMException: It is being used (0x80020005
                    return true; //file is in use
                }
            }

            return false;
        }

        /// <summary>
        /// Null when the checksum is empty (file missing or locked), so callers leave such files
        /// out.
        /// </summary>
        private static MD5File GetMd5FileObject(string aFilePath)
        {
            var md5 = GetFileMD5CheckSum(aFilePath);
            if (string.IsNullOrEmpty(md5))
                return null;

            return new MD5File { FileName = Path.GetFileName(aFilePath), FileMD5 = md5 };
        }

        private static void GetDirectoryList(string aDirectoryPath, MD5Directory md5Directory)
        {
            //Process directories
            var dirs = System.IO.Directory.GetDirectories(aDirectoryPath);
            foreach (var dir in dirs)
            {
                var childDir = new MD5Directory { DirectoryName = Path.GetFileName(dir) };
                GetDirectoryList(dir, childDir);
                md5Directory.ChildDirectories.Add(childDir);
            }

            //Process files
            var files = System.IO.Directory.GetFiles(aDirectoryPath);
            foreach (var file in files)
            {
                var md5File = GetMd5FileObject(file);
                if (md5File != null)
                {
                    md5Directory.ChildFiles.Add(md5File);
                }
            }
        }

    }
}

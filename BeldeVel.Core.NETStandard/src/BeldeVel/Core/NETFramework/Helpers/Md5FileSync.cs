/*
 * Builds an in-memory tree of folders and files, each file tagged with a lowercase hex MD5
 * checksum, and computes those checksums from streams or from files on disk. Addfile walks down a
 * folder path, finding or creating each folder through GetFolder, and then adds the file record at
 * the deepest level. MD5Directory counts files across the whole tree and makes deep copies, so one
 * tree can be changed without affecting another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace BeldeVel.Core.NETFramework.Helpers
{
    public static class Md5FileSync
    {
        /// <summary>
        /// aDirNames is read from its last element backwards: the last entry is the folder directly
        /// under directory. For example, ["c", "b", "a"] with f.txt places the file at a/b/c/f.txt.
        /// Adding the same name twice gives two entries, since nothing checks for duplicates.
        /// </summary>
        public static void Addfile(MD5Directory directory, string[] aDirNames, string aFileName, string anMD5)
        {
            if (aDirNames.Count() == 0)
            {
                directory.ChildFiles.Add(new MD5File(aFileName, anMD5));
                return;
            }

            string aFolderName = aDirNames[aDirNames.Count() - 1];
            var aSubDirectory = GetFolder(directory, aFolderName);

            Addfile(aSubDirectory, aDirNames.ToList().GetRange(0, aDirNames.Count() - 1).ToArray(), aFileName, anMD5);
        }

        /// <summary>
        /// Returns the first child whose name matches exactly, with an ordinal, case-sensitive
        /// comparison. Otherwise it creates and attaches an empty folder, so repeated calls for the
        /// same name share one node.
        /// </summary>
        private static MD5Directory GetFolder(MD5Directory directory, string aFolderName)
        {
            foreach (var aSubDir in directory.ChildDirectories)
            {
                if (aSubDir.DirectoryName == aFolderName)
                {
                    return aSubDir;
                }
            }

            {
                var aSubDir = new MD5Directory
                                  {
                                      DirectoryName = aFolderName
                                  };
                directory.ChildDirectories.Add(aSubDir);
                return aSubDir;
            }
        }

        /// <summary>
        /// Hashes from the stream's current position to its end. The 16-byte hash becomes 32
        /// lowercase hex characters once BitConverter's dashes are removed.
        /// </summary>
        public static string GetStreamMD5CheckSum(Stream aStream)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(aStream)).Replace("-", string.Empty).ToLower();
            }
        }

        public static string GetMd5HashOfFile(string aFilePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = new FileStream(aFilePath, FileMode.Open, FileAccess.Read))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                }
            }
        }
    }
    public class MD5File
    {
        public MD5File()
        {

        }

        public MD5File(string fileName, string fileMD5)
        {
            this.FileName = fileName;
            this.FileMD5 = fileMD5;
        }

        public string FileName { get; set; }
        public string FileMD5 { get; set; }

        public MD5File Clone()
        {
            return new MD5File(this.FileName, this.FileMD5);
        }
    }

    public class MD5Directory
    {
        public List<MD5Directory> ChildDirectories { get; set; } = new List<MD5Directory>();
        public List<MD5File> ChildFiles { get; set; } = new List<MD5File>();

        public string DirectoryName { get; set; }

        public int GetFileCount()
        {
            int aCount = 0;

            aCount += this.ChildFiles.Count;

            foreach (var aSubDir in this.ChildDirectories)
            {
                aCount += aSubDir.GetFileCount();
            }

            return aCount;
        }

        public MD5Directory Clone()
        {
            MD5Directory aDirectory = new MD5Directory()
            {
                DirectoryName = this.DirectoryName,
            };

            foreach (var subDir in this.ChildDirectories)
            {
                aDirectory.ChildDirectories.Add(subDir.Clone());
            }

            foreach (var subFile in this.ChildFiles)
            {
                aDirectory.ChildFiles.Add(subFile.Clone());
            }

            return aDirectory;
        }
    }
}

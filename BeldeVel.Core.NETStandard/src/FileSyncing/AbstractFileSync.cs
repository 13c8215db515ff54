/*
 * Keeps a local folder tree in line with a remote one that a JSON manifest of directory names,
 * file names and MD5 checksums describes. A subclass supplies the manifest text and the transfer
 * of single files. GetRepositoryDefinition turns that text into an MD5Directory tree, and
 * CreateDownloadDefinition builds a second tree of only the files that are missing or whose local
 * checksum differs. DeleteUntrackedFiles removes local entries absent from the manifest, and
 * DownloadFiles walks the second tree fetching each file. SyncAllFolders and SyncFile run these
 * steps in that order and turn any exception into a failure result.
 */
using BeldeVel.Core.NETFramework.Helpers;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.Core.NETStandard.Logging;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.FileSyncing
{
    /// <summary>
    /// Immutable outcome; the failure path always reports a count of 0.
    /// </summary>
    public class SyncAllFoldersResult
    {
        public SyncAllFoldersResult(bool success, int numberOfFilesDownloaded)
        {
            Success = success;
            NumberOfFilesDownloaded = numberOfFilesDownloaded;
        }

        public bool Success { get; }
        public int NumberOfFilesDownloaded { get; }
    }

    public abstract class AbstractFileSync
    {
        /// <summary>
        /// Root of the local copy; every path below it is built by appending names that passed
        /// IsSinglePathSegment.
        /// </summary>
        protected string _localRepositoryPath;
        /// <summary>
        /// Passed unchanged to the subclass; DownloadFiles joins child names onto it with '/',
        /// first trimming any trailing slashes.
        /// </summary>
        protected string _remoteRepositoryStartingDirectory;

        protected AbstractFileSync(string localRepositoryPath, string remoteRepositoryStartingDirectory)
        {
            _localRepositoryPath = localRepositoryPath;
            _remoteRepositoryStartingDirectory = remoteRepositoryStartingDirectory;
        }

        protected abstract Task<string> GetDirInfoJsonString();
        protected abstract Task DownloadFile(string relativeUrl, string filePath);

        private async Task<MD5Directory> GetRepositoryDefinition()
        {
            var dirInfo = await GetDirInfoJsonString();
            // TypeNameHandling.None means type hints inside the JSON never choose which .NET types
            // are created.
            var jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,
                Formatting = Formatting.Indented
            };
            return JsonConvert.DeserializeObject<MD5Directory>(dirInfo, jsonSettings);
        }



        /// <summary>
        ///   Collects the remote files that are missing locally or differ from the local copy. </summary>
        /// <param name="localRepositoryPath"></param>
        /// <param name="remoteRepositoryDefinition"></param>
        /// <param name="downloadDefinition"></param>
        /// <returns>the total number of files requiring download</returns>
        private static int CreateDownloadDefinition(string localRepositoryPath, MD5Directory remoteRepositoryDefinition,
            MD5Directory downloadDefinition)
        {
            int numberOfFilesInDownloadDefinition = 0;

            // A missing local folder means everything below it is needed, so the whole remote
            // subtree is cloned and its file count returned without checking any file.
            if (!Directory.Exists(localRepositoryPath))
            {
                var node = remoteRepositoryDefinition.Clone();
                downloadDefinition.ChildDirectories.AddRange(node.ChildDirectories);
                downloadDefinition.ChildFiles.AddRange(node.ChildFiles);
                return downloadDefinition.GetFileCount();
            }

            foreach (var remoteRepositoryDefinitionChildFile in remoteRepositoryDefinition.ChildFiles)
            {
                // Empty, '.', '..', rooted names and names with separators or invalid characters
                // are skipped here and again in DownloadFiles. This keeps every joined path
                // exactly one level below its parent.
                if (!IsSinglePathSegment(remoteRepositoryDefinitionChildFile.FileName))
                {
                    continue;
                }
                var localPathThatMightContainTheFile = localRepositoryPath + $"{Path.DirectorySeparatorChar}" + remoteRepositoryDefinitionChildFile.FileName;
                if (!File.Exists(localPathThatMightContainTheFile))
                {
                    downloadDefinition.ChildFiles.Add(remoteRepositoryDefinitionChildFile.Clone());
                }
                else
                {
                    if (FileHelperFunctions.FileCanBeOpenedForWrite(localPathThatMightContainTheFile))
                    {
                        // The checksum is compared by exact string equality with FileMD5, so a
                        // value that differs only in letter case counts as changed.
                        if (MD5Helpers.GetFileMD5CheckSum(localPathThatMightContainTheFile) != remoteRepositoryDefinitionChildFile.FileMD5)
                        {
                            downloadDefinition.ChildFiles.Add(remoteRepositoryDefinitionChildFile.Clone());
                        }
                    }
                    else
                    {
                        //a file that can't be opened for writing probably is in use. So, let's not try to re-download it.
                    }
                }
            }

            // Counts only the files added at this level; each recursive call below returns its own
            // subtree's count.
            numberOfFilesInDownloadDefinition += downloadDefinition.ChildFiles.Count;
            foreach (var remoteRepositoryDefinitionDirectory in remoteRepositoryDefinition.ChildDirectories)
            {
                if (!IsSinglePathSegment(remoteRepositoryDefinitionDirectory.DirectoryName))
                {
                    continue;
                }
                // Each child gets its own empty node for the recursive call to fill. It is
                // attached even when it stays empty, so DownloadFiles still creates that folder.
                MD5Directory childDir = new MD5Directory { DirectoryName = remoteRepositoryDefinitionDirectory.DirectoryName };
                numberOfFilesInDownloadDefinition += CreateDownloadDefinition(localRepositoryPath +
                                                                             $"{Path.DirectorySeparatorChar}" + childDir.DirectoryName,
                                                                             remoteRepositoryDefinitionDirectory, childDir);
                downloadDefinition.ChildDirectories.Add(childDir);
            }
            return numberOfFilesInDownloadDefinition;
        }

        /// <summary>
        /// True only for a plain name that adds exactly one level when joined to a parent path or
        /// URL.
        /// </summary>
        private static bool IsSinglePathSegment(string name)
        {
            return !string.IsNullOrEmpty(name)
                   && name != "."
                   && name != ".."
                   && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                   && name.IndexOf(Path.DirectorySeparatorChar) < 0
                   && name.IndexOf(Path.AltDirectorySeparatorChar) < 0
                   && !Path.IsPathRooted(name);
        }

        /// <summary>
        /// Works depth-first. Subfolders missing from the manifest are deleted with their contents,
        /// listed ones are recursed into, and then files that are neither listed nor named
        /// dirInfo.json are deleted. Names match by exact, case-sensitive equality. An exception is
        /// logged and stops the rest of the current level only, because each recursive call has its
        /// own handler.
        /// </summary>
        public static void DeleteUntrackedFiles(string localPath, MD5Directory repositoryDefinition)
        {
            if (!Directory.Exists(localPath))
            {
                return;
            }

            try
            {
                var localDirectories = Directory.GetDirectories(localPath);
                foreach (var localDir in localDirectories)
                {
                    MD5Directory reference = MD5Helpers.GetDirectoryFromList(Path.GetFileName(localDir), repositoryDefinition.ChildDirectories);
                    if (reference == null)
                    {
                        Directory.Delete(localDir, true);
                    }
                    else
                    {
                        DeleteUntrackedFiles(localDir, reference);
                    }
                }
                var localFiles = Directory.GetFiles(localPath);
                foreach (var localFile in localFiles)
                {
                    var fileName = Path.GetFileName(localFile);
                    if (!fileName.Equals("dirInfo.json") && !MD5Helpers.FileExistsInList(fileName, repositoryDefinition.ChildFiles))
                    {
                        _logger.Debug("Deleting " + localFile + ".");
                        File.Delete(localFile);
                    }
                }
            }
            catch (Exception e)
            {
                var msg = "Error deleting synced files";
                _logger.Error(e, "{CFB0842C-DE30-474B-9008-29A3E06AB9A3}", msg);
            }
        }

        /// <summary>
        /// Creates aBaseDir if needed, then recurses into every child directory, creating each,
        /// before fetching this level's files one awaited transfer at a time. fileFilter, when
        /// given, is tested on bare file names at every depth, and folders are created regardless
        /// of it.
        /// </summary>
        private async Task DownloadFiles(string aBaseDir, string aSourceURL, MD5Directory aDirectory,
            Func<string, bool> fileFilter = null)
        {
            if (!System.IO.Directory.Exists(aBaseDir))
                System.IO.Directory.CreateDirectory(aBaseDir);


            foreach (var xDir in aDirectory.ChildDirectories)
            {
                if (!IsSinglePathSegment(xDir.DirectoryName))
                    continue;
                var xNewURL = aSourceURL.TrimEnd('/') + "/" + xDir.DirectoryName;
                var xNewDir = aBaseDir + $"{Path.DirectorySeparatorChar}" + xDir.DirectoryName;
                if (!System.IO.Directory.Exists(xNewDir))
                    System.IO.Directory.CreateDirectory(xNewDir);
                await DownloadFiles(xNewDir, xNewURL, xDir, fileFilter);
            }

            foreach (MD5File xFile in aDirectory.ChildFiles)
            {
                if (!IsSinglePathSegment(xFile.FileName))
                    continue;
                if (fileFilter == null || fileFilter(xFile.FileName))
                {
                    var xFileURL = aSourceURL.TrimEnd('/') + "/" + xFile.FileName;
                    var destinationFilePath = aBaseDir + $"{Path.DirectorySeparatorChar}" + xFile.FileName;
                    await DownloadFile(xFileURL, destinationFilePath);
                }
            }
        }
        private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
        public async Task<SyncAllFoldersResult> SyncAllFolders()
        {
            try
            {
                _logger.DebugExt("{CDEC5DE8-DAA9-43EE-B093-F5C595150868}" , "Started syncing all folders for " + _remoteRepositoryStartingDirectory + ".");

                // The download definition is built before deleting, and deletion only touches
                // names absent from the manifest, so it does not change which files are fetched.
                var remoteRepositoryDefinition = await GetRepositoryDefinition();
                // Only the root name is copied; the contents come from CreateDownloadDefinition.
                var newDir = new MD5Directory { DirectoryName = remoteRepositoryDefinition.DirectoryName };
                var numberOfFilesInDownloadDefinition = CreateDownloadDefinition(_localRepositoryPath, remoteRepositoryDefinition, newDir);
                DeleteUntrackedFiles(_localRepositoryPath, remoteRepositoryDefinition);
                _logger.DebugExt("{B4356B6D-AE2B-481C-AC6F-CE9BE8D54642}", $"Preparing to download {numberOfFilesInDownloadDefinition} files.");
                await DownloadFiles(_localRepositoryPath, _remoteRepositoryStartingDirectory, newDir);
                // Counts the planned tree. This line is reached only after every DownloadFile call
                // has completed without throwing.
                var filesDownloaded = MD5Helpers.CountNumberOfFiles(newDir);
                _logger.DebugExt("{EAE6D9D5-00C0-44C2-A544-0B23F66353FC}" , "Finished syncing all folders.");
                return new SyncAllFoldersResult(true, filesDownloaded);
            }
            catch (Exception e)
            {
                _logger.Error(e, "{99165748-B81B-42E8-A101-CECAF14537A6}", "Error updating synced files");
                return
                    new SyncAllFoldersResult(false, 0);
            }
        }

        /// <summary>
        /// Because the local root is created first, CreateDownloadDefinition never takes its
        /// whole-tree branch at the top level. Untracked entries are still deleted, but only files
        /// named requestedFileName that are missing or changed are fetched, in any folder. Any
        /// exception gives false without logging, and true does not mean a file was fetched.
        /// </summary>
        public async Task<bool> SyncFile(string requestedFileName)
        {
            try
            {
                if (!System.IO.Directory.Exists(_localRepositoryPath))
                    System.IO.Directory.CreateDirectory(_localRepositoryPath);

                var remoteRepositoryDefinition = await GetRepositoryDefinition();
                var newDir = new MD5Directory { DirectoryName = remoteRepositoryDefinition.DirectoryName };
                CreateDownloadDefinition(_localRepositoryPath, remoteRepositoryDefinition, newDir);
                DeleteUntrackedFiles(_localRepositoryPath, remoteRepositoryDefinition);
                await DownloadFiles(_localRepositoryPath, _remoteRepositoryStartingDirectory, newDir, fileName => requestedFileName == fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

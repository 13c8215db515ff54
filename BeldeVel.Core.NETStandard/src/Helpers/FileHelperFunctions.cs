/*
 * Static file-system helpers that check whether a file exists and can be opened, clear or copy
 * directories, LZ4-compress a file, split a file into numbered parts, check path segments and
 * probe a directory for write access. Each "in use" check opens the file with the given access and
 * closes it at once, treating any failure as in use. The "can be opened" checks add an existence
 * test on top. The methods share no state and need no call order.
 */
using System.IO;
using K4os.Compression.LZ4.Streams;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class FileHelperFunctions
{
    public static bool FileCanBeOpenedForRead(string aFileName)
    {
        return File.Exists(aFileName) & !IsFileInUse_Read(aFileName);
    }

    public static bool FileCanBeOpenedForWrite(string aFileName)
    {
        return File.Exists(aFileName) & !IsFileInUse_Write(aFileName);
    }

    /// <summary>
    /// A missing file returns false, so callers need File.Exists to tell a missing file from a free
    /// one. Any failure to open for ReadWrite counts as in use, including denied access or a
    /// read-only file.
    /// </summary>
    public static bool IsFileInUse_Write(string aFileName)
    {
        if (File.Exists(aFileName))
        {
            try
            {
                using (File.Open(aFileName, FileMode.Open, FileAccess.ReadWrite))
                {
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        return false;
    }

    public static bool IsFileInUse_Read(string aFileName)
    {
        if (File.Exists(aFileName))
        {
            try
            {
                using (File.Open(aFileName, FileMode.Open, FileAccess.Read))
                {
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Deletes each subdirectory with all its contents first, then the files directly inside, and
    /// leaves the directory itself in place.
    /// </summary>
    public static void EmptyDirectory(string directory)
    {
        foreach (var subdirectory in Directory.GetDirectories(directory))
        {
            Directory.Delete(subdirectory, recursive: true);
        }
        
        foreach (var file in Directory.EnumerateFiles(directory))
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Streams the whole input through an LZ4 encoder into outputPath/fileName.lz4 and returns that
    /// same path. File.Create replaces any existing file there.
    /// </summary>
    public static string CompressFile(string filePath, string fileName, string outputPath)
    {
        using (var inputStream = File.OpenRead(filePath))
        using (var outputStream = LZ4Stream.Encode(File.Create($@"{ Path.Combine(outputPath, fileName) }.lz4")))
        {
            inputStream.CopyTo(outputStream);
        }
        
        return Path.Combine(outputPath, $"{fileName}.lz4");
    }

    public static List<string> SplitFile(string filePath, string outputPath, int partSize)
    {
        List<string> splitFileList = new();
        string fileName = Path.GetFileName(filePath);
        // partSize is in mebibytes, so 2 gives 2,097,152 bytes. For example, a 5 MiB file with
        // partSize 2 gives part_001 and part_002 of 2 MiB and part_003 of 1 MiB. An exact multiple
        // makes no empty trailing part, because the outer loop stops once Position reaches Length.
        long splitByte = (long)partSize * 1024 * 1024;

        const int BUFFER_SIZE = 1024;
        byte[] buffer = new byte[BUFFER_SIZE];

        using (FileStream inputStream = new(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            int num = 0;

            // if file is empty, create a single empty part file
            if (inputStream.Length == 0)
            {
                string partFileName = $"{fileName}.part_{num + 1:000}";
                string outputFilePath = Path.Combine(outputPath, partFileName);
                using var tempStream = File.Create(outputFilePath);
                return new List<string> { outputFilePath };
            }

            while (inputStream.Position < inputStream.Length)
            {
                string partFileName = $"{fileName}.part_{num + 1:000}";
                string outputFilePath = Path.Combine(outputPath, partFileName);

                using (FileStream outputStream = new FileStream(outputFilePath, FileMode.Create))
                {
                    long bytesWritten = splitByte;
                    int count = 0;

                    // Each read asks for at most the bytes left in this part's quota or 1024,
                    // whichever is smaller, so a part never exceeds splitByte. A read of 0 ends
                    // the part early.
                    while (bytesWritten > 0 && (count = inputStream.Read(buffer, 0, (int)Math.Min(bytesWritten, BUFFER_SIZE))) > 0)
                    {
                        outputStream.Write(buffer, 0, count);
                        bytesWritten -= count;
                    }
                }

                splitFileList.Add(outputFilePath);
                num += 1;
            }
        }

        return splitFileList;
    }

    public static void CopyDirectory(string sourceDir, string destinationDir) {
        CopyDirectory(sourceDir, destinationDir, false);
    }

    public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
    {
        var dir = new DirectoryInfo(sourceDir);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);
        }

        // The subdirectory list is taken before the destination is created, so a destination made
        // directly inside the source is not in the list.
        var dirs = dir.GetDirectories();

        Directory.CreateDirectory(destinationDir);

        foreach (FileInfo file in dir.GetFiles())
        {
            var targetFilePath = Path.Combine(destinationDir, file.Name);
            // CopyTo without overwrite throws if a file of that name already exists in the
            // destination.
            file.CopyTo(targetFilePath);
        }

        if (recursive)
        {
            foreach (DirectoryInfo subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                CopyDirectory(subDir.FullName, newDestinationDir, true);
            }
        }
    }

    public static bool ContainsInvalidPathCharacters(string? filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return false;
        }
        // Splits only on the platform separator and skips the first segment of a rooted path,
        // which is the drive or empty root. For example, "/tmp//a" gives "", "tmp", "", "a"; after
        // the skip, the empty segment returns true, as does a trailing separator.
        string[] array = filePath!.Split(Path.DirectorySeparatorChar);
        int num = 0;
        if (Path.IsPathRooted(filePath))
        {
            num = 1;
        }
        foreach (string item in array.Skip(num))
        {
            if (string.IsNullOrEmpty(item))
            {
                return true;
            }

            if (item.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsDirectoryWritable(string dirPath)
    {
        try
    {
        // Buffer size 1 and DeleteOnClose make the randomly named probe file disappear when
        // disposed. Any exception, such as denied access or a missing directory, yields false.
        using (var fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
            return true;
        }
        catch
        {
            return false;
        }
    }
}

/*
 * Contract for open, save and folder pickers, where each call shows a dialog and returns what was
 * picked. The string-returning methods are nullable, so callers must check for null before using
 * the path. Load methods come in a plain form and a WithSafetyTest form, each for one file or for
 * several files. Initialize takes a function that yields the owner object; because it is a Func,
 * it can be invoked each time a dialog opens, so the owner may change after setup.
 */
using System;
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IFileDialogService {
        /// <summary>Gets the load-file path.</summary>
        /// <param name="fileTypeString">A file type string.</param>
        /// <param name="baseDirectory">A base directory.</param>
        /// <returns>The load-file path.</returns>
        string? GetLoadFilePath(string fileTypeString, string baseDirectory);

        /// <summary>
        /// Here filterIndex defaults to int.MaxValue, but the multi-file safety-test variant has no
        /// default for it, so every call to that variant must supply one.
        /// </summary>
        string? GetLoadFilePathWithSafetyTest(string fileTypeString, string baseDirectory, bool notifyOnFail, bool readOnly, int filterIndex = int.MaxValue);

        /// <summary>
        /// The return type is a non-nullable List, so callers test Count rather than null.
        /// </summary>
        List<string> GetMultipleLoadFilePathsWithSafetyTest(string fileTypeString, string baseDirectory, bool notifyOnFail, bool readOnly, int filterIndex);

        List<string> GetMultipleLoadFilePaths(string fileTypeString, string baseDirectory);

        /// <summary>Gets the save-file path.</summary>
        /// <param name="fileTypeString">A file type string.</param>
        /// <param name="extension">The extension.</param>
        /// <param name="baseDirectory">A base directory.</param>
        /// <returns>The save-file path.</returns>
        string? GetSaveFilePath(string fileTypeString, string extension, string baseDirectory, bool aCheckFile,
            string aDefaultFileName);

        /// <summary>Gets the save-file path.</summary>
        /// <param name="fileTypeString">A file type string.</param>
        /// <param name="extension">The extension.</param>
        /// <param name="baseDirectory">A base directory.</param>
        /// <returns>The save-file path.</returns>
        string? GetSaveFilePath(string fileTypeString, string extension, string baseDirectory);

        /// <summary>
        /// Middle overload: it adds aCheckFile but no aDefaultFileName, which only the fullest
        /// overload takes.
        /// </summary>
        string? GetSaveFilePath(string fileTypeString, string extension, string baseDirectory,
            bool aCheckFile);

        /// <summary>GetFolderPath() opens the folder dialog box.</summary>
        /// <param name="defaultFolder">The name of the folder</param>
        /// <returns>Full path to folder or filename with no extension if file is selected</returns>
        string? GetFolderPath(string defaultFolder);

        /// <summary>GetFolderPath() opens the folder dialog box.</summary>
        /// <param name="defaultFolder">The name of the folder</param>
        /// <returns>Full path to folder or filename with no extension if file is selected</returns>
        string? GetFolderPath(string defaultFolder, string description);

        void Initialize(Func<object> getOwner);
    }
}

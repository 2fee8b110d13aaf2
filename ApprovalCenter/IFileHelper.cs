/*
 * File system contract for directory paths, existence checks, byte and stream I/O, folder
 * creation, moving and deleting files, and a text store.
 */
using System.IO;

namespace ApprovalCenter
{
    public interface IFileHelper
    {
        string GetCachesDirectory();
        string GetExternalStorageDownloadpath();
        string GetPrivateFolderPath(string fileToAppend);

        bool FileExists(string path);
        bool CheckFolderExist(string folderpath);
        void downloadfile(string fileUrl, string fileName);

        Stream MapFileStreamOpen(string mapFile);

        void WriteAllBytes(string filePath, byte[] bytes);

        byte[] ReadAllBytes(string filePath);

        /// <summary>
        /// A default value in an interface applies when calling through the interface type, so
        /// calls that omit overwrite pass true regardless of the implementation's own default.
        /// </summary>
        Stream FileStreamCreate(string filePath, bool overwrite = true);

        /// <summary>
        /// Takes a directory and a pattern and returns a bool.
        /// </summary>
        bool DeleteFiles(string path, string pattern);

        Stream FileStreamOpen(string path);

        void CreateFolder(string path);

        void MoveFile(string srcCompletePath, string destCompletePath);

        void DeleteFile(string srcCompletePath);

        /// <summary>
        /// ReadText, WriteText and ClearAllText take no path, so the location they use is chosen by
        /// the implementation and shared across all three calls.
        /// </summary>
        string ReadText();

        void WriteText(string text);

        void ClearAllText();
    }
}

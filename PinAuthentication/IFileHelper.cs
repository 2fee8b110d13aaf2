/*
 * Platform file-system abstraction. It locates the cache, download and private folders, checks and
 * creates paths, opens, creates, moves and deletes files, and reads or writes raw bytes. A
 * separate text store is read, written and cleared without any path argument.
 */
using System.IO;

namespace PinAuthentication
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
        /// overwrite defaults to true for callers that omit it.
        /// </summary>
        Stream FileStreamCreate(string filePath, bool overwrite = true);

        bool DeleteFiles(string path, string pattern);

        Stream FileStreamOpen(string path);

        void CreateFolder(string path);

        void MoveFile(string srcCompletePath, string destCompletePath);

        void DeleteFile(string srcCompletePath);

        string ReadText();

        void WriteText(string text);

        void ClearAllText();
    }
}

/*
 * Image helpers that return a photo's bytes for a path and int results from JPEG-to-PNG and
 * PNG-to-thumbnail conversion.
 */
using System.IO.IsolatedStorage;
namespace ApprovalCenter
{
    public interface IImageService
    {
        byte[] GetPhoto(string path);
        /// <summary>
        /// Takes both a full-size destination path and a thumbnail path, so one call yields two
        /// output files.
        /// </summary>
        int JPEGToPNG(string srcCompletePath, string destCompletePath, string destCompletePathThumb);
        int PNG2Thumbnail(string srcCompletePath, string destCompletePathThumb);
    }
}

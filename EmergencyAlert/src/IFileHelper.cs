/*
 * Maps a file name to a local file path string through one method.
 */
namespace EmergencyAlert
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}

/*
 * Declares platform file operations: resolving database and data folder paths, existence checks,
 * deletion, and whole-file reads and writes of lines, text or bytes.
 */
namespace EldaDor.PlatformInterfaces
{
    public interface IFileHelper
    {
        string GetDatabasePath(string filename);

        string GetDataFolderPath();

        bool FileExists(string path);

        void FileDelete(string path);

        void WriteAllLines(string path, string[] content);

        void WriteAllText(string path, string content);

        void WriteAllBytes(string path, byte[] content);

        byte[] ReadAllBytes(string path);
    }
}

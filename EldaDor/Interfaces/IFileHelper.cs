/*
 * Declares path-based file access, including lookup of a database path from a file name and of a
 * data folder path.
 */
namespace EldaDor.Interfaces
{
    public interface IFileHelper
    {
        string GetDatabasePath(string filename);
        string GetDataFolderPath();
        bool FileExists(string path);
        void FileDelete(string path);
        void WriteAllBytes(string path, byte[] bytes);
        byte[] ReadAllBytes(string path);
    }
}

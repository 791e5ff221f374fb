/*
 * Implements IFileSystemService by passing each call straight to System.IO's File, Directory and
 * Path, so exceptions and edge cases are those of the framework methods. The only logic of its own
 * is the read-only attribute handling and the overwriting Move.
 */
using System.IO;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ファイル、フォルダーの操作を行うサービス(System.IO をそのまま呼ぶ)。
    /// </summary>
    public class FileSystemService : IFileSystemService
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool FileIsReadOnly(string path)
        {
            // Masks the flags, so other attributes such as Hidden do not affect the result.
            return (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        public void SetReadOnly(string path, bool isReadOnly)
        {
            var attributes = File.GetAttributes(path);
            // Sets or clears only the ReadOnly bit and keeps the others; for example,
            // ReadOnly|Archive with false becomes Archive.
            File.SetAttributes(path, isReadOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly);
        }

        public void FileDelete(string path)
        {
            File.Delete(path);
        }

        public void FileWriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        public void Copy(string sourceFileName, string destFileName)
        {
            // Without overwrite, File.Copy throws when the destination exists.
            File.Copy(sourceFileName, destFileName);
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void Move(string sourceFileName, string destFileName)
        {
            // File.Move throws when the destination exists; the overload below deletes it first
            // when asked to.
            File.Move(sourceFileName, destFileName);
        }

        public void Move(string sourceFileName, string destFileName, bool overwrite)
        {
            // The delete and the move are two separate steps, not one atomic replace.
            if (overwrite && File.Exists(destFileName))
            {
                File.Delete(destFileName);
            }
            File.Move(sourceFileName, destFileName);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void DirectoryCreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void DirectoryDelete(string path, bool recursive)
        {
            // With recursive false, the folder must be empty.
            Directory.Delete(path, recursive);
        }

        public DirectoryInfo DirectoryGetParent(string path)
        {
            // Directory.GetParent returns null for a root path.
            return Directory.GetParent(path);
        }

        public string[] GetDirectoryFileList(string path)
        {
            // Full paths of the files directly inside the folder; subfolders and their contents
            // are not included.
            return Directory.GetFiles(path);
        }

        public string GetFileFullPath(string directory, string fileName)
        {
            // Path.Combine ignores the directory when fileName is itself rooted.
            return Path.Combine(directory, fileName);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }
}

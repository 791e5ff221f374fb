/*
 * Declares the file and folder operations that callers use instead of calling System.IO directly;
 * FileSystemService implements each one with the matching File, Directory or Path method.
 */
using System.IO;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ファイル、フォルダーの操作を行うサービス。
    /// </summary>
    public interface IFileSystemService
    {
        bool FileExists(string path);

        /// <summary>
        /// True when the ReadOnly attribute is set, whatever other attributes are present.
        /// </summary>
        bool FileIsReadOnly(string path);

        /// <summary>
        /// Changes only the read-only attribute and leaves the others as they are.
        /// </summary>
        void SetReadOnly(string path, bool isReadOnly);

        void FileDelete(string path);

        void FileWriteAllBytes(string path, byte[] bytes);

        /// <summary>
        /// In the implementation, an existing destination is an error for this overload.
        /// </summary>
        void Copy(string sourceFileName, string destFileName);

        void Copy(string sourceFileName, string destFileName, bool overwrite);

        void Move(string sourceFileName, string destFileName);

        /// <summary> ファイルを移動する(overwrite なら移動先の既存ファイルを置き換える) </summary>
        void Move(string sourceFileName, string destFileName, bool overwrite);

        bool DirectoryExists(string path);

        void DirectoryCreateDirectory(string path);

        void DirectoryDelete(string path, bool recursive);

        DirectoryInfo DirectoryGetParent(string path);

        /// <summary> フォルダー内のファイルのフルパス </summary>
        string[] GetDirectoryFileList(string path);

        /// <summary> フォルダーとファイル名からフルパスを作る </summary>
        string GetFileFullPath(string directory, string fileName);

        string GetDirectoryName(string path);

        string GetFileNameWithoutExtension(string path);
    }
}

/*
 * Keeps the recently used data file list as an XML-serialized List<FileHistoryItem> in the work
 * directory, one file per version number. Every change reads the whole current-version file, edits
 * entries in memory and writes the whole list back. Entries are identified by folder and file name
 * compared without regard to case. A missing file reads as an empty list, while read and write
 * failures are logged and rethrown as DataServiceException. Logger and RegistoryService are set by
 * Unity property injection and must be present before any call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Obtato.Seikyu.Model;
using Slf;
using Unity;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 最近使用したデータファイルの履歴のサービス。The history of each version is an XML list in
    /// the work directory, FileHistory{version}.dat; entries are matched on folder and file name
    /// ignoring case.
    /// </summary>
    public class FileHistoryService : IFileHistoryService
    {
        /// <summary>
        /// {0} is the version number, so version 22 gives FileHistory22.dat.
        /// </summary>
        private const string HISTORY_FILE_NAME = "FileHistory{0}.dat";

        /// <summary> 現バージョン </summary>
        private const int CURRENT_VERSION = 22;

        /// <summary>
        /// One serializer is built once and shared by every instance, for both reading and writing.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<FileHistoryItem>));

        [Dependency]
        public ILogger Logger { get; set; }

        [Dependency]
        public IRegistoryService RegistoryService { get; set; }

        public IEnumerable<FileHistoryItem> GetFileHistoryListWithVersion(int version)
        {
            // Any version's file can be read, while every write goes to CURRENT_VERSION.
            return this.Read(version);
        }

        public void UpdateFileHistory(string folder, string fileName, bool isCurrent)
        {
            // Without a folder and a file name there is no file to keep (for example the previous
            // data at a conversion on a machine with no registry yet), so nothing is stored.
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var histories = this.Read(CURRENT_VERSION);
            // Because matching ignores case, C:\Data\a.dat and c:\data\A.DAT are one entry, and
            // that entry keeps the spelling first stored.
            var item = Find(histories, folder, fileName);
            if (item == null)
            {
                item = new FileHistoryItem { Folder = folder, FileName = fileName };
                // New entries go at the end; the list is never sorted here, so its order is
                // insertion order and not Timestamp order.
                histories.Add(item);
            }

            // Only one file is open at a time.
            if (isCurrent)
            {
                // Clearing every flag before setting this one leaves at most one current entry;
                // with isCurrent false, other entries keep their flags.
                histories.ForEach(x => x.IsCurrent = false);
            }
            item.IsCurrent = isCurrent;
            // Local time, stamped on every update whether or not the entry is current.
            item.Timestamp = DateTime.Now;

            this.Write(CURRENT_VERSION, histories);
        }

        public void UpdateTimestamp(FileHistoryItem item)
        {
            var histories = this.Read(CURRENT_VERSION);
            // Only the timestamp is copied from the given item, and an item with no matching entry
            // leaves the file unwritten.
            var target = Find(histories, item.Folder, item.FileName);
            if (target == null)
            {
                return;
            }

            target.Timestamp = item.Timestamp;
            this.Write(CURRENT_VERSION, histories);
        }

        public void UpdateCloseCurrentFileHistory()
        {
            string folder;
            string dataSource;
            // The checks short-circuit, so the file name is read only after the folder was read.
            if (!this.RegistoryService.TryReadString(RegistoryKey.DataFolder, out folder) ||
                !this.RegistoryService.TryReadString(RegistoryKey.DataDataSource, out dataSource) ||
                string.IsNullOrEmpty(folder) ||
                string.IsNullOrEmpty(dataSource))
            {
                // No data file is open.
                return;
            }

            // Marks the open file as no longer current and refreshes its timestamp, adding an
            // entry if none exists.
            this.UpdateFileHistory(folder, dataSource, false);
        }

        public void RenameFileHistory(string folder, string oldFileName, string newFileName)
        {
            var histories = this.Read(CURRENT_VERSION);
            // When the old name has no entry, nothing changes, even if an entry for the new name
            // exists.
            var item = Find(histories, folder, oldFileName);
            if (item == null)
            {
                return;
            }

            // An entry already kept under the new name gives way to the renamed one.
            histories.RemoveAll(x => x != item && IsSameFile(x, folder, newFileName));
            // Because the renamed item itself is excluded from the removal, a rename that only
            // changes letter case (a.dat to A.dat) keeps the single entry and just updates its
            // spelling.
            item.FileName = newFileName;
            this.Write(CURRENT_VERSION, histories);
        }

        private static FileHistoryItem Find(List<FileHistoryItem> histories, string folder, string fileName)
        {
            // Only the first match is returned.
            return histories.FirstOrDefault(x => IsSameFile(x, folder, fileName));
        }

        private static bool IsSameFile(FileHistoryItem item, string folder, string fileName)
        {
            return string.Equals(item.Folder, folder, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(item.FileName, fileName, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetHistoryFilePath(int version)
        {
            return Path.Combine(ElvevioEnvironment.SeikyuWorkDirectory, string.Format(HISTORY_FILE_NAME, version));
        }

        private List<FileHistoryItem> Read(int version)
        {
            var path = GetHistoryFilePath(version);
            try
            {
                if (!File.Exists(path))
                {
                    // A missing file is an empty history rather than an error, so the first update
                    // creates the file.
                    return new List<FileHistoryItem>();
                }
                using (var stream = File.OpenRead(path))
                {
                    // An unreadable or malformed file throws, and the update that called Read then
                    // fails without writing.
                    return (List<FileHistoryItem>)Serializer.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "ファイル履歴が読み込めませんでした。<{0}>", path);
                throw new DataServiceException(ex.Message, ex);
            }
        }

        private void Write(int version, List<FileHistoryItem> histories)
        {
            var path = GetHistoryFilePath(version);
            try
            {
                // Creates the work directory when it is missing and does nothing when it exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // File.Create truncates an existing file, so the written list replaces the old
                // contents completely.
                using (var stream = File.Create(path))
                {
                    Serializer.Serialize(stream, histories);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "ファイル履歴が書き込めませんでした。<{0}>", path);
                throw new DataServiceException(ex.Message, ex);
            }
        }
    }
}

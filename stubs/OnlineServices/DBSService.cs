// Stand-in for the maker's online drive library behind IDBSService (login settings, sending
// backups to the online drive, the drive program), which is not served.
using System.Windows.Forms;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.OnlineServices
{
    /// <summary>
    /// The online drive stand-in: the login check passes (see CheckLoginSetting); sending throws
    /// NotSupportedException (its callers show their own error). Starting the drive and the
    /// read-only warning are plain message boxes.
    /// </summary>
    public class DBSService : IDBSService
    {
        private const string NOT_AVAILABLE = "オンラインドライブは利用できません。";
        private const string READ_ONLY_WARNING = "データファイルが読み取り専用のため、操作できません。";
        private const string CAPTION = "警告";

        /// <summary> Not every caller catches an error here, so the drive's absence is told by a plain message box. </summary>
        public void StartObtatoDrive()
        {
            MessageBox.Show(NOT_AVAILABLE, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Passes, so an online backup goes on as the program runs it: the backup is made in the
        /// online backup work folder, sending it fails, and the backup shows its own message that
        /// the operation can't be done.
        /// </summary>
        public bool CheckLoginSetting()
        {
            return true;
        }

        public void SendBackupFile(string fileName)
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void SendAutoBackupFile(string fileName)
        {
            throw new System.NotSupportedException(NOT_AVAILABLE);
        }

        public void ShowReadOnlyWarning(string message)
        {
            MessageBox.Show(string.IsNullOrEmpty(message) ? READ_ONLY_WARNING : message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary> The owner (a WPF window) is not used by the plain message box. </summary>
        public void ShowReadOnlyWarning(object owner, string message)
        {
            this.ShowReadOnlyWarning(message);
        }
    }
}

/*
 * Reads and writes the online-drive backup switch in the registry and picks the backup folder to
 * match it. When the switch is on, the folder comes from the work directory and not the registry.
 * The registry service is resolved from the container on every use.
 */
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// バックアップの保存先の設定をレジストリ(Setting\BackupToDBS、Setting\BackupDirectory)で読み書きする。
    /// オンラインドライブのときの保存先は作業フォルダの DataRelation。
    /// </summary>
    public class DBSSettingRegManager : IDBSSettingRegManager
    {
        /// <summary>
        /// Nothing is cached, so each call gets whatever the container currently returns.
        /// </summary>
        private IRegistoryService RegistryService
        {
            get { return UnitySingleton.Instance.Container.Resolve<IRegistoryService>(); }
        }

        public bool GetValue()
        {
            var isDBS = false;
            // The success flag is ignored; the method returns whatever TryReadBool writes to
            // isDBS.
            this.RegistryService.TryReadBool(RegistoryKey.SettingBackupToDBS, out isDBS);
            return isDBS;
        }

        public void SetValue(bool isDBS)
        {
            this.RegistryService.TryWriteBool(RegistoryKey.SettingBackupToDBS, isDBS);
        }

        public string GetBackupDirectory(bool isDBS)
        {
            // With the switch on, the registry's stored folder is not read at all.
            if (isDBS)
            {
                return DataFileHelper.CombineDBSBackupDirectory(ElvevioEnvironment.SeikyuWorkDirectory);
            }

            string backupDir;
            // The read result is ignored, so the caller receives whatever the helper wrote to
            // backupDir.
            RegistryHelper.TryReadStringEx(this.RegistryService, RegistoryKey.SettingBackupDirectory, out backupDir);
            return backupDir;
        }
    }
}

/*
 * Reads the data folder and data file name saved by earlier releases of the application, versions
 * 15.0 to 21.0. Every getter only picks a version string and a RegistoryKey definition and passes
 * them to Read. Read builds the per-user key path from the version and the definition's Path,
 * opens that key read-only and returns the value as a string. Failures other than absence are
 * logged, then rethrown as DataServiceException.
 */
using System;
using Microsoft.Win32;
using Slf;
using Unity;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 旧バージョンのレジストリ(HKEY_CURRENT_USER\Software\Obtato\Seikyu\{バージョン})を読むサービス。
    /// The old versions keep the data folder and data file name under the same names as the
    /// current one (RegistoryKey.DataFolder, RegistoryKey.DataDataSource).
    /// </summary>
    public class SeikyuOldVersionRegistryService : ISeikyuOldVersionRegistryService
    {
        /// <summary>
        /// {0} takes the version string, so "16.0" gives Software\Obtato\Seikyu\16.0 under
        /// HKEY_CURRENT_USER.
        /// </summary>
        private const string SEIKYU_ROOT_KEY_PATH = @"Software\Obtato\Seikyu\{0}";

        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// The defaults of the RegistoryKey definitions are never consulted here, so an absent
        /// value gives null, not the work directory.
        /// </summary>
        public string Get15DataFolder() { return this.Read("15.0", RegistoryKey.DataFolder); }

        public string Get15DataDataSource() { return this.Read("15.0", RegistoryKey.DataDataSource); }

        public string Get16DataFolder() { return this.Read("16.0", RegistoryKey.DataFolder); }

        public string Get16DataDataSource() { return this.Read("16.0", RegistoryKey.DataDataSource); }

        public string Get17DataFolder() { return this.Read("17.0", RegistoryKey.DataFolder); }

        public string Get17DataDataSource() { return this.Read("17.0", RegistoryKey.DataDataSource); }

        public string Get18DataFolder() { return this.Read("18.0", RegistoryKey.DataFolder); }

        public string Get18DataDataSource() { return this.Read("18.0", RegistoryKey.DataDataSource); }

        public string Get19DataFolder() { return this.Read("19.0", RegistoryKey.DataFolder); }

        public string Get19DataDataSource() { return this.Read("19.0", RegistoryKey.DataDataSource); }

        public string Get20DataFolder() { return this.Read("20.0", RegistoryKey.DataFolder); }

        public string Get20DataDataSource() { return this.Read("20.0", RegistoryKey.DataDataSource); }

        public string Get21DataFolder() { return this.Read("21.0", RegistoryKey.DataFolder); }

        public string Get21DataDataSource() { return this.Read("21.0", RegistoryKey.DataDataSource); }

        /// <summary>
        /// A missing key or value gives null; any other error is logged and wrapped in a
        /// DataServiceException.
        /// </summary>
        private string Read(string version, RegistoryKey key)
        {
            try
            {
                var path = string.Format(SEIKYU_ROOT_KEY_PATH, version);
                if (key.HasPath)
                {
                    // Example: DataFolder has Path "Data", giving
                    // Software\Obtato\Seikyu\17.0\Data.
                    path += @"\" + key.Path;
                }
                using (var openKey = Registry.CurrentUser.OpenSubKey(path, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    // A value stored with a kind other than string also gives null, because of the
                    // as cast.
                    return openKey == null ? null : openKey.GetValue(key.Name) as string;
                }
            }
            catch (Exception ex)
            {
                // Logged here so the registry detail is kept before callers see only the
                // DataServiceException.
                this.Logger.Error(ex, "レジストリが読み込めませんでした。{0}", ex.Message);
                throw new DataServiceException(ex.Message, ex);
            }
        }
    }
}

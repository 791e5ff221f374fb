/*
 * Reads string values from the Windows registry. The root key is a hive plus a path, and
 * subclasses replace one or the other through the two virtual properties. ReadString opens the
 * root read-only, optionally descends one subkey path, and casts the named value to string. Every
 * failure is logged when a logger is present and rethrown as DataServiceException.
 */
using System;
using Microsoft.Win32;
using Slf;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.Seikyu16.Model;

namespace Obtato.Seikyu.Converter.Seikyu16.Data.ServiceAgent
{
    /// <summary>
    /// 請求16のレジストリのサービスアダプターです。
    /// </summary>
    public interface IRegistoryService
    {
        string ReadString(RegistoryKey key);
    }

    /// <summary>
    /// HKEY_CURRENT_USER\Software\Obtato\(製品名)\(バージョン) を読むサービスアダプターです。
    /// </summary>
    public class RegistoryService : IRegistoryService
    {
        [Unity.Dependency]
        public ILogger Logger { get; set; }

        /// <summary> レジストリハイブ </summary>
        protected virtual RegistryKey HKey
        {
            get { return Registry.CurrentUser; }
        }

        /// <summary> アプリケーションルートキーパス </summary>
        protected virtual string APPLICATION_ROOT_KEY_PATH
        {
            get { return string.Format(@"Software\Obtato\{0}\{1}", ElvevioEnvironment.Product, ElvevioEnvironment.VersionForReg); }
        }

        /// <summary>
        /// 文字列の値を読みます。キーがないときや読めないときは DataServiceException を投げます。
        /// </summary>
        public string ReadString(RegistoryKey key)
        {
            try
            {
                // OpenSubKey returns null for a missing path, so a missing root key surfaces as a
                // NullReferenceException that the catch below wraps.
                using (var applicationRootKey = HKey.OpenSubKey(APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (!key.HasPath)
                    {
                        // GetValue returns null for an absent value name, so that case returns
                        // null rather than throwing. A non-string value fails the cast and is
                        // wrapped.
                        return (string)applicationRootKey.GetValue(key.Name);
                    }
                    using (var subKey = applicationRootKey.OpenSubKey(key.Path))
                    {
                        return (string)subKey.GetValue(key.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Error(ex, "レジストリの読み込みに失敗しました。{0}", ex.Message);
                }
                // Callers only see DataServiceException, with the original exception kept as the
                // inner exception.
                throw new DataServiceException(ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// HKEY_LOCAL_MACHINE 配下を読むサービスアダプターです。
    /// </summary>
    public class RegistoryServiceHKLM : RegistoryService
    {
        protected override RegistryKey HKey
        {
            get { return Registry.LocalMachine; }
        }
    }

    /// <summary>
    /// 販売応援/管理用(バージョンのないキー)を読むサービスアダプターです。
    /// </summary>
    public class RegistoryServiceDBS : RegistoryService
    {
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            get { return string.Format(@"Software\Obtato\{0}", ElvevioEnvironment.ProductPathForDBS); }
        }
    }

    /// <summary>
    /// HKEY_LOCAL_MACHINE\Software\Obtato を読むサービスアダプターです(郵便番号辞書用)。
    /// </summary>
    public class RegistoryServiceZipDic : RegistoryServiceHKLM
    {
        /// <summary>
        /// Keeps the local-machine hive from its base class and drops the product and version
        /// segments.
        /// </summary>
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            get { return @"Software\Obtato"; }
        }
    }
}

using System.Collections.Generic;
using Unity;
using Microsoft.Win32;
using Slf;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// レジストリコンバートに使用するクラス
    /// </summary>
    internal abstract class RegistryConvertBase
    {
        /// <summary>
        /// ロガーを取得または設定します。
        /// </summary>
        internal ILogger Logger { get; set; }
        /// <summary>
        /// DIコンテナを取得または設定します。
        /// </summary>
        public IUnityContainer ConvertUnityContainer { get; set; }

        /// <summary>
        /// 新バージョンのルートキーを取得または設定します。
        /// </summary>
        protected RegistryKey NewRegistryRootKey { get; set; }
        /// <summary>
        /// 御前引き継ぎ対象のルートキーを取得または設定します。
        /// </summary>
        protected RegistryKey BaseRegistryRootKey { get; set; }
        /// <summary>
        /// ２帳.NETのルートキーを取得または設定します。
        /// </summary>
        protected RegistryKey DbsRootKey { get; set; }

        /// <summary>
        /// コンバートコピーリストを取得または設定します。
        /// <remarks>コピー対象のDictionary情報を設定してください。</remarks>
        /// </summary>
        protected readonly Dictionary<RegistryItem, RegistryItem> ConvertCopyList = new Dictionary<RegistryItem, RegistryItem>();
        /// <summary>
        /// ２帳.NETコピーリストを取得または設定します。
        /// <remarks>コピー対象のDictionary情報を設定してください。</remarks>
        /// </summary>
        protected readonly Dictionary<RegistryItem, RegistryItem> DbsCopyList = new Dictionary<RegistryItem, RegistryItem>();

        /// <summary>
        /// コンバート作成リストを取得または設定します。
        /// <remarks>作成対象のDictionary情報を設定してください。</remarks>
        /// </summary>
        protected readonly Dictionary<RegistryItem, object> ConvertNewList = new Dictionary<RegistryItem, object>();
        /// <summary>
        /// ２帳.NET作成リストを取得または設定します。
        /// <remarks>コピー対象のDictionary情報を設定してください。</remarks>
        /// </summary>
        protected readonly Dictionary<RegistryItem, RegistryItem> DbsNewList = new Dictionary<RegistryItem, RegistryItem>();
    }
}

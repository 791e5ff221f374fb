/*
 * Declares registry access for the per-release settings key: checking, opening, creating and
 * deleting a release's root key, and copying or creating values between keys as described by
 * RegistryItem.
 */
using Microsoft.Win32;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// レジストリアクセス(HKEY_CURRENT_USER\Software\Obtato\Seikyu\{バージョン})
    /// </summary>
    internal interface IRegistryAccess
    {
        /// <summary>
        /// Fixed checks for releases 15 to 21 exist alongside IsRootKeyFound, which takes the
        /// release as a string.
        /// </summary>
        bool IsFoundSeikyu15Registry();

        bool IsFoundSeikyu16Registry();

        bool IsFoundSeikyu17Registry();

        bool IsFoundSeikyu18Registry();

        bool IsFoundSeikyu19Registry();

        bool IsFoundSeikyu20Registry();

        bool IsFoundSeikyu21Registry();

        /// <summary>
        /// 指定バージョンのレジストリが存在するか確認します。
        /// </summary>
        bool IsRootKeyFound(string version);

        /// <summary>
        /// 指定バージョンのレジストリを削除します。
        /// </summary>
        void DeleteRootKey(string version);

        /// <summary>
        /// コンバート元のバージョンのルートキーを読み取り専用で開きます。
        /// </summary>
        RegistryKey OpenBaseRootKey(string version);

        /// <summary>
        /// 指定バージョンのルートキーを開きます。
        /// </summary>
        RegistryKey OpenRootKey(string version);

        /// <summary>
        /// 指定バージョンのレジストリを新規作成します。
        /// </summary>
        void CreateRootKey(string version);

        /// <summary>
        /// レジストリの値をコピーします。
        /// </summary>
        void CopyRegistryValue(RegistryKey sourceRootKey, RegistryKey destRootKey, RegistryItem sourceItem, RegistryItem destItem);

        /// <summary>
        /// レジストリの値を新規作成します(値が null の場合は項目の初期値)。
        /// </summary>
        void CreateRegistry(RegistryKey rootKey, RegistryItem targetItem, object value);
    }
}

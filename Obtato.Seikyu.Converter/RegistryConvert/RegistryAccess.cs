/*
 * Reads and writes per-version settings under HKEY_CURRENT_USER, where the version string fills
 * the template key, so "17.0" gives Software\Obtato\Seikyu\17.0; one more fixed key sits beside
 * it. Callers create, open or delete a version key, then copy or create single values. Each value
 * is described by a RegistryItem holding a subkey path relative to that root, a value name, a
 * value kind and a default. A copy reads the source value and turns any read failure into null.
 * The write then puts the item's default in place of null and creates a missing subkey first. Only
 * the String, DWord and Binary kinds are handled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// レジストリアクセスクラス
    /// </summary>
    /// <remarks>
    /// レジストリへの読み書きを行うクラスです。
    /// </remarks>
    internal class RegistryAccess : IRegistryAccess
    {
        // 請求.NETのルートキー
        private const string SEIKYU_ROOT_KEY = @"Software\Obtato\Seikyu\{0}";
        // ２帳DBSのルートキー
        private const string SEIKYU_DBS_ROOT_KEY = @"Software\Obtato\ObtatoSeikyu";

        // Version１５
        internal static string VERSION_15 = "15.0";
        // Version１６
        internal static string VERSION_16 = "16.0";
        // Version１７
        internal static string VERSION_17 = "17.0";
        // Version１８
        internal static string VERSION_18 = "18.0";
        // Version１９
        internal static string VERSION_19 = "19.0";
        // Version２０
        internal static string VERSION_20 = "20.0";
        // Version２１
        internal static string VERSION_21 = "21.0";
        // Version２２
        internal static string VERSION_22 = "22.0";

        /// <summary>
        /// 請求.NET１５.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu15Registry()
        {
            // Each of the IsFoundSeikyu…Registry wrappers passes one VERSION_ field to
            // IsRootKeyFound and differs in nothing else.
            return IsRootKeyFound(VERSION_15);
        }
        /// <summary>
        /// 請求.NET１６.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu16Registry()
        {
            return IsRootKeyFound(VERSION_16);
        }
        /// <summary>
        /// 請求.NET１７.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu17Registry()
        {
            return IsRootKeyFound(VERSION_17);
        }
        /// <summary>
        /// 請求.NET１8.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu18Registry()
        {
            return IsRootKeyFound(VERSION_18);
        }
        /// <summary>
        /// 請求.NET１9.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu19Registry()
        {
            return IsRootKeyFound(VERSION_19);
        }
        /// <summary>
        /// 請求.NET２0.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu20Registry()
        {
            return IsRootKeyFound(VERSION_20);
        }
		/// <summary>
        /// 請求.NET２1.0のレジストリが存在するか確認します。
        /// </summary>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsFoundSeikyu21Registry()
        {
            return IsRootKeyFound(VERSION_21);
        }

        /// <summary>
        /// 指定バージョンのレジストリが存在するか確認します。
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>レジストリが存在する場合にTrueを返します。</returns>
        public bool IsRootKeyFound(string version)
        {
            try
            {
                // OpenSubKey returns null for an absent key, so the null test is the existence
                // check. The opened key is disposed at once, since only its presence matters.
                using (RegistryKey keyBase = Registry.CurrentUser.OpenSubKey(String.Format(SEIKYU_ROOT_KEY, version), RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return keyBase != null;
                }
            }
            catch
            {
                // Any exception while opening, such as denied access, is reported as not found, so
                // a key that exists but cannot be read also yields false.
                return false;
            }
        }

        /// <summary>
        /// 指定バージョンのレジストリを削除します。
        /// </summary>
        /// <param name="version">バージョン</param>
        public void DeleteRootKey(string version)
        {
            // Removes the version key with all its subkeys and values. DeleteSubKeyTree with one
            // argument throws ArgumentException when the key does not exist.
            Registry.CurrentUser.DeleteSubKeyTree(String.Format(SEIKYU_ROOT_KEY, version));
        }


        /// <summary>
        /// コンバート元となるバージョンのコンバート元となるルートキーを開く
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>指定バージョンのコンバート元ルートキー</returns>
        public RegistryKey OpenBaseRootKey(string version)
        {
            // The older version is opened read-only, since values are only copied out of it. The
            // result is null if the key is absent, and the caller must close it.
            return OpenRootKey(version, true);
        }

        /// <summary>
        /// 指定バージョンのルートキーを開く
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>指定バージョンのルートキー</returns>
        public RegistryKey OpenRootKey(string version)
        {
            // Opened writable because converted values are written into it. The result is null if
            // the key has not been created yet, for example before CreateRootKey has run.
            return OpenRootKey(version, false);
        }

        /// <summary>
        /// 指定バージョンのバージョンキーを開く
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <param name="readOnly">読み取り専用</param>
        /// <returns>指定バージョンのバージョンキー</returns>
        private RegistryKey OpenRootKey(string version, bool readOnly)
        {
            if (readOnly)
            {
                return Registry.CurrentUser.OpenSubKey(String.Format(SEIKYU_ROOT_KEY, version), RegistryKeyPermissionCheck.ReadSubTree);
            }
            else
            {
                return Registry.CurrentUser.OpenSubKey(String.Format(SEIKYU_ROOT_KEY, version), RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
        }

        /// <summary>
        /// 指定バージョンのレジストリを新規作成します。
        /// </summary>
        /// <param name="version">バージョン</param>
        public void CreateRootKey(string version)
        {
            RegistryKey sourceKey = null;
            RegistryKey destinationKey = null;
            try
            {
                // Removing "\{0}" from the template yields the shared parent
                // Software\Obtato\Seikyu. It is opened writable because the version key is created
                // beneath it.
                sourceKey = Registry.CurrentUser.OpenSubKey(SEIKYU_ROOT_KEY.Replace(@"\{0}", string.Empty), RegistryKeyPermissionCheck.ReadWriteSubTree);
                // The parent is never created here; without it, no version key can be made.
                if (sourceKey == null)
                {
                    // 請求の親キーを取得出来ない場合は異常事態
                    throw new ConverterException();
                }

                // CreateSubKey opens the key when it already exists, so calling this for an
                // existing version keeps its values instead of failing.
                destinationKey = sourceKey.CreateSubKey(version, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            finally
            {
                // キーを閉じる
                if (destinationKey != null) destinationKey.Close();
                // Both keys are closed even if creation throws. The new key is not handed back, so
                // callers reopen it with OpenRootKey.
                if (sourceKey != null) sourceKey.Close();
            }
        }

        /// <summary>
        /// ２帳.NETバックアップルートキーを開く
        /// </summary>
        /// <returns>２帳.NETバックアップルートキーを開く</returns>
        public RegistryKey OpenDbsRootKey()
        {
            // This key is not formatted with a version. It is opened writable, is null when
            // absent, and is closed by the caller.
            return Registry.CurrentUser.OpenSubKey(SEIKYU_DBS_ROOT_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        /// <summary>
        /// レジストリのコピーを行います。
        /// </summary>
        /// <param name="sourceRootKey">コピー元のルートキー</param>
        /// <param name="destRootKey">コピー先のルートキー</param>
        /// <param name="sourceItem">コピー元情報</param>
        /// <param name="destItem">コピー先情報</param>
        public void CopyRegistryValue(RegistryKey sourceRootKey, RegistryKey destRootKey, RegistryItem sourceItem, RegistryItem destItem)
        {
            if (sourceRootKey == null)
            {
                throw new ArgumentNullException("sourceRootKey");
            }

            if (destRootKey == null)
            {
                throw new ArgumentNullException("destRootKey");
            }

            if (sourceItem == null)
            {
                throw new ArgumentNullException("sourceItem");
            }

            if (destItem == null)
            {
                throw new ArgumentNullException("destItem");
            }

            // ReadRegistry yields null for any read failure, so a missing source value becomes
            // destItem.DefaultValue in the write. The read follows sourceItem.ValueKind and the
            // write follows destItem.ValueKind. If they differ, for example a DWord read as Int32
            // and written as String, the cast in WriteyRegistry throws InvalidCastException.
            object sourceValue = ReadRegistry(sourceRootKey, sourceItem);

            // 変換したものを新バージョンのレジストリに書き込む
            WriteyRegistry(destRootKey, destItem, sourceValue);
        }

        /// <summary>
        /// レジストリを新規追加します。<br />
        /// 値が null の場合、アイテムが持つ初期値の値でレジストリを作成します。
        /// </summary>
        /// <param name="rootKey">作成するルートキー</param>
        /// <param name="targetItem">作成対象情報</param>
        /// <param name="value">値</param>
        public void CreateRegistry(RegistryKey rootKey, RegistryItem targetItem, object value)
        {
            // Goes through the same write as a copy, so a null value is replaced by the item's
            // default and a missing subkey is created first.
            WriteyRegistry(rootKey, targetItem, value);
        }

        /// <summary>
        /// キーの作成をします。
        /// </summary>
        /// <param name="rootRegistryKey">ルートキー</param>
        /// <param name="targetKey">対象キー情報</param>
        private void CreateKey(RegistryKey rootRegistryKey, RegistryItem targetKey)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            RegistryKey keyBase = null;
            try
            {
                // ルートキー直下にレジストリを作らない場合は
                // レジストリキーを作成する
                if (!String.IsNullOrEmpty(targetKey.Path))
                {
                    // CreateSubKey creates every missing level of a multi-level Path. An empty
                    // Path means the value lives directly in the root, so there is nothing to
                    // create. The returned key is only needed for its creation and is closed at
                    // once.
                    keyBase = rootRegistryKey.CreateSubKey(targetKey.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
            }
            finally
            {
                // レジストリキーを閉じる
                if (keyBase != null) keyBase.Close();
            }
        }

        /// <summary>
        /// レジストリを読み込みます。
        /// </summary>
        /// <param name="rootRegistryKey">ルートキー</param>
        /// <param name="targetKey">対象キー情報</param>
        /// <returns>読み込んだレジストリの値型に合わせて取得した値</returns>
        private object ReadRegistry(RegistryKey rootRegistryKey, RegistryItem targetKey)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            try
            {
                // The CLR type used for reading follows ValueKind: String reads as string, DWord
                // as Int32 and Binary as a byte array.
                switch (targetKey.ValueKind)
                {
                    case RegistryValueKind.String:
                        return ReadRegistryForType<string>(rootRegistryKey, targetKey);
                    case RegistryValueKind.DWord:
                        return ReadRegistryForType<Int32>(rootRegistryKey, targetKey);
                    case RegistryValueKind.Binary:
                        return ReadRegistryForType<Byte[]>(rootRegistryKey, targetKey);
                    default:
                        throw new ConverterException();
                }
            }
            catch (Exception)
            {
                // Every failure becomes null, including an unsupported kind, a missing subkey or a
                // stored value of another type. The write side treats null as a request for the
                // item's default value.
                return null;
            }
        }

        /// <summary>
        /// 指定の型でレジストリを読み込みます。
        /// </summary>
        /// <typeparam name="T">読み込み型</typeparam>
        /// <param name="rootRegistryKey">ルートキー</param>
        /// <param name="targetKey">対象キー情報</param>
        /// <returns>読み込んだレジストリの値</returns>
        private T ReadRegistryForType<T>(RegistryKey rootRegistryKey, RegistryItem targetKey)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            RegistryKey key = null;
            try
            {
                if (!String.IsNullOrEmpty(targetKey.Path))
                {
                    // パスが存在する場合は指定パスのレジストリを読み取る
                    key = rootRegistryKey.OpenSubKey(targetKey.Path, RegistryKeyPermissionCheck.ReadSubTree);
                    if (key == null)
                    {
                        // A missing subkey is turned into an exception so that ReadRegistry
                        // reports it as null.
                        throw new NullReferenceException();
                    }

                    // GetValue gives null for an absent name. For string and byte array the cast
                    // passes that null through. For Int32, unboxing null throws
                    // NullReferenceException, which ReadRegistry also turns into null.
                    return (T)key.GetValue(targetKey.Name);
                }

                // パスが存在しない場合はルートから取得する
                return (T)rootRegistryKey.GetValue(targetKey.Name);
            }
            finally
            {
                if (key != null)
                {
                    // Only the subkey opened here is closed; the root belongs to the caller.
                    key.Close();
                }
            }
        }

        /// <summary>
        /// レジストリを書き込みます。
        /// 値が null の場合、アイテムが持つ初期値の値でレジストリを作成します。
        /// </summary>
        /// <param name="rootRegistryKey">ルートキー</param>
        /// <param name="targetKey">対象キー情報</param>
        /// <param name="value">値</param>
        private void WriteyRegistry(RegistryKey rootRegistryKey, RegistryItem targetKey, object value)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            // 値がヌルの場合は
            // アイテムに持つ初期値の値で作成
            object outputValue = value;
            // For example, a DWord setting missing in the old version is written with its
            // DefaultValue. If DefaultValue is also null, the DWord cast throws
            // NullReferenceException and SetValue rejects null for the other kinds. Either error
            // propagates, since this method catches nothing.
            if (value == null)
            {
                outputValue = targetKey.DefaultValue;
            }

            // Unlike the read side, this switch does not catch errors. A value whose runtime type
            // does not match ValueKind throws InvalidCastException to the caller, and any other
            // kind throws ConverterException.
            switch (targetKey.ValueKind)
            {
                case RegistryValueKind.String:
                    WriteyRegistryForType<string>(rootRegistryKey, targetKey, (String)outputValue);
                    break;
                case RegistryValueKind.DWord:
                    WriteyRegistryForType<Int32>(rootRegistryKey, targetKey, (Int32)outputValue);
                    break;
                case RegistryValueKind.Binary:
                    WriteyRegistryForType<Byte[]>(rootRegistryKey, targetKey, (Byte[])outputValue);
                    break;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// 指定の型でレジストリを書き込みます。
        /// </summary>
        /// <typeparam name="T">書き込み型</typeparam>
        /// <param name="rootRegistryKey">ルートキー</param>
        /// <param name="targetKey">対象キー情報</param>
        /// <param name="value">書き込む値</param>
        private void WriteyRegistryForType<T>(RegistryKey rootRegistryKey, RegistryItem targetKey, T value)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            RegistryKey key = null;
            try
            {
                // An empty Path writes the value directly to the root key itself.
                if (!string.IsNullOrEmpty(targetKey.Path))
                {
                    // レジストリキーが存在しない場合は作る
                    if (!Exists(rootRegistryKey, targetKey))
                    {
                        // Exists reports false when the subkey is absent or cannot be opened for
                        // writing, and CreateKey then creates the whole path.
                        CreateKey(rootRegistryKey, targetKey);
                    }

                    // パスが存在する場合は指定パスのレジストリに書き込む
                    key = rootRegistryKey.OpenSubKey(targetKey.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // If the subkey still cannot be opened, this throws out of the method, with no
                    // fallback to the root.
                    if (key == null)
                    {
                        throw new NullReferenceException();
                    }

                    // SetValue without a kind infers it from the runtime type: string becomes
                    // REG_SZ, Int32 becomes REG_DWORD and byte array becomes REG_BINARY. This is
                    // why the caller casts by ValueKind first.
                    key.SetValue(targetKey.Name, value);
                }
                else
                {
                    // パスが存在しない場合はルートに書き込む
                    rootRegistryKey.SetValue(targetKey.Name, value);
                }
            }
            finally
            {
                if (key != null)
                {
                    // Only the subkey is closed; the root stays open for the next item.
                    key.Close();
                }
            }
        }

        /// <summary>
        /// レジストリキーが存在するか確認します。
        /// </summary>
        /// <param name="rootRegistryKey">確認対象のルートキー</param>
        /// <param name="targetKey">存在確認を行う情報</param>
        /// <returns>存在する場合はTrue。存在しない場合はFalseを返します。</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool Exists(RegistryKey rootRegistryKey, RegistryItem targetKey)
        {
            if (rootRegistryKey == null)
            {
                throw new ArgumentNullException("rootRegistryKey");
            }
            if (targetKey == null)
            {
                throw new ArgumentNullException("targetKey");
            }

            if (String.IsNullOrEmpty(targetKey.Path))
            {
                // An empty Path refers to the root itself, which counts as existing.
                return true;
            }

            try
            {
                // Opened with write access to match the write that follows. A key that exists but
                // cannot be opened that way ends up in the catch and is reported as missing.
                using (RegistryKey key = rootRegistryKey.OpenSubKey(targetKey.Path, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    return key != null;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}

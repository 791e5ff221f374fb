/*
 * Reads and writes application settings in the registry, each described by a RegistoryKey with a
 * Name, an optional Path below the root and a Default. The hive and the root path come from
 * overridable properties, which the subclasses change to move every operation elsewhere. All typed
 * reads and writes go through the generic ReadRegistryValue and WriteRegistry, which open the root
 * key and then the key's sub key if it has a path. The plain wrappers pass failures through
 * HandleError, and the Try variants catch every exception, returning false and, for reads, the
 * key's Default. InitializeRegistry creates the sub key and default value that later writes depend
 * on.
 */
using System;
using System.Security;
using Microsoft.Win32;
using Slf;
using Unity;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// レジストリのサービスアダプター(HKEY_CURRENT_USER\Software\Obtato\Seikyu\22.0)。
    /// </summary>
    public class RegistoryService : IRegistoryService
    {
        /// <summary>
        /// HandleError puts these in front of the exception's own text in the error log; the
        /// wrapped exception carries only the original message.
        /// </summary>
        private const string READ_ERROR_MESSAGE = "レジストリが読み込めませんでした。";
        private const string WRITE_ERROR_MESSAGE = "レジストリが書き込めませんでした。";

        /// <summary> 請求のルートキー({0} はバージョン) </summary>
        private const string SEIKYU_ROOT_KEY_PATH = @"Software\Obtato\Seikyu\{0}";

        /// <summary> 現バージョンのレジストリ上のバージョン </summary>
        private const string VERSION_FOR_REG = "22.0";

        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary> アプリケーションルートキーパス(ハイブからの相対パス) </summary>
        protected virtual string APPLICATION_ROOT_KEY_PATH
        {
            // With the constants this gives Software\Obtato\Seikyu\22.0; every open in this class
            // goes through this property, so an override moves all of them.
            get { return string.Format(SEIKYU_ROOT_KEY_PATH, VERSION_FOR_REG); }
        }

        /// <summary> レジストリハイブ </summary>
        protected virtual RegistryKey HKey
        {
            // Every open in this class goes through this property, so RegistoryServiceHKLM only
            // has to override it to point all reads at HKEY_LOCAL_MACHINE.
            get { return Registry.CurrentUser; }
        }

        /// <summary> ウィンドウ状態セクションのパス </summary>
        public string WindowStateNodePath
        {
            // Follows the overridden root, e.g. Software\Obtato\Seikyu\22.0\Window\State for this
            // class.
            get { return this.APPLICATION_ROOT_KEY_PATH + @"\Window\State"; }
        }

        /// <summary>
        /// NotSupportedException passes as it is (ReadBool's out-of-range value, the HKLM write
        /// refusals); every other error is logged and wrapped in a DataServiceException.
        /// </summary>
        private Exception HandleError(Exception ex, string message)
        {
            // Callers throw the returned exception, so a NotSupportedException is neither logged
            // nor wrapped.
            if (ex is NotSupportedException)
            {
                return ex;
            }

            this.Logger.Error(ex, "{0}{1}", message, ex.Message);
            return new DataServiceException(ex.Message, ex);
        }

        #region 読み込み

        public string ReadString(RegistoryKey key)
        {
            try
            {
                // A missing value returns null. A value of another kind fails the cast with
                // InvalidCastException, which is wrapped.
                return this.ReadRegistryValue<string>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// Private; only TryReadInt calls it.
        /// </summary>
        private int ReadInt(RegistoryKey key)
        {
            try
            {
                // A missing value unboxes null to int, which throws; the exception is logged and
                // wrapped like any other read error.
                return this.ReadRegistryValue<int>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        public bool ReadBool(RegistoryKey key)
        {
            try
            {
                // Only 0 and 1, as WriteBool stores them, are accepted.
                var val = this.ReadRegistryValue<int>(key);
                // A stored 2, for example, reaches the NotSupportedException below, and
                // HandleError passes it through unlogged.
                if (val == 0)
                {
                    return false;
                }
                if (val == 1)
                {
                    return true;
                }
                throw new NotSupportedException(string.Format("Registry bool type Value : {0}", val));
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary> 読み込んだ名前(WriteEnum が書き込んだもの)を列挙型にして返す </summary>
        public T ReadEnum<T>(RegistoryKey key)
        {
            try
            {
                var val = this.ReadRegistryValue<string>(key);
                // A missing value makes Enum.Parse throw on null, and an unknown name makes it
                // throw ArgumentException; both are wrapped as DataServiceException.
                return (T)Enum.Parse(typeof(T), val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        public byte[] ReadBinary(RegistoryKey key)
        {
            try
            {
                // Returns null when the value is missing.
                return this.ReadRegistryValue<byte[]>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// ウィンドウの位置、大きさを読み込む。Errors are neither logged nor wrapped; the caller
        /// falls back to the defaults.
        /// </summary>
        public int ReadWindowPos(RegistoryKey key)
        {
            // Only the four general window keys are accepted, and any other key throws before the
            // registry is touched.
            if (key != RegistoryKey.WindowGeneralWindowHeight &&
                key != RegistoryKey.WindowGeneralWindowWidth &&
                key != RegistoryKey.WindowGeneralWindowPosX &&
                key != RegistoryKey.WindowGeneralWindowPosY)
            {
                throw new NotSupportedException();
            }

            // There is no try here, so a missing root key or value surfaces as the raw runtime
            // exception.
            return this.ReadRegistryValue<int>(key);
        }

        public bool TryReadString(RegistoryKey key, out string val)
        {
            try
            {
                val = this.ReadString(key);
            }
            catch
            {
                // The "as" cast gives null if the key's Default is not a string.
                val = key.Default as string;
                return false;
            }
            return true;
        }

        public bool TryReadInt(RegistoryKey key, out int val)
        {
            try
            {
                val = this.ReadInt(key);
            }
            catch
            {
                // Requires Default to be a boxed int for this key, since the cast runs inside the
                // catch.
                val = (int)key.Default;
                return false;
            }
            return true;
        }

        public bool TryReadBool(RegistoryKey key, out bool val)
        {
            try
            {
                val = this.ReadBool(key);
            }
            catch
            {
                // Requires Default to be a boxed bool for this key.
                val = (bool)key.Default;
                return false;
            }
            return true;
        }

        #endregion

        #region 書き込み

        /// <summary>
        /// Virtual so that the HKLM subclass can refuse every write.
        /// </summary>
        public virtual void WriteString(RegistoryKey key, string val)
        {
            try
            {
                this.WriteRegistry(key, val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        public virtual void WriteInt(RegistoryKey key, int val)
        {
            try
            {
                this.WriteRegistry(key, val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        public virtual void WriteBool(RegistoryKey key, bool val)
        {
            try
            {
                // Stored as a DWord 1 or 0, the only two values ReadBool accepts.
                this.WriteRegistry(key, val ? 1 : 0);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary> 列挙値の名前を文字列で書き込む </summary>
        public virtual void WriteEnum<T>(RegistoryKey key, T val)
        {
            try
            {
                // Stores the value's name as a String. A flags combination is stored as
                // comma-separated names, which Enum.Parse in ReadEnum also reads back.
                this.WriteRegistry(key, val.ToString());
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        public virtual bool TryWriteString(RegistoryKey key, string val)
        {
            try
            {
                // Any failure, including a NotSupportedException that HandleError passes through,
                // turns into false.
                this.WriteString(key, val);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool TryWriteInt(RegistoryKey key, int val)
        {
            try
            {
                this.WriteInt(key, val);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool TryWriteBool(RegistoryKey key, bool val)
        {
            try
            {
                this.WriteBool(key, val);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 初期化

        /// <summary>
        /// 値がなければ既定値を書き込む。int and byte[] defaults are written as they are, bool as
        /// 1/0, anything else as its text.
        /// </summary>
        public virtual void InitializeRegistry(RegistoryKey key)
        {
            // Creates the root and its parents if absent, so that IsKeyFound and later writes can
            // open it; the handle is closed at once.
            this.HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH).Close();

            if (this.IsKeyFound(key))
            {
                return;
            }

            // Creates the key's sub key when it has a path, because WriteRegistry only opens it
            // and cannot create it.
            this.CreateSubKey(key);

            var value = key.Default;
            // For example, a Default of true is stored as a DWord 1, a string as a String, and an
            // enum as its name, which ReadEnum parses. A null Default reaches ToString and throws.
            if (value is int)
            {
                // The cast matters because WriteRegistry picks the value kind from its type
                // parameter; passing the boxed object would store a String.
                this.WriteRegistry(key, (int)value);
            }
            else if (value is byte[])
            {
                this.WriteRegistry(key, (byte[])value);
            }
            else if (value is bool)
            {
                this.WriteRegistry(key, (bool)value ? 1 : 0);
            }
            else
            {
                this.WriteRegistry(key, value.ToString());
            }
        }

        private bool IsKeyFound(RegistoryKey key)
        {
            try
            {
                // A missing root or sub key gives a null handle, and using it throws into the
                // catch below.
                using (var rootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (!key.HasPath)
                    {
                        // This checks that the value exists, not merely the key.
                        return rootKey.GetValue(key.Name) != null;
                    }
                    using (var subKey = rootKey.OpenSubKey(key.Path))
                    {
                        return subKey.GetValue(key.Name) != null;
                    }
                }
            }
            catch
            {
                // A missing root or sub key counts as not found.
                return false;
            }
        }

        private void CreateSubKey(RegistoryKey key)
        {
            // CreateSubKey opens the key if it already exists, so an existing key is not lost.
            using (var rootKey = this.HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (key.HasPath)
                {
                    rootKey.CreateSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree).Close();
                }
            }
        }

        #endregion

        #region ルートキーの存在確認

        public bool IsRootKeyFound()
        {
            // This checks only that the current root key can be opened, not any value in it.
            return this.IsNodeFound(this.APPLICATION_ROOT_KEY_PATH);
        }

        public bool Is15RootKeyFound()
        {
            // Each of these checks an earlier version's root, e.g. Software\Obtato\Seikyu\15.0.
            // They ignore an overridden root path but use the overridden hive.
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "15.0"));
        }

        public bool Is16RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "16.0"));
        }

        public bool Is17RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "17.0"));
        }

        public bool Is18RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "18.0"));
        }

        public bool Is19RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "19.0"));
        }

        public bool Is20RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "20.0"));
        }

        public bool Is21RootKeyFound()
        {
            return this.IsNodeFound(string.Format(SEIKYU_ROOT_KEY_PATH, "21.0"));
        }

        /// <summary> Any error opening the node, a permission error too, counts as not found. </summary>
        private bool IsNodeFound(string registryNode)
        {
            try
            {
                using (var key = this.HKey.OpenSubKey(registryNode, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    // OpenSubKey returns null for an absent key.
                    return key != null;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region データソース

        /// <summary>
        /// The action gets the work folder and the current data-source value, and returns the value
        /// to store. Permission failures become SecurityRelatedException, other registry failures
        /// become DataServiceException, and the action's own exception is rethrown as it is.
        /// </summary>
        public void SecureReadWriteData(string workDirectory, Func<string, string, string> action)
        {
            Exception actionError = null;

            try
            {
                // Always the data-source key; its own Path decides whether the value lives in a
                // sub key.
                var keyItem = RegistoryKey.DataDataSource;

                // Opening for writing checks the permission; a missing root or sub key ends in the
                // last catch.
                using (var rootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (keyItem.HasPath)
                    {
                        using (var subKey = rootKey.OpenSubKey(keyItem.Path, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            actionError = this.ExecuteSecureAction(subKey, keyItem, action, workDirectory);
                        }
                    }
                    else
                    {
                        actionError = this.ExecuteSecureAction(rootKey, keyItem, action, workDirectory);
                    }
                }
            }
            catch (SecurityRelatedException)
            {
                // Listed first because it derives from DataServiceException, so the next clause
                // would otherwise unwrap it.
                throw;
            }
            catch (DataServiceException ex)
            {
                // Its inner exception is thrown in its place, unlogged.
                throw ex.InnerException;
            }
            catch (SecurityException ex)
            {
                this.Logger.Error(ex, "レジストリの権限チェックで失敗しました。");
                // The original exception becomes the inner exception, so callers can tell a
                // permission problem from other failures by type.
                throw new SecurityRelatedException(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Logger.Error(ex, "レジストリの権限チェックで失敗しました。");
                throw new SecurityRelatedException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                // Everything else, such as a null handle from a missing root, is logged and
                // wrapped.
                this.Logger.Error(ex, "レジストリの書き込み、または、読み込みで失敗しました。");
                throw new DataServiceException(ex.Message, ex);
            }

            // The action's own error reaches the caller as it is, after the keys are closed.
            if (actionError != null)
            {
                // Rethrows the action's exception after the registry handles are disposed.
                throw actionError;
            }
        }

        /// <summary>
        /// The action's exception is returned, not thrown, so it is not taken for a registry error;
        /// in that case nothing is written.
        /// </summary>
        private Exception ExecuteSecureAction(RegistryKey openedKey, RegistoryKey keyItem, Func<string, string, string> action, string workDirectory)
        {
            // A missing value, or one that is not a string, gives null.
            var before = openedKey.GetValue(keyItem.Name) as string;

            string after;
            try
            {
                // The action decides the new data source from the work folder and the current one.
                after = action.Invoke(workDirectory, before);
            }
            catch (Exception ex)
            {
                return ex;
            }

            // データ接続先が変わったら、データ接続先をレジストリへ登録
            if (before != after)
            {
                // Written only when the text differs, so a null-to-null result writes nothing.
                openedKey.SetValue(keyItem.Name, after, RegistryValueKind.String);
            }

            // 今回使用したフォルダーを、セキュアな場所(権限確認済み)として保存
            openedKey.SetValue(RegistoryKey.DataFolder.Name, workDirectory, RegistryValueKind.String);
            // Null tells the caller that the action succeeded and both values were saved.
            return null;
        }

        #endregion

        #region IO

        /// <summary>
        /// The stored kind must match T (DWord as int, Binary as byte[], String as string). A
        /// missing value reads as null: fine for string and byte[], an error for int.
        /// </summary>
        private T ReadRegistryValue<T>(RegistoryKey key)
        {
            using (var rootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (!key.HasPath)
                {
                    // The cast unboxes a DWord value to int; a mismatched type throws
                    // InvalidCastException.
                    return (T)rootKey.GetValue(key.Name);
                }
                using (var subKey = rootKey.OpenSubKey(key.Path))
                {
                    return (T)subKey.GetValue(key.Name);
                }
            }
        }

        /// <summary>
        /// int is written as DWord, byte[] as Binary, anything else as String. The sub key must
        /// exist (InitializeRegistry creates it).
        /// </summary>
        private void WriteRegistry<T>(RegistoryKey key, T val)
        {
            // For example, WriteRegistry(key, 1) stores a DWord, while a bool passed directly
            // would be stored as String, which is why the callers pass 1 or 0.
            var kind = typeof(T) == typeof(int) ? RegistryValueKind.DWord
                : typeof(T) == typeof(byte[]) ? RegistryValueKind.Binary
                : RegistryValueKind.String;

            using (var rootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (!key.HasPath)
                {
                    // SetValue throws ArgumentException if the value cannot be stored as the given
                    // kind.
                    rootKey.SetValue(key.Name, val, kind);
                    return;
                }
                // OpenSubKey gives null for a missing sub key, so the SetValue call then throws;
                // the public writes wrap that error.
                using (var subKey = rootKey.OpenSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    subKey.SetValue(key.Name, val, kind);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// HKEY_LOCAL_MACHINE 配下のレジストリ(インストーラーが書き込む値)のサービスアダプター。
    /// Reads as the base class; every write and InitializeRegistry throw NotSupportedException,
    /// the Try writes too.
    /// </summary>
    public class RegistoryServiceHKLM : RegistoryService
    {
        /// <summary>
        /// The same message is used for every refused operation, so callers see one uniform
        /// NotSupportedException.
        /// </summary>
        private const string WRITE_NOT_SUPPORTED = "HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません";

        protected override RegistryKey HKey
        {
            // Reads then run against HKEY_LOCAL_MACHINE with the inherited root path.
            get { return Registry.LocalMachine; }
        }

        public override void WriteString(RegistoryKey key, string val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override void WriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override void WriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override void WriteEnum<T>(RegistoryKey key, T val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override bool TryWriteString(RegistoryKey key, string val)
        {
            // Unlike the base class, the Try variants throw rather than return false.
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override bool TryWriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override bool TryWriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }

        public override void InitializeRegistry(RegistoryKey key)
        {
            // Even creating the root key is refused, so defaults are never written here.
            throw new NotSupportedException(WRITE_NOT_SUPPORTED);
        }
    }

    /// <summary>
    /// オンラインサービス連携(DataRelation)のレジストリのサービスアダプター
    /// (HKEY_CURRENT_USER\Software\Obtato\ObtatoSeikyu)。The root has no version, so every
    /// version shares it.
    /// </summary>
    public class RegistoryServiceDBS : RegistoryService
    {
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            // IsRootKeyFound checks this path, while the Is15 to Is21 checks still use the
            // versioned Seikyu paths under HKEY_CURRENT_USER.
            get { return @"Software\Obtato\ObtatoSeikyu"; }
        }
    }

    /// <summary>
    /// 郵便番号辞書のレジストリのサービスアダプター(HKEY_LOCAL_MACHINE\Software\Obtato、読み込みのみ)。
    /// </summary>
    public class RegistoryServiceZipDic : RegistoryServiceHKLM
    {
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            // Inherits the HKLM hive and every write refusal; only the root path changes.
            get { return @"Software\Obtato"; }
        }
    }
}

/*
 * Reads and writes the application's settings in the Windows registry under a per-product root
 * key, and checks for the root keys of earlier Seikyu releases. Each public Read or Write call
 * opens the root key, plus the value's subkey when the RegistoryKey has a path, then converts the
 * value and closes the keys, so no registry handle is held between calls. HandleError logs
 * failures and wraps them in DataServiceException, except NotSupportedException, which passes
 * through unchanged; the Try variants swallow failures and fall back to the key's default.
 * InitializeRegistry must seed a value before it is written, because the write path only opens
 * existing keys. Subclasses change the hive or the root path, and the HKEY_LOCAL_MACHINE variant
 * refuses the Write, TryWrite and InitializeRegistry calls.
 */
using System;
using Unity;
using Microsoft.Win32;
using Slf;
using System.IO;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
    /// <summary>
    /// Each value is addressed by a RegistoryKey that carries a name, an optional subkey path
    /// relative to APPLICATION_ROOT_KEY_PATH, and a default. The hive comes from HKey, so a
    /// subclass redirects every operation by overriding HKey or the root path.
    /// </summary>
    public class RegistoryService : IRegistoryService
    {
        /// <summary>
        /// Log prefixes passed to HandleError; the logged text is the prefix followed directly by
        /// the exception message.
        /// </summary>
        private static readonly string READ_ERROR_MESSAGE = Properties.Resources.Log_RegReadError;
        private static readonly string WRITE_ERROR_MESSAGE = Properties.Resources.Log_RegWriteError;

        /// <summary>
        /// Injected by Unity. HandleError and SecureReadWriteData call it, so it must be set before
        /// any call that can fail.
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Returns the exception rather than throwing it, so callers can write throw
        /// this.HandleError(...) inside their catch. NotSupportedException comes back unchanged and
        /// unlogged, so ReadBool's out-of-range error reaches the caller with its own type. Any
        /// other exception is logged with the given prefix and wrapped in a DataServiceException
        /// whose inner exception is the original.
        /// </summary>
        private Exception HandleError(Exception ex, string message)
        {
            if (ex is NotSupportedException) { return ex; }
            this.Logger.Error(ex, "{0}{1}", message, ex.Message);
            return new DataServiceException(ex.Message, ex);
        }

        /// <summary>
        /// Relative to HKey and rebuilt from ElvevioEnvironment on every access. Every Read, Write
        /// and Initialize path resolves value subkeys beneath this node.
        /// </summary>
        protected virtual String APPLICATION_ROOT_KEY_PATH
        {
            get { return String.Format(@"Software\Obtato\{0}\{1}", ElvevioEnvironment.Product, ElvevioEnvironment.VersionForReg); }
        }

        /// <summary>
        /// Fixed root keys of earlier Seikyu releases, probed under the same HKey by the matching
        /// IsNNRootKeyFound methods.
        /// </summary>
        protected virtual string SEIKYU11_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\11.0"; } }
        protected virtual string SEIKYU13_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\13.0"; } }
        protected virtual string SEIKYU14_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\14.0"; } }
        protected virtual string SEIKYU15_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\15.0"; } }
        protected virtual string SEIKYU16_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\16.0"; } }
        protected virtual string SEIKYU17_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\17.0"; } }
        protected virtual string SEIKYU18_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\18.0"; } }
        protected virtual string SEIKYU19_ROOT_KEY_PATH { get { return @"Software\Obtato\Seikyu\19.0"; } }

        /// <summary>
        /// Path.Combine joins the parts with a backslash, which gives the root path followed by
        /// \Data, the separator the registry uses.
        /// </summary>
        private string DataNodePath
        {
            get { return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, "Data"); }
        }

        private string SettingNodePath
        {
            get { return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, "Setting"); }
        }

        /// <summary>
        /// A full path relative to HKey, which is the form IsNodeFound takes.
        /// </summary>
        public string WindowStateNodePath
        {
            get { return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, @"Window\State"); }
        }

        /// <summary>
        /// Probes write access to the Data node by opening it with ReadWriteSubTree and closing it
        /// at once. A permission failure is logged and surfaces as DataServiceException. A missing
        /// node makes OpenSubKey return null, and the method then returns without error.
        /// </summary>
        public void CheckDataNodeRights()
        {
            RegistryKey openKey = null;

            try
            {
                openKey = this.HKey.OpenSubKey(this.DataNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
            finally
            {
                if (openKey != null)
                {
                    openKey.Close();
                }
            }
        }

        /// <summary>
        /// Same probe as CheckDataNodeRights, but with a caller-chosen log prefix. It returns true
        /// whenever OpenSubKey does not throw, including when the node is absent; a failure is
        /// thrown, so the method never returns false.
        /// </summary>
        public bool CheckDataNodePermissionCheck(string errorLogMessage)
        {
            RegistryKey openKey = null;
            bool result = false;

            try
            {
                openKey = this.HKey.OpenSubKey(this.DataNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                result = true;
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, errorLogMessage);
            }
            finally
            {
                if (openKey != null)
                {
                    openKey.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Write-access probe for the Setting node, with the same outcomes as CheckDataNodeRights.
        /// </summary>
        public void CheckSettingNodeRights()
        {
            RegistryKey openKey = null;

            try
            {
                openKey = this.HKey.OpenSubKey(this.SettingNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
            finally
            {
                if (openKey != null)
                {
                    openKey.Close();
                }
            }
        }

        /// <summary>
        /// Returns null when the value is missing, because GetValue yields null and the cast to
        /// String accepts it. A missing root or subkey fails inside ReadRegistryValue and arrives
        /// here as DataServiceException.
        /// </summary>
        public String ReadString(RegistoryKey key)
        {
            try
            {
                return this.ReadRegistryValue<String>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// Expects a DWORD value. A missing value unboxes null and a string value fails the cast;
        /// both reach the caller as DataServiceException.
        /// </summary>
        public int ReadInt(RegistoryKey key)
        {
            try
            {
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
                // Booleans are stored as DWORD 0 or 1, the encoding WriteBool uses. Any other
                // number, e.g. 2, throws NotSupportedException with the text Registry bool type
                // Value : 2, which HandleError passes through unwrapped.
                int i = this.ReadRegistryValue<int>(key);
                if (i == 0) { return false; }
                if (i == 1) { return true; }
                throw new NotSupportedException(string.Format("Registry bool type Value : {0}", i.ToString()));
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary> 読み込んだ結果を列挙型にして返す </summary>
        public T ReadEnum<T>(RegistoryKey key)
        {
            try
            {
                // The value is the member name that WriteEnum stores. Enum.Parse matches it
                // case-sensitively and also accepts a numeric string; an unknown name or a null
                // value ends as DataServiceException.
                string val = this.ReadRegistryValue<string>(key);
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
                // Expects a REG_BINARY value, which GetValue returns as byte[]; a missing value
                // returns null.
                return this.ReadRegistryValue<byte[]>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary> exceptionを許容する</summary>
        public bool TryReadString(RegistoryKey key, out string val)
        {
            try
            {
                // ReadString has already logged the failure through HandleError before it is
                // swallowed here. The fallback reads key.Default with as, so a non-string default
                // yields null rather than throwing.
                val = this.ReadString(key);
            }
            catch
            {
                val = key.Default as string;
                return false;
            }
            return true;
        }

        /// <summary> exceptionを許容する </summary>
        public bool TryReadInt(RegistoryKey key, out int val)
        {
            try
            {
                // Requires key.Default to be a boxed int: the fallback cast in the catch block is
                // unguarded, and any other type throws InvalidCastException out of TryReadInt.
                val = this.ReadInt(key);
            }
            catch
            {
                val = (int)key.Default;
                return false;
            }
            return true;
        }

        /// <summary> exceptionを許容する </summary>
        public bool TryReadBool(RegistoryKey key, out bool val)
        {
            try
            {
                // Falls back to key.Default as bool after any failure, including a stored number
                // other than 0 or 1.
                val = this.ReadBool(key);
            }
            catch
            {
                val = (bool)key.Default;
                return false;
            }
            return true;
        }

        public bool TryReadEnum<T>(RegistoryKey key, out T val)
        {
            try
            {
                // key.Default must already be a T for the fallback cast. Any ReadEnum failure,
                // including an unparsable name, yields that default and false.
                val = this.ReadEnum<T>(key);
            }
            catch
            {
                val = (T)key.Default;
                return false;
            }
            return true;
        }

        public bool TryReadBinary(RegistoryKey key, out byte[] val)
        {
            try
            {
                // Failure yields key.Default cast to byte[], so the default must be a byte array
                // or null.
                val = this.ReadBinary(key);
                return true;
            }
            catch
            {
                val = (byte[])key.Default;
                return false;
            }
        }

        /// <summary>
        /// Virtual so RegistoryServiceHKLM can refuse it. Writes only into existing keys:
        /// WriteRegistry opens the root and subkey but never creates them, so a missing node fails
        /// with DataServiceException, and InitializeRegistry is what creates them.
        /// </summary>
        public virtual void WriteString(RegistoryKey key, String val)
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
                // Stored as DWORD 1 or 0 so that ReadBool can read it back; GetRegistryValueKind
                // would otherwise map bool to String.
                var num = val ? 1 : 0;
                this.WriteRegistry(key, num);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        public virtual void WriteEnum<T>(RegistoryKey key, T val)
        {
            try
            {
                // Written as the member name with kind String, the form ReadEnum parses; a member
                // named Red is stored as the text Red.
                this.WriteRegistry(key, val.ToString());
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        public virtual void WriteBinary(RegistoryKey key, byte[] val)
        {
            try
            {
                // Stored as REG_BINARY because GetRegistryValueKind maps byte[] to Binary.
                this.WriteRegistry(key, val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// Calls the virtual WriteString, so a subclass override applies. Every failure becomes
        /// false, and HandleError has already logged it unless it was a NotSupportedException.
        /// </summary>
        public virtual bool TryWriteString(RegistoryKey key, String val)
        {
            try
            {
                WriteString(key, val);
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
                WriteInt(key, val);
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
                WriteBool(key, val);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool TryWriteEnum<T>(RegistoryKey key, T val)
        {
            try
            {
                WriteEnum(key, val);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool TryWriteBinary(RegistoryKey key, byte[] val)
        {
            try
            {
                WriteBinary(key, val);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// レジストリを読み込みます
        /// </summary>
        private T ReadRegistryValue<T>(RegistoryKey key)
        {
            // Opens the root read-only on every call. If the root or subkey is missing, OpenSubKey
            // returns null and the next call throws NullReferenceException, which the public Read
            // methods wrap. The cast to T unboxes directly, so T must match the stored kind
            // exactly: DWORD reads as int, REG_SZ as string and REG_BINARY as byte[].
            RegistryKey openKey = null;
            RegistryKey childKey = null;

            try
            {
                openKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                if (key.HasPath)
                {
                    childKey = openKey.OpenSubKey(key.Path);
                    return (T)childKey.GetValue(key.Name);
                }
                else
                {
                    return (T)openKey.GetValue(key.Name);
                }
            }
            finally
            {
                // Both handles are closed whether the read succeeded, the cast failed or a key was
                // missing.
                if (openKey != null) { openKey.Close(); }
                if (childKey != null) { childKey.Close(); }
            }
        }

        /// <summary>
        /// レジストリルートノードの存在確認
        /// </summary>
        public bool IsRootKeyFound()
        {
            // Any exception, such as a denied read, counts as not found, so the caller cannot tell
            // absence from lack of access.
            RegistryKey d = null;

            try
            {
                d = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                return d != null;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (d != null) { d.Close(); }
            }
        }

        /// <summary>
        /// 請求11レジストリルートノードの存在確認
        /// </summary>
        public bool Is11RootKeyFound()
        {
            try
            {
                // The using block disposes the key. OpenSubKey returns null for an absent key, so
                // null means absent, and an exception also yields false.
                using (var d = this.HKey.OpenSubKey(this.SEIKYU11_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 請求13レジストリルートノードの存在確認
        /// </summary>
        public bool Is13RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU13_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求14レジストリルートノードの存在確認
        /// </summary>
        public bool Is14RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU14_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求15レジストリルートノードの存在確認
        /// </summary>
        public bool Is15RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU15_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求16レジストリルートノードの存在確認
        /// </summary>
        public bool Is16RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU16_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求17レジストリルートノードの存在確認
        /// </summary>
        public bool Is17RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU17_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求18レジストリルートノードの存在確認
        /// </summary>
        public bool Is18RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU18_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 請求19レジストリルートノードの存在確認
        /// </summary>
        public bool Is19RootKeyFound()
        {
            try
            {
                using (var d = this.HKey.OpenSubKey(this.SEIKYU19_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return d != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int ReadWindowPos(RegistoryKey key)
        {
            // Only the four general window geometry keys are accepted. Any other key throws
            // NotSupportedException immediately, before the registry is touched.
            if (key != RegistoryKey.WindowGeneralWindowHeight &&
                key != RegistoryKey.WindowGeneralWindowWidth &&
                key != RegistoryKey.WindowGeneralWindowPosX &&
                key != RegistoryKey.WindowGeneralWindowPosY)
            {
                throw new NotSupportedException();
            }


            RegistryKey openKey = null;
            RegistryKey childKey = null;

            try
            {
                // Unlike ReadInt, nothing here logs or wraps errors: a missing root or subkey
                // surfaces as NullReferenceException, and a non-int value as InvalidCastException
                // or NullReferenceException. key.Path is opened unconditionally, so these keys
                // must carry a path.
                openKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                childKey = openKey.OpenSubKey(key.Path);
                return (int)childKey.GetValue(key.Name);
            }
            finally
            {
                if (openKey != null) { openKey.Close(); }
                if (childKey != null) { childKey.Close(); }
            }
        }


        private void WriteRegistry<T>(RegistoryKey key, T val)
        {
            RegistryKey openKey = null;
            RegistryKey childKey = null;
            try
            {
                // Opens the root with write access but does not create it, and value subkeys are
                // also only opened. The RegistryValueKind comes from the static type T rather than
                // from val, so WriteBool's int is written as DWord and WriteEnum's string as
                // String.
                openKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);
                var kind = GetRegistryValueKind<T>();
                if (key.HasPath)
                {
                    childKey = openKey.OpenSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    childKey.SetValue(key.Name, val, kind);
                }
                else
                {
                    openKey.SetValue(key.Name, val, kind);
                }
            }
            finally
            {
                if (openKey != null) { openKey.Close(); }
                if (childKey != null) { childKey.Close(); }
            }
        }

        /// <summary>
        /// Maps the compile-time type argument through the Type overload below.
        /// </summary>
        private static RegistryValueKind GetRegistryValueKind<T>()
        {
            return GetRegistryValueKind(typeof(T));
        }

        /// <summary> Tのを設定するにあたり、TypeからKind値を取得する</summary>
        private static RegistryValueKind GetRegistryValueKind(Type t)
        {
            RegistryValueKind kind;
            // Only int and byte[] get kinds of their own; every other type, including bool, string
            // and enums, becomes String. For example, typeof(long) yields String.
            if (t == typeof(int))
            {
                kind = RegistryValueKind.DWord;
            }
            else if (t == typeof(byte[]))
            {
                kind = RegistryValueKind.Binary;
            }
            else
            {
                kind = RegistryValueKind.String;
            }
            return kind;
        }


        /// <summary> レジストリ基本ノード </summary>
        protected virtual RegistryKey HKey { get { return Registry.CurrentUser; } }


        public virtual void InitializeRegistry(RegistoryKey key)
        {
            // Makes sure the application root exists before dispatch; the typed helpers below then
            // create the value's own subkey.
            this.HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH);

            // Dispatches on the runtime type of key.Default, so a null default throws
            // NullReferenceException here. An enum default falls through to the string branch and
            // is stored as its member name, which matches what ReadEnum parses.
            Type type = key.Default.GetType();
            if (type == typeof(int))
            {
                this.InitializeRegistry<int>(key);
            }
            else if (type == typeof(byte[]))
            {
                this.InitializeRegistry<byte[]>(key);
            }
            else if (type == typeof(bool))
            {
                InitializeRegistryBoolean(key);
            }
            else
            {
                InitializeRegistryString(key);
            }
        }

        private void InitializeRegistry<T>(RegistoryKey key)
        {
            // Existing values are never overwritten; only a value that cannot be read back as
            // non-null gets the default. The subkey must be created before WriteRegistry runs,
            // because WriteRegistry only opens keys.
            if (this.IsKeyFound(key)) { return; }
            var val = (T)key.Default;
            this.CreateSubKey(key);
            this.WriteRegistry<T>(key, val);
        }

        private void InitializeRegistryBoolean(RegistoryKey key)
        {
            if (this.IsKeyFound(key)) { return; }
            // Seeds a bool default as DWORD 1 or 0, the encoding ReadBool expects.
            var val = (bool)key.Default ? 1 : 0;
            this.CreateSubKey(key);
            this.WriteRegistry<int>(key, val);
        }

        private void InitializeRegistryString(RegistoryKey key)
        {
            if (this.IsKeyFound(key)) { return; }
            // ToString turns any other default, such as an enum member, into text before it is
            // written as REG_SZ.
            var val = key.Default.ToString();
            this.CreateSubKey(key);
            this.WriteRegistry<string>(key, val);
        }

        /// <summary>
        /// Reports whether the value itself exists, not just its key. Any exception, including the
        /// NullReferenceException from a missing root or subkey, counts as not found, and the
        /// initializers then create the key and write the value.
        /// </summary>
        private bool IsKeyFound(RegistoryKey key)
        {
            RegistryKey openKey = null;
            RegistryKey childKey = null;

            try
            {
                openKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                if (key.HasPath)
                {
                    childKey = openKey.OpenSubKey(key.Path);
                    return childKey.GetValue(key.Name) != null;
                }
                else
                {
                    return openKey.GetValue(key.Name) != null;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (openKey != null) { openKey.Close(); }
                if (childKey != null) { childKey.Close(); }
            }
        }

        /// <summary>
        /// registryNode is a path relative to HKey, not to APPLICATION_ROOT_KEY_PATH. Absence or
        /// any exception returns false.
        /// </summary>
        public bool IsNodeFound(string registryNode)
        {
            RegistryKey openKey = null;
            try
            {
                openKey = this.HKey.OpenSubKey(registryNode, RegistryKeyPermissionCheck.ReadSubTree);
                return (openKey != null);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (openKey != null) { openKey.Close(); }
            }
        }

        /// <summary>
        /// CreateSubKey opens keys that exist and creates those that are missing, so for a value
        /// whose node already exists this simply opens it. Keys without a path need only the root.
        /// </summary>
        private void CreateSubKey(RegistoryKey key)
        {
            RegistryKey openKey = null;
            RegistryKey childKey = null;

            try
            {
                openKey = this.HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key.HasPath)
                {
                    childKey = openKey.CreateSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
            }
            finally
            {
                if (openKey != null) { openKey.Close(); }
                if (childKey != null) { childKey.Close(); }
            }
        }

        /// <summary>
        /// Runs action in the node that holds DataDataSource, opened with write access, so the
        /// action starts only after the registry has granted that access. The action receives
        /// workDirectory and the stored data-source string and returns the new one. Failures from
        /// opening or writing keys are translated: SecurityRelatedException passes through as is,
        /// DataServiceException is unwrapped to its inner exception, SecurityException and
        /// UnauthorizedAccessException become SecurityRelatedException, and anything else becomes
        /// DataServiceException.
        /// </summary>
        public void SecureReadWriteData(String workDirectory, Func<String, String, String> action)
        {
            Exception actionError = null;

            try
            {
                var keyItem = RegistoryKey.DataDataSource;

                // A missing root leaves openKey null; the resulting NullReferenceException falls
                // to the general catch and becomes DataServiceException.
                using (RegistryKey openKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (keyItem.HasPath)
                    {
                        using (RegistryKey keyPathOpenKey = openKey.OpenSubKey(keyItem.Path, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            actionError = this.ExecuteSecureAction(keyPathOpenKey, keyItem, action, workDirectory);
                        }
                    }
                    else
                    {
                        actionError = this.ExecuteSecureAction(openKey, keyItem, action, workDirectory);
                    }
                }
            }
            catch (SecurityRelatedException)
            {
                throw;
            }
            catch (DataServiceException ex)
            {
                throw ex.InnerException;
            }
            catch (System.Security.SecurityException se) // リソースへのパーミッション不足
            {
                this.Logger.Error(se, "レジストリの権限チェックで失敗しました。");
                throw new SecurityRelatedException(se.Message, se);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Logger.Error(ex, "レジストリの権限チェックで失敗しました。");
                throw new SecurityRelatedException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                // レジストリ読み込み時のエラー
                this.Logger.Error(ex, "レジストリの書き込み、または、読み込みで失敗しました。");
                throw new DataServiceException(ex.Message, ex);
            }

            // Thrown only after every registry handle has been disposed and outside the
            // translating catch blocks, so the action's own exception type reaches the caller.
            if (actionError != null)
            {
                // 権限チェック後の、actionでの例外はそのまま外へとスロー
                // ※権限チェック後、データ移行中に登録済みのデータ接続先などを一時ファイルにファイルコピーを試みるが、失敗する場合なども発生する
                throw actionError;
            }
        }

        private Exception ExecuteSecureAction(
            RegistryKey openedKey, 
            RegistoryKey keyItem, 
            Func<String, String, String> action,
            String workDirectory)
        {
            // before is null when the value is missing or is not a string. The kind follows
            // keyItem.Default's type, so a string default is written as REG_SZ.
            var before = openedKey.GetValue(keyItem.Name) as string;
            var kind = GetRegistryValueKind(keyItem.Default.GetType());

            string after = null;

            try
            {
                // The action's exception is returned rather than thrown, so SecureReadWriteData
                // can rethrow it untranslated after disposing the keys; in that case nothing is
                // written.
                after = action.Invoke(workDirectory, before);
            }
            catch (Exception ex)
            {
                return ex; // エラーはそのまま返す
            }

            // データ接続先が変わったら、データ接続先をレジストリへ登録
            if (before != after)
            {
                // String != compares by value: if before is A and after is A, this write is
                // skipped; if after is B, B is stored.
                openedKey.SetValue(keyItem.Name, after, kind);
            }

            // 今回使用したフォルダが、セキュアな場所(OSパーミッションチェック済み)としてそのまま保存
            openedKey.SetValue(RegistoryKey.DataFolder.Name, workDirectory, RegistryValueKind.String);
            // By this point DataFolder has been written into this same opened node, whatever path
            // DataFolder itself declares, and it is written only when the action succeeded. Null
            // tells the caller there was no action error.
            return null;
        }
    }

    /// <summary>
    /// Reads from HKEY_LOCAL_MACHINE with the inherited root path. Every Write, TryWrite and
    /// InitializeRegistry override throws NotSupportedException, so on this class the TryWrite
    /// calls throw instead of returning false.
    /// </summary>
    public class RegistoryServiceHKLM : RegistoryService
    {
        protected override RegistryKey HKey
        {
            get { return Registry.LocalMachine; }
        }

        public override bool TryWriteBinary(RegistoryKey key, byte[] val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override bool TryWriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override bool TryWriteEnum<T>(RegistoryKey key, T val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override bool TryWriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override bool TryWriteString(RegistoryKey key, string val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override void WriteBinary(RegistoryKey key, byte[] val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override void WriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override void WriteEnum<T>(RegistoryKey key, T val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override void WriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        public override void WriteString(RegistoryKey key, string val)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// Initialization is refused as well, so on this hive a value must already exist before it
        /// can be read.
        /// </summary>
        public override void InitializeRegistry(RegistoryKey key)
        {
            throw new NotSupportedException("HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }
    }

    /// <summary> 請求DBSのRegistoryサービス </summary>
    public class RegistoryServiceDBS : RegistoryService
    {
        /// <summary> 請求DBSのレジストリパスを返す(Ver指定なし) </summary>
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            // Omits the version segment, so every version shares one root under HKEY_CURRENT_USER,
            // and the Data, Setting and window-state paths follow it.
            get { return String.Format(@"Software\Obtato\{0}", ElvevioEnvironment.ProductPathForDBS); }
        }
    }

    /// <summary> HKLMに変更した郵便番号レジストリ用ZipDictionaryのレジストリ </summary>
    public class RegistoryServiceZipDic : RegistoryServiceHKLM
    {
        /// <summary> 郵便番号レジストリパス変更 </summary>
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            // Shortens the root to Software\Obtato. With the inherited HKEY_LOCAL_MACHINE hive,
            // values are read there and writes still throw.
            get { return @"Software\Obtato"; }
        }
    }
}

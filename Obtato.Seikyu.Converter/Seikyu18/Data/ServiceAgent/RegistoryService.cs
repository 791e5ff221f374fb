/*
 * Reads and writes application settings as typed registry values under a root key, where each
 * RegistoryKey supplies an optional sub-path, a value name and a typed default. The public Read,
 * Write and Try methods funnel into ReadRegistryValue and WriteRegistry, which open the root under
 * HKey, optionally descend into the key's sub-path, and close both handles in finally. Failures of
 * the plain methods pass through HandleError, which logs and wraps them; the Try variants swallow
 * them and fall back to the key's default. Bools are stored as DWORD 0 or 1, enums as their name
 * strings, int as DWORD and byte[] as binary. WriteRegistry only opens keys and never creates
 * them, so InitializeRegistry or CreateSubKey must first create a missing root or sub-path.
 * Subclasses swap the hive or the root path, and the local machine variant rejects its Write,
 * TryWrite and InitializeRegistry calls.
 */
using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Slf;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Properties;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.Converter.Seikyu18.Data.ServiceAgent
{
    /// <summary>
    /// レジストリのサービスアダプターです。
    /// </summary>
    public class RegistoryService : IRegistoryService
    {
        /// <summary>
        /// Gets or sets ロガー
        /// </summary>
        [Unity.Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// 例外処理を行う
        /// </summary>
        /// <param name="ex">Exceptionオブジェクト</param>
        /// <param name="message">Exceptionログのメッセージ</param>
        /// <returns>処理した例外</returns>
        private Exception HandleError(Exception ex, string message)
        {
            // NotSupportedException is returned as it is, without logging or wrapping, so a caller
            // of ReadBool receives the original exception for an out-of-range stored value rather
            // than a DataServiceException.
            if (ex is NotSupportedException)
            {
                return ex;
            }

            // Every other failure is logged with the caller's prefix followed by the exception
            // text. Logger is filled through the Unity Dependency attribute, so it must be set
            // before any read or write can fail.
            this.Logger.Error(ex, "{0}{1}", message, ex.Message);

            // The wrapper keeps the original exception as InnerException, so the root cause stays
            // reachable by callers.
            return new DataServiceException(ex.Message, ex);
        }

        #region IO層(アクセス用パス及びアクセスオブジェクトの実装)

        /// <summary> アプリケーションルートキーパス </summary>
        protected virtual string APPLICATION_ROOT_KEY_PATH
        {
            // Root of every value this class handles: the Data, Setting and Window\State paths and
            // every RegistoryKey path resolve beneath it. It joins the environment's Product and
            // VersionForReg, so a product P at registry version V gives a key ending in P\V.
            // Subclasses override it to move the whole tree.
            get
            {
                return
                    string.Format(
                        @"Software\Obtato\{0}\{1}",
                        Obtato.Seikyu.Converter.Seikyu18.Model.ElvevioEnvironment.Product,
                        Obtato.Seikyu.Converter.Seikyu18.Model.ElvevioEnvironment.VersionForReg);
            }
        }

        /// <summary> 従来のレジストリパス(11) </summary>
        protected virtual string SEIKYU11_ROOT_KEY_PATH
        {
            // The fixed legacy roots below are relative to HKey, not to APPLICATION_ROOT_KEY_PATH,
            // so overriding the root in a subclass does not move them. Is11RootKeyFound to
            // Is17RootKeyFound only test that these keys exist.
            get
            {
                return @"Software\Obtato\Seikyu\11.0";
            }
        }

        /// <summary> 従来のレジストリパス(13) </summary>
        protected virtual string SEIKYU13_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\13.0";
            }
        }

        /// <summary> 従来のレジストリパス(14) </summary>
        protected virtual string SEIKYU14_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\14.0";
            }
        }

        /// <summary> 従来のレジストリパス(15) </summary>
        protected virtual string SEIKYU15_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\15.0";
            }
        }

        /// <summary> 従来のレジストリパス(16) </summary>
        protected virtual string SEIKYU16_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\16.0";
            }
        }

        /// <summary> 従来のレジストリパス(17) </summary>
        protected virtual string SEIKYU17_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\17.0";
            }
        }

        /// <summary> 従来のレジストリパス(18) </summary>
        protected virtual string SEIKYU18_ROOT_KEY_PATH
        {
            get
            {
                return @"Software\Obtato\Seikyu\18.0";
            }
        }

        /// <summary> ExceptionログのError </summary>
        private static readonly string READ_ERROR_MESSAGE = Resources.Log_RegReadError;

        /// <summary> ExceptionログのWrite Error </summary>
        private static readonly string WRITE_ERROR_MESSAGE = Resources.Log_RegWriteError;

        /// <summary> アプリケーションフォルダのパス </summary>
        private string DataNodePath
        {
            // On Windows, Path.Combine joins with a backslash, which is also the registry
            // separator, so a root R yields R\Data. The result is relative to HKey.
            get
            {
                return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, "Data");
            }
        }

        /// <summary> 設定フォルダのパス </summary>
        private string SettingNodePath
        {
            get
            {
                // Built the same way as DataNodePath, giving R\Setting under the current root.
                return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, "Setting");
            }
        }

        /// <summary> ウィンドウ状態セクションのパス </summary>
        public string WindowStateNodePath
        {
            get
            {
                // Lies two levels below the root (R\Window\State). The path is relative to the
                // hive, so it can be passed straight to IsNodeFound.
                return Path.Combine(this.APPLICATION_ROOT_KEY_PATH, @"Window\State");
            }
        }

        /// <summary>
        /// アプリケーションデータノードの書き込みの権限があるかどうかを確認します.
        /// </summary>
        public void CheckDataNodeRights()
        {
            // Used only for its side effect. Opening with ReadWriteSubTree makes the registry API
            // throw when the user lacks write access, and that exception leaves through
            // HandleError; the handle is then closed at once. If the Data node does not exist,
            // OpenSubKey returns null and the method returns normally.
            RegistryKey subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                subKey = this.HKey.OpenSubKey(this.DataNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception ex)
            {
                throw HandleError(ex, WRITE_ERROR_MESSAGE);
            }
            finally
            {
                // Close only when the open produced a handle; subKey stays null if OpenSubKey
                // threw or found nothing.
                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// アプリケーションデータノードの書き込みの権限があるかどうかを確認します.
        /// </summary>
        /// <param name="errorLogMessage">例外発生時のログメッセージ</param>
        public bool CheckDataNodePermissionCheck(string errorLogMessage)
        {
            RegistryKey subKey = null;

            // Same probe as CheckDataNodeRights, but with a log prefix chosen by the caller and a
            // result value. A failure leaves as an exception, never as false.
            var ret = false;
            try
            {
                // レジストリハイブ配下のパスを指定する
                subKey = this.HKey.OpenSubKey(this.DataNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                // Set as soon as OpenSubKey returns without throwing, so a null result for a
                // missing node still counts as success.
                ret = true;
            }
            catch (Exception ex)
            {
                throw HandleError(ex, errorLogMessage);
            }
            finally
            {
                if (subKey != null)
                {
                    subKey.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// アプリケーション設定ノードの書き込みの権限があるかどうかを確認します.
        /// </summary>
        public void CheckSettingNodeRights()
        {
            // Probes the Setting node exactly as CheckDataNodeRights probes Data: a lack of write
            // access surfaces as HandleError's exception with the write-error log message, and a
            // missing node passes without error.
            RegistryKey subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                subKey = this.HKey.OpenSubKey(this.SettingNodePath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception ex)
            {
                throw HandleError(ex, WRITE_ERROR_MESSAGE);
            }
            finally
            {
                if (subKey != null)
                {
                    subKey.Close();
                }
            }

        }

        /// <summary>
        /// 各レジストリから文字型の値を指定するキーの分取得する
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>string</returns>
        public string ReadString(RegistoryKey key)
        {
            try
            {
                // Returns the stored object cast to string. A missing root or sub-path leaves a
                // null handle, and the resulting exception is logged and wrapped. A missing value
                // name under existing keys yields null rather than an exception.
                return this.ReadRegistryValue<string>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 各レジストリから整数型の値を指定するキーの分取得する
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>int</returns>
        public int ReadInt(RegistoryKey key)
        {
            try
            {
                // Expects a DWORD value, which GetValue returns boxed as int. A missing value
                // cannot be unboxed and a string value fails the cast, so both end as a logged
                // DataServiceException.
                return this.ReadRegistryValue<int>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 各レジストリから論理値型の値を指定するキーの分取得する
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>bool</returns>
        public bool ReadBool(RegistoryKey key)
        {
            try
            {
                // Bools are stored as DWORD, matching WriteBool, which writes 1 for true and 0 for
                // false.
                var val = this.ReadRegistryValue<int>(key);
                if (val == 0)
                {
                    return false;
                }
                else if (val == 1)
                {
                    return true;
                }
                else
                {
                    // Any other number, for example 2, is rejected here. Because HandleError
                    // passes NotSupportedException through unchanged, the caller receives this
                    // exception itself, and nothing is logged.
                    throw new NotSupportedException(string.Format("Registry bool type Value : {0}", val.ToString()));
                }
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 各レジストリから実値型の値を指定するキーの分取得する
        /// </summary>
        /// <typeparam name="T">変換先の型</typeparam>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>T</returns>
        public T ReadEnum<T>(RegistoryKey key)
        {
            try
            {
                // Enums are kept as their name strings because WriteEnum writes val.ToString(), so
                // a member Red is stored as Red and Enum.Parse turns it back into the member. An
                // unknown name or a null value makes Enum.Parse throw, and that is wrapped like
                // any other read error.
                var val = this.ReadRegistryValue<string>(key);
                return (T)Enum.Parse(typeof(T), val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 各レジストリからバイナリ型の値を指定するキーの分取得する
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>バイナリ値</returns>
        public byte[] ReadBinary(RegistoryKey key)
        {
            try
            {
                // Expects a REG_BINARY value, which GetValue returns as byte[]; a missing value
                // name under existing keys gives null.
                return this.ReadRegistryValue<byte[]>(key);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, READ_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 文字列型のレジストリ情報を取得する.<br />
        /// 存在しなかった場合、初期値を返す(例外はスローしない)
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">文字列型の値</param>
        /// <returns>取得できた場合True、取得に失敗した場合False</returns>
        public bool TryReadString(RegistoryKey key, out string val)
        {
            try
            {
                // ReadString has already logged and wrapped any failure before this catch discards
                // it, so a failed Try read still leaves an error entry in the log.
                val = this.ReadString(key);
            }
            catch
            {
                // On failure the key's Default is used instead; the as cast gives null when
                // Default is not a string.
                val = key.Default as string;
                return false;
            }

            // Also reached when the value name is missing under existing keys, since ReadString
            // returns null for that case without throwing; val is then null.
            return true;

        }

        /// <summary>
        /// 整数型のレジストリ情報を取得する.<br />
        /// 存在しなかった場合、初期値を返す(例外はスローしない)
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">整数型の値</param>
        /// <returns>取得できた場合True、取得に失敗した場合False</returns>
        public bool TryReadInt(RegistoryKey key, out int val)
        {
            try
            {
                val = this.ReadInt(key);
            }
            catch
            {
                // Default is unboxed directly, so for int keys it must hold an int; any other type
                // makes this cast throw out of the Try method.
                val = (int)key.Default;
                return false;
            }

            return true;

        }

        /// <summary>
        /// 論理値型のレジストリ情報を取得する.<br />
        /// 存在しなかった場合、初期値を返す(例外はスローしない)
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">論理値型の値</param>
        /// <returns>取得できた場合True、取得に失敗した場合False</returns>
        public bool TryReadBool(RegistoryKey key, out bool val)
        {
            try
            {
                val = this.ReadBool(key);
            }
            catch
            {
                // Default must be a bool for this cast. A stored number outside 0 and 1 also lands
                // here and yields the default.
                val = (bool)key.Default;
                return false;
            }

            return true;

        }

        /// <summary>
        /// 列挙型のレジストリ情報を取得する.<br />
        /// 存在しなかった場合、初期値を返す(例外はスローしない)
        /// </summary>
        /// <typeparam name="T">変換先の列挙型</typeparam>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">列挙の値</param>
        /// <returns>取得できた場合True、取得に失敗した場合False</returns>
        public bool TryReadEnum<T>(RegistoryKey key, out T val)
        {
            try
            {
                val = this.ReadEnum<T>(key);
            }
            catch
            {
                // Default must hold a value of the enum type T itself, not its name string, for
                // this cast to succeed.
                val = (T)key.Default;
                return false;
            }

            return true;

        }

        /// <summary>
        /// バイナリ型のレジストリ情報を取得する.<br />
        /// 存在しなかった場合、初期値を返す(例外はスローしない)
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">バイナリの値</param>
        /// <returns>取得できた場合True、取得に失敗した場合False</returns>
        public bool TryReadBinary(RegistoryKey key, out byte[] val)
        {
            try
            {
                val = this.ReadBinary(key);
                return true;
            }
            catch
            {
                // Default must be null or a byte[]. Returning inside the try gives the same
                // outcome as the other Try readers.
                val = (byte[])key.Default;
                return false;
            }
        }

        /// <summary>
        /// 文字列型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public virtual void WriteString(RegistoryKey key, string val)
        {
            try
            {
                // Strings are stored as REG_SZ through GetRegistryValueKind. Writing under a root
                // or sub-path that does not exist yet fails inside WriteRegistry and is wrapped
                // here.
                this.WriteRegistry(key, val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 整数型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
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

        /// <summary>
        /// 論理型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public virtual void WriteBool(RegistoryKey key, bool val)
        {
            try
            {
                // Stored as DWORD 1 or 0 so that ReadBool can map it back; ReadBool rejects any
                // other stored number.
                var tempVal = val ? 1 : 0;
                this.WriteRegistry(key, tempVal);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 実値型のレジストリ情報を設定する.
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public virtual void WriteEnum<T>(RegistoryKey key, T val)
        {
            try
            {
                // Written as the name string (REG_SZ), the form ReadEnum parses; a flags
                // combination is written in its comma-separated form, which Enum.Parse also
                // accepts.
                this.WriteRegistry(key, val.ToString());
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// バイナリ型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">バイナリの値</param>
        public virtual void WriteBinary(RegistoryKey key, byte[] val)
        {
            try
            {
                // Stored as REG_BINARY, which ReadBinary gets back as byte[].
                this.WriteRegistry(key, val);
            }
            catch (Exception ex)
            {
                throw this.HandleError(ex, WRITE_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// 文字列型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public virtual bool TryWriteString(RegistoryKey key, string val)
        {
            try
            {
                // Calls the virtual WriteString, so an override changes what this method does. The
                // catch turns every failure, already logged by HandleError, into false.
                WriteString(key, val);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 整数型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public virtual bool TryWriteInt(RegistoryKey key, int val)
        {
            try
            {
                // Same pattern for int: false on any failure, and the log entry written by
                // WriteInt remains.
                WriteInt(key, val);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 論理型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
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

        /// <summary>
        /// 実値型のレジストリ情報を設定する.
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public virtual bool TryWriteEnum<T>(RegistoryKey key, T val)
        {
            try
            {
                this.WriteEnum(key, val);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// バイナリ型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <param name="val">バイナリの値</param>
        /// <returns>成功時、True</returns>
        public virtual bool TryWriteBinary(RegistoryKey key, byte[] val)
        {
            try
            {
                // Returns inside the try, which gives the same result as the other TryWrite
                // methods.
                WriteBinary(key, val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// レジストリから指定した情報を読み込む
        /// </summary>
        /// <typeparam name="T">変換先の型</typeparam>
        /// <param name="key">取得するレジストキーを定義した EnumKey </param>
        /// <returns>T</returns>
        private T ReadRegistryValue<T>(RegistoryKey key)
        {
            // Both handles are opened read-only and closed in finally on every path, including
            // exceptions. When the root is absent, OpenSubKey returns null, the next call on it
            // throws, and the public Read methods wrap that exception.
            RegistryKey applicationRootKey = null, subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);

                // HasPath decides whether the value sits in a sub-key (key.Path, relative to the
                // root) or directly in the root. GetValue yields null for a missing name, and the
                // cast to T either accepts that (string, byte[]) or throws (int).
                if (key.HasPath)
                {
                    // 上記の下層パスを指定する
                    subKey = applicationRootKey.OpenSubKey(key.Path);

                    // 値をとって返す
                    return (T)subKey.GetValue(key.Name);
                }
                else
                {
                    // 値をとって返す
                    return (T)applicationRootKey.GetValue(key.Name);
                }
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }

                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// アプリケーションのレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool IsRootKeyFound()
        {
            RegistryKey applicationRootKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                // Opening a missing key gives null rather than an exception, so the null test is
                // the existence check; an error such as denied access also reports false.
                return applicationRootKey != null;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }
            }
        }

        /// <summary>
        /// 互換性の請求11のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is11RootKeyFound()
        {
            // The using block closes the handle the way the explicit Close calls do elsewhere, and
            // it skips disposal when OpenSubKey returned null.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU11_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 互換性の請求13のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is13RootKeyFound()
        {
            // Same existence test as Is11RootKeyFound, run against the version 13 root; any
            // failure, denied access included, reads as false.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU13_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 互換性の請求14のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is14RootKeyFound()
        {
            // Same test against the version 14 root.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU14_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 互換性の請求15のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is15RootKeyFound()
        {
            // Same test against the version 15 root.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU15_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 互換性の請求16のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is16RootKeyFound()
        {
            // Same test against the version 16 root.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU16_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 互換性の請求17のレジストリ情報が存在するか確認する
        /// </summary>
        /// <returns>存在する場合はTrue</returns>
        public bool Is17RootKeyFound()
        {
            // Same test against the version 17 root.
            try
            {
                // レジストリハイブ配下のパスを指定する
                using (var applicationRootKey = this.HKey.OpenSubKey(SEIKYU17_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return applicationRootKey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 念のため、切り分けて処理をいれて対応する.
        /// レジストリハンドルが中途半端にオープンしていると、次回起動時にエラーになる可能性あり。
        /// </summary>
        /// <param name="key">レジストリキー情報</param>
        /// <returns>ウィンドウ位置情報</returns>
        public int ReadWindowPos(RegistoryKey key)
        {
            // Only the four window geometry keys are accepted; any other key throws
            // NotSupportedException before any handle is opened. Nothing here goes through
            // HandleError, so exceptions are neither logged nor wrapped.
            if (key != RegistoryKey.WindowGeneralWindowHeight
                && key != RegistoryKey.WindowGeneralWindowWidth
                && key != RegistoryKey.WindowGeneralWindowPosX
                && key != RegistoryKey.WindowGeneralWindowPosY)
            {
                throw new NotSupportedException();
            }

            RegistryKey applicationRootKey = null, subKey = null;
            try
            {
                applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);
                // key.Path is used without a HasPath check, so the four allowed keys are expected
                // to carry a sub-path. A missing root or sub-key leaves a null handle that throws
                // on the next call, and a value that is not a DWORD fails the int cast.
                subKey = applicationRootKey.OpenSubKey(key.Path);
                return (int)subKey.GetValue(key.Name);
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }

                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// レジストリに情報を書き込む.
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        private void WriteRegistry<T>(RegistoryKey key, T val)
        {
            // Shared writer for every Write method and for initialization. The root is opened with
            // ReadWriteSubTree, so missing write access throws here. The root and any sub-path
            // must already exist because they are opened, not created.
            RegistryKey applicationRootKey = null, subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // レジストリ情報の保存
                var kind = GetRegistryValueKind<T>();

                if (key.HasPath)
                {
                    // 上記の下層パスを指定する
                    subKey = applicationRootKey.OpenSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // The value kind comes from T, not from the runtime value: int gives DWORD,
                    // byte[] gives Binary, and every other type gives String.
                    subKey.SetValue(key.Name, val, kind);
                }
                else
                {
                    applicationRootKey.SetValue(key.Name, val, kind);
                }
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }

                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// RegistryValueKindのヘルパー
        /// </summary>
        /// <typeparam name="T">保存する型</typeparam>
        /// <returns>RegistryValueKind</returns>
        private static RegistryValueKind GetRegistryValueKind<T>()
        {
            // Resolves the kind from the type argument, so WriteRegistry gets the kind of its
            // declared T.
            return GetRegistryValueKind(typeof(T));
        }

        /// <summary>
        /// RegistryValueKindのヘルパー
        /// </summary>
        /// <param name="t">保存する型</param>
        /// <returns>RegistryValueKind</returns>
        private static RegistryValueKind GetRegistryValueKind(Type t)
        {
            // Only two types get a kind other than String. Bools never arrive here as bool because
            // callers convert them to int first, and enums arrive as strings.
            if (t == typeof(int))
            {
                return RegistryValueKind.DWord;
            }
            else if (t == typeof(byte[]))
            {
                return RegistryValueKind.Binary;
            }
            else
            {
                return RegistryValueKind.String;
            }
        }

        #endregion

        /// <summary>
        /// HKCU
        /// </summary>
        protected virtual RegistryKey HKey
        {
            // The hive that every path in this class is relative to: the current user's hive here,
            // the local machine's in RegistoryServiceHKLM.
            get { return Registry.CurrentUser; }
        }

        /// <summary>
        /// レジストリを初期化する
        /// </summary>
        /// <param name="key">レジストリのキー情報</param>
        public virtual void InitializeRegistry(RegistoryKey key)
        {
            // Ensures the root exists first, so that IsKeyFound and WriteRegistry in the helpers
            // below can open it.
            HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH);

            // Dispatch uses the runtime type of Default, so Default must be non-null. For example,
            // a Default of 0 takes the int path and writes DWORD 0, while true takes the bool path
            // and writes DWORD 1.
            var t = key.Default.GetType();
            if (t == typeof(int))
            {
                this.InitializeRegistry<int>(key);
                return;
            }
            else if (t == typeof(byte[]))
            {
                this.InitializeRegistry<byte[]>(key);
                return;
            }
            else if (t == typeof(bool))
            {
                InitializeRegistryBoolean(key);
                return;
            }
            else
            {
                // Every other type, enums included, is stored as Default.ToString(); for an enum
                // that is the member name ReadEnum parses.
                InitializeRegistryString(key);
                return;
            }
        }

        /// <summary>
        /// レジストリキー情報を初期化する
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="key">レジストキー情報</param>
        private void InitializeRegistry<T>(RegistoryKey key)
        {
            // Initialization never overwrites: if the value already exists, whatever its type,
            // this is a no-op. IsKeyFound returns false on any error, so a value that cannot be
            // read is treated as missing.
            if (this.IsKeyFound(key))
            {
                return;
            }

            T val = (T)key.Default;
            // The sub-path is created before WriteRegistry runs, because WriteRegistry only opens
            // it.
            this.CreateSubKey(key);
            this.WriteRegistry(key, val);
        }

        /// <summary>
        /// レジストリキー情報を初期化する
        /// </summary>
        /// <param name="key">レジストキー情報</param>
        private void InitializeRegistryBoolean(RegistoryKey key)
        {
            if (this.IsKeyFound(key))
            {
                return;
            }

            // A bool default is converted to DWORD 1 or 0, the form ReadBool expects.
            int val = (bool)key.Default ? 1 : 0;
            this.CreateSubKey(key);
            this.WriteRegistry(key, val);
        }

        /// <summary>
        /// レジストリキー情報を初期化する
        /// </summary>
        /// <param name="key">レジストキー情報</param>
        private void InitializeRegistryString(RegistoryKey key)
        {
            if (this.IsKeyFound(key))
            {
                return;
            }

            // ToString of an enum default gives its member name, matching what WriteEnum stores.
            var val = key.Default.ToString();
            this.CreateSubKey(key);
            this.WriteRegistry(key, val);
        }

        /// <summary>
        /// レジストリにキーが存在するかを確認する
        /// </summary>
        /// <param name="key">レジストキー情報</param>
        /// <returns>キーが存在する場合True</returns>
        private bool IsKeyFound(RegistoryKey key)
        {
            // Tests for a value, not a key: it returns true only when the named value exists in
            // the root, or in key.Path beneath the root.
            RegistryKey applicationRootKey = null, subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadSubTree);

                if (key.HasPath)
                {
                    // 上記の下層パスを指定する
                    subKey = applicationRootKey.OpenSubKey(key.Path);

                    return subKey.GetValue(key.Name) != null;
                }
                else
                {
                    return applicationRootKey.GetValue(key.Name) != null;
                }
            }
            catch
            {
                // A missing root or sub-key leaves a null handle that throws; the exception lands
                // here and is reported as false.
                return false;
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }

                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// レジストリにキーが存在するかを確認する
        /// </summary>
        /// <param name="registryNode">ノード</param>
        /// <returns>キーが存在する場合True</returns>
        public bool IsNodeFound(string registryNode)
        {
            // Unlike IsKeyFound, registryNode is a path relative to the hive, not to the
            // application root, so callers pass full paths such as WindowStateNodePath.
            RegistryKey applicationRootKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.OpenSubKey(registryNode, RegistryKeyPermissionCheck.ReadSubTree);
                return applicationRootKey != null;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }
            }
        }

        /// <summary>
        /// レジストリにサブキーを作る
        /// </summary>
        /// <param name="key">レジストキー情報</param>
        private void CreateSubKey(RegistoryKey key)
        {
            // Creates the root and, when the key has a path, the sub-path. CreateSubKey opens keys
            // that already exist and creates any missing intermediate levels, so calling it for an
            // existing path leaves the keys unchanged.
            RegistryKey applicationRootKey = null, subKey = null;

            try
            {
                // レジストリハイブ配下のパスを指定する
                applicationRootKey = this.HKey.CreateSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // テーブル情報を作る
                if (key.HasPath)
                {
                    // 上記の下層パスを指定する
                    subKey = applicationRootKey.CreateSubKey(key.Path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
            }
            finally
            {
                if (applicationRootKey != null)
                {
                    applicationRootKey.Close();
                }

                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// レジストリからダブルバッファリングを防止しながら文字列を取得し、
        /// 指定した処理を行った上で再び保存する
        /// </summary>
        /// <param name="workDirectory">操作のワークフォルダ</param>
        /// <param name="action">操作処理の引数はフォルダを含むワークフォルダと取得した文字列、戻り値は保存する文字列とする</param>
        public void SecureReadWriteData(string workDirectory, Func<string, string, string> action)
        {
            // Holds an exception thrown by the caller's action. It is rethrown only after both
            // using blocks have closed their handles.
            Exception exception = null;

            try
            {
                // The transform always works on the DataDataSource value, and ExecuteSecureAction
                // also records workDirectory under DataFolder's value name in the same key.
                var keyItem = RegistoryKey.DataDataSource;
                using (var applicationRootKey = this.HKey.OpenSubKey(this.APPLICATION_ROOT_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // Chooses between root and sub-path the same way ReadRegistryValue does, but
                    // keeps one handle open so that the read and the write-back both go through
                    // it.
                    if (keyItem.HasPath)
                    {
                        using (var subKey = applicationRootKey.OpenSubKey(keyItem.Path, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            exception = this.ExecuteSecureAction(subKey, keyItem, action, workDirectory);
                        }
                    }
                    else
                    {
                        exception = this.ExecuteSecureAction(applicationRootKey, keyItem, action, workDirectory);
                    }
                }
            }
            catch (SecurityRelatedException)
            {
                // Already translated, so it passes through unchanged.
                throw;
            }
            catch (DataServiceException ex)
            {
                // A DataServiceException is unwrapped, and its InnerException is thrown in its
                // place.
                throw ex.InnerException;
            }
            catch (SecurityException ex)
            {
                this.Logger.Error(ex, "レジストリの権限チェックで失敗しました。");
                // Denied registry access, whether from opening with ReadWriteSubTree or from
                // SetValue, is logged and reported as SecurityRelatedException;
                // UnauthorizedAccessException below is handled the same way.
                throw new SecurityRelatedException(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Logger.Error(ex, "レジストリの権限チェックで失敗しました。");
                throw new SecurityRelatedException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "レジストリの書き込み、または、読み込みで失敗しました。");
                // Any other registry failure, such as a missing root leaving a null handle, is
                // logged and wrapped as DataServiceException.
                throw new DataServiceException(ex.Message, ex);
            }

            // Reached only when the registry part succeeded; the action's exception is thrown as
            // it was, without logging or wrapping.
            if (exception != null)
            {
                throw exception;
            }
        }

        /// <summary>
        /// 指定した処理を安全に行う
        /// </summary>
        /// <param name="openedKey">レジストリのキー</param>
        /// <param name="keyItem">キー</param>
        /// <param name="action">処理</param>
        /// <param name="workDirectory">ワークフォルダ</param>
        /// <returns>エラー</returns>
        private Exception ExecuteSecureAction(RegistryKey openedKey, RegistoryKey keyItem, Func<string, string, string> action, string workDirectory)
        {
            // The as cast gives null when the value is missing or is not a string, and the action
            // then receives null.
            var tempStr = openedKey.GetValue(keyItem.Name) as string;
            // The value kind follows the type of the key's Default, so a string default writes
            // REG_SZ; Default must be non-null here.
            var kind = GetRegistryValueKind(keyItem.Default.GetType());

            string result = null;

            try
            {
                // The action receives the work folder and the current string, and returns the
                // string to store.
                result = action.Invoke(workDirectory, tempStr);
            }
            catch (Exception e)
            {
                // Returning the exception instead of throwing skips both writes below, so neither
                // the data source nor the folder value changes when the action fails.
                return e;
            }

            // Strings compare by value, so the data source is rewritten only when the action
            // changed it; returning the same text leaves the stored value untouched.
            if (tempStr != result)
            {
                openedKey.SetValue(keyItem.Name, result, kind);
            }
            // DataFolder's value name is written into the key opened for DataDataSource, so both
            // values must share one location. This write runs after every successful action,
            // whether or not the string changed.
            openedKey.SetValue(RegistoryKey.DataFolder.Name, workDirectory, RegistryValueKind.String);

            return null;
        }
    }

    #region 旧バージョンの不要なレジ連動の処理避け for Seikyu11

    /// <summary>
    /// HKEY_LOCAL_MACHINE配下のレジストリのサービスアダプターです。<br />
    /// EDGE対策として、情報の書き込みはさせない。
    /// HKCUは書き込みができるがHKLMは書き込み不許可
    /// </summary>
    public class RegistoryServiceHKLM : RegistoryService
    {
        /// <summary>
        /// Gets HKLM
        /// </summary>
        protected override RegistryKey HKey
        {
            // Every inherited path now resolves under the local machine hive. The read methods,
            // the Check probes and SecureReadWriteData are not overridden and keep the base
            // behavior against this hive.
            get { return Registry.LocalMachine; }
        }

        /// <summary>
        /// バイナリ型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">バイナリの値</param>
        /// <returns>成功時、True</returns>
        public override bool TryWriteBinary(RegistoryKey key, byte[] val)
        {
            // Throws instead of returning false, so callers that use the TryWrite methods on this
            // class must handle NotSupportedException.
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 論理型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public override bool TryWriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 実値型のレジストリ情報を設定する.
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public override bool TryWriteEnum<T>(RegistoryKey key, T val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 整数型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public override bool TryWriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 文字列型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey </param>
        /// <param name="val">設定する値</param>
        /// <returns>成功時、True</returns>
        public override bool TryWriteString(RegistoryKey key, string val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// バイナリ型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">バイナリの値</param>
        public override void WriteBinary(RegistoryKey key, byte[] val)
        {
            // The Write methods are overridden directly, so these throw without passing through
            // HandleError, and nothing is logged.
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 論理型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public override void WriteBool(RegistoryKey key, bool val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 実値型のレジストリ情報を設定する.
        /// </summary>
        /// <typeparam name="T">列挙型</typeparam>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public override void WriteEnum<T>(RegistoryKey key, T val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 整数型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public override void WriteInt(RegistoryKey key, int val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// 文字列型のレジストリ情報を設定する.
        /// </summary>
        /// <param name="key">設定先のレジストキーを定義した EnumKey</param>
        /// <param name="val">設定する値</param>
        public override void WriteString(RegistoryKey key, string val)
        {
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }

        /// <summary>
        /// レジストリを初期化する
        /// </summary>
        /// <param name="key">レジストリのキー情報</param>
        public override void InitializeRegistry(RegistoryKey key)
        {
            // Initialization writes values, so it is rejected too; the base version would also
            // create the root key.
            throw new NotSupportedException(@"HKEY_LOCAL_MACHINE配下へのレジストリ書き込みはサポートしておりません");
        }
    }
    #endregion

    #region 販売応援/管理用 for Seikyu11

    /// <summary>
    /// レジストリのサービスアダプターです。
    /// </summary>
    public class RegistoryServiceDBS : RegistoryService
    {
        /// <summary>
        /// Gets アプリケーションルートキーパス
        /// </summary>
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            get
            {
                // The root sits one level below the vendor key, named by ProductPathForDBS, with
                // no version segment. Data, Setting, Window\State and every RegistoryKey path move
                // with it because they all derive from this property, while the hive stays the
                // current user's.
                return
                    string.Format(
                        @"Software\Obtato\{0}",
                        ElvevioEnvironment.ProductPathForDBS);
            }
        }
    }
    #endregion

    #region 電卓EXEの下請法対応用ワークフォルダ for ZipDic
    /// <summary>
    /// HKEY_LOCAL_MACHINE配下のレジストリのサービスアダプターです。
    /// </summary>
    public class RegistoryServiceZipDic : RegistoryServiceHKLM
    {
        /// <summary>
        /// アプリケーションルートキーパス
        /// </summary>
        protected override string APPLICATION_ROOT_KEY_PATH
        {
            get
            {
                // The vendor key itself is the root, so RegistoryKey paths resolve directly
                // beneath it. Because this class derives from RegistoryServiceHKLM, it reads the
                // local machine hive and rejects the same writes.
                return @"Software\Obtato";
            }
        }
    }
    #endregion
}

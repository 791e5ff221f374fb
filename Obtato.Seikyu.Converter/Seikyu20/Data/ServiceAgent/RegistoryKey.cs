/*
 * Describes registry values as fixed static instances, each holding a subkey path, a value name
 * and a default whose runtime type decides the kind of value.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
    /// <summary>
    /// レジストリの項目 (アプリケーションのルートキーからのパス、値の名前、既定値)
    /// </summary>
    public class RegistoryKey
    {
        /// <summary>
        /// データ接続先 (事業所データのファイル名)
        /// </summary>
        public static readonly RegistoryKey DataDataSource = new RegistoryKey("Data", "DataSource", string.Empty);

        /// <summary>
        /// 作業フォルダ
        /// </summary>
        public static readonly RegistoryKey DataFolder = new RegistoryKey("Data", "Folder", string.Empty);

        /// <summary>
        /// The window entries default to a boxed int 0 and the Data entries to an empty string;
        /// every instance has a non-empty Path, so HasPath is true for all of them.
        /// </summary>
        public static readonly RegistoryKey WindowGeneralWindowHeight = new RegistoryKey(@"Window\General", "WindowHeight", 0);
        public static readonly RegistoryKey WindowGeneralWindowWidth = new RegistoryKey(@"Window\General", "WindowWidth", 0);
        public static readonly RegistoryKey WindowGeneralWindowPosX = new RegistoryKey(@"Window\General", "WindowPosX", 0);
        public static readonly RegistoryKey WindowGeneralWindowPosY = new RegistoryKey(@"Window\General", "WindowPosY", 0);

        /// <summary>
        /// The constructor is private, so these static fields are the only instances and can be
        /// compared by reference.
        /// </summary>
        private RegistoryKey(string path, string name, object defaultValue)
        {
            Path = path;
            Name = name;
            Default = defaultValue;
        }

        /// <summary>
        /// ルートキーからのサブキーのパス
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 値の名前
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 既定値 (型で値の種類が決まります)
        /// </summary>
        public object Default { get; private set; }

        /// <summary>
        /// サブキーのパスがある場合 true
        /// </summary>
        public bool HasPath
        {
            get { return !string.IsNullOrEmpty(Path); }
        }
    }
}

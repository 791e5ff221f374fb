/*
 * Parses the process's command-line arguments once, when the public constructor runs, into
 * read-only properties. The constructor resolves an IEnvironmentManager from the Unity container
 * and passes its argument array to the parsing overload. If a "-f" argument appears after the
 * first element, the next three arguments are read as form ID, creation date and form number.
 * Otherwise the arguments are scanned for a billing file and a YD file by extension, and for
 * "convert" and "noconvert" flags. The two branches are exclusive, so with "-f" the file and flag
 * properties stay unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Properties;
using System.Text.RegularExpressions;

namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment {
    /// <summary>
    /// アプリケーションのコマンドライン引数を処理します。
    /// </summary>
    public class CommandLineManager {

        /// <summary>
        /// Set only by the parameterless constructor; the two-argument constructor leaves it unset
        /// and parses nothing.
        /// </summary>
        private IEnvironmentManager _envMgr { get; set; }

        #region "Constructor"

        /// <summary>
        /// コマンドラインマネージャオブジェクトを初期化します。
        /// </summary>
        public CommandLineManager() {
            // Must be resolved before parsing, because AnalysisCommandLine reads the argument
            // array through this manager.
            this._envMgr = UnitySingleton.Instance.Container.Resolve<IEnvironmentManager>();
            AnalysisCommandLine();
        }

        /// <summary>
        /// 単体テスト用のコンストラクタです。
        /// </summary>
        /// <param name="dummy1"></param>
        /// <param name="dummy2"></param>
        private CommandLineManager(object dummy1, object dummy2) {
        }

        #endregion

        #region "Property"

        /// <summary>
        /// コマンドライン全体を保持します。
        /// </summary>
        public string CommandLine { get; private set; }

        /// <summary>
        /// 起動された印刷オプション付きのバッチ印刷帳票のIDを保持します。
        /// </summary>
        public Nullable<Guid> FormID { get; private set; }
        /// <summary>
        /// 起動された印刷オプション付きの一括印刷帳票の発行日を保持します。
        /// </summary>
        public Nullable<DateTime> DateCreated { get; private set; }
        /// <summary>
        /// 起動された印刷オプション付きの個別帳票の番号を保持します。
        /// </summary>
        public Nullable<int> FormNo { get; private set; }
        /// <summary>
        /// 請求ファイルの保存先を保持します。
        /// </summary>
        public string SeikyuFileName { get; private set; }
        /// <summary>
        /// ファイルオープンされたYDファイルの保存先を保持します。
        /// </summary>
        public string YDConvertFileName { get; private set; }
        /// <summary>
        /// 起動時にYDファイルの変換を自動的に行うオプションが有効化かどうか。
        /// Convertとなっているが、YD是正画面を開くオプションという意味。
        /// </summary>
        public bool IsConvert {
            get;
            private set;
        }
        /// <summary>
        /// 起動時にYDファイルの是正対応に入らないオプションが有効化されているかどうか。
        /// </summary>
        public bool IsNoConvert {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// アプリケーションのコマンドライン引数を解析します。
        /// </summary>
        private void AnalysisCommandLine() {
            string[] args = this._envMgr.GetCommandLineArgs();
            AnalysisCommandLine(args);
        }

        /// <summary>
        /// アプリケーションのコマンドライン引数を解析します。
        /// 単体テスト用にオーバーロードしてます。
        /// </summary>
        /// <param name="args"></param>
        private void AnalysisCommandLine(string[] args) {
            // Joins every argument except element 0, e.g. ["app.exe", "a.SB22", "convert"] gives
            // "a.SB22 convert"; the array needs at least one element or the count passed to Join
            // becomes negative.
            this.CommandLine = string.Join(" ", args, 1, args.Length - 1);

            List<string> argList = new List<string>(args);

            // Case-sensitive exact match; FindIndex returns -1 when absent, and requiring index >
            // 0 also keeps element 0 from being treated as the option.
            int optionalFormOpenIndex = argList.FindIndex(x => x == "-f");
            if (optionalFormOpenIndex > 0) {
                // The three setters read fixed offsets after "-f" (index+1, +2, +3) and check the
                // list length independently, so a short list sets only the values present and
                // leaves the rest null.
                this.SetFormID(argList, optionalFormOpenIndex);
                this.SetFormDate(argList, optionalFormOpenIndex);
                this.SetFormNo(argList, optionalFormOpenIndex);
            } else {
            // Case-insensitive and anchored at the end, so "bill.sb22" matches but "bill.SB22.bak"
            // does not.
            Regex reg = new Regex(SeikyuFileNamePattern, RegexOptions.IgnoreCase);
            int index = argList.FindIndex(x => reg.IsMatch(x));

            // Only the first match after element 0 is kept; later matching arguments are ignored.
            if (index > 0) {
                this.SeikyuFileName = argList[index];
            }

            // This extension list shares no entry with the billing pattern, so one argument fills
            // at most one of the two file properties.
            Regex ydRegex = new Regex(YDConvertFileNamePattern, RegexOptions.IgnoreCase);

            index = argList.FindIndex(x => ydRegex.IsMatch(x));

            if (index > 0) {
                this.YDConvertFileName = argList[index];
            }

            // Whole-argument, case-insensitive comparison that includes element 0; both flags can
            // end up true, and nothing here gives one precedence.
            if (args.Where(x => x.ToLower() == "convert").Any()) {
                this.IsConvert = true;
            }

            if (args.Where(x => x.ToLower() == "noconvert").Any()) {
                this.IsNoConvert = true;
            }
            }
        }

        /// <summary>
        /// A missing argument or the null marker from resources gives null, and text the Guid
        /// constructor rejects is caught and also gives null.
        /// </summary>
        private void SetFormID(List<string> argList, int index) {
            // arg[index]を以前に呼んで引数の存在を確認しているので、nullチェックは不要
            if ((argList.Count <= index + 1) || (argList[index + 1] == Resources.JumpList_NullArgIdentifier)) {
                this.FormID = null;
            } else {
                try {
                    this.FormID = new Guid(argList[index + 1]);
                } catch {
                    this.FormID = null;
                }
            }
        }

        private void SetFormDate(List<string> argList, int index) {
            // Reads the second argument after "-f"; missing or null-marker values give null.
            if ((argList.Count <= index + 2) || (argList[index + 2] == Resources.JumpList_NullArgIdentifier)) {
                this.DateCreated = null;
                return;
            }
            DateTime dateTime;
            // Parsing with a fixed en-US culture keeps the day and month order the same whatever
            // the machine's culture.
            var culture = new System.Globalization.CultureInfo("en-US");
            if (DateTime.TryParse(argList[index + 2], culture, System.Globalization.DateTimeStyles.None, out dateTime)) {
                this.DateCreated = dateTime;
            } else {
                this.DateCreated = null;
            }
        }

        /// <summary>
        /// Reads the third argument after "-f"; a missing value, the null marker, non-numeric text
        /// or a number outside the int range all give null.
        /// </summary>
        private void SetFormNo(List<string> argList, int index) {
            // arg[index]を以前に呼んで引数の存在を確認しているので、nullチェックは不要
            if ((argList.Count <= index + 3) || (argList[index + 3] == Resources.JumpList_NullArgIdentifier)) {
                this.FormNo = null;
            } else {
                int FormualNo;
                if (int.TryParse(argList[index + 3], out FormualNo)) {
                    this.FormNo = FormualNo;
                } else {
                    this.FormNo = null;
                }
            }

        }

        /// <summary>
        /// 請求書ファイルの拡張子のRegex
        /// </summary>
        private static readonly string SeikyuFileNamePattern = @"\.(SD22|SB22|SB21|SB20|SB19|SB18|SB17|SB16|SB15)$";

        /// <summary>
        /// 変換するYDファイルの拡張子のRegex
        /// </summary>
        private static readonly string YDConvertFileNamePattern = @"\.(SD21|SD20|SD19|SD18|SD17|SD16|SD15)$";

    }
}

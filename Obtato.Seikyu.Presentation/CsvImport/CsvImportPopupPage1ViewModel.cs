/*
 * Drives the first page of a CSV import wizard: the user picks a file, and on Next the file is
 * checked, parsed and turned into tables that the parent wizard view model keeps for later pages.
 * ShowReferDlg opens a file dialog in the folder remembered in the registry, stores the chosen
 * path both here and on the parent, and writes that folder back to the registry. OnNextPage calls
 * ReadCsvFile, which takes the path back from the parent, rejects empty or non-Shift-JIS files
 * through IsTextFile, and parses the file with TextFieldParser in two steps: CreatDataViewColumn
 * handles the first line and CreateDataViewRow the rest. Both steps fill one private
 * CreateDataTable holder, and only when both succeed are its tables and five-row preview views
 * handed to the parent and the parent's Next command run. Parent is cast to
 * CsvImportPopupViewModel throughout, so this page only works under that parent.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Slf;
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using DialogResult = System.Windows.Forms.DialogResult;
using IDialogService = Obtato.Seikyu.Presentation.Dialog.IDialogService;
using Cursor = System.Windows.Forms.Cursor;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CSVデータ読込用Popup1ページ目のViewModelロジック
    /// </summary>
    public class CsvImportPopupPage1ViewModel : ChildViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// キャンセルボタンのコマンド
        /// </summary>
        public SimpleCommand<object, object> CancelButtonCommand { get; private set; }

        /// <summary>
        /// 次ページへボタンのコマンド
        /// </summary>
        public SimpleCommand<object, object> NextPageCommand { get; private set; }

        /// <summary>
        /// ファイル参照ダイアログを表示するためのコマンド
        /// </summary>
        public SimpleCommand<object, object> ShowReferDialogCommand { get; private set; }

        /// <summary>
        /// ヘルプ表示ボタンコマンド
        /// </summary>
        public SimpleCommand<object, object> ShowHelpCommand { get; private set; }

        #endregion

        #region フィールド

        /// <summary>
        /// Written to the log when a line cannot be parsed in either building method; the dialog
        /// shown to the user gets its own shorter text.
        /// </summary>
        private const string CSV_PARSE_ERROR = "ファイルの読み込みができませんでした。指定されたファイルのCSV形式が解釈できません。";

        /// <summary>
        /// Built once per instance in the constructor and reused by every FilePath change
        /// notification.
        /// </summary>
        private PropertyChangedEventArgs _filePathArgs;

        /// <summary>
        /// Backing value for IsNextFocused; it only matters as a trigger for the focus binding, not
        /// as lasting state.
        /// </summary>
        private bool _isNextFocused;
        /// <summary>
        /// Static, so all instances share the same event args for IsNextFocused.
        /// </summary>
        private static PropertyChangedEventArgs _isNextFocusedChangeArgs =
            ObservableHelper.CreateArgs<CsvImportPopupPage1ViewModel>(x => x.IsNextFocused);

        /// <summary>
        /// Holds the chosen path; ReadCsvFile overwrites it with the parent's copy before any
        /// reading.
        /// </summary>
        private string _filePath;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvImportPopupPage1ViewModel()
        {
            // The args must exist before anything can set FilePath, because the setter passes them
            // to NotifyPropertyChanged.
            _filePathArgs = ObservableHelper.CreateArgs<CsvImportPopupPage1ViewModel>(x => x.FilePath);
            // コマンドの初期化
            InitializeCommandfunction();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Raises a change only when the value really changes, which is why ShowReferDlg sets it to
        /// true and then back to false.
        /// </summary>
        public bool IsNextFocused
        {
            // Plain read of the backing field.
            get { return _isNextFocused; }
            set
            {
                // Setting the same value again raises nothing.
                if (_isNextFocused != value)
                {
                    // The field is stored before the notification so listeners read the new value.
                    _isNextFocused = value;
                    // Uses the shared static args.
                    NotifyPropertyChanged(_isNextFocusedChangeArgs);
                }
            }
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath
        {
            // Returns whatever was last set, from the dialog or from the parent's copy.
            get
            {
                // May be null until a file is chosen; OnNextPage checks for that.
                return _filePath;
            }

            // Unlike IsNextFocused, this setter notifies on every assignment, even when the value
            // is the same.
            set
            {
                // No check is made here; an empty or missing path is caught later by OnNextPage or
                // IsTextFile.
                _filePath = value;
                // Keeps the bound path text box in step with the field.
                NotifyPropertyChanged(_filePathArgs);
            }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// ファイル参照ダイアログを表示
        /// </summary>
        /// <param name="o">引数</param>
        private void ShowReferDlg(object o)
        {
            // 依存関係を注入する
            var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // CsvファイルをStateExchangeフォルダから開く
            var title = "ファイルを開く";
            // Extension the dialog service receives with the title and filter.
            var defaultExt = ".csv";
            // Filter pairs of display text and pattern split by "|": CSV, text, and all files.
            var filter = "CSVファイル (*.csv)|*.csv|テキストファイル(*.txt)|*.txt|すべて|*.*";
            // The name picked last time is passed in so the dialog can show it again; FileName
            // only changes after a successful registry write.
            string filename = FileName;
            // The last folder saved to the registry is the start folder; if it no longer exists,
            // the user's documents folder is used instead.
            string path = ReadFilePathRegistry();
            // Also false for a null or empty path, so any unusable registry value ends in the
            // documents folder.
            if (!Directory.Exists(path))
            {
                // Personal is the user's documents folder.
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // ダイアログからファイルパスを取得し、ファイルパスを表示する。
            var result = dialogService.ShowReferDialog(filename, title, defaultExt, filter, ref path);
            // On entry path is the start folder; after OK it holds the full path of the chosen
            // file, which is then split into folder and name below.
            if (DialogResult.OK == result)
            {
                // The chosen path is copied to the wizard parent as well, because ReadCsvFile
                // reads it back from there.
                FilePath = path;
                ((CsvImportPopupViewModel)Parent).FilePath = path;
                // Only the registry write and the FileName update are guarded; the path has
                // already been set on both view models.
                try
                {
                    // The registry service is resolved from the container each time rather than
                    // kept in a field.
                    var regist = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
                    // Only the folder is stored, so the next dialog opens in the same place; a
                    // registry failure is logged and does not undo the selection.
                    regist.WriteString(RegistoryKey.StateExchangePath, Path.GetDirectoryName(path));
                    // Runs only if WriteString returned, so after a failed write the previous name
                    // stays for the next dialog.
                    FileName = Path.GetFileName(path);
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the user sees nothing.
                    UnitySingleton.Instance.Container.Resolve<ILogger>().Error("レジストリーが書き込めませんでした。", ex.Message);
                }
            }

            //CSV取得ボタンにフォーカスを当てるために、IsNextFocusedを変更する				
            IsNextFocused = true;
            // Toggling true then false raises two change notifications, so the focus binding fires
            // every time even though the value ends unchanged.
            IsNextFocused = false;
        }

        //CSV読込
        private bool ReadCsvFile()
        {
            //ロガーログ
            Logger = UnitySingleton.Instance.Container.Resolve<ILogger>();
            // Logger is set just above because the parse helpers called below log through the same
            // property.
            Logger.Info("CSV読み取り");

            // ファイルパスをCsvImportPopupViewModelからコピー
            FilePath = ((CsvImportPopupViewModel)Parent).FilePath;

            // 空のファイルやShift_JISでないファイルは取込不可能。
            if (!IsTextFile(FilePath))
            {
                // IsTextFile has already shown the user why the file was refused.
                return false;
            }

            // The try exists so the finally below can restore the cursor; errors are handled
            // inside the helpers, which return false.
            try
            {
                // カーソル形状を変更するために、ｻﾝﾌﾟﾙ通り記述した
                // WPFにはCursorクラスが存在せず、
                // 標準的にはCursor.Currrent.Changeを使用するが、Changeメソッドも存在しなかった。
                // よって暫定対応としている
                Cursor.Current = Cursors.WaitCursor;

                // CSVファイルを読込む
                using (var parser = new TextFieldParser(FilePath, Encoding.GetEncoding("shift_jis")))
                {
                    // Holds the five tables built from one file; ColumnLength tracks the widest
                    // row seen so far.
                    CreateDataTable cdt = new CreateDataTable();

                    //読み込む形式 Delimited：特定の文字で区切られている（カンマ）
                    parser.TextFieldType = FieldType.Delimited;
                    //区切り文字列を設定
                    parser.SetDelimiters(",");
                    //フィールドが"で囲まれているか。
                    parser.HasFieldsEnclosedInQuotes = true;
                    //カンマ前後の空白を除去する。
                    parser.TrimWhiteSpace = true;

                    // 見出しありのデータの格納先を生成
                    cdt.MidasiAriDataTable = new DataTable();
                    // 見出しなしのデータの格納先を生成
                    cdt.MidasiNasiDataTable = new DataTable();

                    // 商品マスタ追加ページのデータ格納先を生成
                    cdt.DefaultProductDataTable = new DataTable();
                    // 得意先マスタ追加ページのデータ格納先を生成
                    cdt.DefaultCustomerDataTable = new DataTable();
                    // 商品情報更新ページのデータ格納先を生成
                    cdt.ProductUnitDataTable = new DataTable();

                    // 列数をゼロ初期化する
                    cdt.ColumnLength = 0;

                    // CSVファイルの確認とカラム作成
                    if (!CreatDataViewColumn(parser, cdt))
                    {
                        // The helper has already shown a dialog; nothing has been handed to the
                        // parent yet, so the parent keeps the tables from any earlier read.
                        return false;
                    }

                    // データ部の作成
                    if (!CreateDataViewRow(parser, cdt))
                    {
                        // Same as above: a bad line after the first also leaves the parent
                        // untouched.
                        return false;
                    }

                    // ﾀﾞｲｱﾛｸﾞに見出しなしﾃﾞｰﾀを格納
                    ((CsvImportPopupViewModel)Parent).MidasiNasiDataTable
                        = cdt.MidasiNasiDataTable;

                    // ﾀﾞｲｱﾛｸﾞに見出しありﾃﾞｰﾀを格納
                    ((CsvImportPopupViewModel)Parent).MidasiAriDataTable
                        = cdt.MidasiAriDataTable;

                    // 商品マスタ追加ページのデータを格納
                    ((CsvImportPopupViewModel)Parent).DefaultProductDataTable
                        = cdt.DefaultProductDataTable;

                    // 得意先マスタ追加ページのデータを格納
                    ((CsvImportPopupViewModel)Parent).DefaultCustomerDataTable
                        = cdt.DefaultCustomerDataTable;

                    // DataView見出しありプレビュー用を生成
                    DataView dtvMidasiAri = MakePreviewDataView(cdt.MidasiAriDataTable);

                    // DataView見出しなしプレビュー用を生成
                    DataView dtvMidasiNasi = MakePreviewDataView(cdt.MidasiNasiDataTable);

                    // 商品マスタプレビュー用を生成
                    DataView dtvProduct = MakePreviewDataView(cdt.DefaultProductDataTable);

                    // 得意先マスタプレビュー用を生成
                    DataView dtvCustomer = MakePreviewDataView(cdt.DefaultCustomerDataTable);

                    // 商品情報更新プレビュー用を生成
                    DataView dtvProductUnit = MakePreviewDataView(cdt.ProductUnitDataTable);

                    ((CsvImportPopupViewModel)Parent).MidasiAriDv = dtvMidasiAri;
                    ((CsvImportPopupViewModel)Parent).MidasiNasiDv = dtvMidasiNasi;
                    ((CsvImportPopupViewModel)Parent).DefaultProductDv = dtvProduct;
                    ((CsvImportPopupViewModel)Parent).DefaultCustomerDv = dtvCustomer;
                    ((CsvImportPopupViewModel)Parent).ProductUnitDv = dtvProductUnit;
                }
            }
            finally
            {
                // The cursor is reset even when reading fails or returns early.
                Cursor.Current = Cursors.Default;
            }

            // True means every line parsed and the parent now holds fresh tables and previews.
            return true;
        }
        /// <summary>
        /// CSVファイルの確認とカラム作成
        /// </summary>
        private bool CreatDataViewColumn(TextFieldParser parser, CreateDataTable cdt)
        {
            // sLine holds the fields of the first line as ReadFields returns them.
            string[] sLine;
            // str is the field after control characters are removed.
            string str;
            // count indexes the header columns being created.
            int count;
            // Row for the first line in the header-less table, where it is data rather than
            // captions.
            DataRow drMidasiNasi;
            // Row in the product table filled from the first line by position.
            DataRow drProduct;
            // Row in the customer table filled the same way.
            DataRow drCustomer;
            // Row in the product-update table filled the same way.
            DataRow drProductUnit;
            // j indexes the first line's fields while they are copied into rows.
            int j;

            // When the parser has nothing to read, no columns are made and the method still
            // returns true.
            if (!parser.EndOfData)
            {
                // Covers ReadFields and table building; TextFieldParser throws
                // MalformedLineException on a line it cannot parse.
                try
                {
                    // csv読込
                    sLine = parser.ReadFields();

                    // The first line's field count becomes the starting column count; wider later
                    // rows add columns, narrower ones leave the extra cells empty.
                    cdt.ColumnLength = sLine.Length;

                    // One column per field of the first line in both generic tables.
                    for (count = 0; count < cdt.ColumnLength; count++)
                    {
                        // The cleaned text becomes the caption in the headed table and is not used
                        // as a column name.
                        str = TrimControlStr(sLine[count]);

                        // The header text lives only in Caption, so the table names the column
                        // itself and repeated header texts cannot clash.
                        cdt.MidasiAriDataTable.Columns.Add(
                            new DataColumn { Caption = str });		// 見出しありテーブルにヘッダー部データを格納

                        // Columns are named from 1, e.g. 列1, 列2, 列3 for a three-field line.
                        cdt.MidasiNasiDataTable.Columns.Add(
                            new DataColumn("列" + (count + 1).ToString()));	// 見出しなしテーブルに「列+(連番）」の名前で格納
                    }

                    // 商品マスタ追加ページの列をCsvファイルの列から選択できるように設定
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("商品ID"));
                    // The product table has 9 fixed columns, matched to CSV fields by position
                    // only, so CSV field order decides what lands in each column.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("商品コード"));
                    // Position 3 of the CSV goes here.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("商品名"));
                    // Position 4.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("商品名カナ"));
                    // Position 5.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("単位"));
                    // Position 6.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("税抜単価"));
                    // Position 7.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("税込単価"));
                    // Position 8.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("課税区分"));
                    // Position 9; any CSV field past this one is not kept in this table.
                    cdt.DefaultProductDataTable.Columns.Add(
                        new DataColumn("メモ"));

                    // 得意先マスタ追加ページの列をCsvファイルの列から選択できるように設定
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("得意先ID"));
                    // The customer table has 14 fixed columns, also filled by position.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("得意先コード"));
                    // Position 3.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("得意先名"));
                    // Position 4.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("得意先名カナ"));
                    // Position 5.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("郵便番号"));
                    // Position 6.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("住所1"));
                    // Position 7.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("住所2"));
                    // Position 8.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("TEL"));
                    // Position 9.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("FAX"));
                    // Position 10.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("部署"));
                    // Position 11.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("役職"));
                    // Position 12.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("担当者"));
                    // Position 13.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("敬称"));
                    // Position 14; later fields are not kept here.
                    cdt.DefaultCustomerDataTable.Columns.Add(
                        new DataColumn("メモ"));

                    // 商品情報更新ページの列をCsvファイルの列から選択できるように設定
                    cdt.ProductUnitDataTable.Columns.Add(
                        new DataColumn("商品ID"));
                    // The product-update table has 5 fixed columns, so only the first 5 CSV fields
                    // reach it.
                    cdt.ProductUnitDataTable.Columns.Add(
                        new DataColumn("商品コード"));
                    // Position 3.
                    cdt.ProductUnitDataTable.Columns.Add(
                        new DataColumn("商品名"));
                    // Position 4.
                    cdt.ProductUnitDataTable.Columns.Add(
                        new DataColumn("税抜単価"));
                    // Position 5.
                    cdt.ProductUnitDataTable.Columns.Add(
                        new DataColumn("税込単価"));

                    // 見出しなしテーブルのヘッダー部
                    drMidasiNasi = cdt.MidasiNasiDataTable.NewRow();

                    // 商品マスタ追加ページのデータ部作成
                    drProduct = cdt.DefaultProductDataTable.NewRow();

                    // 得意先マスタ追加ページのデータ部作成
                    drCustomer = cdt.DefaultCustomerDataTable.NewRow();

                    // 商品情報更新ページのデータ部作成
                    drProductUnit = cdt.ProductUnitDataTable.NewRow();

                    // CSV fields are copied by position into the fixed tables; fields beyond their
                    // column count are dropped, e.g. a 12-field line fills all 9 product columns
                    // and ignores 3 fields.
                    for (j = 0; j < cdt.ColumnLength; j++)
                    {
                        // sLine is indexed up to ColumnLength, which was taken from this same
                        // line, so every index is valid.
                        str = TrimControlStr(sLine[j]);
                        // str already has no control characters, so trimming it again leaves it
                        // the same.
                        drMidasiNasi[j] = TrimControlStr(str);

                        // 商品の列
                        if (j < cdt.DefaultProductDataTable.Columns.Count)
                        {
                            // Only copied while j is below 9, the product column count.
                            drProduct[j] = TrimControlStr(str);
                        }

                        // 得意先の列
                        if (j < cdt.DefaultCustomerDataTable.Columns.Count)
                        {
                            // Only copied while j is below 14.
                            drCustomer[j] = TrimControlStr(str);
                        }

                        // 商品情報更新の列
                        if (j < cdt.ProductUnitDataTable.Columns.Count)
                        {
                            // Only copied while j is below 5.
                            drProductUnit[j] = TrimControlStr(str);
                        }
                    }

                    // 見出しなしテーブルのヘッダー部格納
                    cdt.MidasiNasiDataTable.Rows.Add(drMidasiNasi);

                    // 商品マスタ追加ページのデータ受け渡し用データ
                    cdt.DefaultProductDataTable.Rows.Add(drProduct);

                    // 得意先マスタ追加ページのデータ受け渡し用データ
                    cdt.DefaultCustomerDataTable.Rows.Add(drCustomer);

                    // 商品情報更新ページのデータ受け渡し用データ
                    cdt.ProductUnitDataTable.Rows.Add(drProductUnit);
                }
                catch (Exception ex)
                // 拡張子を書き換えた（口座振替のようなテキストファイルを.csv）で開くと発生
                {
                    // The headed table gets no row for the first line, while every other table
                    // holds it as its first row.
                    IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    // The dialog tells the user the CSV format could not be understood.
                    dialogService.ShowG902("ファイル", "指定されたファイルのCSV形式が解釈できません。");
                    // The exception and the longer constant text go to the log.
                    Logger.Error(ex, CSV_PARSE_ERROR);
                    // Any tables already built are dropped with the holder, because ReadCsvFile
                    // returns before handing them on.
                    return false;
                }
            }
            // Reached both after a successful first line and when there was nothing to read.
            return true;
        }

        /// <summary>
        /// CSVファイルの読み込みデータ格納
        /// </summary>
        private bool CreateDataViewRow(TextFieldParser parser, CreateDataTable cdt)
        {
            // Fields of the current line.
            string[] sLine;
            // Current field after cleaning.
            string str;
            // Row for the headed table, which holds only data lines.
            DataRow drMidasiAri;
            // Row for the header-less table.
            DataRow drMidasiNasi;
            // Row for the product table.
            DataRow drProduct;
            // Row for the customer table.
            DataRow drCustomer;
            // Row for the product-update table.
            DataRow drProductUnit;

            // Lines are read until the end of the file; a single bad line stops the whole read and
            // the method returns false.
            while (!parser.EndOfData)
            {
                // The try is inside the loop, but its catch returns, so reading never goes on
                // after a failure.
                try
                {
                    // csv読込
                    sLine = parser.ReadFields();

                    // A wider row grows both generic tables so the row fits; e.g. 5 columns then a
                    // 7-field row adds columns 列6 and 列7 and sets ColumnLength to 7.
                    if (cdt.ColumnLength < sLine.Length)
                    {
                        // Number of columns to add, e.g. 7 fields against 5 columns gives 2.
                        var lengthDiff = sLine.Length - cdt.ColumnLength;
                        // Adds one column to each generic table per missing field.
                        for (var count = 0; count < lengthDiff; count++)
                        {
                            str = TrimControlStr(sLine[count]);

                            // Columns added for a wider row have no header text, because the first
                            // line never had a field for them.
                            cdt.MidasiAriDataTable.Columns.Add(new DataColumn { Caption = "" });
                            // 見出しありテーブルにヘッダー部データを格納

                            cdt.MidasiNasiDataTable.Columns.Add(new DataColumn("列" + (cdt.ColumnLength + count + 1).ToString())); // 見出しなしテーブルに「列+(連番）」の名前で格納                            
                        }

                        // ColumnLength only grows, so a later narrower row never removes columns.
                        cdt.ColumnLength = sLine.Length;
                    }

                    // 見出しありテーブルのデータ部
                    drMidasiAri = cdt.MidasiAriDataTable.NewRow();

                    // 見出しなしテーブルのデータ部
                    drMidasiNasi = cdt.MidasiNasiDataTable.NewRow();

                    // 商品マスタ追加ページのデータ部作成
                    drProduct = cdt.DefaultProductDataTable.NewRow();

                    // 得意先マスタ追加ページのデータ部作成
                    drCustomer = cdt.DefaultCustomerDataTable.NewRow();

                    // 商品情報更新ページのデータ部作成
                    drProductUnit = cdt.ProductUnitDataTable.NewRow();

                    // Loops over this row's own length, which after the widening above never
                    // exceeds the generic tables' column count.
                    for (var j = 0; j < sLine.Length; j++)
                    {
                        // Each field is cleaned once and the same text goes to every table.
                        str = TrimControlStr(sLine[j]);

                        // A row with fewer fields than ColumnLength leaves its last cells as
                        // DBNull.
                        drMidasiAri[j] = str;
                        drMidasiNasi[j] = str;

                        // Fixed tables take only the positions they have columns for.
                        if (j < cdt.DefaultProductDataTable.Columns.Count)
                        {
                            drProduct[j] = str;
                        }

                        // Same bound check for the 14 customer columns.
                        if (j < cdt.DefaultCustomerDataTable.Columns.Count)
                        {
                            drCustomer[j] = str;
                        }

                        // Same bound check for the 5 product-update columns.
                        if (j < cdt.ProductUnitDataTable.Columns.Count)
                        {
                            drProductUnit[j] = str;
                        }
                    }

                    // Data lines go into both generic tables, so the header-less table ends with
                    // one more row than the headed one.
                    cdt.MidasiAriDataTable.Rows.Add(drMidasiAri); // 見出しありテーブルにデータ部格納
                    cdt.MidasiNasiDataTable.Rows.Add(drMidasiNasi); // 見出しなしテーブルにデータ部格納

                    // 商品マスタ追加ページのデータ受け渡し用データ
                    cdt.DefaultProductDataTable.Rows.Add(drProduct);

                    // 得意先マスタ追加ページのデータ受け渡し用データ
                    cdt.DefaultCustomerDataTable.Rows.Add(drCustomer);

                    // 商品情報更新ページのデータ受け渡し用データ
                    cdt.ProductUnitDataTable.Rows.Add(drProductUnit);
                }
                catch (Exception ex)
                // 拡張子を書き換えた（口座振替のようなテキストファイルを.csv）で開くと発生
                {
                    // Same handling as for a bad first line: dialog, log, and stop.
                    IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    dialogService.ShowG902("ファイル", "指定されたファイルのCSV形式が解釈できません。");
                    Logger.Error(ex, CSV_PARSE_ERROR);
                    // All lines read so far are dropped with the holder.
                    return false;
                }
            }

            // Reached once every line has parsed.
            return true;
        }

        /// <summary>
        /// CSVファイルの文字から制御文字を除く
        /// </summary>
        private string TrimControlStr(string csvString)
        {
            // Tabs become single spaces and all other control characters are removed, e.g.
            // "A\tB\r" becomes "A B".
            char[] chr = csvString.ToCharArray();
            // The result is built one character at a time.
            string trimStr = string.Empty;
            // An empty field gives an empty result.
            for (int i = 0; i < chr.Length; i++)
            {
                // Only the tab is kept, as a space.
                if ("\t" == Convert.ToString(chr[i]))
                {
                    trimStr += " ";
                }
                else if (!char.IsControl(chr[i]))
                {
                    // char.IsControl covers both the C0 and C1 control ranges, so carriage
                    // returns, line feeds and other control characters are dropped.
                    trimStr = trimStr + chr[i];
                }
            }

            // Visible characters keep their order, and spaces are not trimmed here.
            return trimStr;
        }

        //ファイルのタイプを確認	
        bool IsTextFile(string file)
        {
            // Logger is set here as well because IsTextFile runs before ReadCsvFile's parsing
            // steps.
            Logger = UnitySingleton.Instance.Container.Resolve<ILogger>();

            // ファイルのタイプを確認する
            try
            {
                // The whole file is read into memory so the Shift-JIS check can scan every byte.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // The size decides both the empty-file check and the buffer length.
                    long length = fs.Length;

                    // Only a zero-byte file is refused here; a file of blank lines passes and
                    // parses to no rows.
                    if (0 >= length) // ファイルサイズのチェック。ファイルが空であれば処理を終了する
                    {
                        Logger.Error("指定されたファイルが空です。");
                        // The dialog is resolved only when a message has to be shown.
                        IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        // Shown with a stop icon and only an OK button.
                        dialogService.Show(Resources.Message011_M004, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    // The buffer is as large as the whole file.
                    byte[] buffer = new byte[length];
                    // A single Read call is relied on to fill the buffer.
                    fs.Read(buffer, 0, buffer.Length);

                    // CharCodeHelper decides the encoding from the bytes; the same file is then
                    // parsed as Shift_JIS, so this check comes first.
                    if (!CharCodeHelper.IsShiftJIS(buffer))
                    {
                        // The log records a wrong file type; the user gets the resource message.
                        Logger.Error("ファイル形式が異なります。");
                        IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                        // Same dialog style as for the empty file.
                        dialogService.Show(Resources.Message011_M003, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }

                // The stream is closed by the using block before the parser opens the file again.
                return true;
            }
            catch (Exception ex)
            {
                // Covers failures to open or read the file, such as a missing or locked file.
                IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                // Only the dialog's subject is passed here, unlike the parse-error dialogs.
                dialogService.ShowG902("CSVファイル");
                // Only the exception message is logged.
                Logger.Error("ファイルが読み込めませんでした。", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// DataView作成メソッド(プレビュー用)
        /// </summary>
        private DataView MakePreviewDataView(DataTable dt)
        {
            // Row count of the source table before any change.
            int intRowCount = dt.Rows.Count;

            // This new table is replaced at once by the copy below.
            System.Data.DataTable dtTableForBinding = new System.Data.DataTable();
            // The preview works on a copy, so padding and trimming never touch the tables handed
            // to the parent.
            dtTableForBinding = dt.Copy();

            // The preview always has exactly five rows: e.g. 2 rows get 3 blank rows added, and 8
            // rows lose the last 3.
            if (intRowCount <= 5)
            {
                // Adds 5 minus the count blank rows, e.g. 0 rows gives 5 blank rows and exactly 5
                // adds none.
                for (int i = 5 - intRowCount; i > 0; i--)
                {
                    // Blank rows hold DBNull in every column.
                    dtTableForBinding.Rows.Add(dtTableForBinding.NewRow());
                }
            }
            else
            {
                // Entered only with more than 5 rows, so at least one row is removed, e.g. 6 rows
                // removes index 5 and stops.
                do
                {
                    // Rows are removed from the end, so the first five rows stay in the preview.
                    intRowCount--;
                    // After the decrement the count equals the index of the last row.
                    dtTableForBinding.Rows.RemoveAt(intRowCount);
                } while (intRowCount > 5);
            }

            // 戻り値の型はDataView
            return dtTableForBinding.DefaultView;
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender"></param>
        private void OnCancel(object sender)
        {
            ((CsvImportPopupViewModel)Parent).CloseWindowCommand.Execute(sender);

        }

        /// <summary>
        /// 次ページへボタンが押されたときのイベント
        /// </summary>
        /// <param name="sender"></param>
        private void OnNextPage(object sender)
        {
            // With no file chosen, the wizard stays on this page without a message.
            if (string.IsNullOrEmpty(FilePath))
            {
                // A whitespace-only path is not caught here and is left to IsTextFile.
                return;
            }

            // A failed read leaves the wizard on this page; the reason has already been shown to
            // the user.
            if (!ReadCsvFile())
            {
                // The parent's Next command runs only after its tables and views were replaced.
                return;
            }

            ((CsvImportPopupViewModel)Parent).NextButtonCommand.Execute(sender);
        }

        /// <summary>
		/// ファイルパスをレジストリから読み込む
		/// </summary>
		private string ReadFilePathRegistry()
        {
            // Any registry failure falls back to the default folder instead of stopping the
            // dialog.
            try
            {
                // Resolved on each call, like in ShowReferDlg.
                var regist = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
                // The same key ShowReferDlg writes after a successful pick.
                var path = regist.ReadString(RegistoryKey.StateExchangePath);
                // Null and empty are handled the same way.
                if (string.IsNullOrEmpty(path))
                {
                    // An empty registry value, like a read failure below, falls back to the key's
                    // default folder.
                    path = RegistoryKey.StateExchangePath.Default;
                }
                // The path is not checked here; ShowReferDlg checks that it exists.
                return path;
            }
            catch (Exception ex)
            {
                // Logs the exception together with its message after the resource text.
                Logger.Error(ex, Resources.Log_RegReadError + "{0}", ex.Message);
                // Same fallback as an empty value.
                return RegistoryKey.StateExchangePath.Default;
            }
        }

        /// <summary>
        /// コマンドの初期化
        /// </summary>
        private void InitializeCommandfunction()
        {
            // ファイル参照コマンドの初期化
            this.ShowReferDialogCommand
                = new SimpleCommand<object, object>(ShowReferDlg);

            // キャンセルボタンコマンドのバインド
            this.CancelButtonCommand
                = new SimpleCommand<object, object>(OnCancel);

            // 次ページへコマンドの初期化
            this.NextPageCommand
                = new SimpleCommand<object, object>(OnNextPage);

            // ヘルプコマンドの初期化
            this.ShowHelpCommand
                = new SimpleCommand<object, object>(x => UnitySingleton.Instance.Container.Resolve<IHelpService>()
                    .ShowHelp(Obtato.Seikyu.PresentationCore.Dialog.HelpTopic.PARTNER_INFORMATION_ADDONCSV));
        }

        /// <summary>
        /// DataView作成に利用する
        /// </summary>
        private class CreateDataTable
        {
            /// <summary>
            /// 列の数
            /// </summary>
            public int ColumnLength { get; set; }

            /// <summary>
            /// 見出しありDataTable
            /// </summary>
            public DataTable MidasiAriDataTable { get; set; }

            /// <summary>
            /// 見出しなしDataTable
            /// </summary>
            public DataTable MidasiNasiDataTable { get; set; }

            /// <summary>
            /// 商品マスタ追加DataTable
            /// </summary>
            public DataTable DefaultProductDataTable { get; set; }

            /// <summary>
            /// 得意先マスタ追加DataTable
            /// </summary>
            public DataTable DefaultCustomerDataTable { get; set; }

            /// <summary>
            /// 商品情報更新DataTable
            /// </summary>
            public DataTable ProductUnitDataTable { get; set; }
        }

        #endregion
    }
}

/*
 * Drives the final mapping step of a CSV import of customers or products: one selection per column
 * of the shown data view, with columns mapped to the same field flagged. On completion it
 * validates rows on a background delegate behind a waiting dialog. It turns the selections, or a
 * fixed column layout, into a column-to-field index and checks each cell for length, character
 * set, numeric form and clashes with existing database values. All checks write into one shared
 * error dictionary; each row takes a snapshot of it, error-free rows are collected for import, and
 * both lists go back to the parent popup view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using log4net;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CSVインポート3ページ目のViewModelクラスです。
    /// </summary>
    public class CsvImportPopupPage3ViewModel : ChildViewModelBase
    {
        // 文字列50文字のリミット
        private static readonly int LimitStringFifty = 50;
        // 文字列100文字のリミット
        private static readonly int LimitStringOneHundred = 100;

        #region PropertyChangedEventArgs

        /// <summary>
        /// combos引数、プロパティ通知
        /// </summary>
        private static PropertyChangedEventArgs _combosArg = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.combos);

        /// <summary>
        /// dv引数、プロパティ通知
        /// </summary>
        private static PropertyChangedEventArgs _dvArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.dv);

        /// <summary>
        /// IsMidasiChecked引数、プロパティ通知
        /// </summary>
        private static PropertyChangedEventArgs _isMidasiCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.IsMidasiChecked);

        /// <summary>
        /// IsCodeChecked引数、プロパティ通知
        /// </summary>
        private static PropertyChangedEventArgs _isCodeCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.IsCodeChecked);

        /// <summary>
        /// IsNameChecked引数、プロパティ通知
        /// </summary>
        private static PropertyChangedEventArgs _isNameCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.IsNameChecked);

        /// <summary>
        /// 戻るボタンのコンボボックスが重複した時のポップアップフラグ
        /// </summary>
        private static PropertyChangedEventArgs _isComboDuplicatePopupArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.IsComboDuplicatePopup);

        /// <summary>
        /// Cached change-notification arguments for DataError and DataErrors. The validators below
        /// write the backing fields directly, so these notifications are raised only when the
        /// public setters are used.
        /// </summary>
        private static PropertyChangedEventArgs _dataErrorArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.DataError);

        private static PropertyChangedEventArgs _dataErrorsArgs = ObservableHelper.CreateArgs<CsvImportPopupPage3ViewModel>(x => x.DataErrors);

        #endregion

        #region プロパティ

        /// <summary>
        /// One ColModel per column of dv.Table, rebuilt wholesale by ComboBox(). Position r in this
        /// collection is the CSV column index r that the validation code compares against.
        /// </summary>
        private ObservableCollection<ColModel> _combos;
        /// <summary>
        /// Currently displayed view. ComboBox() reads its table's column count to decide how many
        /// column selections to create, so it must be set before ComboBox() runs.
        /// </summary>
        private System.Data.DataView _dv;
        /// <summary>
        /// Picks the header table in FinalConfirmStream and the header view in ChangeDataView.
        /// </summary>
        private bool _IsMidasiChecked;
        /// <summary>
        /// _IsCodeChecked and _IsNameChecked switch the duplicate checks in CodeCheck and
        /// NameCheck. All three flags start true in the constructor and are set false when the
        /// default product CSV is chosen.
        /// </summary>
        private bool _IsCodeChecked;
        private bool _IsNameChecked;
        /// <summary>
        /// True while at least one column selection shares its field with another column, as
        /// recomputed in colm_SelectedItemChanged; it drives the duplicate warning.
        /// </summary>
        private bool _isComboDuplicatePopup;

        /// <summary>
        /// 親資格のプロパティを取得または設定します
        /// </summary>
        private CsvImportPopupViewModel parent
        {
            // Typed copy of base Parent, assigned at the start of FinalConfirmStream.
            // CheckProductField reads it, so it is only valid once that assignment has run.
            get;
            set;
        }

        /// <summary>
        /// 最終強調画面の表示用リスト
        /// </summary>
        public ObservableCollection<FinalConfirmModel> CSVField { get; set; }

        /// <summary>
        /// DaoManagerを取得または設定します。(インジェクション)
        /// </summary>
        [Dependency]
        public IDaoManager DaoManager { get; set; }

        /// <summary>
        /// 課税区分アクセスを取得または設定します。
        /// </summary>
        [Dependency]
        public ITaxTypeUtility TaxTypeUtility { get; set; }


        /// <summary>
        /// Per-record summary error: null while _dataErrors is empty, and the fixed row message set
        /// by SetFieldDataError once any field fails. Validation writes it directly, bypassing the
        /// DataError setter.
        /// </summary>
        private string _dataError { get; set; }

        /// <summary>
        /// コントロールの入力エラー情報を取得または設定します。
        /// </summary>
        public string DataError
        {
            get
            {
                return this._dataError;
            }
            set
            {
                // Notifies only on an actual change of the string.
                if (this._dataError != value)
                {
                    this._dataError = value;
                    this.NotifyPropertyChanged(_dataErrorArgs);
                }
            }
        }

        /// <summary>
        /// Maps a field name such as ProductCode to its current error text. Each validator
        /// overwrites or removes only its own field's entry, so the dictionary builds up across
        /// every field of the row being checked and must be cleared before a run.
        /// </summary>
        private Dictionary<string, string> _dataErrors { get; set; }

        /// <summary>
        /// コントロールの入力エラー情報を取得または設定します。
        /// </summary>
        public Dictionary<string, string> DataErrors
        {
            // Returns the same dictionary the validators change in place; those in-place changes
            // raise no notification.
            get
            {
                return this._dataErrors;
            }
            set
            {
                if (this._dataErrors != value)
                {
                    this._dataErrors = value;
                    this.NotifyPropertyChanged(_dataErrorsArgs);
                }
            }
        }

        /// <summary>
        /// コンボボックスの値(属性)をポリモーフィズムのためのプロパティ
        /// </summary>
        public ObservableCollection<ColModel> combos
        {
            get { return _combos; }
            // Only ComboBox() replaces the collection; its items are changed in place by the
            // selection-changed handler.
            private set
            {
                _combos = value;
                this.NotifyPropertyChanged(_combosArg);
            }
        }

        /// <summary>
        /// 表示するデータView(属性)をポリモーフィズムのためのプロパティ
        /// </summary>
        public System.Data.DataView dv
        {
            get { return _dv; }
            // Raises the change notification on every assignment, even when the same view is
            // assigned again.
            set
            {
                _dv = value;
                this.NotifyPropertyChanged(_dvArgs);
            }
        }

        /// <summary>
        /// True selects the header version of the parent's table and view; false selects the
        /// version without a header row.
        /// </summary>
        public bool IsMidasiChecked
        {
            get { return _IsMidasiChecked; }
            set
            {
                _IsMidasiChecked = value;
                this.NotifyPropertyChanged(_isMidasiCheckedArgs);
            }
        }

        /// <summary>
        /// 重複値があるか
        /// </summary>
        public bool IsCodeChecked
        {
            // When true, CodeCheck compares each code against the database codes and the codes of
            // earlier rows.
            get { return _IsCodeChecked; }
            set
            {
                _IsCodeChecked = value;
                this.NotifyPropertyChanged(_isCodeCheckedArgs);
            }
        }

        /// <summary>
        /// 必須項目のか
        /// </summary>
        public bool IsNameChecked
        {
            // When true, NameCheck runs its duplicate check; the required and length checks run
            // regardless of this flag.
            get { return _IsNameChecked; }
            set
            {
                _IsNameChecked = value;
                this.NotifyPropertyChanged(_isNameCheckedArgs);
            }
        }

        /// <summary>
        /// ポップアップするか
        /// </summary>
        public bool IsComboDuplicatePopup
        {
            get { return _isComboDuplicatePopup; }
            set
            {
                // Guarded so that the repeated true and false writes in colm_SelectedItemChanged
                // raise a notification only when the flag really flips.
                if (_isComboDuplicatePopup != value)
                {
                    _isComboDuplicatePopup = value;
                    this.NotifyPropertyChanged(_isComboDuplicatePopupArgs);
                }
            }
        }

        #endregion

        #region コマンド

        /// <summary>
        /// キャンセルボタンコマンド
        /// </summary>
        public SimpleCommand<object, object> CancelButtonCommand { get; set; }

        /// <summary>
        /// 完了ボタンコマンド
        /// </summary>
        public SimpleCommand<object, object> NextPageCommand { get; set; }

        /// <summary>
        /// 見出しあり、または見出しなしで表示するDataTableを変更
        /// </summary>
        public SimpleCommand<object, object> ChangeViewCommand { get; set; }

        /// <summary>
        /// 商品更新用CSVをクリックしたら、見出しなし以外の表示を無効にし
        /// 通常CSVをクリックしたら、見出しあり、見出しなしの表示を有効にする
        /// </summary>
        public SimpleCommand<object, object> DefaultProductCsvCommand { get; set; }

        /// <summary>
        /// 商品名更新ありCSVをクリックしたら、商品名更新あり用ディータブルに表示を切り替え
        /// 通常CSVをクリックしたら、見出し無し、見出しありのいずれかに表示を切り替え
        /// </summary>
        public SimpleCommand<object, object> ProductUnitCsvCommand { get; set; }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsvImportPopupPage3ViewModel()
        {
            // Each command is built from just an execute delegate that forwards to a private
            // handler below.
            CancelButtonCommand = new SimpleCommand<object, object>(OnCancel);
            NextPageCommand = new SimpleCommand<object, object>(OnNextPage);
            ChangeViewCommand = new SimpleCommand<object, object>(ChangeDataView);
            DefaultProductCsvCommand = new SimpleCommand<object, object>(DefaultProductCsvChenge);
            ProductUnitCsvCommand = new SimpleCommand<object, object>(ProductUnitCsvChanged);
            // All three options start on: header row present, name duplicate check and code
            // duplicate check.
            IsMidasiChecked = true;
            IsNameChecked = true;
            IsCodeChecked = true;
            DataError = string.Empty;
            // Must be non-null before the first FinalConfirmStream run, which calls Clear on the
            // backing dictionary.
            DataErrors = new Dictionary<string, string>();
        }

        #region コマンドメソッド

        /// <summary>
        /// キャンセルボタン押下時
        /// </summary>
        /// <param name="sender">使用しません</param>
        private void OnCancel(object sender)
        {
            ((CsvImportPopupViewModel)Parent).CloseWindowCommand.Execute(sender);
        }

        /// <summary>
        /// 完了ボタン押下時
        /// </summary>
        /// <param name="sender">使用しません</param>
        private void OnNextPage(object sender)
        {
            Logger.Info("最終確認画面表示");
            // Set by the worker once OnNextPageExecute returns. The UI-thread lambda below reads
            // it to decide whether the waiting dialog should still be opened.
            bool asyncMethodFinished = false;

            // Wraps the work so that completion can be flagged. Both this lambda and the
            // dispatcher lambda below capture asyncMethodFinished.
            Action execStream = () =>
            {
                this.OnNextPageExecute(sender);
                asyncMethodFinished = true;
            };

            // The matching EndTime call is in OnNextPageExecute, right after FinalConfirmStream
            // returns; if that call throws, EndTime is not reached.
            PerformanceLogger.StartTime("CSVインポート チェック処理");
            // Runs validation on a thread-pool thread through the delegate's BeginInvoke.
            // CallbackMethod runs when it completes; OnNextPageExecute catches its own exceptions,
            // so the callback is reached after failures too.
            execStream.BeginInvoke(this.CallbackMethod, execStream);

            // Without a current Application, no waiting dialog is shown, and CallbackMethod
            // likewise skips its close request.
            if (Application.Current != null)
            {
                // Dispatcher.Invoke moves the dialog call onto the UI thread and waits for it. If
                // the worker had already finished, CallbackMethod's close request has already been
                // handled, so a dialog opened now would not receive it.
                Application.Current.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // 上記処理が終わっていたら、キューに入れられてしまう問題を回避
                            if (asyncMethodFinished)
                            {
                                return;
                            }

                            ((CsvImportPopupViewModel)Parent).WaitingViewModel.ShowDialog(Resources.Message011_M005, Parent);
                        }));
            }
        }

        /// <summary>
        /// 次ページに遷移する
        /// </summary>
        /// <param name="sender">使用しません</param>
        private void OnNextPageExecute(object sender)
        {
            try
            {
                // False means the user was already shown a mapping error, or a DataAccessException
                // was caught; in both cases the parent's next-page command is not executed.
                bool flag = FinalConfirmStream();
                PerformanceLogger.EndTime("CSVインポート チェック処理");

                if (flag)
                {
                    ((CsvImportPopupViewModel)Parent).NextButtonCommand.Execute(sender);
                }
            }
            catch (Exception e)
            {
                // Any other exception from validation ends here: it is logged and the page does
                // not advance. The waiting dialog is still closed through CallbackMethod.
                Logger.Error(e, "非同期処理でエラーが発生しました。");
            }
        }

        /// <summary>
        /// Runs on the worker thread after OnNextPageExecute returns and asks the waiting dialog,
        /// on the UI thread, to close.
        /// </summary>
        private void CallbackMethod(IAsyncResult ar)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { ((CsvImportPopupViewModel)Parent).WaitingViewModel.RaiseCloseRequest(true); }));
            }
        }

        /// <summary>
        /// 見出しあり、または見出しなしで表示するDataViewを変更
        /// </summary>
        /// <param name="o">使用しません</param>
        private void ChangeDataView(object o)
        {
            // Only the header and no-header pair is chosen here; the default CSV and product-unit
            // views are selected by the two handlers below.
            dv = IsMidasiChecked ? ((CsvImportPopupViewModel)Parent).MidasiAriDv : ((CsvImportPopupViewModel)Parent).MidasiNasiDv;
        }

        /// <summary>
        /// 商品更新用CSVをクリックしたら、見出しなし以外の表示を無効にし
        /// 通常CSVをクリックしたら、見出しあり、見出しなしの表示を有効にする
        /// </summary>
        /// <param name="o">使用しません</param>
        private void DefaultProductCsvChenge(object o)
        {
            //商品更新用CSVをクリックとき
            if (((CsvImportPopupViewModel)Parent).IsDefaultProductCsvChecked == true)
            {
                // Choosing the default product CSV turns off the code and name duplicate checks
                // and the header option. The else branch does not restore them, so they stay off
                // after switching back until the user turns them on again.
                IsCodeChecked = false;
                IsNameChecked = false;
                IsMidasiChecked = false;

                // FinalConfirmStream uses a fixed column layout for the default CSV and skips the
                // mapping checks, so the duplicate warning is hidden.
                if (IsComboDuplicatePopup)
                {
                    IsComboDuplicatePopup = false;
                }

                // The default layout depends on the target entity: the product view when products
                // are imported, the customer view otherwise.
                if (((CsvImportPopupViewModel)Parent).IsShohinChecked)
                {
                    dv = ((CsvImportPopupViewModel)Parent).DefaultProductDv;
                }
                else
                {
                    dv = ((CsvImportPopupViewModel)Parent).DefaultCustomerDv;
                }
            }
            else
            {
                //商品名更新ありチェックを解除
                ((CsvImportPopupViewModel)Parent).IsProductUnitUpdateChecked = false;

                //コンボボックスの重複項目があるか探す
                foreach (ColModel item in this.combos)
                {
                    // Leaving the default CSV shows the duplicate warning again if any column
                    // selection is still flagged, because it was hidden on entry.
                    if (item.DuplicatedColor)
                    {
                        IsComboDuplicatePopup = true;
                        break;
                    }
                }

                // IsMidasiChecked was set false on entry, so unless the user turned it on again
                // this selects the view without a header row.
                ChangeDataView(o);
            }

        }

        /// <summary>
        /// 商品名更新ありCSVをクリックしたら、商品名更新あり用ディータブルに表示を切り替え
        /// 通常CSVをクリックしたら、見出し無し、見出しありのいずれかに表示を切り替え
        /// </summary>
        /// <param name="o">使用しません</param>
        private void ProductUnitCsvChanged(object o)
        {
            // While the product-unit update option is on, its view takes precedence over every
            // other view.
            if (((CsvImportPopupViewModel)Parent).IsProductUnitUpdateChecked == true)
            {
                dv = ((CsvImportPopupViewModel)Parent).ProductUnitDv;
            }
            else
            {
                //商品更新用のCSVを選択している場合は
                //見出あり なしの切り替えを上書きしてはいけないので、
                //保存処理退避用商品更新に切り替える
                if (((CsvImportPopupViewModel)Parent).IsDefaultProductCsvChecked == true)
                {
                    // Leaving product-unit mode while the default product CSV is still chosen
                    // restores that view instead of a header or no-header view.
                    dv = ((CsvImportPopupViewModel)Parent).DefaultProductDv;
                }
                else
                {
                    ChangeDataView(o);
                }
            }
        }


        /// <summary>
        /// コンボボックスタイトルが変わったとき
        /// (属性)
        /// </summary>
        public void ComboBox()
        {
            // Replaces the whole collection, so earlier selections are dropped. One ColModel is
            // created per column of the current view's table.
            combos = new ObservableCollection<ColModel>();
            for (int tmp = 0; tmp < dv.Table.Columns.Count; tmp++)
            {
                ColModel colm = new ColModel();
                // The handler is attached before the initial selection is assigned below.
                colm.SelectedItemChanged += colm_SelectedItemChanged;//追加項目
                List<string> list = new List<string>();
                // Customers take precedence when both flags are set. With neither flag, the list
                // stays empty, items is not assigned, and every column falls back to <<無視>>.
                if (((CsvImportPopupViewModel)Parent).IsTokuisakiChecked)
                {
                    //自動マッピング
                    colm.ColName = tmp;
                    // The order of this list is the automatic mapping: column 0 gets 得意先コード,
                    // column 1 gets 得意先名, and so on down the list.
                    list.Add(ComboBoxListResource.CustomerCode);
                    list.Add(ComboBoxListResource.CustomerName);
                    list.Add(ComboBoxListResource.CustomerNameKana);
                    list.Add(ComboBoxListResource.CustomerZip);
                    list.Add(ComboBoxListResource.CustomerAddress1);
                    list.Add(ComboBoxListResource.CustomerAddress2);
                    list.Add(ComboBoxListResource.CustomerTel);
                    list.Add(ComboBoxListResource.CustomerFax);
                    list.Add(ComboBoxListResource.CustomerDepartment);
                    list.Add(ComboBoxListResource.CustomerPosition);
                    list.Add(ComboBoxListResource.CustomerSalesPeople);
                    list.Add(ComboBoxListResource.CustomerTitle);
                    list.Add(ComboBoxListResource.CustomerMemo);
                    // <<無視>> is the fourteenth entry, so column 13 and every column after it
                    // default to ignored.
                    list.Add(ComboBoxListResource.mushi);
                    colm.items = list;
                }
                else if (((CsvImportPopupViewModel)Parent).IsShohinChecked)
                {
                    //自動マッピング
                    colm.ColName = tmp;
                    // Same positional mapping for products: columns 0 to 7 get the eight product
                    // fields in this order, and column 8 onward get <<無視>>.
                    list.Add(ComboBoxListResource.ProductCode);
                    list.Add(ComboBoxListResource.ProductName);
                    list.Add(ComboBoxListResource.ProductNameKana);
                    list.Add(ComboBoxListResource.ProductUnit);
                    list.Add(ComboBoxListResource.ProductEach);
                    list.Add(ComboBoxListResource.ProductEachWith);
                    list.Add(ComboBoxListResource.ProductTaxClass);
                    list.Add(ComboBoxListResource.ProductMemo);
                    list.Add(ComboBoxListResource.mushi);
                    colm.items = list;
                }
                // Example: a 16-column customer file maps columns 0 to 12 to the thirteen customer
                // fields. Column 13 gets <<無視>> from the list, and columns 14 and 15 get it from
                // the fallback. ID fields are never offered here.
                colm.SelctedItem = tmp < list.Count ? list[tmp] : ComboBoxListResource.mushi;//追加項目
                combos.Add(colm);
            }
        }

        /// <summary>
        /// コンボボックスの選択イベントがあったとき
        /// (追加)
        /// </summary>
        /// <param name="sender">ViewModel(ColModel)</param>
        /// <param name="e">使用しません</param>
        private void colm_SelectedItemChanged(Object sender, EventArgs e)
        {
            // 重複チェック
            for (int i = 0; i < combos.Count; i++)
            {
                // Every flag is recomputed from scratch on each change, comparing each pair of
                // columns. A column is flagged when another column holds the same non-null
                // selection other than <<無視>>. Example: selections A, B, A, 無視, 無視 flag only
                // columns 0 and 2.
                string ims1 = combos[i].SelctedItem;
                // Reset first, so a column that no longer collides loses its flag.
                combos[i].DuplicatedColor = false;
                if (ims1 != null && ims1 != ComboBoxListResource.mushi)
                {
                    for (int n = 0; n < combos.Count; n++)
                    {
                        if (i != n && combos[n].SelctedItem == ims1)
                        {
                            combos[i].DuplicatedColor = true;
                        }
                    }
                }
            }

            var colm = (ColModel)sender;
            // Quick exit when the changed column itself collides; otherwise the loop below looks
            // for a collision in any other column.
            if (colm.DuplicatedColor)
            {
                IsComboDuplicatePopup = true;
                return;
            }

            // The flag ends true if any column is flagged and false otherwise. When the first
            // flagged column is not the first item, the flag may be set false before it is set
            // true.
            foreach (ColModel item in this.combos)
            {
                if (item.DuplicatedColor)
                {
                    IsComboDuplicatePopup = true;
                    break;
                }
                else
                {
                    IsComboDuplicatePopup = false;
                }
            }
        }

        /// <summary>
        /// 最終確認画面を作る手順
        /// </summary>
        private bool FinalConfirmStream()
        {
            try
            {
                // Each run starts with a fresh import list and an empty error state.
                this.CSVField = new ObservableCollection<FinalConfirmModel>();
                this._dataErrors.Clear();
                // Keeps _dataError consistent with the now empty _dataErrors.
                SetRecordDataError(null, true);
                // Must be assigned before CheckProductField runs, because that method reads
                // parent.
                this.parent = (CsvImportPopupViewModel)base.Parent;
                // flag is never changed; failures leave through the early returns or the catch.
                bool flag = true;

                //保存対象データテーブル
                DataTable cDt = new DataTable();

                //保存処理退避用商品更新CSV
                if (parent.IsDefaultProductCsvChecked == true)
                {
                    // The default CSV has its own stored table per entity, regardless of the
                    // header option.
                    if (parent.IsShohinChecked)
                    {
                        cDt = parent.DefaultProductDataTable;
                    }
                    else
                    {
                        cDt = parent.DefaultCustomerDataTable;
                    }
                }
                else if (IsMidasiChecked)
                {
                    // Otherwise the header option chooses between the table that treats the first
                    // line as a header and the one that does not.
                    cDt = parent.MidasiAriDataTable;
                }
                else
                {
                    cDt = parent.MidasiNasiDataTable;
                }

                ObservableCollection<FinalConfirmModel> fcm = new ObservableCollection<FinalConfirmModel>();
                ComboBoxIndex Index;
                // Customers are checked when IsTokuisakiChecked is set, products when
                // IsShohinChecked is set. With neither, fcm stays empty, and the parent receives
                // empty lists and the count text 0.
                if (parent.IsTokuisakiChecked)
                {
                    if (((CsvImportPopupViewModel)Parent).IsDefaultProductCsvChecked == true)
                    {
                        // Fixed layout for the default customer CSV: column 0 is the ID, then the
                        // thirteen customer fields in the order used by the selection list.
                        Index = SetDefaultCustomerCsvColumnNum();
                        fcm = DefaultCustomerCSVField(cDt, Index);
                    }
                    else
                    {
                        Index = ConvertCustomerColumnNum();
                        string customerNameStr = ComboBoxListResource.CustomerName;
                        // Stops before any database access when the name column is unmapped or a
                        // field is mapped twice; ComboBoxSelectionError has already shown the
                        // dialog.
                        if (!ComboBoxSelectionError(Index, customerNameStr))
                        {
                            return false;
                        }
                        fcm = CustomerCSVField(cDt, Index);      // 得意先用のコンボボックスのインデックスを作成
                    }

                }
                else if (parent.IsShohinChecked)
                {
                    if (((CsvImportPopupViewModel)Parent).IsDefaultProductCsvChecked == true)
                    {
                        if (((CsvImportPopupViewModel)Parent).IsProductUnitUpdateChecked == true)
                        {
                            // Product-unit update files use a five-column layout: ID, code, name,
                            // price without tax, price with tax.
                            Index = new ComboBoxIndex()
                            {
                                ProductId = 0,
                                ProductCode = 1,
                                ProductName = 2,
                                ProductEach = 3,
                                ProductEachWith = 4
                            };
                        }
                        else
                        {
                            // Nine-column default product layout with the ID first.
                            Index = SetDefaultProductCsvVColumnNum();
                        }
                    }
                    else
                    {
                        Index = ConvertProductColumnNum();
                        string productNameStr = ComboBoxListResource.ProductName;
                        if (!ComboBoxSelectionError(Index, productNameStr))
                        {
                            return false;
                        }
                    }
                    // Both the fixed layouts and the user's mapping go through ProductCSVField;
                    // the product-unit option only changes the row check inside CheckProductField.
                    fcm = ProductCSVField(cDt, Index);       // 商品用のコンボボックスのインデックスを作成
                }
                // fcm holds every row, including rows with errors, for the confirmation screen.
                // CSVField holds only error-free rows, and its count becomes the import count
                // text.
                parent.FinalConfirmOC = fcm;
                parent.TorikomiOC = CSVField;
                parent.TorikomiNum = CSVField.Count.ToString();
                return flag;
            }
            catch (DataAccessException)
            {
                // A data access failure ends the run without a dialog from this method, and the
                // page does not advance.
                return false;
            }
        }

        /// <summary>
        /// Returns true when the mapping can be used. It collects one line for a missing name
        /// mapping and one line per duplicated field label, each formatted from a resource message,
        /// and shows them together in one error dialog. Example: with the name unmapped and 住所1
        /// chosen twice, the dialog has two lines. The dialog service is resolved from the
        /// container on each call.
        /// </summary>
        private bool ComboBoxSelectionError(ComboBoxIndex Index, string daichoName)
        {
            var dialogService = Unity.UnityContainerExtensions
                .Resolve<IDialogService>(UnitySingleton.Instance.Container);
            string cseText = string.Empty;

            // IsNameSelected is set only by the name case in the Convert*ColumnNum switches, which
            // makes the name mapping mandatory.
            if (!Index.IsNameSelected)
            {
                cseText = String.Format(Resources.Message011_M001, daichoName) + "\n";
            }

            // 重複値がある場合のエラー
            if (Index.DuplicatedItem != null)
            {
                // DuplicatedItem stays null unless some column is flagged, and each label appears
                // in it only once.
                foreach (var item in Index.DuplicatedItem)
                {
                    cseText = cseText + String.Format(Resources.Message011_M002, item) + "\n";
                }
            }

            if (cseText != string.Empty)
            {
                dialogService.Show(
                    cseText,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 得意先コンボボックスのインデックスのチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="Index">コンボボックスから作ったカラムのインデックス</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> CustomerCSVField(DataTable CsvDt, ComboBoxIndex Index)
        {
            // Loads every customer once and keys the dictionaries by code and by name, with null
            // values turned into empty strings. Only key presence is used later. These sets seed
            // the duplicate checks, so a CSV code already in the database is reported as a
            // duplicate.
            var customerComboIndex = Index;

            // 重複チェック用
            Dictionary<string, string> codeDic = new Dictionary<string, string>();
            Dictionary<string, string> nameDic = new Dictionary<string, string>();

            // The DAO manager is resolved from the container here rather than taken from the
            // injected DaoManager property.
            var daoManager = Unity.UnityContainerExtensions
                .Resolve<IDaoManager>(UnitySingleton.Instance.Container);

            IQueryable<Customer> customerEntity = daoManager.GetDao<ICustomerDao>().GetQuery();

            // ToList reads the whole customer set into memory before the row loop starts.
            foreach (Customer item in customerEntity.ToList())
            {
                var code = item.CustomerCode ?? string.Empty;   // nullの場合は、空文字に置き換える
                var name = item.CustomerName ?? string.Empty;   // nullの場合は、空文字に置き換える
                codeDic[code] = code;
                nameDic[name] = name;
            }

            ObservableCollection<FinalConfirmModel> tokui = CheckCustomerField(CsvDt, customerComboIndex, codeDic, nameDic);

            return tokui;
        }

        /// <summary>
        /// 得意先CSVコンボボックスのインデックスのチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="Index">コンボボックスから作ったカラムのインデックス</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> DefaultCustomerCSVField(DataTable CsvDt, ComboBoxIndex Index)
        {
            // Same as CustomerCSVField plus a set of IDs. IDs use the B format, lowercase
            // hexadecimal inside braces, which GuidCheck matches after lowercasing the CSV value.
            var customerComboIndex = Index;

            // 重複チェック用
            Dictionary<string, string> codeDic = new Dictionary<string, string>();
            Dictionary<string, string> nameDic = new Dictionary<string, string>();
            Dictionary<string, string> idDic = new Dictionary<string, string>();

            var daoManager = Unity.UnityContainerExtensions
                .Resolve<IDaoManager>(UnitySingleton.Instance.Container);

            IQueryable<Customer> customerEntity = daoManager.GetDao<ICustomerDao>().GetQuery();

            foreach (Customer item in customerEntity.ToList())
            {
                var id = item.ID.ToString("B");
                var code = item.CustomerCode ?? string.Empty;       // Codeがnullの場合は、空文字に置き換える
                var name = item.CustomerName ?? string.Empty;       // Nameがnullの場合は、空文字に置き換える
                codeDic[code] = code;
                nameDic[name] = name;
                idDic[id] = id;
            }

            ObservableCollection<FinalConfirmModel> tokui = CheckDefaultCustomerField(CsvDt, customerComboIndex, idDic, codeDic, nameDic);

            return tokui;
        }

        /// <summary>
        /// 得意先CSVの記入内容をチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="customerComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="codeDic">得意先コード</param>
        /// <param name="nameDic">得意先名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> CheckCustomerField(DataTable CsvDt, ComboBoxIndex customerComboIndex,
            Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            // Every row goes into the returned confirmation table; only rows whose check left no
            // error are also added to CSVField, the list that is imported.
            ObservableCollection<FinalConfirmModel> tokuiTable = new ObservableCollection<FinalConfirmModel>();

            int tokuiRowCount = CsvDt.Rows.Count;
            for (int r = 0; r < tokuiRowCount; r++)
            {
                FinalConfirmModel tokuiModel = new FinalConfirmModel();
                // The row check updates the shared _dataErrors and _dataError. Each mapped field's
                // entry from the previous row is overwritten when that field is validated again.
                tokuiModel = CustomerRowCheck(CsvDt, r, customerComboIndex, codeDic, nameDic);
                tokuiModel._dataError = _dataError;
                // The dictionary is copied because the shared one keeps changing while later rows
                // are checked.
                tokuiModel._dataErrors = new Dictionary<string, string>(_dataErrors);
                if (string.IsNullOrEmpty(_dataError))
                {
                    CSVField.Add(tokuiModel);
                }
                else
                {
                    // This status text is the same as AddUpdateListResource.ProductError.
                    tokuiModel.CustomerStatus = "エラー";
                }
                tokuiTable.Add(tokuiModel);
            }
            return tokuiTable;
        }

        /// <summary>
        /// 得意先CSVの記入内容をチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="customerComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="idDic">得意先ID</param>
        /// <param name="codeDic">得意先コード</param>
        /// <param name="nameDic">得意先名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> CheckDefaultCustomerField(DataTable CsvDt, ComboBoxIndex customerComboIndex,
            Dictionary<string, string> idDic, Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            ObservableCollection<FinalConfirmModel> tokuiTable = new ObservableCollection<FinalConfirmModel>();

            int tokuiRowCount = CsvDt.Rows.Count;
            // Collects the ID strings seen so far in this file, so that GuidCheck reports a second
            // row with the same ID as a duplicate.
            Dictionary<string, string> csvIdDic = new Dictionary<string, string>();
            for (int r = 0; r < tokuiRowCount; r++)
            {
                FinalConfirmModel tokuiModel = DefaultCustomerRowCheck(CsvDt, r, customerComboIndex, csvIdDic, idDic, codeDic, nameDic);
                tokuiModel._dataError = _dataError;
                tokuiModel._dataErrors = new Dictionary<string, string>(_dataErrors);
                if (string.IsNullOrEmpty(_dataError))
                {
                    CSVField.Add(tokuiModel);
                }
                else
                {
                    tokuiModel.CustomerStatus = "エラー";
                }
                tokuiTable.Add(tokuiModel);
            }
            return tokuiTable;
        }

        /// <summary>
        /// 得意先行ごとのチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="rowNum">処理中の行</param>
        /// <param name="customerComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="codeDic">得意先コード</param>
        /// <param name="nameDic">得意先名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブル</returns>
        private FinalConfirmModel CustomerRowCheck(DataTable CsvDt, int rowNum, ComboBoxIndex customerComboIndex,
            Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            // Visits the row cell by cell and offers each cell to every field check. A check acts
            // only when its mapped index equals the column number, so unmapped and <<無視>> columns
            // are skipped. The checks therefore run in column order, not in field order.
            var fcm = new FinalConfirmModel();
            fcm.Parent = (CsvImportPopupViewModel)Parent;

            object[] items = CsvDt.Rows[rowNum].ItemArray;
            int itemsCount = items.Length;
            for (int r = 0; r < itemsCount; r++)
            {
                object obj = items[r];
                // Empty cells arrive as DBNull and become null, which the validators treat as
                // empty; any other cell must hold a string for the cast below to succeed.
                if (obj == System.DBNull.Value)
                {
                    obj = null;
                }
                string checkStr = (string)obj;

                // 得意先コードのチェック
                CustomerCodeCheck(fcm, r, checkStr, customerComboIndex, codeDic);

                //  得意先名のチェック
                CustomerNameCheck(fcm, r, checkStr, customerComboIndex, nameDic);
                //  得意先名かなのチェック
                CustomerNameKanaCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先郵便番号のチェック
                CustomerZipCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先住所１のチェック
                CustomerAddress1Check(fcm, r, checkStr, customerComboIndex);
                //  得意先住所２のチェック
                CustomerAddress2Check(fcm, r, checkStr, customerComboIndex);
                //  得意先TELのチェック
                CustomerTelCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先FAXのチェック
                CustomerFaxCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先部署のチェック
                CustomerDepartmentCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先役職のチェック
                CustomerPositionCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先担当者のチェック
                CustomerSalesPeopleCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先敬称のチェック
                CustomerTitleCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先メモのチェック
                CustomerMemoCheck(fcm, r, checkStr, customerComboIndex);
            }

            return fcm;
        }

        /// <summary>
        /// 得意先行ごとのチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param>
        /// <param name="rowNum">処理中の行</param>
        /// <param name="customerComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="csvIdDic">CSVに 得意先IDがあるかポップアップで使用する</param>
        /// <param name="idDic">得意先ID</param>
        /// <param name="codeDic">得意先コード</param>
        /// <param name="nameDic">得意先名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブル</returns>
        private FinalConfirmModel DefaultCustomerRowCheck(DataTable CsvDt, int rowNum, ComboBoxIndex customerComboIndex,
            Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic, Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            // Same as CustomerRowCheck, with an ID check added. In the fixed layout the ID is
            // column 0, so the row status is set before the other fields are checked.
            var fcm = new FinalConfirmModel();
            fcm.Parent = (CsvImportPopupViewModel)Parent;

            object[] items = CsvDt.Rows[rowNum].ItemArray;
            int itemsCount = items.Length;
            for (int r = 0; r < itemsCount; r++)
            {
                object obj = items[r];
                if (obj == System.DBNull.Value)
                {
                    obj = null;
                }
                string checkStr = (string)obj;
                // 得意先IDのチェック
                CustomerIdCheck(fcm, r, checkStr, customerComboIndex, csvIdDic, idDic);
                // 得意先コードのチェック
                CustomerCodeCheck(fcm, r, checkStr, customerComboIndex, codeDic);
                //  得意先名のチェック
                CustomerNameCheck(fcm, r, checkStr, customerComboIndex, nameDic);
                //  得意先名かなのチェック
                CustomerNameKanaCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先郵便番号のチェック
                CustomerZipCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先住所１のチェック
                CustomerAddress1Check(fcm, r, checkStr, customerComboIndex);
                //  得意先住所２のチェック
                CustomerAddress2Check(fcm, r, checkStr, customerComboIndex);
                //  得意先TELのチェック
                CustomerTelCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先FAXのチェック
                CustomerFaxCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先部署のチェック
                CustomerDepartmentCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先役職のチェック
                CustomerPositionCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先担当者のチェック
                CustomerSalesPeopleCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先敬称のチェック
                CustomerTitleCheck(fcm, r, checkStr, customerComboIndex);
                //  得意先メモのチェック
                CustomerMemoCheck(fcm, r, checkStr, customerComboIndex);
            }

            return fcm;
        }

        /// <summary>
        /// 得意先IDのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        /// <param name="csvIdDic">CSVに 得意先IDが複数あるか重複チェックエラー検出用</param>
        /// <param name="idDic">得意先ID</param>
        private void CustomerIdCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex, Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic)
        {
            // The status comes from GuidCheck: 更新 for an ID found in the database and not repeated
            // in the file, 追加 for an empty ID or a new unique one, エラー otherwise.
            if (columnNum == customerComboIndex.CustomerId && customerComboIndex.CustomerId != null)
            {
                // checkStr is passed by ref, but GuidCheck does not assign it, so the stored ID is
                // the raw cell text.
                fcm.CustomerStatus = GuidCheck("CustomerId", ref checkStr, csvIdDic, idDic);
                fcm.CustomerId = checkStr;
            }
        }

        /// <summary>
        /// 得意先コードのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        /// <param name="codeDic">重複チェックエラー検出用</param>
        private void CustomerCodeCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex, Dictionary<string, string> codeDic)
        {
            // Checks for half-width characters, the 50-character limit and, when enabled,
            // duplicates. The raw value is stored even when a check fails, so the confirmation row
            // shows what the file contained.
            if (columnNum == customerComboIndex.CustomerCode && customerComboIndex.CustomerCode != null)
            {
                CodeCheck("CustomerCode", checkStr, codeDic);
                fcm.CustomerCode = checkStr;
            }
        }

        /// <summary>
        /// 得意先名のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        /// <param name="nameDic">重複チェックエラー検出用</param>
        private void CustomerNameCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex, Dictionary<string, string> nameDic)
        {
            // The name is required, must fit 50 characters and, when enabled, must not clash with
            // a stored name or an earlier row.
            if (columnNum == customerComboIndex.CustomerName && customerComboIndex.CustomerName != null)
            {
                NameCheck("CustomerName", checkStr, nameDic);
                fcm.CustomerName = checkStr;
            }
        }

        /// <summary>
        /// 得意先名かなのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerNameKanaCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            // Kana uses the same half-width and 50-character rule as zip code, TEL and FAX.
            if (columnNum == customerComboIndex.CustomerNameKana && customerComboIndex.CustomerNameKana != null)
            {
                KanaStrNumCheck("CustomerNameKana", checkStr);
                fcm.CustomerNameKana = checkStr;
            }
        }

        /// <summary>
        /// 得意先郵便番号のチェック 
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerZipCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerZip && customerComboIndex.CustomerZip != null)
            {
                KanaStrNumCheck("CustomerZip", checkStr);
                fcm.CustomerZip = checkStr;
            }
        }

        /// <summary>
        /// 得意先住所1のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerAddress1Check(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerAddress1 && customerComboIndex.CustomerAddress1 != null)
            {
                // Free-text fields get only the 50-character limit; any character set is accepted.
                ValidateStringNum("CustomerAddress1", checkStr, LimitStringFifty);

                fcm.CustomerAddress1 = checkStr;
            }
        }

        /// <summary>
        /// 得意先住所2のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerAddress2Check(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerAddress2 && customerComboIndex.CustomerAddress2 != null)
            {
                ValidateStringNum("CustomerAddress2", checkStr, LimitStringFifty);

                fcm.CustomerAddress2 = checkStr;
            }
        }

        /// <summary>
        /// 得意先TELのチェック      
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerTelCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerTel && customerComboIndex.CustomerTel != null)
            {
                // The half-width test accepts any single-byte character, so hyphens and other
                // ASCII symbols pass.
                KanaStrNumCheck("CustomerTel", checkStr);
                fcm.CustomerTel = checkStr;
            }
        }

        /// <summary>
        /// 得意先FAXのチェック      
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerFaxCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerFax && customerComboIndex.CustomerFax != null)
            {
                KanaStrNumCheck("CustomerFax", checkStr);
                fcm.CustomerFax = checkStr;
            }
        }

        /// <summary>
        /// 得意先部署のチェック     
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerDepartmentCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerDepartment && customerComboIndex.CustomerDepartment != null)
            {
                ValidateStringNum("CustomerDepartment", checkStr, LimitStringFifty);

                fcm.CustomerDepartment = checkStr;
            }
        }

        /// <summary>
        /// 得意先役職のチェック    
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerPositionCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerPosition && customerComboIndex.CustomerPosition != null)
            {
                ValidateStringNum("CustomerPosition", checkStr, LimitStringFifty);

                fcm.CustomerPosition = checkStr;
            }
        }

        /// <summary>
        /// 得意先担当者のチェック      
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerSalesPeopleCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerSalesPeople && customerComboIndex.CustomerSalesPeople != null)
            {
                ValidateStringNum("CustomerSalesPeople", checkStr, LimitStringFifty);

                fcm.CustomerSalesPeople = checkStr;
            }
        }

        /// <summary>
        /// 得意先敬称のチェック      
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerTitleCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerTitle && customerComboIndex.CustomerTitle != null)
            {
                ValidateStringNum("CustomerTitle", checkStr, LimitStringFifty);

                fcm.CustomerTitle = checkStr;
            }
        }

        /// <summary>
        /// 得意先メモのチェック    
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="customerComboIndex">得意先コンボボックスのインデックス</param>
        private void CustomerMemoCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex customerComboIndex)
        {
            if (columnNum == customerComboIndex.CustomerMemo && customerComboIndex.CustomerMemo != null)
            {
                // メモの100文字制限チェック
                ValidateStringNum("CustomerMemo", checkStr, LimitStringOneHundred);
                fcm.CustomerMemo = checkStr;
            }
        }

        /// <summary>
        /// 製品コンボボックスのインデックスのチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param> 
        /// <param name="Index">コンボボックスから作ったカラムのインデックス</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> ProductCSVField(DataTable CsvDt, ComboBoxIndex Index)
        {
            // Unlike the customer path, product IDs are collected for every layout, because the
            // product row checks always run the ID check.
            Dictionary<string, string> idDic = new Dictionary<string, string>();
            Dictionary<string, string> codeDic = new Dictionary<string, string>();
            Dictionary<string, string> nameDic = new Dictionary<string, string>();

            var productComboIndex = Index;          // 製品用のコンボボックスのインデックスを作成
            var daoManager = Unity.UnityContainerExtensions
                .Resolve<IDaoManager>(UnitySingleton.Instance.Container);
            IQueryable<Product> productEntity = daoManager.GetDao<IProductDao>().GetQuery();

            foreach (Product item in productEntity.ToList())
            {
                // IDs are keyed in the B form, lowercase hexadecimal inside braces.
                var id = item.ID.ToString("B") ?? string.Empty;     // nullの場合は、空文字に置き換える
                var code = item.ProductCode ?? string.Empty;        // nullの場合は、空文字に置き換える
                var name = item.ProductName ?? string.Empty;        // nullの場合は、空文字に置き換える
                idDic[id] = id;
                codeDic[code] = code;
                nameDic[name] = name;
            }

            ObservableCollection<FinalConfirmModel> shohinTable = CheckProductField(CsvDt, productComboIndex, idDic, codeDic, nameDic);

            return shohinTable;
        }

        /// <summary>
        /// 製品CSVの記入内容をチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param> 
        /// <param name="productComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="idDic">製品ID</param>
        /// <param name="codeDic">製品コード</param>
        /// <param name="nameDic">製品名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブルのリスト</returns>
        private ObservableCollection<FinalConfirmModel> CheckProductField(DataTable CsvDt, ComboBoxIndex productComboIndex, Dictionary<string, string> idDic, Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            ObservableCollection<FinalConfirmModel> shohinTable = new ObservableCollection<FinalConfirmModel>();

            // Shared by all rows of this run, so repeated ID text is detected across the whole
            // file.
            Dictionary<string, string> csvIdDic = new Dictionary<string, string>();

            for (int r = 0; r < CsvDt.Rows.Count; r++)                     // CSVファイルの製品１行目ループ
            {
                FinalConfirmModel shohinModel = new FinalConfirmModel();

                shohinModel.Parent = (CsvImportPopupViewModel)Parent;
                // Reads the typed parent field assigned in FinalConfirmStream.
                if (parent.IsProductUnitUpdateChecked)
                {
                    // In product-unit mode, a null result means the ID was well-formed and unique
                    // but not in the database; such rows are left out of both lists.
                    shohinModel = ProductUnitUpdateRowCheck(CsvDt, r, productComboIndex, csvIdDic, idDic, codeDic, nameDic);
                    if (shohinModel == null)
                    {
                        continue;
                    }
                }
                else
                {
                    shohinModel = ProductRowCheck(CsvDt, r, productComboIndex, csvIdDic, idDic, codeDic, nameDic);
                }
                shohinModel._dataError = _dataError;
                shohinModel._dataErrors = new Dictionary<string, string>(_dataErrors);
                // Same split as for customers: error-free rows are imported, and every row is
                // shown.
                if (string.IsNullOrEmpty(_dataError))
                {
                    CSVField.Add(shohinModel);
                }
                else
                {
                    shohinModel.ProductStatus = "エラー";
                }
                shohinTable.Add(shohinModel);
            }
            return shohinTable;
        }

        /// <summary>
        /// 製品更新行ごとチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param> 
        /// <param name="rowNum">処理中の行</param>
        /// <param name="productComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="csvIdDic">CSVに 製品IDがあるかポップアップで使用する</param>
        /// <param name="idDic">製品ID</param>
        /// <param name="codeDic">製品コード</param>
        /// <param name="nameDic">製品名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブル</returns>
        private FinalConfirmModel ProductUnitUpdateRowCheck(DataTable CsvDt, int rowNum, ComboBoxIndex productComboIndex, Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic, Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            //製品１行ずつ処理
            DataRow row = CsvDt.Rows[rowNum];
            // Cells are read by fixed index. The layout must define ProductId, ProductCode,
            // ProductName, ProductEach and ProductEachWith, or the casts from nullable throw.
            var item = row.ItemArray;

            //商品名更新ありの場合に商品IDで更新するためstring入れておく
            var productId = ConvertDBNull(item[(int)productComboIndex.ProductId]);
            // An empty ID is an error outright; otherwise GuidCheck decides between update, add
            // and error. Example: a well-formed ID found in the database and seen for the first
            // time gives 更新, and a second row with the same text gives エラー.
            string ProductIdStr = string.IsNullOrEmpty(productId) ? AddUpdateListResource.ProductError : GuidCheck("ProductId", ref productId, csvIdDic, idDic);

            FinalConfirmModel shohinModel = null;
            try
            {
                // Update rows take only the two prices from the file; every other field is read
                // from the stored product.
                if (ProductIdStr == AddUpdateListResource.ProductUpdate)
                {
                    shohinModel = new FinalConfirmModel();

                    shohinModel.Parent = (CsvImportPopupViewModel)Parent;
                    shohinModel.ProductStatus = ProductIdStr;
                    shohinModel.ProductId = productId;

                    //単価をチェック
                    string productEach = ConvertDBNull(item[(int)productComboIndex.ProductEach]);
                    UnitPriceCheck("ProductEach", productEach);
                    shohinModel.ProductEach = productEach;

                    string productEachWith = ConvertDBNull(item[(int)productComboIndex.ProductEachWith]);
                    UnitPriceCheck("ProductEachWith", productEachWith);
                    shohinModel.ProductEachWith = productEachWith;

                    //商品更新対象外の項目には、現在保存されている値をセットする
                    IQueryable<Product> productCollection = DaoManager.GetDao<IProductDao>().GetQuery();

                    // The ID was found in idDic, so the query is expected to match; First throws
                    // if no stored product has that ID.
                    Product lowCollection = (from x in productCollection
                                             where x.ID == new Guid(productId)
                                             select x).AsEnumerable().Take(1).First();
                    shohinModel.ProductCode = lowCollection.ProductCode;
                    shohinModel.ProductName = lowCollection.ProductName;
                    shohinModel.ProductNameKana = lowCollection.ProductKana;
                    shohinModel.ProductUnit = lowCollection.Unit;
                    shohinModel.ProductTaxClass = this.TaxTypeUtility.GetTaxType(lowCollection.TaxTypeID).Name;
                    shohinModel.ProductTaxId = lowCollection.TaxTypeID.ToString();
                    shohinModel.ProductMemo = lowCollection.Memo;

                    // Code and name also come from the database, so their errors are cleared too.
                    SetFieldDataError("ProductCode", string.Empty, false);
                    SetFieldDataError("ProductName", string.Empty, false);

                    // The tax class also comes from the database, so any tax-class error left from
                    // an earlier row is cleared before the file's tax-included price is checked
                    // against the stored tax type.
                    SetFieldDataError("ProductTaxClass", string.Empty, false);
                    taxClassIntegrityCheck(shohinModel.ProductEachWith, shohinModel.ProductTaxId);
                }
                else if (ProductIdStr == AddUpdateListResource.ProductError)
                {
                    shohinModel = new FinalConfirmModel();

                    shohinModel.Parent = (CsvImportPopupViewModel)Parent;
                    shohinModel.ProductStatus = ProductIdStr;

                    // This entry keeps the row summary error set however the later checks end, so
                    // the row goes only into the confirmation table. The other cells are still
                    // validated so the screen lists their problems too.
                    SetFieldDataError("ProductId", shohinModel.ProductStatus, false);
                    shohinModel.ProductId = productId;

                    //保存はされないが入力いないしチェックを行う
                    //商品コードのチェック
                    string productCode = ConvertDBNull(item[(int)productComboIndex.ProductCode]);
                    CodeCheck("ProductCode", productCode, codeDic);
                    shohinModel.ProductCode = productCode;

                    //商品名のチェック
                    string productName = ConvertDBNull(item[(int)productComboIndex.ProductName]);
                    NameCheck("ProductName", productName, nameDic);
                    shohinModel.ProductName = productName;

                    //商品単価がCSVにあればチェック
                    string productEach = ConvertDBNull(item[(int)productComboIndex.ProductEach]);
                    UnitPriceCheck("ProductEach", productEach);
                    shohinModel.ProductEach = productEach;

                    string productEachWith = ConvertDBNull(item[(int)productComboIndex.ProductEachWith]);
                    UnitPriceCheck("ProductEachWith", productEachWith);
                    shohinModel.ProductEachWith = productEachWith;
                }
            }
            catch
            {
                // Releases the partly built model before rethrowing; the exception travels up
                // through FinalConfirmStream to OnNextPageExecute.
                if (shohinModel != null)
                {
                    ((IDisposable)shohinModel).Dispose();
                }
                throw;
            }
            // Null when GuidCheck returned 追加: in product-unit mode only existing products are
            // updated.
            return shohinModel;
        }

        /// <summary>
        /// Turns DBNull into an empty string and any other value into its text, so the product-unit
        /// path never passes null to the validators.
        /// </summary>
        private static string ConvertDBNull(object o)
        {
            if (o != System.DBNull.Value)
            {
                return o.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 製品CSVの記入内容をチェック
        /// </summary>
        /// <param name="CsvDt">データテーブル</param> 
        /// <param name="rowNum">処理中の行</param>
        /// <param name="productComboIndex">コンボボックスから作ったカラムのインデックス</param>
        /// <param name="csvIdDic">CSVに 製品IDがあるかポップアップで使用する</param>
        /// <param name="idDic">製品ID</param>
        /// <param name="codeDic">製品コード</param>
        /// <param name="nameDic">製品名</param>
        /// <returns>FinalConfirmModel型の最終確認テーブル</returns>
        private FinalConfirmModel ProductRowCheck(DataTable CsvDt, int rowNum, ComboBoxIndex productComboIndex, Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic, Dictionary<string, string> codeDic, Dictionary<string, string> nameDic)
        {
            // Cell-by-cell product check, in column order, in the same way as the customer row
            // checks.
            var fcm = new FinalConfirmModel();

            fcm.Parent = (CsvImportPopupViewModel)Parent;

            object[] items = CsvDt.Rows[rowNum].ItemArray;
            int itemsCount = items.Length;
            for (int r = 0; r < itemsCount; r++)
            {
                object obj = items[r];
                if (obj == System.DBNull.Value)
                {
                    obj = null;
                }
                string checkStr = (string)obj;

                // 製品IDのチェック
                ProductIdCheck(fcm, r, checkStr, productComboIndex, csvIdDic, idDic);
                // 製品コードのチェック
                ProductCodeCheck(fcm, r, checkStr, productComboIndex, codeDic);
                //  製品名のチェック
                ProductNameCheck(fcm, r, checkStr, productComboIndex, nameDic);
                //  製品名かなのチェック
                ProductNameKanaCheck(fcm, r, checkStr, productComboIndex);
                //  製品単位のチェック
                ProductUnitCheck(fcm, r, checkStr, productComboIndex);
                //  製品単価のチェック
                ProductEachCheck(fcm, r, checkStr, productComboIndex);
                //  製品単価税込のチェック
                ProductEachWithCheck(fcm, r, checkStr, productComboIndex);
                //  製品課税区分のチェック
                ProductTaxClassCheck(fcm, r, checkStr, productComboIndex);
                //  製品メモのチェック
                ProductMemoCheck(fcm, r, checkStr, productComboIndex);
            }
            // After all cells, a row with no tax ID gets the default tax type, but only when no
            // tax-class error is recorded; with an unknown class name the ID stays empty.
            if (!_dataErrors.ContainsKey("ProductTaxClass") && string.IsNullOrEmpty(fcm.ProductTaxId))
            {
                var defaultTaxType = this.TaxTypeUtility.GetDefaultTaxType();
                fcm.ProductTaxId = defaultTaxType.ID.ToString();
            }
            return fcm;
        }

        /// <summary>
        /// 製品IDのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        /// <param name="csvIdDic">CSVに 製品IDが複数あるか重複チェックエラー検出用</param>
        /// <param name="idDic">製品ID</param>
        private void ProductIdCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex, Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic)
        {
            if (columnNum == productComboIndex.ProductId && productComboIndex.ProductId != null)
            {
                // For the default product CSV, a row with an empty ID gets 追加 and a row whose ID
                // is stored in the database gets 更新.
                fcm.ProductStatus = GuidCheck("ProductId", ref checkStr, csvIdDic, idDic);
                fcm.ProductId = checkStr;
            }
        }

        /// <summary>
        /// 製品コードのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        /// <param name="codeDic">重複チェックエラー検出用</param>
        private void ProductCodeCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex, Dictionary<string, string> codeDic)
        {
            if (columnNum == productComboIndex.ProductCode && productComboIndex.ProductCode != null)
            {
                CodeCheck("ProductCode", checkStr, codeDic);
                fcm.ProductCode = checkStr;
            }
        }

        /// <summary>
        /// 製品名のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        /// <param name="nameDic">重複チェックエラー検出用</param>
        private void ProductNameCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex, Dictionary<string, string> nameDic)
        {
            if (columnNum == productComboIndex.ProductName && productComboIndex.ProductName != null)
            {

                NameCheck("ProductName", checkStr, nameDic);
                fcm.ProductName = checkStr;
            }
        }

        /// <summary>
        /// 製品名かなのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductNameKanaCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductNameKana && productComboIndex.ProductNameKana != null)
            {
                KanaStrNumCheck("ProductNameKana", checkStr);
                fcm.ProductNameKana = checkStr;
            }
        }

        /// <summary>
        /// 製品単位のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductUnitCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductUnit && productComboIndex.ProductUnit != null)
            {
                // The unit is free text limited to 50 characters.
                ValidateStringNum("ProductUnit", checkStr, LimitStringFifty);
                fcm.ProductUnit = checkStr;
            }
        }

        /// <summary>
        /// 製品単価のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductEachCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductEach && productComboIndex.ProductEach != null)
            {
                // The price is stored as written, commas included, after the numeric and digit
                // checks.
                UnitPriceCheck("ProductEach", checkStr);
                fcm.ProductEach = checkStr;
            }
        }

        /// <summary>
        /// 製品単価税込のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductEachWithCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductEachWith && productComboIndex.ProductEachWith != null)
            {
                UnitPriceCheck("ProductEachWith", checkStr);
                fcm.ProductEachWith = checkStr;
            }
        }

        /// <summary>
        /// 課税区分のチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductTaxClassCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductTaxClass && productComboIndex.ProductTaxClass != null)
            {
                // Converts the class name to a tax ID, then checks it against the tax-included
                // price. fcm.ProductEachWith is filled only if its column is to the left of the
                // tax-class column, because cells are handled left to right; the default layout
                // meets this.
                fcm.ProductTaxId = productTaxIdCheck("ProductTaxClass", checkStr);
                fcm.ProductTaxClass = checkStr;
                taxClassIntegrityCheck(fcm.ProductEachWith, fcm.ProductTaxId);
            }
        }

        /// <summary>
        /// 製品メモのチェック
        /// </summary>
        /// <param name="fcm">FinalConfirmModelのインスタンス</param>
        /// <param name="columnNum">チェック対象の記入欄</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <param name="productComboIndex">製品コンボボックスのインデックス</param>
        private void ProductMemoCheck(FinalConfirmModel fcm, int columnNum, string checkStr, ComboBoxIndex productComboIndex)
        {
            if (columnNum == productComboIndex.ProductMemo && productComboIndex.ProductMemo != null)
            {
                // メモの100文字制限チェック
                ValidateStringNum("ProductMemo", checkStr, LimitStringOneHundred);
                fcm.ProductMemo = checkStr;
            }
        }

        /// <summary>
        /// 得意先コンボボックスの選択状況をリストにする
        /// </summary>
        /// <returns>createIndex型に関数内で作られる得意先コンボボックス＋αのリスト</returns>
        private ComboBoxIndex ConvertCustomerColumnNum()
        {
            var parentModel = (CsvImportPopupViewModel)Parent;      // 親の資格
            ComboBoxIndex customerComboIndex = new ComboBoxIndex();

            // 重複されている値を取得する
            List<string> duCombos = new List<string>();

            // 重複消去
            Dictionary<string, string> duplicateFlag = new Dictionary<string, string>();

            //コンボボックスが入っている情報取得
            for (int r = 0; r < combos.Count; r++)
            {
                // If two columns pick the same field, the later column overwrites the index. Such
                // a pair is also flagged and listed in DuplicatedItem, so ComboBoxSelectionError
                // stops the run.
                string comboItem = combos[r].SelctedItem;
                switch (comboItem)
                {
                    case ComboBoxListResource.CustomerCode:
                        customerComboIndex.CustomerCode = r;
                        break;
                    case ComboBoxListResource.CustomerName:
                        customerComboIndex.CustomerName = r;
                        // Only this case sets IsNameSelected, which makes the customer name
                        // mapping mandatory.
                        customerComboIndex.IsNameSelected = true;
                        break;
                    case ComboBoxListResource.CustomerNameKana:
                        customerComboIndex.CustomerNameKana = r;
                        break;
                    case ComboBoxListResource.CustomerZip:
                        customerComboIndex.CustomerZip = r;
                        break;
                    case ComboBoxListResource.CustomerAddress1:
                        customerComboIndex.CustomerAddress1 = r;
                        break;
                    case ComboBoxListResource.CustomerAddress2:
                        customerComboIndex.CustomerAddress2 = r;
                        break;
                    case ComboBoxListResource.CustomerTel:
                        customerComboIndex.CustomerTel = r;
                        break;
                    case ComboBoxListResource.CustomerFax:
                        customerComboIndex.CustomerFax = r;
                        break;
                    case ComboBoxListResource.CustomerDepartment:
                        customerComboIndex.CustomerDepartment = r;
                        break;
                    case ComboBoxListResource.CustomerPosition:
                        customerComboIndex.CustomerPosition = r;
                        break;
                    case ComboBoxListResource.CustomerSalesPeople:
                        customerComboIndex.CustomerSalesPeople = r;
                        break;
                    case ComboBoxListResource.CustomerTitle:
                        customerComboIndex.CustomerTitle = r;
                        break;
                    case ComboBoxListResource.CustomerMemo:
                        customerComboIndex.CustomerMemo = r;
                        break;
                    default:
                        break;

                }
                // 重複になっているコンボボックスの値を格納するループ
                if (combos[r].DuplicatedColor)
                {
                    var iname = combos[r].SelctedItem;
                    // duplicateFlag keeps each label listed only once; for example, three columns
                    // all set to TEL give a single TEL entry. DuplicatedItem is assigned only when
                    // the first duplicate appears, so it stays null when nothing collides.
                    if (!duplicateFlag.ContainsKey(iname))
                    {
                        duCombos.Add(combos[r].SelctedItem);
                        customerComboIndex.DuplicatedItem = duCombos;
                    }
                    duplicateFlag[iname] = iname;
                }
            }

            return customerComboIndex;
        }

        /// <summary>
        /// 製品コンボボックスの選択状況をリストにする
        /// </summary>
        /// <returns>createIndex型に関数内で作られる製品コンボボックス＋αのリスト</returns>
        private ComboBoxIndex ConvertProductColumnNum()
        {
            var parentModel = (CsvImportPopupViewModel)Parent;      // 親の資格
            ComboBoxIndex productComboIndex = new ComboBoxIndex();

            // 重複されている値を取得する
            List<string> duCombos = new List<string>();

            // 重複消去
            Dictionary<string, string> duplicateFlag = new Dictionary<string, string>();

            //コンボボックスが入っている情報取得
            for (int r = 0; r < combos.Count; r++)
            {
                var comboItem = combos[r].SelctedItem;
                // Same mapping as for customers, using the product labels; the product name case
                // marks the mandatory name as selected.
                switch (comboItem)
                {
                    case ComboBoxListResource.ProductCode:
                        productComboIndex.ProductCode = r;
                        break;
                    case ComboBoxListResource.ProductName:
                        productComboIndex.ProductName = r;
                        productComboIndex.IsNameSelected = true;
                        break;
                    case ComboBoxListResource.ProductNameKana:
                        productComboIndex.ProductNameKana = r;
                        break;
                    case ComboBoxListResource.ProductUnit:
                        productComboIndex.ProductUnit = r;
                        break;
                    case ComboBoxListResource.ProductEach:
                        productComboIndex.ProductEach = r;
                        break;
                    case ComboBoxListResource.ProductEachWith:
                        productComboIndex.ProductEachWith = r;
                        break;
                    case ComboBoxListResource.ProductTaxClass:
                        productComboIndex.ProductTaxClass = r;
                        break;
                    case ComboBoxListResource.ProductMemo:
                        productComboIndex.ProductMemo = r;
                        break;
                    default:
                        break;
                }
                // 重複になっているコンボボックスの値を格納するループ
                if (combos[r].DuplicatedColor)
                {
                    var iname = combos[r].SelctedItem;
                    // Each duplicated product label is recorded once, and DuplicatedItem stays
                    // null when no column is flagged.
                    if (!duplicateFlag.ContainsKey(iname))
                    {
                        duCombos.Add(combos[r].SelctedItem);
                        productComboIndex.DuplicatedItem = duCombos;
                    }
                    duplicateFlag[iname] = iname;
                }
            }

            return productComboIndex;
        }

        /// <summary>
        /// デフォルトの商品CSVのコンボボックスのインデックスをリストにする
        /// </summary>
        /// <returns>createIndex型に関数内で作られる商品CSVインデックス</returns>
        private ComboBoxIndex SetDefaultProductCsvVColumnNum()
        {
            // Fixed nine-column layout for the default product CSV: the ID first, then the fields
            // in the order of the product selection list.
            return new ComboBoxIndex()
            {
                ProductId = 0,
                ProductCode = 1,
                ProductName = 2,
                ProductNameKana = 3,
                ProductUnit = 4,
                ProductEach = 5,
                ProductEachWith = 6,
                ProductTaxClass = 7,
                ProductMemo = 8
            };
        }

        /// <summary>
        /// デフォルトの得意先CSVのコンボボックスのインデックスをリストにする
        /// </summary>
        /// <returns>createIndex型に関数内で作られる得意先CSVインデックス</returns>
        private static ComboBoxIndex SetDefaultCustomerCsvColumnNum()
        {
            // Fixed fourteen-column layout for the default customer CSV: the ID first, then the
            // fields in the order of the customer selection list.
            return new ComboBoxIndex()
            {
                CustomerId = 0,
                CustomerCode = 1,
                CustomerName = 2,
                CustomerNameKana = 3,
                CustomerZip = 4,
                CustomerAddress1 = 5,
                CustomerAddress2 = 6,
                CustomerTel = 7,
                CustomerFax = 8,
                CustomerDepartment = 9,
                CustomerPosition = 10,
                CustomerSalesPeople = 11,
                CustomerTitle = 12,
                CustomerMemo = 13
            };
        }

        #endregion

        #region DataErrorInfo メンバ

        /// <summary>
        /// GUIDチェック
        /// </summary>
        /// <param name="columnName">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        /// <returns>製品ステータス</returns>  
        private string GuidCheck(string columnName, ref string checkStr, Dictionary<string, string> csvIdDic, Dictionary<string, string> idDic)
        {
            try
            {
                // ステータスの作成
                string result = string.Empty;
                // Returns 追加, 更新 or エラー and records any error under columnName. Steps: parse the
                // value (malformed text throws into the catch), clear the field error, check the
                // value against csvIdDic and record it there, require the braces, then look the
                // lowercased value up in idDic.
                string erromsg = string.Empty;

                // 空の時はGuidがないので抜ける
                if (!string.IsNullOrEmpty(checkStr))
                {
                    // 一度null不許可のGuidに代入すると例外が発生する
                    Guid checkGuid = new Guid(checkStr);
                    // new Guid throws for malformed text, which sends control to the catch that
                    // reports GUIDエラー.
                    string ch = checkGuid.ToString("B");
                }

                // エラーメッセージを消す
                SetFieldDataError(columnName, erromsg, false);

                // CSVに重複がないかチェック
                var duplicateFlag = ValidateDuplicate(columnName, checkStr, csvIdDic);
                // 重複エラー用
                csvIdDic[checkStr ?? string.Empty] = checkStr;

                // duplicateFlag is true when the value was not seen earlier in the file. An empty
                // ID is never a duplicate, so an empty ID gives 追加.
                if (duplicateFlag)
                {
                    result = AddUpdateListResource.ProductAdd;
                }
                else
                {
                    result = AddUpdateListResource.ProductError;
                }

                // Guid also parses text without braces, but the file must use the braced form: the
                // same ID written without { and } parses and still returns エラー here.
                if (!string.IsNullOrEmpty(checkStr))
                {
                    //GUIDの先頭文字が{末尾文字が}でない場合エラー
                    if (checkStr.Substring(0, 1) != "{" || checkStr.Substring(checkStr.Length - 1, 1) != "}")
                    {
                        erromsg = "GUIDエラー";
                        SetFieldDataError(columnName, erromsg, false);
                        return AddUpdateListResource.ProductError;
                    }
                }

                //DBにあるかチェック
                if (!string.IsNullOrEmpty(checkStr) && idDic != null && idDic.ContainsKey((checkStr.ToLower())))
                {
                    // 重複してなければ
                    if (duplicateFlag)
                    {
                        //CSVの値をDBに存在していれば、製品更新
                        result = AddUpdateListResource.ProductUpdate;
                    }
                }

                // Uppercase hexadecimal in the file still matches the database through ToLower,
                // while csvIdDic compares the raw text, so two rows that differ only in letter
                // case are not counted as duplicates.
                return result;
            }
            catch (Exception)
            {
                // エラーメッセージ生成
                var erromsg = "GUIDエラー";
                // Parse failures are reported as a GUID error on the same field, and the row
                // status becomes エラー.
                SetFieldDataError(columnName, erromsg, false);
                return AddUpdateListResource.ProductError;

            }
        }

        /// <summary>
        /// 製品名・得意先名チェック
        /// </summary>
        /// <param name="columnName">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>
        private void NameCheck(string columnName, string checkStr, Dictionary<string, string> nameDic)
        {
            //必須チェック
            if (!ValidateRequired(columnName, checkStr))
            {
                // Each validator rewrites the same field's entry, so stopping at the first failure
                // keeps that failure's message; otherwise a later passing check would erase it.
                return;
            }

            //文字数チェック
            if (!ValidateStringNum(columnName, checkStr, LimitStringFifty))
            {
                // The duplicate check runs only for names that passed both checks. The name is
                // added to the set afterwards, so the first occurrence in the file passes and
                // later ones fail.
                return;
            }

            // 名称チェック
            if (IsNameChecked)
            {
                //重複チェック
                ValidateDuplicate(columnName, checkStr, nameDic);
                // 重複エラー用
                nameDic[checkStr] = checkStr;
            }
        }

        /// <summary>
        /// 製品コード・得意先コードチェック
        /// </summary>
        /// <param name="columnName">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        private void CodeCheck(string columnName, string checkStr, Dictionary<string, string> codeDic)
        {
            //半角英数カナチェック
            if (!ValidateHankakuAlphaNumericKana(columnName, checkStr))
            {
                // Codes are not required: an empty code passes the character and length checks.
                return;
            }

            //文字数チェック
            if (!ValidateStringNum(columnName, checkStr, LimitStringFifty))
            {
                // Example with the duplicate check on: a stored code A01 makes any row with A01
                // fail, and when two rows both hold B02 the first passes and the second fails.
                return;
            }

            // 名称チェック
            if (IsCodeChecked)
            {
                //重複チェック
                ValidateDuplicate(columnName, checkStr, codeDic);
                // 重複エラー用
                codeDic[checkStr] = checkStr;
            }
        }

        /// <summary>
        /// 製品名かな・得意先名かなチェック
        /// </summary>
        /// <param name="columnName">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        private void KanaStrNumCheck(string columnName, string checkStr)
        {
            //半角英数カナチェック
            if (!ValidateHankakuAlphaNumericKana(columnName, checkStr))
            {
                // The length check runs only after the character check passed, so the field keeps
                // the character error.
                return;
            }

            // 文字数チェック
            ValidateStringNum(columnName, checkStr, LimitStringFifty);
        }

        /// <summary>
        /// 製品単価チェック
        /// </summary>
        /// <param name="columnName">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        private void UnitPriceCheck(string columnName, string checkStr)
        {
            //数値チェック
            if (!ValidateNumeric(columnName, checkStr))
            {
                // Decimal places are checked only after the value parsed, because
                // ValidateDecimalPlace calls decimal.Parse, which throws on text it cannot parse.
                return;
            }

            // 小数桁数チェック
            ValidateDecimalPlace(columnName, checkStr);
        }

        /// <summary>
        /// 重複チェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <param name="dic">null許可の辞書</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateDuplicate(string columnStr, string checkStr, Dictionary<string, string> dic)
        {
            // Returns false and records 重複チェックエラー when the value is already a key. An empty value
            // or a null dictionary always passes, and passing clears the field's error.
            bool result = true;
            string erromsg = null;
            if (!string.IsNullOrEmpty(checkStr))
            {
                if (dic != null && dic.ContainsKey(checkStr))
                {
                    // エラーメッセージ生成
                    erromsg = "重複チェックエラー";
                    result = false;
                }
            }
            // ポップアップは後回しにして、直接メッセージ作成
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// 必須チェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateRequired(string columnStr, string checkStr)
        {
            // Null or empty text fails with 必須チェックエラー; anything else passes and clears the field's
            // error.
            bool result = true;
            string erromsg = null;
            if (string.IsNullOrEmpty(checkStr))
            {
                // エラーメッセージ生成
                erromsg = "必須チェックエラー";
                result = false;
            }
            // ポップアップは後回しにして、直接メッセージ作成
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// 半角英数カナチェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateHankakuAlphaNumericKana(string columnStr, string checkStr)
        {
            // 半角英数文字またはｱ-ﾝ゛ﾟ以外なら文字数が変わるので、それを利用する
            bool result = true;
            // Shift_JIS stores half-width letters, digits, symbols and half-width katakana in one
            // byte and full-width characters in two, so the byte count equals the length only for
            // all-single-byte text. Example: ABC gives 3 bytes for 3 characters and passes; two
            // full-width letters give 4 bytes for 2 characters and fail.
            string erromsg = null;
            if (!string.IsNullOrEmpty(checkStr))
            {
                Regex reg = new Regex("[a-zA-Z0-9｡-ﾟ]*");

                // 半角なら1バイト、全角なら2バイトの時に一致
                var sjisByteLength = Encoding.GetEncoding("Shift_JIS").GetByteCount(checkStr);
                if (checkStr.Length != sjisByteLength)
                {
                    // エラーメッセージ生成
                    erromsg = "半角英数カナチェックエラー";
                    result = false;
                }

                // 半角英数とｱ-ﾝゔﾟ以外の場合
                if (!reg.IsMatch(checkStr))
                {
                    // エラーメッセージ生成
                    erromsg = "半角英数カナチェックエラー";
                    result = false;
                }
            }
            // ポップアップは後回しにして、直接メッセージ作成
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// 文字数チェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <param name="reqNum">制限文字数</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateStringNum(string columnStr, string checkStr, int reqNum)
        {
            // Counts characters, not bytes, after removing CRLF pairs, so line breaks are not
            // counted. Example: 50 characters plus one line break pass a limit of 50, while 51
            // characters fail. Empty text always passes.
            bool result = true;
            string erromsg = null;
            if (!string.IsNullOrEmpty(checkStr))
            {
                var chSjisByteLength = checkStr.Replace("\r\n", "").Length;

                if (chSjisByteLength > reqNum)
                {
                    // エラーメッセージ生成
                    erromsg = string.Format("{0}文字の制限を超えています。", reqNum.ToString());
                    result = false;

                }
            }
            // ポップアップは後回しにして、直接メッセージ作成
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// 数値チェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateNumeric(string columnStr, string checkStr)
        {
            // Rejects any double-byte character, then requires decimal.TryParse with the current
            // culture's default number style, which accepts a sign, thousands separators and a
            // decimal point. Example: 1,234.5 passes, while full-width digits fail.
            bool result = true;
            decimal num;
            string erromsg = null;
            if (!string.IsNullOrEmpty(checkStr))
            {
                // 半角英数文字またはｱ-ﾝ゛ﾟ以外なら文字数が変わるので、それを利用する
                var chSjisByteLength = Encoding.GetEncoding("Shift_JIS").GetByteCount(checkStr);
                if (checkStr.Length != chSjisByteLength)
                {
                    // エラーメッセージ生成
                    erromsg = "数値チェックエラー";
                    result = false;
                }

                if (decimal.TryParse(checkStr, out num) == false)
                {
                    // エラーメッセージ生成
                    erromsg = "数値チェックエラー";
                    result = false;
                }
            }
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// カンマ・小数桁数チェック
        /// </summary>
        /// <param name="columnStr">カラム名</param>
        /// <param name="checkStr">チェック対象の記入内容</param>  
        /// <returns>true:OK false:NG</returns>
        private bool ValidateDecimalPlace(string columnStr, string checkStr)
        {
            // Called only after ValidateNumeric passed. It rejects negative values, more than four
            // decimal places, and integer parts that IntegraWholeNumCheck refuses. Example:
            // 100.12345 fails on five decimals, 12345678.5 passes, and 123456789 fails.
            bool result = true;
            string erromsg = string.Empty;
            if (!string.IsNullOrEmpty(checkStr))
            {
                // 負の値はエラー
                if (decimal.Parse(checkStr) < 0)
                {
                    // エラーメッセージ生成
                    erromsg = "数値桁数エラー";
                    result = false;
                }

                // Splitting on the point yields exactly two parts here, because the value already
                // parsed as a decimal.
                if (checkStr.Contains("."))
                {
                    // valueを、整数部分と小数部分に分割する
                    string[] str = checkStr.Split('.');
                    var intStr = str.ElementAt(0);  //整数部分
                    var decStr = str.ElementAt(1);  // 少数部分

                    if (!IntegraWholeNumCheck(intStr))
                    {
                        // エラーメッセージ生成
                        erromsg = "数値桁数エラー";
                        result = false;
                    }

                    //小数部分のチェック
                    if (decStr.Length > 4)
                    {
                        // エラーメッセージ生成
                        erromsg = "数値桁数エラー";
                        result = false;
                    }
                }
                else
                {
                    if (!IntegraWholeNumCheck(checkStr))
                    {
                        erromsg = "数値桁数エラー";
                        result = false;
                    }
                }
            }
            // ポップアップは後回しにして、直接メッセージ作成
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// 整数部分の桁数チェック
        /// </summary>
        /// <param name="target">処理対象の数値</param>  
        /// <returns>true:OK false:NG</returns>
        private bool IntegraWholeNumCheck(string target)
        {

            // With commas, the text must be strict thousands groups (one to three leading digits
            // and at most two more groups of three) and at most 10 characters, so 99,999,999 is
            // the largest accepted. Without commas, at most eight characters, so 99999999 is the
            // largest.
            if (target.Contains(","))
            {
                var regular = new Regex("^([0-9]{1,3}(,[0-9]{3}){0,2})$");
                // 3桁区切りチェック
                if (!regular.IsMatch(target))
                {
                    return false;
                }

                // 10文字を超えるならオーバーフロー
                if (target.Length > 10)
                {
                    return false;
                }
            }
            else
            {
                // 8文字を超えるならオーバーフロー
                if (target.Length > 8)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the tax type ID as text for a class name, or the default type's ID for an empty
        /// cell; an unknown name returns an empty string and records 課税区分エラー. Before matching,
        /// half-width and full-width spaces are removed and full-width parentheses become ASCII, so
        /// A （B） matches a stored name A(B). Otherwise the match is exact and the first hit wins.
        /// </summary>
        private string productTaxIdCheck(string columnStr, string checkStr)
        {
            string erromsg = string.Empty;
            string result = string.Empty;
            if (string.IsNullOrEmpty(checkStr))
            {
                var taxType = this.TaxTypeUtility.GetDefaultTaxType();
                result = taxType.ID.ToString();
            }
            else
            {
                var text = checkStr.Replace(" ", "").Replace("　", "").Replace("（", "(").Replace("）", ")");

                foreach (var item in this.TaxTypeUtility.GetTaxType())
                {
                    if (text == item.Name)
                    {
                        result = item.ID.ToString();
                        break;
                    }
                }

                if (string.IsNullOrEmpty(result))
                {
                    erromsg = "課税区分エラー";
                }
            }
            SetFieldDataError(columnStr, erromsg, false);
            return result;
        }

        /// <summary>
        /// Flags both the tax-included price and the tax class when the tax type is the exemption
        /// type and a tax-included price is present. It never clears these errors; clearing is done
        /// by the per-field checks that run for each row.
        /// </summary>
        private void taxClassIntegrityCheck(string ProductEachWith, string ProductTaxId)
        {
            var erromsg = string.Empty;
            if (ProductTaxId == this.TaxTypeUtility.GetTaxExemptionTaxType().ID.ToString()
                && !string.IsNullOrEmpty(ProductEachWith))
            {
                erromsg = "整合性エラー";
                SetFieldDataError("ProductEachWith", erromsg, false);
                SetFieldDataError("ProductTaxClass", erromsg, false);
            }
        }

        #endregion

        /// <summary>
        /// フィールドの入力エラー情報を設定します。
        /// </summary>
        /// <param name="fieldName">フィールド名</param>
        /// <param name="error">エラー情報</param>
        /// <param name="raiseNotification">エラー情報変更通知を出すかを表す値。true:出す、false出さない。</param>
        private void SetFieldDataError(string fieldName, string error, bool raiseNotification)
        {
            // 空文字はnullにしておかないとバリデーションがうまく動かない
            if (string.IsNullOrEmpty(error))
            {
                // An empty message means the field passed: its entry is removed, and the row
                // summary is cleared only when no other field still has an error.
                this._dataErrors.Remove(fieldName);
                if (this._dataErrors.Count == 0)
                {
                    SetRecordDataError(null, true);
                }
            }
            else
            {
                // Every failing field sets the same row summary, which the Check*Field loops use
                // to mark the row as not importable.
                this._dataErrors[fieldName] = error;
                SetRecordDataError("この行は取り込みできません。", true);
            }
        }

        /// <summary>
        /// レコードの入力エラー情報を設定します。
        /// </summary>
        /// <param name="error">エラー情報</param>
        /// <param name="raiseNotification">エラー情報変更通知を出すかを表す値。true:出す、false出さない。</param>
        private void SetRecordDataError(string error, bool raiseNotification)
        {
            // Writes the backing field only, so the DataError setter and its notification are
            // bypassed.
            if (this._dataError != error)
            {
                this._dataError = error;
            }
        }

        /// <summary>
        /// Labels shown in the column selection lists. The same constants are the switch keys in
        /// ConvertCustomerColumnNum and ConvertProductColumnNum, so changing a label changes both.
        /// CustomerID and ProductID are not offered in the lists; ID columns exist only in the
        /// fixed default layouts. The two memo labels share one text but never appear in the same
        /// list.
        /// </summary>
        public class ComboBoxListResource
        {
            public const string CustomerID = "得意先ID";
            public const string CustomerCode = "得意先コード";
            public const string CustomerName = "得意先名";
            public const string CustomerNameKana = "得意先名カナ";
            public const string CustomerZip = "郵便番号";
            public const string CustomerAddress1 = "住所1";
            public const string CustomerAddress2 = "住所2";
            public const string CustomerTel = "TEL";
            public const string CustomerFax = "FAX";
            public const string CustomerDepartment = "部署";
            public const string CustomerPosition = "役職";
            public const string CustomerSalesPeople = "担当者";
            public const string CustomerTitle = "敬称";
            public const string CustomerMemo = "メモ";
            public const string ProductID = "商品ID";
            public const string ProductCode = "商品コード";
            public const string ProductName = "商品名";
            public const string ProductNameKana = "商品名カナ";
            public const string ProductUnit = "単位";
            public const string ProductEach = "税抜単価";
            public const string ProductEachWith = "税込単価";
            public const string ProductTaxClass = "課税区分";
            public const string ProductMemo = "メモ";
            /// <summary>
            /// Marks a column as not imported; colm_SelectedItemChanged never treats it as a
            /// duplicate.
            /// </summary>
            public const string mushi = "<<無視>>";
        }

        /// <summary>
        /// Row status texts returned by GuidCheck and shown on the confirmation screen; customer
        /// rows use the same values despite the Product prefix. The row loops also write the
        /// literal エラー, which equals ProductError.
        /// </summary>
        public class AddUpdateListResource
        {
            public const string ProductAdd = "追加";
            public const string ProductUpdate = "更新";
            public const string ProductError = "エラー";
        }
    }
}

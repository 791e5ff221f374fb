/*
 * Part of the invoice editing view model that handles the header fields, saving, page stepping and
 * the item-row table with its copy/cut clipboard. Header values are exposed as get-only
 * ValueWrapper properties. The save commands can reopen a blank form filled from the first stored
 * setting record. The row clipboard is two lists of rows, with IsRowCopying and IsRowCutting kept
 * equal to their counts by UpdateCopyCutStatus. Paste and insert commands get rows from
 * GetItemsForPaste and place them at the target row's DataIndex in FormItems. They then set
 * unspecified rows above to Product, recompute the total with IsLoading set, and rebuild the pages
 * with UpdateFormPages(true).
 */
namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Unity;

    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Model.Helpers;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;
    using Obtato.Seikyu.Presentation.FormEdit.Common;
    using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;



    /// <summary>
    /// 請求書編集画面VM
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        #region プロパティ

        /// <summary>テーブル行数情報</summary>
        public TableRowCountArgs TableRowCount { get; set; }
        
        /// <summary>品目明細</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ObservableCollection<FormItemRowDataViewModel> FormItems
        {
            // Get-only: callers change the rows inside the collection, not the collection
            // instance.
            get { return this._formItems; }
        }

        #region 「品目明細の取扱不可分離商品判定処理を通知するか」プロパティ

        /// <summary>
        /// 「品目明細の取扱不可分離商品判定処理を通知するか」
        /// </summary>
        public bool IsNotifiedItemRowTypeChanged
        {
            get
            {
                return this._isNotifiedItemRowTypeChanged;
            }

            set
            {
                // The event is raised only when the value actually changes, using the cached args
                // instance; the two clipboard flags below follow the same pattern.
                if (this._isNotifiedItemRowTypeChanged != value)
                {
                    this._isNotifiedItemRowTypeChanged = value;
                    this.NotifyPropertyChanged(_isNotifiedItemRowTypeChangedChangeArgs);
                }
            }
        }

        #endregion

        #region プロパティ「行をコピーしているか」

        /// <summary>
        /// 行をコピーしているか
        /// </summary>
        public bool IsRowCopying
        {
            get
            {
                return this._isRowCopying;
            }
            
            set
            {
                // Normally written only by UpdateCopyCutStatus, so it mirrors CopyFormItems.Count
                // > 0.
                if (this._isRowCopying != value)
                {
                    this._isRowCopying = value;
                    this.NotifyPropertyChanged(_isRowCopyingChangeArgs);
                }
            }
        }

        #endregion

        #region プロパティ「行を切り取っているか」

        /// <summary>
        /// 行を切り取っているか
        /// </summary>
        public bool IsRowCutting
        {
            get
            {
                return this._isRowCutting;
            }

            set
            {
                // Normally written only by UpdateCopyCutStatus, so it mirrors CutFormItems.Count >
                // 0.
                if (this._isRowCutting != value)
                {
                    this._isRowCutting = value;
                    this.NotifyPropertyChanged(_isRowCuttingChangeArgs);
                }
            }
        }

        #endregion

        /// <summary>行コピーのクリップボード</summary>
        public List<FormItemRowDataViewModel> CopyFormItems
        {
            // A plain List that raises no change events of its own; after changing it, call
            // UpdateCopyCutStatus so IsRowCopying and the bindings on it follow.
            get { return this._copyFormItems; }
        }

        /// <summary>行カットのクリップボード</summary>
        public List<FormItemRowDataViewModel> CutFormItems
        {
            // A plain List like CopyFormItems; IsRowCutting reflects it only after
            // UpdateCopyCutStatus runs.
            get { return this._cutFormItems; }
        }

        /// <summary>
        /// ページリストの領域辞書
        /// </summary>
        public Dictionary<Guid, ObservableCollection<PageViewModel>> PagesDictionary
        {
            get
            {
                return this._pagesDictionary;
            }
        }

        /// <summary>番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> FormNo
        {
            // Each header field is a get-only ValueWrapper, so bindings edit the wrapped Value
            // rather than replacing the wrapper.
            get { return this._formNo; }
        }

        /// <summary>日付</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<DateTime?> FormDate
        {
            get { return this._formDate; }
        }

        /// <summary>摘要</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> Abstract
        {
            get { return this._abstract; }
        }

        /// <summary>差出人事業所名</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BusinessName
        {
            get { return this._businessName; }
        }

        /// <summary>差出人事業所郵便番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> OwnZip
        {
            get { return this._ownZip; }
        }

        /// <summary>差出人事業所住所1行目</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> OwnAddress1
        {
            get { return this._ownAddress1; }
        }

        /// <summary>差出人事業所住所2行目</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> OwnAddress2
        {
            get { return this._ownAddress2; }
        }

        /// <summary>差出人事業所電話番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> OwnTel
        {
            get { return this._ownTel; }
        }

        /// <summary>差出人事業所FAX番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> OwnFax
        {
            get { return this._ownFax; }
        }

        /// <summary>担当者</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> SalesPerson
        {
            get { return this._salesPerson; }
        }

        /// <summary>差出人事業所番号</summary>
        public ValueWrapper<string> BusinessNumber
        {
            // Unlike the header fields around it, this property and BusinessNumberTitle carry no
            // Hierarchy attribute.
            get { return this._businessNumber; }
        }

        /// <summary>差出人事業所番号タイトル</summary>
        public ValueWrapper<string> BusinessNumberTitle
        {
            get { return this._businessNumberTitle; }
        }

        /// <summary>支払先銀行名</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BankName
        {
            get { return this._bankName; }
        }

        /// <summary>支払先銀行略称</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BankKana
        {
            get { return this._bankKana; }
        }

        /// <summary>支払先銀行コード</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BankCode
        {
            get { return this._bankCode; }
        }

        /// <summary>支払先銀行支店名</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BranchName
        {
            get { return this._branchName; }
        }

        /// <summary>支払先支店略称</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BranchKana
        {
            get { return this._branchKana; }
        }

        /// <summary>支払先銀行支店コード</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> BranchCode
        {
            get { return this._branchCode; }
        }

        /// <summary>支払先預金種別</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> AccountType
        {
            get { return this._accountType; }
        }

        /// <summary>支払先口座番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> AccountNumber
        {
            get { return this._accountNumber; }
        }

        /// <summary>支払先口座名称</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> AccountName
        {
            get { return this._accountName; }
        }

        /// <summary>支払先口座略称</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> AccountKana
        {
            get { return this._accountKana; }
        }

        /// <summary>請求先コード</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerCode
        {
            get { return this._customerCode; }
        }

        /// <summary>請求先名</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerName
        {
            get { return this._customerName; }
        }

        /// <summary>請求先郵便コード</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerZip
        {
            get { return this._customerZip; }
        }

        /// <summary>請求先ビルド住所1行目</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerAddress1
        {
            get { return this._customerAddress1; }
        }

        /// <summary>請求先ビルド住所2行目</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerAddress2
        {
            get { return this._customerAddress2; }
        }

        /// <summary>請求先電話番号</summary>
        [Hierarchy(StatusType = TargetType.Normal)]
        public ValueWrapper<string> CustomerTel
        {
            get { return this._customerTel; }
        }

        #endregion プロパティ

        #region コマンド

        /// <summary>
        /// 請求書を保存して新規請求書を開く
        /// </summary>
        /// <param name="obj">引数</param>
        private void SaveFormDataNewFormOpen(Object obj)
        {
            // When IManager has not begun, a null argument ends the command before anything is
            // saved; when it has begun, a null argument still goes on to save.
            if (!this.IManager.IsBegin)
            {
                if (obj == null)
                {
                    return;
                }
            }

            // Nothing is reset or replaced unless SaveForm reports success.
            if (!this.SaveForm(obj))
            {
                return;
            }

            // _suspendTaxCheck stays set while the popups are closed and UseTaxDate and TaxDate
            // are reset, and is cleared once they hold their new values.
            this._suspendTaxCheck = true;

            this.CloseErrorPopup(PopupErrorType.FukkoTokubetuZei);
            this.CloseErrorPopup(PopupErrorType.Shouhizei);

            IDaoManager dmanager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            this.SetAutoCompletePanelList(dmanager);

            // IManager.End is called before the new FormBase is created and before this view model
            // is removed from the founder.
            this.IManager.End();
            FormBase form = FormTypeHelper.CreateIForm(this.Founder.FormType, Guid.NewGuid());
            form.Layout = this.Layout;

            // 適用開始日入力チェックを解除
            this.UseTaxDate.Value = false;
            // TaxDate is reset to today's date with the time part dropped.
            this.TaxDate.Value = DateTime.Now.Date;

            //Historyを解除
            this.Founder.IsHistory = false;

            // 新規フォームフラグを有効に変更
            this.Founder.IsNewForm = true;

            this._suspendTaxCheck = false;

            // Only the first setting record is read; with no record, the new form keeps whatever
            // values CreateIForm gave it.
            var ownerInfo = dmanager.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).FirstOrDefault();
            if (ownerInfo != null)
            {
                form.BusinessName = ownerInfo.UserInfo.BusinessName;
                form.OwnZip = ownerInfo.UserInfo.Zip;
                form.OwnAddress1 = ownerInfo.UserInfo.Address1;
                form.OwnAddress2 = ownerInfo.UserInfo.Address2;
                form.OwnTel = ownerInfo.UserInfo.Tel;
                form.OwnFax = ownerInfo.UserInfo.Fax;
                // The business number is copied only for DeliveryInvoice and Detailed forms; the
                // other form types leave it unset.
                if (form.FormType == FormType.DeliveryInvoice || form.FormType == FormType.Detailed)
                {
                    form.BusinessNumber = ownerInfo.UserInfo.BusinessNumber;
                }
                form.BankName = ownerInfo.AccountInfo.BankName;
                form.BankKana = ownerInfo.AccountInfo.BankKana;
                form.BankCode = ownerInfo.AccountInfo.BankCode;
                form.BranchName = ownerInfo.AccountInfo.BranchName;
                form.BranchKana = ownerInfo.AccountInfo.BranchKana;
                form.BranchCode = ownerInfo.AccountInfo.BranchCode;
                form.AccountType = ownerInfo.AccountInfo.AccountType;
                form.AccountNumber = ownerInfo.AccountInfo.AccountNumber;
                form.AccountName = ownerInfo.AccountInfo.AccountName;
                form.AccountKana = ownerInfo.AccountInfo.AccountKana;
            }

            //元データがどれだったのか判らなくするため
            this.Founder.OriginalDataSourceType = null;

            // 読み込み直後からコントロールサイズを画像を拡大しないためにタイミングを合わせる
            var founder = this.Founder;
            // Founder and ControlSize are copied into locals so the callback does not read them
            // through this view model after it has been removed from FormViewModels.
            var size = this.ControlSize;
            this.Founder.RegisterReadyForDelayLoadingCallback(() =>
            {
                // When the delayed-loading callback runs, the size goes to the first view model in
                // the founder's list, or to none if the list is empty.
                var target = founder.FormViewModels.AsEnumerable().FirstOrDefault();
                if (target != null)
                {
                    target.SetControlSize(size);
                }
            });

            // This view model is removed before the new form is initialized, so the founder's list
            // no longer holds the saved form.
            this.Founder.FormViewModels.Remove(this);
            if (this.Founder.DataSourceType == DataSourceType.Template)
            {
                // テンプレート編集の場合
                this.Founder.InitializeCreateFormTemplate(form, this.Founder.OriginalDataSourceType);
            }
            else 
            {
                // OriginalDataSourceType was set to null above, so both branches pass null as the
                // original source type.
                this.Founder.InitializeCreateForm(form, this.Founder.OriginalDataSourceType);
            }
        }

        /// <summary>
        /// 請求書を保存する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>保存できたらtrue、そうでなければfalse</returns>
        private Boolean SaveFormData(object obj)
        {
            // On a failed save the popups stay open and the form is not refilled.
            if (!this.SaveForm(obj))
            {
                return false;
            }

            // Both tax error popups are closed before the form is refilled.
            this.CloseErrorPopup(PopupErrorType.FukkoTokubetuZei);
            this.CloseErrorPopup(PopupErrorType.Shouhizei);

            // FillFormメソッドを改めて呼び出し、ページや請求書ヘッダのコントロールへのデータバインドを初期化する
            this.Founder.AfterTheFormIsSavedCommand.Execute(null);

            return true;
        }

        #region 次へボタンを実行可能か取得する

        /// <summary>
        /// 次へボタンを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>次へボタンが実行可能ならtrue。そうでなければfalse</returns>
        private Boolean CanMoveNextPage(object obj)
        {
            // IndexOf returns -1 when CurrentPage is not in Pages, which gives index 0, so the
            // button is enabled whenever Pages is non-empty; with 3 pages and the current page at
            // 2, index 3 is not below 3, so it is disabled.
            var index = this.Pages.IndexOf(this.CurrentPage) + 1;
            return index < this.Pages.Count;
        }

        #endregion

        #region 次へボタンを実行する

        /// <summary>
        /// 次へボタンを実行する
        /// </summary>
        /// <param name="obj">引数</param>
        private void MoveNextPage(object obj)
        {
            // CancelSave is cleared before IsNextPageButtonFocus is set and checked right after,
            // so anything that sets CancelSave in response to the focus change stops the move.
            this.Founder.CancelSave = false;
            this.IsNextPageButtonFocus = true;

            if (this.Founder.CancelSave)
            {
                return;
            }

            var index = this.Pages.IndexOf(this.CurrentPage) + 1;
            // Checked again here because the command can run without CanMoveNextPage having been
            // asked.
            if (index >= this.Pages.Count)
            {
                return;
            }

            this.CurrentPage = this.Pages[index];
            // The newly current page gets its tables updated right after the switch.
            this.CurrentPage.UpdateTables();
        }
        #endregion

        #region 前へボタンを実行可能か取得する

        /// <summary>
        /// 前へボタンを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>前へボタンが実行可能ならtrue。そうでなければfalse</returns>
        private Boolean CanMovePreviousPage(object obj)
        {
            // At the first page the index is -1 and the button is disabled; when CurrentPage is
            // not in Pages the index is -2, which is also disabled.
            var index = this.Pages.IndexOf(this.CurrentPage) - 1;
            return index < this.Pages.Count && !(index < 0);
        }

        #endregion

        #region 前へボタンを実行する

        /// <summary>
        /// 前へボタンを実行する
        /// </summary>
        /// <param name="obj">引数</param>
        private void MovePreviousPage(object obj)
        {
            // CancelSave is cleared before IsPreviousPageButtonFocus is set and checked right
            // after, as in MoveNextPage.
            this.Founder.CancelSave = false;
            this.IsPreviousPageButtonFocus = true;

            if (this.Founder.CancelSave)
            {
                return;
            }

            var index = this.Pages.IndexOf(this.CurrentPage) - 1;

            if (index >= this.Pages.Count || index < 0)
            {
                return;
            }

            var preViewPage = this.Pages[index];

            this.CurrentPage = preViewPage;
            this.CurrentPage.UpdateTables();
        }
        #endregion

        /// <summary>
        /// 「品目明細行を更新」コマンドを実行する
        /// </summary>
        /// <param name="obj">引数</param>
        public void RefreshItemRows(object obj)
        {
            // Rebuilds the pages with the same UpdateFormPages(true) call that every row edit
            // below uses.
            this.UpdateFormPages(true);
        }

        #region 「品目明細：取扱不可分離商品判定を通知する」コマンドを実行する

        /// <summary>
        /// 「品目明細：取扱不可分離商品判定を通知する」コマンドを実行する
        /// </summary>
        /// <param name="rowData">行データ</param>
        private void NotifiedItemRowTypeChanged(FormItemRowDataViewModel rowData)
        {
            // The flag is also cleared while the loop runs, so a call that re-enters this method
            // during the loop returns at once.
            if (!this.IsNotifiedItemRowTypeChanged)
            {
                return;
            }

            this.IsNotifiedItemRowTypeChanged = false;

            // Only rows above rowData are visited; rowData and the rows after it stay untouched,
            // and if rowData is not in FormItems every row is visited.
            foreach (var data in this.FormItems)
            {
                if (data == rowData)
                {
                    break;
                }

                // Rows that already have a type keep it and keep their tax rate.
                if (data.ItemType != ItemType.Unspecified)
                {
                    continue;
                }

                //入力済み行であれば品名種別を『項目』に変更
                //『項目』に変更した場合の税率の変更
                data.ItemType = ItemType.Product;
                data.UpdateTaxRateToDefault();
            }

            // The flag is set back to true rather than to the value it had on entry, which is
            // always true at this point because the method returns early when it is false.
            this.IsNotifiedItemRowTypeChanged = true;
        }

        #endregion

        #region 編集UI動作

        #region 「クリップボードの状態を更新」コマンドを実行する

        /// <summary>
        /// 「クリップボードの状態を更新」コマンドを実行する
        /// </summary>
        private void UpdateCopyCutStatus()
        {
            // Derives both flags from the list counts; the setters raise change notifications only
            // when a flag flips.
            this.IsRowCopying = (this.CopyFormItems.Count > 0);
            this.IsRowCutting = (this.CutFormItems.Count > 0);
        }

        #endregion

        #region 「品目明細行：クリップボードにコピー追加」コマンドを実行する

        /// <summary>
        /// 「品目明細行：クリップボードにコピー追加」コマンドを実行する
        /// </summary>
        /// <param name="rowData">行データ</param>
        private void AddCopyClipboard(FormItemRowDataViewModel rowData)
        {
            // Both lists are cleared first, so the clipboard then holds this single row and no cut
            // row at the same time.
            this.ResetClipboard(null);

            rowData.IsCopying = true;
            this.CopyFormItems.Add(rowData);
            this.UpdateCopyCutStatus();
        }
        #endregion

        #region 「品目明細行：クリップボードからコピー削除」コマンドを実行する

        /// <summary>
        /// 「品目明細行：クリップボードからコピー削除」コマンドを実行する
        /// </summary>
        /// <param name="rowData">行データ</param>
        private void RemoveCopyClipboard(FormItemRowDataViewModel rowData)
        {
            // A null argument clears every copied row and its IsCopying mark; otherwise only the
            // given row is removed.
            if (rowData == null)
            {
                foreach (var target in this.CopyFormItems)
                {
                    target.IsCopying = false;
                }

                this.CopyFormItems.Clear();
            }
            else
            {
                // List.Remove does nothing if the row is not present, but the row's IsCopying is
                // still set to false.
                this.CopyFormItems.Remove(rowData);
                rowData.IsCopying = false;
            }

            this.UpdateCopyCutStatus();
        }
        #endregion

        #region 「品目明細行：クリップボードに切り取り追加」コマンドを実行する

        /// <summary>
        /// 「品目明細行：クリップボードに切り取り追加」コマンドを実行する
        /// </summary>
        /// <param name="rowData">行データ</param>
        private void AddCutClipboard(FormItemRowDataViewModel rowData)
        {
            // Clearing both lists first keeps the cut clipboard to this single row, with no copied
            // row beside it.
            this.ResetClipboard(null);

            rowData.IsCutting = true;
            this.CutFormItems.Add(rowData);

            this.UpdateCopyCutStatus();
        }
        #endregion

        #region 「品目明細行：クリップボードから切り取り削除」コマンドを実行する

        /// <summary>
        /// 「品目明細行：クリップボードから切り取り削除」コマンドを実行する
        /// </summary>
        /// <param name="rowData">行データ</param>
        private void RemoveCutClipboard(FormItemRowDataViewModel rowData)
        {
            // A null argument clears every cut row and its IsCutting mark; otherwise only the
            // given row is removed.
            if (rowData == null)
            {
                foreach (var target in this.CutFormItems)
                {
                    target.IsCutting = false;
                }

                this.CutFormItems.Clear();
            }
            else
            {
                this.CutFormItems.Remove(rowData);
                rowData.IsCutting = false;
            }

            this.UpdateCopyCutStatus();
        }
        #endregion

        #region 「クリップボードをリセットする」コマンドを実行する

        /// <summary>
        /// 「クリップボードをリセットする」コマンドを実行する
        /// </summary>
        /// <param name="obj">引数</param>
        private void ResetClipboard(object obj)
        {
            // Iterates over array snapshots, so a change to the lists during the loop cannot break
            // the enumeration.
            foreach (var target in this.CopyFormItems.ToArray())
            {
                target.IsCopying = false;
            }

            foreach (var target in this.CutFormItems.ToArray())
            {
                target.IsCutting = false;
            }

            // IsRowCopying and IsRowCutting are not refreshed here; callers that need them to
            // match the now empty lists call UpdateCopyCutStatus.
            this.CopyFormItems.Clear();
            this.CutFormItems.Clear();
        }
        #endregion

        #region 「品目明細行：削除」コマンドを実行する

        /// <summary>
        /// 「品目明細行：削除」コマンドを実行する
        /// </summary>
        /// <param name="target">処理対象</param>
        private void RemoveFormItemRows(FormItemRowDataViewModel target)
        {
            this.FormItems.Remove(target);
            // A deleted row is also dropped from both clipboards, so a later paste cannot bring it
            // back.
            if (this.CopyFormItems.Contains(target))
            {
                this.CopyFormItems.Remove(target);
            }

            if (this.CutFormItems.Contains(target))
            {
                this.CutFormItems.Remove(target);
            }

            this.UpdateCopyCutStatus();

            // Each row edit runs CalculateTotalPrice with IsLoading set and afterwards sets it to
            // false, not back to its earlier value.
            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            this.UpdateFormPages(true);
            // After deletion the pages are rebuilt first and OnChangeItemsTaxRate runs last.
            this.OnChangeItemsTaxRate();
        }

        #endregion

        #region 「品目明細行：貼り付け行の取得」コマンドを実行する

        /// <summary>
        /// 「品目明細行：貼り付け行の取得」コマンドを実行する
        /// </summary>
        /// <returns>処理対象リスト</returns>
        private IEnumerable<FormItemRowDataViewModel> GetItemsForPaste()
        {
            //クリップボードのカット配列からの場合
            if (this.IsRowCutting)
            {
                // Cut takes precedence over copy; ordering by list position keeps the order in
                // which rows were added. The query is lazy and reads CutFormItems each time it is
                // enumerated, so callers must use it before the clipboard is cleared.
                return this.CutFormItems.OrderBy(i => this.CutFormItems.IndexOf(i));
            }

            //クリップボードのコピー配列からの場合
            if (this.IsRowCopying)
            {
                // Copied rows are returned as clones, so the rows left in the table stay where
                // they are and each paste adds new row objects.
                var results = this.CopyFormItems.OrderBy(i => this.CopyFormItems.IndexOf(i));
                var copies = new List<FormItemRowDataViewModel>();
                foreach (var result in results)
                {
                    copies.Add(result.Clone() as FormItemRowDataViewModel);
                }
                return copies;
            }
            // Null is returned when neither clipboard flag is set.
            return null;
        }
        #endregion

        #region 「品目明細行：貼り付け」コマンドを実行する

        /// <summary>
        /// 「品目明細行：貼り付け」コマンドを実行する
        /// </summary>
        /// <param name="target">処理対象</param>
        private void PasteFormItemRows(FormItemRowDataViewModel target)
        {
            // Both branches run if both flags are true; since adding to either list clears both,
            // normally only one list has rows.
            if (this.IsRowCopying)
            {
                this.PasteCopiedItemRows(target);
            }

            if (this.IsRowCutting)
            {
                this.PasteCuttedItemRows(target);
            }

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;
        }

        /// <summary>
        /// 切り取りアイテム行を貼り付ける
        /// </summary>
        /// <param name="target">切る対象</param>
        private void PasteCuttedItemRows(FormItemRowDataViewModel target)
        {
            // Pasting cut rows overwrites rows: up to one row per cut row is removed starting at
            // the target, then the cut rows are moved into that gap. Example with A B C D E
            // (DataIndex 0..4), B cut and pasted on D: D is removed giving A B C E; B is removed
            // giving A C E; B's DataIndex 1 is below 3, so index2 becomes 1 and B goes in at 2,
            // giving A C B E.
            var index = target.DataIndex;
            var index2 = 0;
            var copies = this.GetItemsForPaste();
            foreach (var copy in copies)
            {
                // Removal stops at the end of the list, so pasting near the bottom removes fewer
                // rows than were cut.
                if (index >= this.FormItems.Count())
                {
                    break;
                }

                this.FormItems.RemoveAt(index);
            }

            // Reverse reads the lazy cut list again, so the cut rows are still found here. index2
            // is not reset between rows, so each cut row that lay above the target moves the
            // insert point up by one more.
            foreach (var data in copies.Reverse())
            {
                this.FormItems.Remove(data);
                if (data.DataIndex < index)
                {
                    index2++;
                }

                this.FormItems.Insert(index - index2, data);
            }

            // First is taken before ResetClipboard empties CutFormItems, because the lazy cut list
            // would then have no rows.
            this.NotifiedItemRowTypeChanged(copies.AsEnumerable().First());
            this.ResetClipboard(null);

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            this.UpdateFormPages(true);
        }

        /// <summary>
        /// コピーアイテム行を貼り付ける
        /// </summary>
        /// <param name="target">貼り付け前の行</param>
        private void PasteCopiedItemRows(FormItemRowDataViewModel target)
        {
            // Copied rows overwrite rows starting at the target. Example with A B C D, B copied
            // and pasted on C (index 2): C is removed giving A B D, then the clone is inserted at
            // 2, giving A B B' D.
            var index = target.DataIndex;

            var copies = this.GetItemsForPaste();

            // copies is a list of clones here, so Count and the later Reverse see the same rows.
            for (var i = 0; i < copies.Count(); i++)
            {
                if (index >= this.FormItems.Count())
                {
                    break;
                }

                this.FormItems.RemoveAt(index);
            }

            // Inserting in reverse order at one fixed index leaves the rows in clipboard order:
            // inserting Y then X at i gives X Y.
            foreach (var data in copies.Reverse())
            {
                this.FormItems.Insert(index, data);
            }

            // The copy clipboard is not reset, so the same rows can be pasted again, each time as
            // fresh clones.
            this.NotifiedItemRowTypeChanged(copies.AsEnumerable().First());

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            this.UpdateFormPages(true);
        }
        #endregion

        #region 「品目明細行：挿入」コマンドを実行する

        /// <summary>
        /// 「品目明細行：挿入」コマンドを実行する
        /// </summary>
        /// <param name="target">処理対象</param>
        private void InsertFormItemRows(FormItemRowDataViewModel target)
        {
            // The new row is inserted at the target's DataIndex, so the target and every row after
            // it move down by one.
            var index = target.DataIndex;

            FormItemRowDataViewModel newRow;
            if (this.Layout.FormType == FormType.Detailed)
            {
                newRow = new FormDetailedItemRowDataViewModel();
            }
            else
            {
                newRow = new FormItemRowDataViewModel();
            }

            // IsLoading stays set on the new row while its tax choices, type and rate are filled
            // in, and is cleared only after InitializeChild and ParentContent.
            newRow.IsLoading = true;

            // 税率の選択肢をコピー
            this.TaxRateTypeList.ForEach(newRow.TaxRateTypeList.Add);
            //品名種別は『項目』に変更
            newRow.ItemType = ItemType.Product;
            //『項目』に変更した場合の税率の変更
            var defalutTaxRate = TaxRateTypeUtility.GetDefaultTaxRateType(this.TaxBaseDate);
            // The default rate is chosen from TaxBaseDate, so rows inserted under a different base
            // date can get different defaults.
            newRow.TaxRateTypeID = defalutTaxRate.ID;
            //あとはざっくり
            this.InitializeChild(newRow);
            newRow.ParentContent = this;
            newRow.IsLoading = false;

            this.FormItems.Insert(index, newRow);

            // Rows above the new one that are still Unspecified become Product with their default
            // tax rate.
            this.NotifiedItemRowTypeChanged(newRow);

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            this.UpdateFormPages(true);
        }

        #endregion

        #region 「品目明細行：挿入_クリップボードコピー」コマンドを実行する

        /// <summary>
        /// 「品目明細行：挿入_クリップボードコピー」コマンドを実行する
        /// </summary>
        /// <param name="target">処理対象</param>
        private void InsertCopyItemRows(FormItemRowDataViewModel target)
        {
            var index = target.DataIndex;

            var copies = this.GetItemsForPaste();
            foreach (var data in copies.Reverse())
            {
                // Clones are inserted before the target without replacing any row, in clipboard
                // order because of the reversed loop.
                this.FormItems.Insert(index, data);
            }

            this.NotifiedItemRowTypeChanged(copies.AsEnumerable().First());
            // The clipboard is emptied after one insert, unlike PasteCopiedItemRows, which keeps
            // it.
            this.ResetClipboard(null);

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;
            
            this.UpdateFormPages(true);
        }

        #endregion

        #region 「品目明細行：挿入_クリップボードカット」コマンドを実行する

        /// <summary>
        /// 「品目明細行：挿入_クリップボードカット」コマンドを実行する
        /// </summary>
        /// <param name="target">処理対象</param>
        private void InsertCutItemRows(FormItemRowDataViewModel target)
        {
            var index = target.DataIndex;

            var copies = this.GetItemsForPaste();


            foreach (var data in copies.Reverse())
            {
                // When the row lies above the target, removing it first shifts the target up by
                // one. Example with A B C D (DataIndex 0..3), B cut and inserted at D: loc becomes
                // 2, removing B gives A C D, inserting at 2 gives A C B D, so B ends up just above
                // D.
                var loc = index;
                if (data.DataIndex < loc)
                {
                    loc--;
                }

                this.FormItems.Remove(data);
                this.FormItems.Insert(loc, data);
            }

            // First must be read before ResetClipboard empties CutFormItems, because copies is the
            // lazy cut query.
            this.NotifiedItemRowTypeChanged(copies.AsEnumerable().First());
            this.ResetClipboard(null);

            this.IsLoading = true;
            this.CalculateTotalPrice();
            this.IsLoading = false;

            this.UpdateFormPages(true);
        }

        #endregion
        #endregion

        #region コマンドのCanExecute

        /// <summary>
        /// 「品目明細行：挿入_クリップボードコピー行＞0行」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：挿入_クリップボードコピー行＞0行」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanInsertCopyItemRows(object obj)
        {
            return (this.CopyFormItems.Count > 0);
        }

        /// <summary>
        /// 「品目明細行：挿入_クリップボードカット行＞0行」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：挿入_クリップボードカット行＞0行」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanInsertCutItemRows(object obj)
        {
            return (this.CutFormItems.Count > 0);
        }

        /// <summary>
        /// 「品目明細行：挿入」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：挿入」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanInsertItemRows(object obj)
        {
            // A plain insert is offered only while both clipboards are empty; with any row on the
            // clipboard, the insert-from-clipboard commands apply instead.
            return (this.CopyFormItems.Count + this.CutFormItems.Count == 0);
        }

        /// <summary>
        /// 「品目明細行：貼り付け」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：貼り付け」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanPasteRows(object obj)
        {
            // Enabled when either clipboard holds at least one row.
            return (this.CopyFormItems.Count + this.CutFormItems.Count > 0);
        }

        /// <summary>
        /// 「品目明細行：クリップボードからコピー削除」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：クリップボードからコピー削除」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanRemoveCopyClipboard(object obj)
        {
            return (this.CopyFormItems.Count > 0);
        }

        /// <summary>
        /// 「品目明細行：クリップボードから切り取り削除」コマンドを実行可能か取得する
        /// </summary>
        /// <param name="obj">引数</param>
        /// <returns>「品目明細行：クリップボードから切り取り削除」が実行可能ならtrue、そうでなければfalse</returns>
        private Boolean CanRemoveCutClipboard(object obj)
        {
            return (this.CutFormItems.Count > 0);
        }
        #endregion

        #endregion
    }
}

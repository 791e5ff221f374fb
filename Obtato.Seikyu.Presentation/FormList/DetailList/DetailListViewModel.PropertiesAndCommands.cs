/*
 * Holds the bindable state and the commands of the form list screen. Most properties store a
 * backing field and raise a cached change notification only when the value differs. Each command
 * is built on first read and is enabled by the count of SelectedItemCollection. The handlers load
 * the selected forms through Context, then open or print them through Mediator and the helper.
 * Deletion runs in a transaction and then broadcasts the deleted ids. View choices are saved to
 * the registry. The last region builds the spacer, per-rate total and consumption-tax lines that
 * are appended after a detailed form's items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.FormList.DetailPanel;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// 帳票一覧: 表示に使うプロパティ、一覧の操作コマンド (開く・複製・削除・印刷・請求明細書) と明細書の合計行の文言
    /// </summary>
    public partial class DetailListViewModel : ChildViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// Receives the display-type and detail-panel writes below; a failure in either write is
        /// logged and swallowed.
        /// </summary>
        private IRegistoryService RegistoryService { get; set; }

        /// <summary>
        /// Public and settable; it supplies the G901 confirmation that is shown before deleting.
        /// </summary>
        public IDialogService DialogService { get; set; }

        /// <summary>請求明細書を作るときのエラー</summary>
        private List<ErrorOnMakeingFormDetailed> ErrorCodes { get; set; }

        /// <summary>メモの編集を取り消したとき true (次のメモの変更を保存しない)</summary>
        public bool CancelEditMemo { get; set; }

        /// <summary>請求明細書に合計を表示するか (帳票のオプション)</summary>
        private bool ShowFormTotal { get; set; }

        /// <summary>消費税の端数処理 (帳票のオプション)</summary>
        private FractionHandling TaxFractionHandling { get; set; }

        /// <summary>検索・並べ替えの結果</summary>
        public IQueryable<FormInfo> QueryResult
        {
            get { return _queryResult; }
            set
            {
                // This setter has no equality check, unlike most of the others, so assigning the
                // same query still raises the notification.
                _queryResult = value;
                NotifyPropertyChanged(_queryResultChangeArgs);
            }
        }

        /// <summary>一覧の行</summary>
        public ObservableCollection<FormListItemViewModel> ListItemCollection
        {
            get { return _listItemCollection; }
            set
            {
                if (_listItemCollection != value)
                {
                    _listItemCollection = value;
                    NotifyPropertyChanged(_listItemCollectionChangeArgs);
                }
            }
        }

        /// <summary>見積書に複製・納品書・請求書に複製を表示するか (選ばれた1件が見積書・納品書のとき true)</summary>
        public bool IsInvoiceFamily
        {
            get { return _isInvoiceFamily; }
            set
            {
                if (_isInvoiceFamily != value)
                {
                    _isInvoiceFamily = value;
                    NotifyPropertyChanged(_isInvoiceFamilyChangeArgs);
                }
            }
        }

        /// <summary>複製を表示するか (選ばれた1件が請求明細書・領収証のとき true)</summary>
        public bool IsShowCopyCommand
        {
            get { return _isShowCopyCommand; }
            set
            {
                if (_isShowCopyCommand != value)
                {
                    _isShowCopyCommand = value;
                    NotifyPropertyChanged(_isShowCopyCommandChangeArgs);
                }
            }
        }

        /// <summary>並び順の選択肢 (<see cref="FormOrder"/> の順)</summary>
        public List<string> SelectOrderNames
        {
            get { return _selectOrderNames; }
            set
            {
                // Notifies even when the same list is assigned. The names must stay in FormOrder's
                // numeric order, because ListFormOrderIndex casts a position straight to
                // FormOrder.
                _selectOrderNames = value;
                NotifyPropertyChanged(_selectOrderNamesChangeArgs);
            }
        }

        /// <summary>並び順</summary>
        public FormOrder ListFormOrder
        {
            get { return _listFormOrder; }
            set
            {
                if (_listFormOrder != value)
                {
                    _listFormOrder = value;
                    NotifyPropertyChanged(_listFormOrderChangeArgs);
                }
                // Keeps the index in step with the order. Setting a FormOrder whose value is 2
                // also sets the index to 2 and raises its notification, so the choice box follows
                // changes made in code.
                if (_listFormOrderIndex != (int)value)
                {
                    _listFormOrderIndex = (int)value;
                    NotifyPropertyChanged(_listFormOrderIndexChangeArgs);
                }
            }
        }

        /// <summary>並び順の選択肢で選ばれている位置。変えると並べ替える</summary>
        public int ListFormOrderIndex
        {
            get { return _listFormOrderIndex; }
            set
            {
                if (_listFormOrderIndex != value)
                {
                    // The setter never stores the value itself. It hands the position to
                    // SetFormOrder, cast to FormOrder with no range check, so every position must
                    // equal a defined FormOrder value.
                    SetFormOrder((FormOrder)value);
                }
            }
        }

        /// <summary>内容一覧 (true) か、表形式の一覧 (false) か</summary>
        public bool IsShowContentsList
        {
            get { return _isShowContentsList; }
            set
            {
                if (_isShowContentsList != value)
                {
                    _isShowContentsList = value;
                    NotifyPropertyChanged(_isShowContentsListChangeArgs);
                }
            }
        }

        /// <summary>詳細パネルを表示するか</summary>
        public bool IsShowDetailPanel
        {
            get { return _isShowDetailPanel; }
            set
            {
                if (_isShowDetailPanel != value)
                {
                    _isShowDetailPanel = value;
                    NotifyPropertyChanged(_isShowDetailPanelChangeArgs);
                }
            }
        }

        /// <summary>詳細パネルの高さ</summary>
        public GridLength DetailPanelHeight
        {
            get { return _detailPanelHeight; }
            set
            {
                if (_detailPanelHeight != value)
                {
                    _detailPanelHeight = value;
                    NotifyPropertyChanged(_detailPanelHeightChangeArgs);
                }
            }
        }

        /// <summary>一覧 (内容一覧または表形式) のビューモデル</summary>
        public ChildViewModelBase ListViewModel
        {
            get { return _listViewModel; }
            set
            {
                if (_listViewModel != value)
                {
                    _listViewModel = value;
                    NotifyPropertyChanged(_listViewModelChangeArgs);
                }
            }
        }

        /// <summary>詳細パネルのビューモデル</summary>
        public ChildViewModelBase BottomAreaViewModel
        {
            get { return _bottomAreaViewModel; }
            set
            {
                if (_bottomAreaViewModel != value)
                {
                    _bottomAreaViewModel = value;
                    NotifyPropertyChanged(_bottomAreaViewModelChangeArgs);
                }
            }
        }

        #endregion

        #region コマンド

        /// <summary>内容一覧と表形式の一覧を切り替える</summary>
        public SimpleCommand<object, object> ShowContentsListCommand
        {
            get
            {
                // Built on first read and then cached, so every binding gets the same command
                // instance; all the commands below follow this pattern.
                if (_showContentsListCommand == null)
                {
                    _showContentsListCommand = new SimpleCommand<object, object>(OnShowContentsListCommand);
                }
                return _showContentsListCommand;
            }
        }

        /// <summary>詳細パネルの表示を切り替える</summary>
        public SimpleCommand<object, object> ShowDetailPanelCommand
        {
            get
            {
                if (_showDetailPanelCommand == null)
                {
                    _showDetailPanelCommand = new SimpleCommand<object, object>(OnShowDetailPanelCommand);
                }
                return _showDetailPanelCommand;
            }
        }

        /// <summary>選ばれた帳票を開く</summary>
        public SimpleCommand<object, object> OpenFormCommand
        {
            get
            {
                if (_openFormCommand == null)
                {
                    // Enabled for any non-empty selection; when several forms are selected, each
                    // opens in its own workspace.
                    _openFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count > 0, OnOpenFormCommand);
                }
                return _openFormCommand;
            }
        }

        /// <summary>選ばれた帳票を同じ種類で複製する</summary>
        public SimpleCommand<object, object> CopyFormCommand
        {
            get
            {
                if (_copyFormCommand == null)
                {
                    // Copying needs exactly one selected row, and this command keeps that form's
                    // own ListFormType.
                    _copyFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count == 1,
                        x => CopyForm(SelectedItemCollection.First().Item.ListFormType));
                }
                return _copyFormCommand;
            }
        }

        /// <summary>選ばれた帳票を見積書に複製する</summary>
        public SimpleCommand<object, object> CopyQuoteFormCommand
        {
            get
            {
                if (_copyQuoteFormCommand == null)
                {
                    _copyQuoteFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count == 1, x => CopyForm(FormType.Quote));
                }
                return _copyQuoteFormCommand;
            }
        }

        /// <summary>選ばれた帳票を納品書・請求書に複製する</summary>
        public SimpleCommand<object, object> CopyDeliveryInvoiceFormCommand
        {
            get
            {
                if (_copyDeliveryFormCommand == null)
                {
                    _copyDeliveryFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count == 1, x => CopyForm(FormType.DeliveryInvoice));
                }
                return _copyDeliveryFormCommand;
            }
        }

        /// <summary>選ばれた帳票を削除する</summary>
        public SimpleCommand<object, object> DeleteFormCommand
        {
            get
            {
                if (_deleteFormCommand == null)
                {
                    _deleteFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count > 0, OnDeleteFormCommand);
                }
                return _deleteFormCommand;
            }
        }

        /// <summary>選ばれた帳票をまとめて印刷する</summary>
        public SimpleCommand<object, object> PrintFormCommand
        {
            get
            {
                if (_printFormCommand == null)
                {
                    _printFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count > 0, OnPrintFormCommand);
                }
                return _printFormCommand;
            }
        }

        /// <summary>選ばれた帳票から請求明細書を作る</summary>
        public SimpleCommand<object, object> AddDetailedFormCommand
        {
            get
            {
                if (_addDetailedFormCommand == null)
                {
                    _addDetailedFormCommand = new SimpleCommand<object, object>(x => SelectedItemCollection.Count > 0, OnAddDetailedFormCommand);
                }
                return _addDetailedFormCommand;
            }
        }

        #endregion

        #region コマンドの実行

        private void OnShowContentsListCommand(object sender)
        {
            // The flag is flipped before the view model is chosen, so the branch below builds the
            // list for the new mode.
            IsShowContentsList = !IsShowContentsList;
            if (IsShowContentsList)
            {
                ListViewModel = UnitySingleton.Instance.Container.Resolve<ContentsListViewModel>();
                // Parent is assigned before Initialize runs, and the new view model replaces the
                // previous one entirely.
                ListViewModel.Parent = this;
                ((ContentsListViewModel)ListViewModel).Initialize();
            }
            else
            {
                ListViewModel = UnitySingleton.Instance.Container.Resolve<GridListViewModel>();
                ListViewModel.Parent = this;
                ((GridListViewModel)ListViewModel).Initialize();
            }
            // Runs in both modes, after Initialize, on the view model just created, always with
            // true.
            detailListViewModelHelper.BuildDataViewModel(ListViewModel, true);

            try
            {
                // The registry stores "Contents" or "Detail" as the display type. A failed write
                // is only logged, so the switch still takes effect on screen.
                RegistoryService.WriteString(RegistoryKey.StateShowFormListDisplayType, IsShowContentsList ? "Contents" : "Detail");
            }
            catch (Exception e)
            {
                Logger.Error(e, "レジストリーが書き込めませんでした。");
            }
        }

        private void OnShowDetailPanelCommand(object sender)
        {
            // 閉じる前の高さを残す
            WriteRegistry();
            IsShowDetailPanel = !IsShowDetailPanel;
            try
            {
                // Saves the new visibility after the toggle; as above, a registry failure is
                // logged and ignored.
                RegistoryService.WriteBool(RegistoryKey.StateShowFormDetail, IsShowDetailPanel);
            }
            catch (Exception e)
            {
                Logger.Error(e, "レジストリーが書き込めませんでした。");
            }
        }

        /// <summary>
        /// Loads each selected row's form by ID, with one query per row, and keeps the selection
        /// order. A row whose form is no longer found is skipped, so the result can be shorter than
        /// the selection or empty. A DataAccessException is not caught here; the calling command
        /// catches it.
        /// </summary>
        private List<FormBase> GetSelectedForms()
        {
            var forms = new List<FormBase>();
            foreach (var vm in SelectedItemCollection)
            {
                var id = vm.Item.ID;
                var form = Context.GetDao<IFormDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).FirstOrDefault();
                if (form != null)
                {
                    forms.Add(form);
                }
            }
            return forms;
        }

        private void OnOpenFormCommand(object sender)
        {
            Logger.Info("帳票を開く");
            try
            {
                foreach (var form in GetSelectedForms())
                {
                    // A fresh edit view model is resolved for each form and handed to the
                    // workspace through Mediator. Parent as WorkspaceViewModelBase is null when
                    // the parent is of another type.
                    IFormEdit viewModel = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                    viewModel.InitializeEditForm(form, DataSourceType.帳票);
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(Parent as WorkspaceViewModelBase, viewModel));
                }
            }
            catch (DataAccessException)
            {
                // A data access failure stops the loop, and forms already sent to the workspace
                // stay open.
                return;
            }
        }

        private void OnDeleteFormCommand(object sender)
        {
            if (SelectedItemCollection.Count < 1)
            {
                return;
            }
            // Any answer other than Yes, including closing the dialog, leaves the forms untouched.
            if (DialogService.ShowG901("選択した帳票") != MessageBoxResult.Yes)
            {
                return;
            }

            Logger.Info("帳票削除");
            // The ids are captured before the transaction so that the same list can be broadcast
            // once it succeeds.
            var ids = SelectedItemCollection.Select(x => x.Item.ID).ToList();
            try
            {
                Context.Transaction(OnCondition6);
            }
            catch (DataAccessException)
            {
                // On failure the method returns before the broadcast, so no list removes the rows.
                return;
            }

            // 開いている帳票一覧すべてから消す
            Mediator.Instance.NotifyColleagues("RemoveFormMessge", ids);
        }

        private void OnPrintFormCommand(object sender)
        {
            Logger.Info("帳票印刷");
            try
            {
                var forms = GetSelectedForms();
                // Nothing opens when none of the selected forms could be loaded.
                if (forms.Count > 0)
                {
                    detailListViewModelHelper.OpenFormEditPrint(forms, Parent);
                }
            }
            catch (DataAccessException)
            {
                return;
            }
        }

        #endregion

        #region 一覧の更新

        /// <summary>
        /// 削除された帳票を一覧から除く
        /// </summary>
        /// <param name="ids">削除された帳票</param>
        public void DeleteViewItem(List<Guid> ids)
        {
            // ToList takes a snapshot, so rows can be removed from ListItemCollection inside the
            // loop. Ids with no matching row are ignored.
            foreach (var item in ListItemCollection.Where(x => ids.Contains(x.Item.ID)).ToList())
            {
                // Detaching both handlers stops a removed row, and its item, from calling back
                // into this view model.
                item.PropertyChanged -= ItemStatus_PropertyChanged;
                item.Item.PropertyChanged -= item_PropertyChanged;
                ListItemCollection.Remove(item);
                SelectedItemCollection.Remove(item);
            }

            // Only the contents list is pruned through the helper; the grid list gets no separate
            // call.
            if (IsShowContentsList)
            {
                detailListViewModelHelper.DeleteFromListViewModel(ListViewModel, ids);
            }

            // Runs after the rows and the selection have been trimmed, so the panel reflects what
            // remains.
            UpdateDetailPanel();
        }

        #endregion

        #region 請求明細書の合計行

        /// <summary>
        /// 税率ごとの合計額の行の品名 (例: 「10%対象」「軽減税率8%対象」)
        /// </summary>
        private string MakeTotalPriceText(decimal taxRate, decimal reductionType)
        {
            // The invariant culture with "0.##" drops trailing zeros and keeps at most two
            // decimals: 10 gives "10", 8.5 gives "8.5" and 6.333 gives "6.33". A reductionType of
            // 1 selects the reduced-rate wording, and every other value gets the plain wording.
            var rate = taxRate.ToString("0.##", CultureInfo.InvariantCulture);
            return reductionType == 1 ? string.Format("軽減税率{0}%対象", rate) : string.Format("{0}%対象", rate);
        }

        /// <summary>
        /// 税率ごとの消費税額の行の品名
        /// </summary>
        private string MakeTotalTaxText()
        {
            return "消費税";
        }

        /// <summary>
        /// 明細の後ろに、税率ごとの合計額と消費税額の行を加える
        /// </summary>
        private void MakeTotalAmountAndTotalConsumptionTaxByTaxRate(List<FormDetailedItem> formItems, IList<TallyTaxRate> tallyTaxRates)
        {
            // Null or empty tallies add nothing, not even the blank spacer line.
            if (tallyTaxRates == null || tallyTaxRates.Count == 0)
            {
                return;
            }

            // One blank line separates the items from the totals, and then each tally adds an
            // amount line and a tax line in list order. Two tallies therefore add 1 + 2 × 2 = 5
            // lines.
            AddSpace(formItems);
            foreach (var tally in tallyTaxRates)
            {
                AddItemTotalAmount(formItems, tally.Price, tally.TaxRate, tally.ReductionType);
                AddItemTotalConsumptionTax(formItems, tally.ConsumptionTax);
            }
        }

        #endregion
    }
}

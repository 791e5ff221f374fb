/*
 * Builds and maintains the form list, saves in-place edits from the list back to the data store,
 * and handles form copying, receipt creation and detail-panel height persistence. ReloadListItem
 * wraps each FormInfo in QueryResult in a FormListItemViewModel and subscribes two handlers per
 * item; ClearListItem and OnDispose detach them again. Edits to IsPrinted, ListPaidState or Memo
 * go from item_PropertyChanged through ModifyForm and DispatchAndModifyForm to one Modify method,
 * which updates the stored form through IFormDao and broadcasts "ChangeFormMessge" with the form's
 * ID. IsInvalid notifications are counted in InvalidItemCount and batched into one deferred
 * DeleteInvalidForm call. UpdateDetailPanel always runs CheckFormType first, so the copy and
 * invoice flags match the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Model;
using log4net;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.Properties;
using Unity;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model.Helpers;
using System.Windows.Threading;
using Obtato.Seikyu.BizLogic;


namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// リスト一覧のViewModel
    /// </summary>
    public partial class DetailListViewModel : ChildViewModelBase
    {
        #region 内部メソッド

        /// <summary>
        /// Rebuilds the rows from QueryResult. ClearListItem runs first so the old rows lose their
        /// handlers before they are dropped. keepSelected is passed to the helper that builds the
        /// display part of ListViewModel.
        /// </summary>
        private void ReloadListItem(bool keepSelected)
        {
            // 一覧の初期化
            ClearListItem();
			
			// 行の作成
            foreach (FormInfo proxy in QueryResult)
            {
                // 帳票のデータオブジェクトを作成する
                FormListItemViewModel item = new FormListItemViewModel();

                // SetDataで内包するBusiness Modelにデータを設定し、MemoryView用表示用プロパティをセットする
                item.SetData(proxy);

                // プロパティ変更時にモデルに反映する
                item.PropertyChanged += ItemStatus_PropertyChanged;
                // Two subscriptions per row: the wrapper's own notifications (selection, invalid
                // state) and the wrapped form's field notifications, which are saved through
                // ModifyForm.
                item.Item.PropertyChanged += item_PropertyChanged;

                // 一覧にアイテムを登録する
                this.ListItemCollection.Add(item);
            }

            // ビューモデルで表示に関しての部分をビルドする
            detailListViewModelHelper.BuildDataViewModel(this.ListViewModel, keepSelected);

            // ロード終了時間
            PerformanceLogger.EndTime("帳票種別検索");
        }

        /// <summary>
        /// 一覧アイテムのクリア
        /// </summary>
        private void ClearListItem()
        {
            // Handlers are detached before Clear so removed rows can no longer call back into this
            // view model when their properties change.
            foreach (FormListItemViewModel item in this.ListItemCollection)
            {
                // プロパティ変更時にモデルに反映するイベントを解除する
                item.PropertyChanged -= ItemStatus_PropertyChanged;
                item.Item.PropertyChanged -= item_PropertyChanged;
            }

            // ObservableCollectionなので振る舞は自動的に行われる
            this.ListItemCollection.Clear();
            // The selection is cleared with the rows so it never refers to items that are no
            // longer in the list.
            this.SelectedItemCollection.Clear();
        }

        /// <summary>
        /// 破棄処理を実行する
        /// </summary>
        protected override void OnDispose()
        {
            // Detaches all row handlers before the base class disposes.
            ClearListItem();

            base.OnDispose();
        }

        /// <summary>
        /// 表示対象外かつ、永続層にも存在しない帳票を削除する
        /// </summary>
        private void DeleteInvalidForm()
        {
            // Makes InvalidItemCount passes, and each pass removes only the first row flagged
            // IsInvalid. For example, a count of 3 removes up to three rows; a pass that finds no
            // flagged row removes nothing.
            for (int i = 0; i < InvalidItemCount; i++)
            {
                int foundIndex = -1;
                foreach (FormListItemViewModel item in this.ListItemCollection)
                {
                    // The search stops at the first match because the index is only valid until
                    // the collection is modified.
                    if (item.IsInvalid)
                    {
                        foundIndex = this.ListItemCollection.IndexOf(item);
                        break;
                    }
                }
                if (foundIndex >= 0)
                {
                    FormListItemViewModel item = this.ListItemCollection[foundIndex];
                    this.ListItemCollection.Remove(item);
                }
            }

            // When the contents list is showing, its own item collection is trimmed by the same
            // count.
            if (this.IsShowContentsList)
            {
                ((ContentsListViewModel)(this.ListViewModel)).DeleteInvalidItem(InvalidItemCount);
            }

            // 詳細行の更新
            this.UpdateDetailPanel();
        }

        #endregion

        #region 変更通知時のイベントハンドラ

        /// <summary>
        /// 一覧のアイテムのプロパティ変更のイベントハンドラ
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private void ItemStatus_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            // Only IsSelected and IsInvalid are handled; every other wrapper notification is
            // ignored here.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    // The selection is taken again from the list view model as a whole, not from
                    // the one row that raised the event, and the detail panel is then refreshed to
                    // match it.
                    this.SelectedItemCollection = ((ContentsListViewModel)(this.ListViewModel)).GetSelectedItemList();

                    // 詳細行の更新
                    this.UpdateDetailPanel();
                    break;

                // Several rows can become invalid in one burst. Each one raises the count, but
                // only the first schedules a deletion, so DeleteInvalidForm runs once for the
                // whole batch.
                case "IsInvalid":

                    // 無効帳票数のカウント
                    InvalidItemCount++;

                    // 既に削除予約がある場合は何もしない
                    if (IsDispatchedDeleteInvalidItem)
                    {
                        // A deletion is already queued; the raised count is enough for it to
                        // include this row.
                        break;
                    }

                    // 予約フラグ
                    IsDispatchedDeleteInvalidItem = true;

                    // ディスパッチャタイマーを作成して
                    DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Loaded);
                    // One tick (100 ns) at Loaded priority defers the deletion until the
                    // dispatcher has finished the pending work, so it never runs inside the
                    // notification that triggered it.
                    timer.Interval = new TimeSpan(1);
                    timer.Tick += new EventHandler(
                     (object t, EventArgs x) =>
                     {
                         // The timer stops on its first tick, so the callback runs only once. The
                         // count and the flag are reset only after DeleteInvalidForm, so a new
                         // IsInvalid raised later schedules a fresh timer.
                         DispatcherTimer timer2 = t as DispatcherTimer;
                         timer2.Stop();

                         // 本関数
                         DeleteInvalidForm();

                         // 現在の無効アイテム数をクリアして
                         InvalidItemCount = 0;

                         // 削除予約のフラグをクリアして
                         IsDispatchedDeleteInvalidItem = false;
                     });

                    // タイマースタート
                    timer.Start();

                    break;

            }
        }

        /// <summary>
        /// 各帳票のプロパティ変更のイベントハンドラ
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <remarks>Memo変更時は通知を行わない</remarks>
        private void item_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            // Memo changes are saved only while the contents list is shown.
            if (e.PropertyName == "Memo")
            {
                if (this.IsShowContentsList == false) { return; }
                // CancelEditMemo acts once: it suppresses the next Memo notification and is reset
                // here, so the notification after that is saved as usual.
                if (this.CancelEditMemo)
                {
                    this.CancelEditMemo = false;
                    return;
                }
            }
            // Every other property goes straight to ModifyForm, which acts only on IsPrinted,
            // ListPaidState and Memo.
            FormItemViewModel item = d as FormItemViewModel;
            ModifyForm(item, e.PropertyName);
        }

        /// <summary>
        /// 一覧の帳票項目の変更を、保存されている帳票に反映する
        /// </summary>
        /// <param name="item">集計書一覧側のフォームモデル</param>
        /// <param name="propertyName">操作プロパティ名</param>
        /// <returns>反映に成功した場合はtrue</returns>
        public bool ModifyForm(FormItemViewModel item, string propertyName)
        {
            // 一覧画面で選択している帳票の情報を取得する
            FormInfo proxy = null;
            // Looks up the stored summary for the row's ID. A missing row is turned into a
            // DataException, so it ends in the same false result as a failing query.
            bool isSuccess = true;
            try
            {
                // 一覧画面で選択している帳票の情報を取得する
                proxy = (from f in Context.GetDao<IFormInfoDao>().GetQuery()
                         where f.ID == item.ID
                         select f).AsEnumerable().Take(1).FirstOrDefault();
                if (proxy == null)
                {
                    throw new DataException();
                }
            }
            catch (DataException)
            {
                isSuccess = false;
            }

            // 帳票情報を取得できた場合
            if (isSuccess)
            {
                // The Modify step runs only when the summary was found.
                isSuccess = DispatchAndModifyForm(item, propertyName, proxy);
            }

            return isSuccess;
        }

        /// <summary>
        /// Routes the change to the method for the property. The detail panel is refreshed only
        /// when that method reports success.
        /// </summary>
        private bool DispatchAndModifyForm(FormItemViewModel item, string propertyName, FormInfo proxy)
        {
            bool isSuccess = false;
            switch (propertyName)
            {
                case "IsPrinted":
                    isSuccess = ModifyIsPrinted(item, proxy);
                    break;
                case "ListPaidState":
                    isSuccess = ModifyListPaidState(item, proxy);
                    break;
                case "Memo":
                    isSuccess = ModifyMemo(item, proxy);
                    break;
                // Any other property name leaves isSuccess false, so nothing is saved and the
                // panel is not refreshed.
                default:
                    break;
            }

            if (isSuccess)
            {
                UpdateDetailPanel();
            }

            return isSuccess;
        }

        /// <summary>
        /// 印刷に関しての更新を実行する
        /// </summary>
        /// <param name="item">文脈のアイテム</param>
        /// <param name="proxy">対象アイテム</param>
        /// <returns>処理成功ならtrue</returns>
        private bool ModifyIsPrinted(FormItemViewModel item, FormInfo proxy)
        {
            // 変更なければ、それでよしとする
            if (proxy.Printed == item.IsPrinted)
            {
                return true;
            }

            // 帳票を取得
            var daoFormTemp = (from f in Context.GetDao<IFormDao>().GetQuery()
                               where f.ID == proxy.ID
                               select f);
            // The stored summary already matches, so the early return skips loading and saving.
            // Otherwise the full form is loaded by the same ID, changed, and saved through
            // IFormDao.
            FormBase currentForm = daoFormTemp.AsEnumerable().Take(1).First();

            Logger.Info("印刷チェック変更");

            // 元の値を取得
            bool originalPrinted = proxy.Printed;
            DateTime? originalDateUpdated = proxy.DateUpdated;

            // 現在の値を変更して
            currentForm.Printed = item.IsPrinted;

            // 保存を実行して
            bool isSuccess = true;
            try
            {
                // A DataException from the save is caught and turned into a false result.
                Context.GetDao<IFormDao>().Update(currentForm);
            }
            catch (DataException)
            {
                isSuccess = false;
            }

            // 画面更新イベントを送信
            var message_list = new List<Guid>();
            // The change notice carries only this form's ID and is sent whether or not the save
            // succeeded.
            message_list.Add(item.ID);
            Mediator.Instance.NotifyColleagues<List<Guid>>("ChangeFormMessge", message_list);

            return isSuccess;
        }

        /// <summary>
        /// 入金状態に関しての更新を実行する
        /// </summary>
        /// <param name="item">文脈のアイテム</param>
        /// <param name="proxy">対象アイテム</param>
        /// <returns>処理成功ならtrue</returns>
        private bool ModifyListPaidState(FormItemViewModel item, FormInfo proxy)
        {
            // 帳票を取得
            var daoFormTemp = (from f in Context.GetDao<IFormDao>().GetQuery()
                               where f.ID == proxy.ID
                               select f);

            // The "as" cast yields null both for a missing form and for a form that is not a
            // billing form.
            FormBillingBase currentForm = daoFormTemp.AsEnumerable().Take(1).FirstOrDefault() as FormBillingBase;

            // 請求書系のいずれでもない時はfalse
            if (currentForm == null)
            {
                // Returning false here means no save, no notice and no panel refresh.
                return false;
            }

            // 入金状態(対象外の場合はnull)
            bool? paidTemp = null;

            // 表示用の入金状態から保存用の値を取得する
            switch (item.ListPaidState)
            {
                
                // Maps the display state to the stored value: Paid gives true, UnPaid gives false,
                // and NotIntended and Hide both leave null.
                case DisplayPaidState.Paid:
                    paidTemp = true;
                    break;

                case DisplayPaidState.UnPaid:
                    paidTemp = false;
                    break;

                case DisplayPaidState.NotIntended:
                    //leave empty.
                    break;

                case DisplayPaidState.Hide:
                    //leave empty.
                    break;
            }


            // The lifted == on bool? is true when both values are null or both hold the same
            // value. For example, stored null and new false count as a change, and stored true and
            // new true do not.
            bool? origin = currentForm.Paid;

            // 変更がなければ何もしない
            if ((origin == paidTemp) && ((origin == null) == (paidTemp == null)))
            {
                // An unchanged value counts as success, without a save or a notice.
                return true;
            }

            Logger.Info("入金チェック変更");

            currentForm.Paid = paidTemp;

            try
            {
                Context.GetDao<IFormDao>().Update(currentForm);
            }
            catch (DataAccessException)
            {
                // On a failed save this returns before the notice is sent, so other views are not
                // told about a change that was not stored.
                return false;
            }

            // 画面更新イベントを送信
            var message_list = new List<Guid>();
            message_list.Add(item.ID);
            // Sent only after a successful save.
            Mediator.Instance.NotifyColleagues<List<Guid>>("ChangeFormMessge", message_list);

            return true;
        }

        /// <summary>
        /// メモに関しての更新を実行する
        /// </summary>
        /// <param name="item">文脈のアイテム</param>
        /// <param name="proxy">対象アイテム</param>
        /// <returns>処理成功ならtrue</returns>
        private bool ModifyMemo(FormItemViewModel item, FormInfo proxy)
        {
            // 帳票を取得
            var daoFormTemp = (from f in Context.GetDao<IFormDao>().GetQuery()
                               where f.ID == proxy.ID
                               select f);
            // The stored memo is compared with the row's memo.
            FormBase currentForm = daoFormTemp.AsEnumerable().Take(1).FirstOrDefault();
            // An unchanged memo returns false, not true, so DispatchAndModifyForm does not refresh
            // the detail panel in that case.
            if (currentForm.Memo == item.Memo)
            {
                // メモに変更がない　→何もせず終了
                return false;
            }

            Logger.Info("メモ変更");

            // 現在の値を変更して
            currentForm.Memo = item.Memo;

            // 保存を実行して
            bool isSuccess = true;
            try
            {
                // A DataAccessException makes the result false, but execution still reaches the
                // notice below.
                Context.GetDao<IFormDao>().Update(currentForm);
            }
            catch (DataAccessException)
            {
                isSuccess = false;
            }


            // 画面更新イベントを送信
            var message_list = new List<Guid>();
            message_list.Add(item.ID);
            // The notice goes out whatever the save result was.
            Mediator.Instance.NotifyColleagues<List<Guid>>("ChangeFormMessge", message_list);

            return isSuccess;
        }

        #endregion

        #region 日付条件の処理

        /// <summary>
        /// 計算期間の比較基準となる日付を求める
        /// </summary>
        /// <param name="criteria">条件式</param>
        /// <returns>比較基準となる日付</returns>
        private DateTime GetRelativeCompareDate(DateCriteria criteria)
        {
            // Starts from today at midnight and moves back by RelativeValue units; RelativeValue
            // must have a value for the three handled units.
            DateTime date = DateTime.Today;

            // 日付が相対的に示されているならば、差分を実際の日付である絶対的な日付に変換
            switch (criteria.RelativeUnit)
            {
                // RelativeValue 7 with unit D gives the date seven days before today.
                case CalendarUnit.D:
                    // AddDaysに整数で減らす分を足すので、マイナスでよろ
                    date = date.AddDays(-1 * criteria.RelativeValue.Value);
                    break;
                // AddMonths clamps to the end of the month: with RelativeValue 1 on day 31, a
                // previous month of 30 days gives day 30.
                case CalendarUnit.M:
                    // AddMonthsに整数で減らす分を足すので、マイナスでよろ
                    date = date.AddMonths(-1 * criteria.RelativeValue.Value);
                    break;
                case CalendarUnit.Y:
                    date = date.AddYears(-1 * (criteria.RelativeValue).Value);
                    break;
            }

            // A unit other than D, M or Y returns today unchanged.
            return date;
        }

        #endregion

        #region 並び順の処理

        /// <summary>
        /// 並び順を設定する
        /// </summary>
        /// <param name="order">並び順</param>
        private void SetFormOrder(FormOrder order)
        {
            // 不正な値を弾く
            if (!System.Enum.IsDefined(typeof(FormOrder), order))
            {
                // Enum.IsDefined rejects integers cast to FormOrder that match no declared member,
                // so an invalid order is never stored or written.
                return;
            }

            // 処理開始ログ
            Logger.Info("並び順変更");

            // 並び順を保持する
            this.ListFormOrder = order;

            // コンテンツの並び換え
            if (this.IsShowContentsList)
            {
                // The data is sorted again only while the contents list is shown; the new order is
                // stored in every case.
                SortData(this.QueryResult, true);
            }

            // 状態を保存する
            try
            {
                // The order is saved by its enum name. A failed write is only logged, so the
                // change still applies for this session.
                RegistoryService.WriteString(RegistoryKey.StateFormOrder, ListFormOrder.ToString());
            }
            catch (Exception e)
            {
                Logger.Error(e, "レジストリーが書き込めませんでした。");
            }
        }

        #endregion

        #region 詳細行の処理

        /// <summary>
        /// 詳細パネルの更新処理
        /// </summary>
        /// <remarks>参考[VB]:cListForm.vb(654) 元[VB]: UpdateDetailPanel</remarks>
        public void UpdateDetailPanel()
        {
            // The flags must be refreshed before the helper rebuilds the bottom area from them.
            CheckFormType();

            detailListViewModelHelper.UpdateDetailPanel(BottomAreaViewModel);
        }

        /// <summary>
        /// 選択された帳票の種類によってボタンの有効性を変更する
        /// </summary>
        private void CheckFormType()
        {
            // Both flags stay false unless exactly one row is selected, so an empty selection and
            // a multiple selection behave the same.
            bool isInvoiceFamily = false;
            bool isEstimateOrDelivery = false;

            // 選択されたアイテムのタイプチェックのフラグを更新
            if (this.SelectedItemCollection.Count == 1)
            {
                FormListItemViewModel item = this.SelectedItemCollection.AsEnumerable().FirstOrDefault();
                // A Quote or DeliveryInvoice sets IsInvoiceFamily; any other single selection sets
                // IsShowCopyCommand instead, so the two flags are never both true.
                if (item.Item.ListFormType == FormType.Quote || item.Item.ListFormType == FormType.DeliveryInvoice)
                {
                    isInvoiceFamily = true;
                }
                else
                {
                    isEstimateOrDelivery = true;
                }
            }

            // The same two values go to this view model and to whichever list view model is
            // active.
            this.IsInvoiceFamily = isInvoiceFamily;
            this.IsShowCopyCommand = isEstimateOrDelivery;

            // 一覧 (内容一覧・表形式) の右クリックメニューにも同じ状態を渡す
            var contentsList = this.ListViewModel as ContentsListViewModel;
            // The "as" casts mean that a list view model of any other type keeps its previous
            // flags.
            if (contentsList != null)
            {
                contentsList.IsInvoiceFamily = isInvoiceFamily;
                contentsList.IsShowCopyCommand = isEstimateOrDelivery;
            }
            var gridList = this.ListViewModel as GridListViewModel;
            if (gridList != null)
            {
                gridList.IsInvoiceFamily = isInvoiceFamily;
                gridList.IsShowCopyCommand = isEstimateOrDelivery;
            }
        }
        #endregion

        #region 帳票複製
        /// <summary>
        /// 帳票をコピーする
        /// </summary>
        /// <param name="type">帳票の種類</param>
        private void CopyForm(FormType type)
        {
            // 選択アイテム不足、選択アイテム過多
            if (SelectedItemCollection.Count != 1)
            {
                // Copying needs exactly one selected row.
                return;
            }

            // 選択されている帳票を取得する
            FormListItemViewModel selectedItem = this.SelectedItemCollection.AsEnumerable().First();
            // The source summary is read again from the data store by ID, not taken from the row.
            FormInfo proxy =  detailListViewModelHelper.GetFormProxyQueryable(
		      Context,
		      selectedItem.Item.ID
			  ).AsEnumerable().Take(1).FirstOrDefault();

            // DispatchAndCreateForm returns null for source types it does not handle, and the null
            // check below then skips the rest.
            FormBase currentForm = null;

            // 帳票によって使用する処理を分ける
            currentForm = DispatchAndCreateForm(type, proxy);
            
            // Only DeliveryInvoice and Detailed copies get the business number, taken from the
            // first settings record; if there is no settings record, the copied value stays.
            if (currentForm != null)
            {
                // 帳票に事業者番号を登録する
                if ((currentForm.FormType == FormType.DeliveryInvoice) ||
                    (currentForm.FormType == FormType.Detailed))
                {
                    // The settings are read through an IDaoManager resolved from the Unity
                    // container, not through Context.
                    var container = UnitySingleton.Instance.Container;
                    var factory = container.Resolve<IDaoManager>();
                    var setting = (from settingTemp in factory.GetDao<ISettingDao>().GetQuery()
                                   select settingTemp).AsEnumerable().Take(1).FirstOrDefault();
                    if (setting != null)
                    {
                        currentForm.BusinessNumber = setting.UserInfo.BusinessNumber;
                    }
                }


                // The copy is handed on unsaved, together with Parent.
                detailListViewModelHelper.InitializeCreateForm(currentForm, this.Parent);
            }
        }

        /// <summary>
        /// 帳票を複製処理を分配し、実行する
        /// </summary>
        /// <param name="type">帳票の種類</param>
        /// <param name="proxy">コピー対象情報</param>
        private FormBase DispatchAndCreateForm(FormType type, FormInfo proxy)
        {
            // The switch is on the source form's type. The requested type only matters for Quote
            // and DeliveryInvoice sources.
            switch (proxy.FormType)
            {
                case FormType.Quote: // 見積書
                case FormType.DeliveryInvoice: // 納品書
                    // A quote or delivery invoice can be copied as either type; the target type
                    // comes from the caller.
                    return CreateFormQuoteDeliveryInvoice(type, proxy);

                case FormType.Detailed: // 集計書
                    return CreateFormDetailed(proxy);

                case FormType.Receipt:
                    return CreateFormRecipt(proxy);
            }

            // Every other source type returns null, so CopyForm does nothing.
            return null;
        }

        /// <summary>
        /// 領収書を作成する
        /// </summary>
        /// <param name="proxy">コピー対象情報</param>
        /// <returns>コピー帳票</returns>
        private FormBase CreateFormRecipt(FormInfo proxy)
        {
            // Loads the stored form and turns it into a new, unsaved copy.
            FormBase currentForm = FormBaseUtility.GetForm(proxy.ID);

            // A new ID keeps the copy from overwriting the source when it is saved; number, date,
            // printed state and both memos are reset for the new form.
            currentForm.ID = Guid.NewGuid();
            currentForm.FormNo = null;
            currentForm.FormDate = null;
            currentForm.Printed = false;
            currentForm.Memo = null;
            currentForm.SystemMemo = null;

            // Created and updated times get the same timestamp.
            currentForm.DateUpdated = currentForm.DateCreated = DateTime.Now;

            return currentForm;
        }

        /// <summary>
        /// 集計書を作成する
        /// </summary>
        /// <param name="proxy">コピー対象情報</param>
        /// <returns>コピー帳票</returns>
        private FormBase CreateFormDetailed(FormInfo proxy)
        {
            FormBase currentForm = FormBaseUtility.GetForm(proxy.ID);

            currentForm.ID = Guid.NewGuid();
            currentForm.FormNo = null;
            currentForm.FormDate = null;
            currentForm.Printed = false;
            currentForm.Memo = null;
            currentForm.SystemMemo = null;

            currentForm.DateUpdated = currentForm.DateCreated = DateTime.Now;

            return currentForm;
        }

        /// <summary>
        /// 見積り書、納品書、請求書を作成する
        /// </summary>
        /// <param name="type">帳票の種類</param>
        /// <param name="proxy">コピー対象情報</param>
        /// <returns>コピー帳票</returns>
        private FormBase CreateFormQuoteDeliveryInvoice(FormType type, FormInfo proxy)
        {
            // Same reset as the other copy methods, with an optional type change.
            FormBase currentForm = FormBaseUtility.GetForm(proxy.ID);

            currentForm.ID = Guid.NewGuid();
            currentForm.FormNo = null;
            currentForm.FormDate = null;
            currentForm.Printed = false;
            currentForm.Memo = null;
            currentForm.SystemMemo = null;

            // 帳票タイプが同じでなければ
            if (currentForm.FormType != type)
            {
                // When the type changes, the source layout is replaced with the standard layout
                // for the new type, and LayoutID and LayoutName are copied from it so all three
                // agree.
                currentForm.FormType = type;
                currentForm.Layout = detailListViewModelHelper.GetStandardLayout(type, null);
                currentForm.LayoutID = currentForm.Layout.ID;
                currentForm.LayoutName = currentForm.Layout.LayoutName;
            }

            currentForm.DateUpdated = currentForm.DateCreated = DateTime.Now;

            return currentForm;
        }

        #region 帳票同一性チェック

        /// <summary>
        /// IFormインターフェイスから全ての顧客情報セットが同じかの確認を行う
        /// </summary>
        /// <param name="form1">比較する帳票</param>
        /// <param name="form2">比較する帳票</param>
        /// <returns>顧客情報が同じならtrue</returns>
        private bool IsSameCustomer(FormBase form1, FormBase form2)
        {
            // Compares the same eleven customer fields that CopyCostomerInfo copies, using ==
            // (value equality for strings). One difference makes the result false.
            if ((form1.CustomerCode == form2.CustomerCode) &&
                (form1.CustomerName == form2.CustomerName) &&
                (form1.CustomerZip == form2.CustomerZip) &&
                (form1.CustomerAddress1 == form2.CustomerAddress1) &&
                (form1.CustomerAddress2 == form2.CustomerAddress2) &&
                (form1.CustomerTel == form2.CustomerTel) &&
                (form1.CustomerFax == form2.CustomerFax) &&
                (form1.CustomerPosition == form2.CustomerPosition) &&
                (form1.CustomerDepartment == form2.CustomerDepartment) &&
                (form1.CustomerContactPerson == form2.CustomerContactPerson) &&
                (form1.CustomerTitle == form2.CustomerTitle))
            {
                return true;
            }

            return false;

        }


        #endregion
        #endregion

        #region 領収書作成

        /// <summary>
        /// 領収書を作成してDBに登録する
        /// </summary>
        /// <param name="oldForm">元になる帳票</param>
        /// <param name="price">金額</param>
        /// <param name="tax">消費税額</param>
        /// <param name="createdFormNo">作成した帳票番号</param>
        /// <param name="factory">DaoFactoryオブジェクト</param>
        /// <returns>金額が範囲外の場合はfalse</returns>
        private bool CreateNewFormRecipt(FormBase oldForm, decimal? price, decimal? tax, ref int createdFormNo, IDaoFactory factory)
        {
            // 金額チェック
            if (price >= 1000000000 || price <= -1000000000)
            {
                // MEMO メッセージ003_M002
                DialogService.Show(
                        Obtato.Seikyu.Presentation.Properties.Resources.Message003_M002,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                );

                // The check keeps the amount strictly between -1,000,000,000 and 1,000,000,000:
                // 999,999,999 passes and 1,000,000,000 shows the error. A null price compares
                // false on both sides and passes.
                return false;
            }

            // The receipt gets a fresh ID and copies its customer fields from the source form.
            FormRecipt newForm = Obtato.Seikyu.Model.Helpers.FormTypeHelper.CreateIForm(FormType.Receipt, Guid.NewGuid()) as FormRecipt;

            // The date and number come from the helper through the same factory that is later used
            // to save.
            CopyCostomerInfo(oldForm, newForm);
            // 請求日
            newForm.FormDate = detailListViewModelHelper.GetFormDate(Logger, factory);

            // 帳票番号
            newForm.FormNo = createdFormNo = detailListViewModelHelper.GetAndIncrementFormNumber(Logger, factory);

            // The own-business fields come from the first settings record; without one, they keep
            // whatever CreateIForm set.
            var settingTemp = (from setting in factory.GetDao<ISettingDao>().GetQuery()
                               select setting).AsEnumerable().Take(1).FirstOrDefault();
            if (settingTemp != null)
            {
                newForm.BusinessName = settingTemp.UserInfo.BusinessName;
                newForm.OwnZip = settingTemp.UserInfo.Zip;
                newForm.OwnAddress1 = settingTemp.UserInfo.Address1;
                newForm.OwnAddress2 = settingTemp.UserInfo.Address2;
                newForm.OwnTel = settingTemp.UserInfo.Tel;
                newForm.OwnFax = settingTemp.UserInfo.Fax;
            }

            // 価格、消費税額を保存する
            newForm.RecieptPrice = price;
            // Price and tax are stored as given, and tax is not checked against price.
            newForm.RecieptIncludedTax = tax;

            // The standard receipt layout, with LayoutID and LayoutName mirrored from it.
            newForm.Layout = detailListViewModelHelper.GetStandardLayout(FormType.Receipt, factory);
            newForm.LayoutID = newForm.Layout.ID;
            newForm.LayoutName = newForm.Layout.LayoutName;

            newForm.DateUpdated = newForm.DateCreated = DateTime.Now;

            // 新規登録
            factory.GetDao<IFormDao>().Create(newForm);

            // createdFormNo was set before Create, so through the ref parameter the caller sees
            // the number even if Create throws.
            return true;
        }

        /// <summary>
        /// 顧客情報をコピーする
        /// </summary>
        /// <param name="src">コピー元</param>
        /// <param name="dst">コピー先</param>
        private static void CopyCostomerInfo(FormBase src, FormBase dst)
        {
            // Copies the eleven customer fields that IsSameCustomer compares.
            dst.CustomerCode = src.CustomerCode;
            dst.CustomerName = src.CustomerName;
            dst.CustomerZip = src.CustomerZip;
            dst.CustomerAddress1 = src.CustomerAddress1;
            dst.CustomerAddress2 = src.CustomerAddress2;
            dst.CustomerTel = src.CustomerTel;
            dst.CustomerFax = src.CustomerFax;
            dst.CustomerPosition = src.CustomerPosition;
            dst.CustomerDepartment = src.CustomerDepartment;
            dst.CustomerContactPerson = src.CustomerContactPerson;
            dst.CustomerTitle = src.CustomerTitle;
        }

        #endregion

        #region レジストリ
        /// <summary>
        /// 詳細行の高さをセットする( Pixel単位固定 )
        /// </summary>
        /// <param name="nHeight">高さ</param>
        private void SetDetailPanelHeight(int nHeight)
        {

            // VB.NET互換のため、一旦文字列変換、パースを経てdoubleに格納
            double dHeight = 0.00;

            // 文字列変換、パースによりのエラー対策
            if (!double.TryParse(nHeight.ToString(), out dHeight))
            {
                // An int always parses back as a double here, so this fallback only guards the
                // conversion.
                dHeight = 0;
            }

            // もし、負数や文字列を書き換えて、0になっていた時は、デフォールトの値を使うようにする。
            if (dHeight == 0)
            {
                // A stored height of 0 falls back to DefaultDetailPanelHeight; 250, for example,
                // gives a fixed 250-pixel row.
                DetailPanelHeight = new GridLength(DefaultDetailPanelHeight, GridUnitType.Pixel);
            }else{
                DetailPanelHeight = new GridLength(dHeight, GridUnitType.Pixel);            
            }
        }


        /// <summary>
        /// 明細行エリアの高さを返却する
        /// </summary>
        /// <returns>高さ(ピクセル指定でない場合は0)</returns>
        private int GetDetailPanelHeight()
        {

            // VB.NET互換のため、一旦文字列変換、パースを経てdoubleに格納
            int nHeight = 0;
            // Star and Auto heights are not pixel values, so they return 0.
            double dHeight = 0.00;

            // ピクセル指定の場合のみ
            if (DetailPanelHeight.GridUnitType == GridUnitType.Pixel)
            {
                // The fractional part is dropped, so 123.9 becomes 123 before the parse.
                dHeight = Math.Truncate(DetailPanelHeight.Value);

                // 文字列変換、パースによりのエラー対策
                if (!int.TryParse(dHeight.ToString(), out nHeight)){
                    // Values that do not fit in an int fail to parse and give 0.
                    nHeight = 0;
                }
            }

            return nHeight;
        }


        /// <summary>
        /// レジストリを記述する
        /// </summary>
        public void WriteRegistry()
        {
            // 詳細行の高さをレジストリへ保存
            if (this.IsShowDetailPanel)
            {   
                // Saved only while the detail panel is shown. A non-pixel height is written as 0,
                // which SetDetailPanelHeight later turns into the default; only a failed write is
                // logged, with the key name.
                int height = GetDetailPanelHeight();

                // 成功失敗問わず、保存
                if (!RegistoryService.TryWriteInt(
                    RegistoryKey.StateDetailPanelHeightForm,
                    height
                ))
                {
                    // 失敗の場合のみエラー出力
                    Logger.Error(
                         Resources.Log_RegWriteError + "<key:{0}>",
                         RegistoryKey.StateDetailPanelHeightForm.Name.ToString()
                     );
                }
            }
        }
        #endregion
    }
}

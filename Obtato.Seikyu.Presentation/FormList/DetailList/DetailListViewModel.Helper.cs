/*
 * Holds the nested types of the detail list view model: two private enums and a helper interface
 * with its implementation. The helper opens form edit workspaces by resolving an IFormEdit view
 * model from the Unity container, preparing it, and then sending an "InsertWorkspaceMessage"
 * through the Mediator. It reads the default form date and the next form number from the setting
 * data. It also narrows an IQueryable<FormInfo> with one filter method per search criterion held
 * in a Favorite, and callers chain these. Most filters stay as provider queries; FilterByFormNo
 * switches the chain to in-memory evaluation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

using Unity;

using Slf;

using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    /// <summary>
    /// 明細リストビューモデル
    /// </summary>
    public partial class DetailListViewModel : ChildViewModelBase
    {
        /// <summary>
        /// 明細作成時のエラー種別
        /// </summary>
        private enum ErrorOnMakeingFormDetailed
        {
            /// <summary>
            /// Values are fixed explicitly from 0 to 3, so their numbers stay stable if members are
            /// reordered.
            /// </summary>
            GensenType = 0,
            GensenItem = 1,
            Overflow = 2,
            Rounding = 3,
        }

        /// <summary>
        /// 源泉徴収の種別
        /// </summary>
        [Flags]
        private enum GensenType : uint
        {
            /// <summary>
            /// As a [Flags] enum, Non (0) means no bit is set, and NoUse, Auto and Direct each take
            /// their own bit (1, 2, 4).
            /// </summary>
            Non = 0,
            NoUse = 1,
            Auto = 2,
            Direct = 4,
            /// <summary>
            /// Auto_Direct is the combination of two flags: Auto | Direct = 2 | 4 = 6. A value
            /// containing both bits therefore equals this member.
            /// </summary>
            Auto_Direct = 6,
        }

        #region IDetailListViewModelHelper

        /// <summary>
        /// 明細リスト画面サポートクラスのインターフェースです。
        /// </summary>
        public interface IDetailListViewModelHelper
        {
            /// <summary>
            /// 親のビューモデルからお気に入りオブジェクトを取得する。
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            Favorite GetFavorite(ViewModelBaseEX parent);

            /// <summary>
            /// 明細パネルの表示情報を更新する。
            /// </summary>
            /// <param name="argDetailPanel">明細パネルのビューモデルの参照渡し</param>
            void UpdateDetailPanel(ChildViewModelBase argDetailPanel);

            /// <summary>
            /// リストの情報を更新する。
            /// </summary>
            /// <param name="argListViewModel">リストのビューモデルの参照渡し</param>
            /// <param name="keepSelected">選択状態を保持するかどうか</param>
            void BuildDataViewModel(ChildViewModelBase argListViewModel, bool keepSelected);

            /// <summary>
            /// パラメータで指定した帳票情報をクエリーから取得して返す。
            /// </summary>
            /// <param name="daoManager"></param>
            /// <param name="id"></param>
            IQueryable<FormInfo> GetFormProxyQueryable(IDaoManager daoManager, Guid id);

            /// <summary>
            /// 新規帳票初期化
            /// </summary>
            /// <param name="newForm"></param>
            void InitializeCreateForm(FormBase newForm, ViewModelBaseEX parent);

            /// <summary>
            /// デフォルトレイアウトを取得
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            LayoutBase GetStandardLayout(FormType type, IDaoFactory daoFactory = null);

            /// <summary>
            /// 帳票 印刷おまかせ印刷
            /// </summary>
            /// <param name="forms"></param>
            void OpenFormEditPrint(List<FormBase> forms, ViewModelBaseEX parent);

            /// <summary>
            /// The implementation casts the argument to ContentsListViewModel, so any other
            /// ChildViewModelBase type causes an InvalidCastException.
            /// </summary>
            void DeleteFromListViewModel(ChildViewModelBase listViewModel, List<Guid> targetList);

            /// <summary>
            /// 設定画面で指定された規定の帳票日付を取得します。
            /// </summary>
            /// <param name="logger"></param>
            /// <param name="daoFactory"></param>
            /// <returns></returns>
            DateTime? GetFormDate(ILogger logger, IDaoFactory daoFactory);

            /// <summary>
            /// 帳票番号の自動採番を行います。
            /// </summary>
            /// <param name="logger"></param>
            /// <param name="daoManager"></param>
            /// <returns></returns>
            int GetAndIncrementFormNumber(ILogger logger, IDaoFactory daoManager);

            /// <summary>
            /// Each filter reads its criterion from the Favorite and returns a narrowed query,
            /// leaving the input query unchanged, so the filters can be applied one after another
            /// in any order.
            /// </summary>
            IQueryable<FormInfo> FilterByFormType(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByFormNo(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByCutomerName(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByCutomerPerson(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByLayout(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByMemo(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByProductName(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByPrinted(Favorite favorite, IQueryable<FormInfo> queryResult);

            IQueryable<FormInfo> FilterByPaid(Favorite favorite, IQueryable<FormInfo> queryResult);
        }

        /// <summary>
        /// 明細リスト画面サポートクラスです。
        /// </summary>
        public partial class DetailListViewModelHelper : IDetailListViewModelHelper
        {
            /// <summary>
            /// パラメータで指定した帳票情報をクエリーから取得して返す。
            /// </summary>
            /// <param name="daoManager"></param>
            /// <param name="id"></param>
            /// <returns></returns>
            public IQueryable<FormInfo> GetFormProxyQueryable(IDaoManager daoManager, Guid id)
            {
                // The query is deferred: nothing runs until it is enumerated. The result holds the
                // form with this ID, or is empty if no form has it.
                return
                    daoManager.GetDao<IFormInfoDao>().GetQuery().Where(o => o.ID == id);
            }

            /// <summary>
            /// 新規帳票初期化
            /// </summary>
            /// <param name="newForm"></param>
            public void InitializeCreateForm(FormBase newForm, ViewModelBaseEX parent)
            {
                // The view model is initialized with the new form before it is announced, so the
                // workspace that receives it already holds the form. The data source argument is
                // the zero value of DataSourceType.
                IFormEdit viewModel = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                viewModel.InitializeCreateForm(newForm, default(DataSourceType));
                // If parent is not a WorkspaceViewModelBase, the "as" cast gives null, and the
                // message is still sent with a null parent.
                Mediator.Instance.NotifyColleagues<InsertWorkspaceArgs>("InsertWorkspaceMessage",
                    new InsertWorkspaceArgs(parent as WorkspaceViewModelBase, viewModel));
            }

            /// <summary>
            /// デフォルトレイアウトを取得
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public LayoutBase GetStandardLayout(FormType type, IDaoFactory daoFactory = null)
            {
                // Delegates to FormTypeHelper; daoFactory keeps its null default when the caller
                // omits it.
                return FormTypeHelper.GetStandardLayout(type, daoFactory);
            }

            /// <summary>
            /// 帳票 印刷おまかせ印刷
            /// </summary>
            /// <param name="forms"></param>
            public void OpenFormEditPrint(List<FormBase> forms, ViewModelBaseEX parent)
            {
                // The forms are loaded into the view model before the printer check, because that
                // check is asked of the prepared view model.
                IFormEdit viewModel = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                viewModel.InitializePrintForms(forms);

                // When no printer driver is registered, an error dialog is shown and the method
                // returns early. The prepared view model is then dropped and no workspace opens.
                if (!viewModel.IsRegisterPrinterDriver())
                {
                    IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    dialogService.Show(
                        Properties.Resources.Message004_M043,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;
                }
                // The workspace is inserted only after the printer check has passed.
                Mediator.Instance.NotifyColleagues<InsertWorkspaceArgs>("InsertWorkspaceMessage",
                    new InsertWorkspaceArgs(parent as WorkspaceViewModelBase, viewModel));
            }

            public void DeleteFromListViewModel(ChildViewModelBase listViewModel, List<Guid> targetList)
            {
                ((ContentsListViewModel)listViewModel).DeleteItem(targetList);
            }

            /// <summary>
            /// 設定画面で指定された規定の帳票日付を取得します。
            /// </summary>
            /// <param name="logger"></param>
            /// <param name="daoFactory"></param>
            /// <returns></returns>
            public DateTime? GetFormDate(ILogger logger, IDaoFactory daoFactory)
            {
                //ディフォルトの帳票日付を取得する
                var createSetting = daoFactory.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).FirstOrDefault();
                // AsEnumerable above loads the setting rows into memory before Take(1), and the
                // first row decides the result. A LastFormDate setting returns the date stored in
                // the statics row; any other setting returns today.
                if (createSetting.FormOption.DefaultFormDate == DefaultFormDate.LastFormDate)
                {
                    // First requires at least one statics row and throws InvalidOperationException
                    // if there is none.
                    var statics = daoFactory.GetDao<IStaticsDao>().GetQuery().AsEnumerable().Take(1).First();
                    return statics.LastFormDate;
                }
                else
                {
                    // DateTime.Today is the local date with its time set to midnight.
                    return DateTime.Today;
                }


            }

            /// <summary>
            /// 帳票番号の自動採番を行います。
            /// </summary>
            /// <param name="logger"></param>
            /// <param name="daoFactory"></param>
            /// <returns></returns>
            public int GetAndIncrementFormNumber(ILogger logger, IDaoFactory daoFactory)
            {
                // Reads the first setting row, returns its current serial number, and stores the
                // next one, so each call hands out a different number until the counter wraps.
                var setDao = daoFactory.GetDao<ISettingDao>();
                var setting = setDao.GetQuery().AsEnumerable().Take(1).First();
                var number = setting.FormOption.FormSerialNo;

                // The counter wraps after eight digits. For example, a stored 41 is returned and
                // 42 is saved, while a stored 99999999 is returned and 1 is saved.
                setting.FormOption.FormSerialNo = number >= 99999999 ? 1 : number + 1;
                // Only the setting row is saved here; the returned number itself is not stored by
                // this method.
                setDao.Update(setting);

                return number;
            }

            public IQueryable<FormInfo> FilterByFormType(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // Both sides are compared as int. FormTypeCriteria must have a value, because
                // reading .Value on an empty nullable throws InvalidOperationException.
                return queryResult.Where(x => (int)x.FormType == (int)favorite.FormTypeCriteria.Value);
            }

            public IQueryable<FormInfo> FilterByFormNo(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                string formNoCriteria = favorite.FormNoCriteria;
                Int32 targetValue = 0;
                // A null or empty criterion means the form number is not filtered, and the query
                // is returned unchanged.
                if (String.IsNullOrEmpty(formNoCriteria)) { return queryResult; }

                //数値に変換できる場合、Int32に変換し、ToStringして文字列比較。
                //数値に変換できない場合、一致データなしを返す。
                if
                   (
                       Int32.TryParse
                       (
                           formNoCriteria,
                           NumberStyles.None,
                           NumberFormatInfo.CurrentInfo,
                           out targetValue
                       )
                   )
                {
                    // Converting back to text drops leading zeros. For example, "007" becomes "7",
                    // which then matches any form number containing the digit 7, such as 7, 17 or
                    // 70.
                    string stringedNo = targetValue.ToString();
                    // AsEnumerable runs the query and does the substring match in memory.
                    // AsQueryable then wraps that in-memory result, so any filters chained after
                    // this one also run in memory.
                    return
                       queryResult.AsEnumerable().Where((x) => x.FormNo.ToString().Contains(stringedNo)).AsQueryable();
                }
                else
                {
                    // An empty array gives a query with no rows, so later filters in the chain
                    // also return nothing.
                    return new FormInfo[0].AsQueryable();
                }

            }

            public IQueryable<FormInfo> FilterByCutomerName(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // A substring match of the criterion against the customer name, evaluated by
                // whatever provider backs the query.
                return queryResult.Where(x => x.CustomerName.Contains(favorite.CustomerNameCriteria));
            }

            public IQueryable<FormInfo> FilterByCutomerPerson(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // A substring match against the customer contact person, in the same way as the
                // customer name filter.
                return queryResult.Where(x => x.CustomerContactPerson.Contains(favorite.ContactPersonCriteria));
            }

            public IQueryable<FormInfo> FilterByLayout(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // A substring match against the layout name.
                return queryResult.Where(x => x.LayoutName.Contains(favorite.LayoutNameCriteria));
            }

            public IQueryable<FormInfo> FilterByMemo(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // A substring match against the memo.
                return queryResult.Where(x => x.Memo.Contains(favorite.MemoCriteria));
            }

            public IQueryable<FormInfo> FilterByProductName(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // A substring match against the product name.
                return queryResult.Where(x => x.ProductName.Contains(favorite.ProductNameCriteria));
            }

            public IQueryable<FormInfo> FilterByPrinted(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                // The bool is worked out before the query, so the expression compares against a
                // captured constant. PRINTED keeps printed forms, and any other state keeps
                // unprinted forms. PrintedCriteria must have a value.
                var condition = favorite.PrintedCriteria.Value == PrintState.PRINTED;
                return queryResult.Where(x => x.Printed == condition);
            }

            public IQueryable<FormInfo> FilterByPaid(Favorite favorite, IQueryable<FormInfo> queryResult)
            {
                //"検索条件設定"の入金状況条件
                switch (favorite.PaidCriteria.Value)
                {
                    //「入金」の場合、
                    // SQLで False と評価される could not be converted という暗黙に起動する Expression ツリーを回避のためこのような条件になってます。                        
                    case PaidState.Paid:
                        // Keeps only forms whose nullable Paid flag is true; forms with null or
                        // false are excluded.
                        return queryResult.Where(x => x.Paid == true);

                    //「未入金」の場合、
                    //SQLで True と評価される could not be converted という暗黙に起動する Expression ツリーを回避のためこのような条件になってます。                        
                    case PaidState.NotPaid:
                        // Keeps only forms whose Paid flag is false; forms with null are excluded.
                        return queryResult.Where(x => x.Paid == false);

                    //「経過中を含む」の場合、
                    //SQLで True と評価される could not be converted という暗黙に起動する Expression ツリーを回避のためこのような条件になってます。                        
                    case PaidState.Unset:
                    default:
                        // Unset and any state not listed above select forms whose Paid flag is
                        // still null, and receipts are left out. For example, an invoice with Paid
                        // = null is kept, while a receipt with Paid = null is dropped.
                        return queryResult.Where(x => x.Paid == null && (int)x.FormType != (int)FormType.Receipt);
                }
            }
        }
        #endregion
    }
}

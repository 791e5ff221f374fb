/*
 * Builds one row of a favourite search condition list: it wraps a Favorite model, keeps a one-line
 * summary of its criteria in SearchTerms, and supports DataGrid-style row editing of the
 * favourite's name. Setting Model is the only path that rebuilds the summary, so SearchTerms
 * reflects the criteria as they were when the model was assigned. CreateSearchTermsText calls one
 * helper per criterion in a fixed order and joins their fragments. BeginEdit and EndEdit snapshot
 * the name into BackFavoriteName, and CancelEdit writes that snapshot back; only the name is
 * covered by this backup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FavoriteSearch
{
    /// <summary>
    /// お気に入り検索条件の ViewModel クラスです。
    /// </summary>
    public class FavoriteViewModel : WorkspaceViewModelBase, System.ComponentModel.IEditableObject
    {
        #region private fields

        /// <summary>
        /// メインデータ
        /// </summary>
        private Favorite _model;

        /// <summary>
        /// Model プロパティの変更イベントの PropertyChangedEventArgs
        /// （パフォーマンス向上のためにキャッシュします）
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<FavoriteViewModel>(x => x.Model);

        /// <summary>
        /// お気に入り検索条件名のバックアップ
        /// </summary>
        private string _backFavoriteName;

        /// <summary>
        /// BackFavoriteName プロパティの変更イベントの PropertyChangedEventArgs
        /// （パフォーマンス向上のためにキャッシュします）
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs _backFavoriteNameChangeArgs = ObservableHelper.CreateArgs<FavoriteViewModel>(x => x.BackFavoriteName);

        /// <summary>
        /// 検索条件
        /// </summary>
        private string _searchTerms;

        /// <summary>
        /// SearchTerms プロパティの変更イベントの PropertyChangedEventArgs
        /// （パフォーマンス向上のためにキャッシュします）
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs _searchTermsChangeArgs = ObservableHelper.CreateArgs<FavoriteViewModel>(x => x.SearchTerms);

        #endregion // private fields

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public FavoriteViewModel()
            : base()
        {
        }

        #endregion // コンストラクタ

        #region public properties

        /// <summary>
        /// メインデータを取得または設定します。
        /// </summary>
        public Favorite Model
        {
            get { return _model; }
            set
            {
                // When the comparison finds no change, the summary is not rebuilt and no
                // notification is raised.
                if (_model != value)
                {
                    _model = value;
                    // The summary is rebuilt before the Model notification is raised, so a
                    // listener reacting to Model already sees the matching SearchTerms, which
                    // raises its own notification first when the text differs.
                    SearchTerms = CreateSearchTermsText();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        /// <summary>
        /// お気に入り検索条件名のバックアップを取得または設定します。
        /// </summary>
        public string BackFavoriteName
        {
            get { return _backFavoriteName; }
            set
            {
                // Holds the name captured by the most recent CreateBackup, or null if none has run
                // or the model was null at that time.
                if (_backFavoriteName != value)
                {
                    _backFavoriteName = value;
                    NotifyPropertyChanged(_backFavoriteNameChangeArgs);
                }
            }
        }

        /// <summary>
        /// 検索条件を取得します。
        /// </summary>
        public string SearchTerms
        {
            get { return _searchTerms; }
            // Only the Model setter writes this value, through CreateSearchTermsText, so the view
            // can display it but not edit it.
            private set
            {
                if (_searchTerms != value)
                {
                    _searchTerms = value;
                    NotifyPropertyChanged(_searchTermsChangeArgs);
                }
            }
        }

        #endregion

        #region IEditableObject メンバ

        /// <summary>
        /// DataGrid の編集を開始するときに呼ばれます。
        /// </summary>
        public void BeginEdit()
        {
            // Captures the name as it was before the grid starts changing it, so a later
            // CancelEdit has a value to return to.
            CreateBackup();
        }

        /// <summary>
        /// DataGrid の編集をキャンセルするときに呼ばれます。
        /// </summary>
        public void CancelEdit()
        {
            // Restores only FavoriteName; other changes made to the model during the edit are left
            // as they are.
            RestoreBackup();
        }

        /// <summary>
        /// DataGrid の編集を確定するときに呼ばれます。
        /// </summary>
        public void EndEdit()
        {
            // Re-snapshotting after a commit makes the committed name the new baseline, so a later
            // cancel without a new BeginEdit falls back to it rather than to an older name.
            CreateBackup();
        }

        #endregion // IEditableObject メンバ

        #region private methods

        /// <summary>
        /// バックアップを作成します。
        /// </summary>
        private void CreateBackup()
        {
            // With no model, the backup becomes null instead of throwing.
            BackFavoriteName = Model != null ? Model.FavoriteName : null;
        }

        /// <summary>
        /// バックアップから復元します。
        /// </summary>
        private void RestoreBackup()
        {
            // With no model there is nothing to restore, so the call does nothing; otherwise the
            // name is overwritten even when the backup is null.
            if (Model != null)
            {
                Model.FavoriteName = BackFavoriteName;
            }
        }

        /// <summary>
        /// 検索条件文言を作成します。
        /// </summary>
        private string CreateSearchTermsText()
        {
            // A null result means there is no model; a model with no criteria set instead yields
            // an empty string.
            if (Model == null)
            {
                return null;
            }

            // Each helper returns either an empty string or a fragment that begins with ", ", so
            // the pieces can be joined without checking which criteria are present; this order is
            // the order shown to the user.
            StringBuilder result = new StringBuilder();
            result.Append(FormTypeToString());
            result.Append(FormDateTostring());
            result.Append(FormNoToString());
            result.Append(CustomerNameToString());
            result.Append(ContactPersonToString());
            result.Append(ProductNameToString());
            result.Append(DateUpdatedTostring());
            result.Append(DateCreatedTostring());
            result.Append(PrintedToString());
            result.Append(PaidToString());
            result.Append(LayoutNameToString());
            result.Append(MemoNameToString());

            // Every non-empty fragment starts with the two-character separator, so removing two
            // characters drops only the first one. For example, ", 帳票番号: A1" followed by ", メモ: x"
            // becomes "帳票番号: A1, メモ: x".
            if (result.Length != 0)
            {
                // 先頭の ", " を削除
                result.Remove(0, 2);
            }

            return result.ToString();
        }

        /// <summary>
        /// Like the other fragment helpers, this returns an empty string when its criterion is
        /// unset, otherwise ", " plus a label and the value.
        /// </summary>
        private string FormTypeToString()
        {
            StringBuilder result = new StringBuilder();
            // A null form type means the criterion is not used; a set value is turned into display
            // text by FormTypeHelper.
            if (Model.FormTypeCriteria != null)
            {
                result.Append(", ");
                result.Append("帳票: ");
                result.Append(Obtato.Seikyu.Model.Helpers.FormTypeHelper.ToDisplayString(Model.FormTypeCriteria.Value));
            }

            return result.ToString();
        }

        private string FormDateTostring()
        {
            StringBuilder result = new StringBuilder();
            // The criteria object is read without a null check, so the model must always supply
            // one. An absolute range prints whichever bounds are present around "～"; with only a
            // start date the result is "帳票日付: <start> ～".
            if (Model.FormDateCriteria.DateCriteriaType == DateCriteriaType.Absolute)
            {
                result.Append(", ");
                result.Append("帳票日付: ");
                if (Model.FormDateCriteria.AbsoluteFromDate != null)
                {
                    // InvariantCulture keeps the "/" in the pattern literal; under other cultures
                    // the "/" specifier would become the culture's date separator. The trailing
                    // space here and the leading space on the end date surround the "～".
                    result.Append(Model.FormDateCriteria.AbsoluteFromDate.Value.ToString("yyyy/MM/dd ", CultureInfo.InvariantCulture));
                }
                // The "～" is written even when both bounds are null, giving "帳票日付: ～".
                result.Append("～");
                if (Model.FormDateCriteria.AbsoluteToDate != null)
                {
                    result.Append(Model.FormDateCriteria.AbsoluteToDate.Value.ToString(" yyyy/MM/dd", CultureInfo.InvariantCulture));
                }
            }

            // A relative criterion reads as a span counting back from today, for example value 3
            // with a unit gives "今日から3" followed by the unit's display text and "前". Any other
            // criteria type adds nothing.
            if (Model.FormDateCriteria.DateCriteriaType == DateCriteriaType.Relative)
            {
                result.Append(", ");
                result.Append("帳票日付: ");
                result.Append("今日から");
                // RelativeValue is appended with its default string conversion, without a unit or
                // padding of its own.
                result.Append(Model.FormDateCriteria.RelativeValue);
                result.Append(CalendarUnitHelper.ToDisplayString(Model.FormDateCriteria.RelativeUnit));
                result.Append("前");
            }

            return result.ToString();
        }

        private string FormNoToString()
        {
            StringBuilder result = new StringBuilder();
            // Null and empty strings both mean the criterion is unused; whitespace-only text is
            // still included as given.
            if (!string.IsNullOrEmpty(Model.FormNoCriteria))
            {
                result.Append(", ");
                result.Append("帳票番号: ");
                result.Append(Model.FormNoCriteria);
            }

            return result.ToString();
        }

        private string CustomerNameToString()
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(Model.CustomerNameCriteria))
            {
                result.Append(", ");
                result.Append("得意先: ");
                result.Append(Model.CustomerNameCriteria);
            }

            return result.ToString();
        }

        private string ContactPersonToString()
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(Model.ContactPersonCriteria))
            {
                result.Append(", ");
                result.Append("得意先担当者: ");
                result.Append(Model.ContactPersonCriteria);
            }

            return result.ToString();
        }

        private string ProductNameToString()
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(Model.ProductNameCriteria))
            {
                result.Append(", ");
                result.Append("商品: ");
                result.Append(Model.ProductNameCriteria);
            }

            return result.ToString();
        }

        /// <summary>
        /// Follows the same absolute and relative rules as the form date fragment, labelled as the
        /// updated timestamp.
        /// </summary>
        private string DateUpdatedTostring()
        {
            StringBuilder result = new StringBuilder();
            if (Model.DateUpdatedCriteria.DateCriteriaType == DateCriteriaType.Absolute)
            {
                result.Append(", ");
                result.Append("更新日時: ");
                if (Model.DateUpdatedCriteria.AbsoluteFromDate != null)
                {
                    result.Append(Model.DateUpdatedCriteria.AbsoluteFromDate.Value.ToString("yyyy/MM/dd ", CultureInfo.InvariantCulture));
                }
                result.Append("～");
                if (Model.DateUpdatedCriteria.AbsoluteToDate != null)
                {
                    result.Append(Model.DateUpdatedCriteria.AbsoluteToDate.Value.ToString(" yyyy/MM/dd", CultureInfo.InvariantCulture));
                }
            }

            if (Model.DateUpdatedCriteria.DateCriteriaType == DateCriteriaType.Relative)
            {
                result.Append(", ");
                result.Append("更新日時: ");
                result.Append("今日から");
                result.Append(Model.DateUpdatedCriteria.RelativeValue);
                result.Append(CalendarUnitHelper.ToDisplayString(Model.DateUpdatedCriteria.RelativeUnit));
                result.Append("前");
            }

            return result.ToString();
        }

        /// <summary>
        /// Follows the same absolute and relative rules as the form date fragment, labelled as the
        /// created timestamp.
        /// </summary>
        private string DateCreatedTostring()
        {
            StringBuilder result = new StringBuilder();
            if (Model.DateCreatedCriteria.DateCriteriaType == DateCriteriaType.Absolute)
            {
                result.Append(", ");
                result.Append("作成日時: ");
                if (Model.DateCreatedCriteria.AbsoluteFromDate != null)
                {
                    result.Append(Model.DateCreatedCriteria.AbsoluteFromDate.Value.ToString("yyyy/MM/dd ", CultureInfo.InvariantCulture));
                }
                result.Append("～");
                if (Model.DateCreatedCriteria.AbsoluteToDate != null)
                {
                    result.Append(Model.DateCreatedCriteria.AbsoluteToDate.Value.ToString(" yyyy/MM/dd", CultureInfo.InvariantCulture));
                }
            }

            if (Model.DateCreatedCriteria.DateCriteriaType == DateCriteriaType.Relative)
            {
                result.Append(", ");
                result.Append("作成日時: ");
                result.Append("今日から");
                result.Append(Model.DateCreatedCriteria.RelativeValue);
                result.Append(CalendarUnitHelper.ToDisplayString(Model.DateCreatedCriteria.RelativeUnit));
                result.Append("前");
            }

            return result.ToString();
        }

        /// <summary>
        /// A null printed state means the criterion is unused; otherwise PrintStateHelper supplies
        /// the display text.
        /// </summary>
        private string PrintedToString()
        {
            StringBuilder result = new StringBuilder();
            if (Model.PrintedCriteria != null)
            {
                result.Append(", ");
                result.Append("印刷: ");
                result.Append(PrintStateHelper.ToDisplayString(Model.PrintedCriteria.Value));
            }

            return result.ToString();
        }

        /// <summary>
        /// A null paid state means the criterion is unused; otherwise PaidStateHelper supplies the
        /// display text.
        /// </summary>
        private string PaidToString()
        {
            StringBuilder result = new StringBuilder();
            if (Model.PaidCriteria != null)
            {
                result.Append(", ");
                result.Append("入金: ");
                result.Append(PaidStateHelper.ToDisplayString(Model.PaidCriteria.Value));
            }

            return result.ToString();
        }

        /// <summary>
        /// The layout name is shown verbatim after its label when it is non-empty.
        /// </summary>
        private string LayoutNameToString()
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(Model.LayoutNameCriteria))
            {
                result.Append(", ");
                result.Append("レイアウト: ");
                result.Append(Model.LayoutNameCriteria);
            }

            return result.ToString();
        }

        /// <summary>
        /// The memo text is shown verbatim after its label when it is non-empty, and as the last
        /// helper it forms the end of the summary.
        /// </summary>
        private string MemoNameToString()
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(Model.MemoCriteria))
            {
                result.Append(", ");
                result.Append("メモ: ");
                result.Append(Model.MemoCriteria);
            }

            return result.ToString();
        }
        #endregion
    }
}

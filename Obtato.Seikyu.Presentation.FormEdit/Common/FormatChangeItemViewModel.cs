/*
 * Stores which format change item type an entry stands for and keeps its DisplayName in step with
 * it, deriving the name through FormatChangeItemTypeHelper whenever the type changes.
 */
using System.Linq.Expressions;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// 行明細変更対象のプロパティの ViewModel クラスです。
    /// </summary>
    public class FormatChangeItemViewModel : FormEditChildViewModel
    {
        /// <summary>
        /// 行明細変更対象種別を取得または設定します。
        /// </summary>
        public FormatChangeItemType FormatChangeItemType
        {
            get
            {
                return _formatChangeItemType;
            }
            set
            {
                if (_formatChangeItemType != value)
                {
                    _formatChangeItemType = value;
                    // The hook runs before the notification, so DisplayName is already updated
                    // when listeners hear of the type change. An override that skips the base call
                    // leaves DisplayName unchanged.
                    OnFormatChangeItemTypeChanged();
                    NotifyPropertyChanged(_formatChangeItemTypeChangeArgs);
                }
            }
        }
        /// <summary>
        /// 行明細変更対象種別の変更時の処理を行います。
        /// </summary>
        protected virtual void OnFormatChangeItemTypeChanged()
        {
            DisplayName = FormatChangeItemTypeHelper.ToDisplayString(FormatChangeItemType);
        }

        private static PropertyChangedEventArgs _formatChangeItemTypeChangeArgs = ObservableHelper.CreateArgs<FormatChangeItemViewModel>(x => x.FormatChangeItemType);
        /// <summary>
        /// Starts at None, and assigning None again is ignored by the setter, so DisplayName is not
        /// derived until a different type is set.
        /// </summary>
        private FormatChangeItemType _formatChangeItemType = FormatChangeItemType.None;
    }
}

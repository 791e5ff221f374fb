/*
 * Holds the selected form template for the form settings screen and keeps a copy of its name so
 * that an edit can be undone through IEditableObject. Setting Model recomputes ViewAmount from the
 * model's Total before it raises the Model change, so bindings to both see matching values.
 * BeginEdit and EndEdit both copy the current FormName into BackFormName, and CancelEdit writes
 * that copy back into the model. A cancel therefore undoes only name changes made since the last
 * begin or end, and other model fields are not restored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Presentation.Dialog;
using System.Linq.Expressions;

namespace Obtato.Seikyu.Presentation.FormTemplate
{
    /// <summary>
    /// 帳票設定ViewModel
    /// </summary>
    public class FormTemplateViewModel : WorkspaceViewModelBase, IEditableObject
    {
        #region インスタンス変数

        private FormTemplateInfo _model;
        /// <summary>
        /// Each argument object is built once for the type and reused for every change
        /// notification, instead of being created on each set.
        /// </summary>
        private static PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<FormTemplateViewModel>(x => x.Model);
        private String _backFormName;
        private static PropertyChangedEventArgs _backFormNameChangeArgs = ObservableHelper.CreateArgs<FormTemplateViewModel>(x => x.BackFormName);
        private decimal? _viewAmount;
        private static PropertyChangedEventArgs _viewAmountChangeArgs = ObservableHelper.CreateArgs<FormTemplateViewModel>(x => x.ViewAmount);
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormTemplateViewModel()
        {
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 選択帳票
        /// </summary>
        public FormTemplateInfo Model
        {
            get { return _model; }
            set
            {
                // Assigning the value already held raises nothing and leaves ViewAmount unchanged.
                if (_model != value)
                {
                    _model = value;
                    // ViewAmount is updated first, so a handler reacting to the Model notification
                    // already reads the new amount.
                    ViewAmount = CreateViewAmount();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        /// <summary>
        /// 変更前の帳票名
        /// </summary>
        public String BackFormName
        {
            get { return _backFormName; }
            set
            {
                if (_backFormName != value)
                {
                    _backFormName = value;
                    NotifyPropertyChanged(_backFormNameChangeArgs);
                }
            }
        }

        /// <summary>
        /// 登録額（税込）
        /// </summary>
        public decimal? ViewAmount
        {
            get { return _viewAmount; }
            // The setter is private, so only the Model setter changes this amount.
            private set
            {
                if (_viewAmount != value)
                {
                    _viewAmount = value;
                    NotifyPropertyChanged(_viewAmountChangeArgs);
                }
            }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// バックアップを作成
        /// </summary>
        public void BeginEdit()
        {
            // 編集開始時のタイミングでバックアップを作成する
            CreateBackup();
        }

        /// <summary>
        /// 元の値に戻す
        /// </summary>
        public void CancelEdit()
        {
            RestoreBackup();
        }

        /// <summary>
        /// バックアップを作成
        /// </summary>
        public void EndEdit()
        {
            // Capturing the name again here means a later CancelEdit returns to the name saved at
            // this point, not the one from BeginEdit.
            CreateBackup();
        }

        /// <summary>
        /// バックアップを作成
        /// </summary>
        private void CreateBackup()
        {
            // When there is no model, the saved name becomes null.
            BackFormName = this.Model != null ? this.Model.FormName : null;
        }

        /// <summary>
        /// バックアップデータへ変更前のデータを戻す
        /// </summary>
        private void RestoreBackup()
        {
            // With no model there is nothing to restore, and the saved name stays as it is.
            if (this.Model != null)
            {
                this.Model.FormName = BackFormName;
            }
        }
        /// <summary>
        /// 画面表示用の金額を作成
        /// </summary>
        private decimal? CreateViewAmount()
        {
            // A missing model gives null, so the amount shows as empty.
            if (this.Model == null)
            {
                return null;
            }
            return this.Model.Total;
        }

        #endregion
    }
}

/*
 * Base for list-row view models that wrap a model T, copy its values into bindable properties and
 * write them back when a grid edit ends. The Model setter moves the PropertyChanged subscription
 * from the old model to the new one and fills the row through SetBindingProperty, so later direct
 * model changes reach the row through Model_PropertyChanged. BeginEdit, CancelEdit and EndEdit use
 * two flags to skip repeated or empty commits. A commit backs up, copies view values into the
 * model and raises SaveCommand; if a handler throws, the backup is restored and RefreshRatingEvent
 * is raised.
 */
using System;
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.List
{
    /// <summary>
    /// 一覧アイテムViewModel基底クラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ListItemViewModelBase<T> :
        ViewModelBaseEX, IEditableObject where T : IFrecencyWithRating
    {
        #region プロパティ変更の通知イベント（プロパティの変更はEventArgsオブジェクトを生成している）

        /// <summary>「Model」プロパティ変更イベント引数</summary>
        private static PropertyChangedEventArgs _modelChangeArgs =
            ObservableHelper.CreateArgs<ListItemViewModelBase<T>>(x => x.Model);

        #endregion

        #region フィールドの宣言

        /// <summary>モデル</summary>
        private T _model;

        /// <summary>EndEdit済みかを示す値</summary>
        private bool _isCalledEndEdit;

        /// <summary>プロパティが変更されたかを示す値</summary>
        protected bool _isPropertyChanged;

        #endregion

        #region イベントの宣言

        /// <summary>
        /// 編集完了時（CellのEndEditで）のコマンド<br/>
        /// 値の変更を保存する為のコマンド
        /// </summary>
        public event EventHandler<EventArgs> SaveCommand;

        /// <summary>
        /// レーティングを更新する時のコマンド
        /// </summary>
        public event EventHandler<EventArgs> RefreshRatingEvent;

        #endregion

        #region プロパティの宣言

        /// <summary>モデル</summary>
        public T Model
        {
            get
            {
                return _model;
            }
            set
            {
                // 前回のPropertyChangedイベントを切る
                if (Model != null)
                {
                    // Detaching first stops a replaced model from still pushing its changes into
                    // this row.
                    Model.PropertyChanged -= Model_PropertyChanged;
                }

                _model = value;
                // The notification is raised on every assignment, including assigning null or the
                // same model again.
                NotifyPropertyChanged(_modelChangeArgs);

                // DBから検索した値をセットする
                if (Model != null)
                {
                    // The row is filled from the model and subscribed to it only when the model is
                    // non-null; OnDispose removes this subscription again.
                    SetBindingProperty(Model);

                    // PropertyChangedイベントを上げる
                    Model.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        #endregion

        #region 抽象メソッドの宣言

        /// <summary>
        /// 必須入力チェック.
        /// </summary>
        /// <returns>true:OK　false:NG</returns>
        protected abstract bool IsRequiredCheckData();

        /// <summary>
        /// 画面のプロジェクトのプロパティに値をセットする
        /// </summary>
        /// <param name="model">モデル</param>
        protected abstract void SetBindingProperty(T model);

        /// <summary>
        /// 画面のプロジェクトのプロパティにModel値をセットする
        /// </summary>
        /// <param name="model">モデル</param>
        /// <param name="propertyName">プロパティ名文字列</param>
        protected abstract void SetBindingProperty(T model, string propertyName);

        /// <summary>
        /// バックアップ
        /// </summary>
        protected abstract void CreateBackup();

        /// <summary>
        /// 復元
        /// </summary>
        protected abstract void Restore();

        /// <summary>
        /// 画面のプロジェクトのプロパティからModelに値をセットする
        /// </summary>
        protected abstract void GetBindingProperty();

        #endregion

        #region イベントハンドリング

        /// <summary>
        /// モデルを直接更新した場合にViewModelを通知
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Modelが変更された場合、bindingしている値を更新
            SetBindingProperty(Model, e.PropertyName);
        }

        #endregion

        #region IEditableObject メンバ

        /// <summary>
        /// 編集開始時のイベント（明細編集でF2を押下したときに走る)
        /// </summary>
        public virtual void BeginEdit()
        {
            // Clearing both flags lets the next EndEdit commit once. _isPropertyChanged is
            // protected and nothing in this class sets it true, so derived code must set it or
            // EndEdit never saves.
            _isCalledEndEdit = false;
            _isPropertyChanged = false;
        }

        /// <summary>
        /// 編集キャンセル. ESCキーを押下時に走る
        /// </summary>
        public virtual void CancelEdit()
        {
            // 元の情報をセットする
            SetBindingProperty(Model);

            // Only the change flag is cleared here; _isCalledEndEdit keeps whatever value it had.
            _isPropertyChanged = false;
        }

        /// <summary>
        /// 編集終了時イベント（Enter押下時に走る）
        /// </summary>
        public virtual void EndEdit()
        {
            // EndEditが複数回呼ばれるため
            // EndEdit済みの場合はなにもしない。
            // 画面表示と強調のみなので、DBには影響無し。
            if (_isCalledEndEdit)
            {
                return;
            }
            // 入力なし場合は、なにもしない。
            // 画面表示と強調のみなので、DBには影響無し。
            if (!_isPropertyChanged)
            {
                // An edit with no changes still counts as ended, so further EndEdit calls for the
                // same edit return at the first check.
                _isCalledEndEdit = true;
                return;
            }
            if (!IsRequiredCheckData())
            {
                // A failed required check sets neither flag, so a later EndEdit call runs the
                // check and the commit again.
                return;
            }
            // The backup is taken before GetBindingProperty overwrites the model, so Restore in
            // ExecuteSaveCommand can bring back the previous values if the save throws.
            CreateBackup();

            // ビュープロジェクトからModelに値をセットする
            GetBindingProperty();
            
            // DBに反映
            ExecuteSaveCommand();

            // フラグを更新
            _isCalledEndEdit = true;
            _isPropertyChanged = false;
        }

        /// <summary>
        /// レーティングの値が変更された時
        /// </summary>
        protected void OnRatingChanged(object sender, EventArgs e)
        {
            // A sender that is not a rating part is ignored, with no backup and no save.
            var ratingProperty = sender as ListDetailPartsRatingProperty;
            if (ratingProperty == null)
            {
                return;
            }
            CreateBackup();
            // 新しく入力されたRatingの値（Model）にViewから入力されたRatingの値を設定する
            T ratingModel = this.Model;
            ratingModel.Rating = ratingProperty.Value;
            // 手動設定されたフラグ（Model）にViewから入力されたRatingの値を設定する
            T userDefinedModel = this.Model;
            // UserDefined is the inverse of the part's auto flag: an automatic rating gives false,
            // and that case asks the parent view model to recalculate before saving.
            userDefinedModel.UserDefined = !ratingProperty.IsAutoRating;

            // 自動でレーティング計算を行う場合（手動入力を行わない場合）
            if (!this.Model.UserDefined)
            {
                // 独自イベント処理
                if (RefreshRatingEvent != null)
                {
                    // 上位のViewModelにイベントを通知する
                    RefreshRatingEvent(this, e);
                }
            }

            // DBに反映する
            ExecuteSaveCommand();
        }

        /// <summary>
        /// DB更新処理
        /// </summary>
        protected void ExecuteSaveCommand()
        {
            // RatingProperty内では、SaveCommandは設定しない。
            if (SaveCommand == null)
            {
                // With no handler attached, nothing is saved and nothing is restored.
                return;
            }

            try
            {
                // 独自イベント処理
                SaveCommand(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // エラーダイアログ表示は呼出し側で行っている為、
                // ここでは例外をキャッチして元の値に戻す。
                Restore();
                // RefreshRatingEvent is raised only when a handler is attached.
                if (RefreshRatingEvent != null)
                {
                    // The same event used for automatic rating is raised here, so the parent
                    // refreshes the row after its values were rolled back.
                    RefreshRatingEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDispose()
        {
            if (Model != null)
            {
                // Removing the handler at disposal stops the model from calling into this disposed
                // row.
                Model.PropertyChanged -= Model_PropertyChanged;
            }

            base.OnDispose();
        }
        #endregion
    }
}

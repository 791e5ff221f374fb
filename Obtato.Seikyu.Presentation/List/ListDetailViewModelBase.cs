/*
 * Base for detail panels that show one model of type T and switch between viewing and editing.
 * Setting SelectedModel resets edit mode to false and calls SetDetailData to redraw, while
 * Initialize writes both fields with no notice and no redraw. The save, cancel and edit commands
 * are created on first read and reused afterwards, and subclasses supply the save command's check
 * and action. Setting IsEditMode always notifies and calls OnIsEditModeChanged, even when the
 * value is unchanged. DialogService is filled by Unity property injection.
 */
namespace Obtato.Seikyu.Presentation.List
{
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.PresentationCore.Commands;
    using Unity;

    /// <summary>
    /// 一覧詳細に対応するビュー・モデル基底クラス
    /// </summary>
    public abstract class ListDetailViewModelBase<T> : DetailViewModelBase where T : IFrecencyWithRating
    {
		/// <summary>
		/// 選択中モデルフィールド
		/// </summary>
		private T _selectedModel;

        /// <summary>
        /// 編集モードフィールド
        /// </summary>
        private bool _isEditMode;

		/// <summary>
		/// 選択中モデル通知変更イベント引数フィールド
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventArgs _selectedModelChangedArgs
			= ObservableHelper.CreateArgs<ListDetailViewModelBase<T>>(x => x.SelectedModel);

        /// <summary>
        /// 編集モード通知変更イベント引数フィールド
        /// </summary>
        protected static System.ComponentModel.PropertyChangedEventArgs _isEditModeChangedArgs
			= ObservableHelper.CreateArgs<ListDetailViewModelBase<T>>(x => x.IsEditMode);

        /// <summary>
        /// 登録コマンドフィールド
        /// </summary>
        private SimpleCommand<object, object> _saveCommand;

        /// <summary>
        /// キャンセルコマンドフィールド
        /// </summary>
        private SimpleCommand<object, object> _cancelCommand;

        /// <summary>
        /// 編集コマンドフィールド
        /// </summary>
        private SimpleCommand<object, object> _changeEditCommand;
        
        #region プロパティ

        /// <summary>
        /// 抽象メソッド
        /// </summary>
        public abstract bool IsRequiredDataValid();

        /// <summary>
        /// 登録押下時コマンドを返す
        /// </summary>
		public SimpleCommand<object, object> SaveCommand
		{
			// Built on first read, wiring IsEnableExecuteSave and SaveCommandClick into one
			// command that later reads reuse.
			get 
			{
				if (null != this._saveCommand)
				{
					return this._saveCommand;
				}

				this._saveCommand = new SimpleCommand<object, object>(
					this.IsEnableExecuteSave,
					this.SaveCommandClick);
				return this._saveCommand;
			}
		}

        /// <summary>
        /// キャンセルボタン押下時コマンドを返す
        /// </summary>
		public SimpleCommand<object, object> CancelCommand
		{
			get 
			{
				if (null != this._cancelCommand)
				{
					return this._cancelCommand;
				}

				// Built with only an action, unlike the save command.
				this._cancelCommand = new SimpleCommand<object, object>(this.CancelCommandClick);
				return this._cancelCommand;
			}
		}

        /// <summary>
        /// 編集するボタン押下時コマンドを返す
        /// </summary>
		public SimpleCommand<object, object> ChangeEditCommand
		{
			get 
			{
				if (null != this._changeEditCommand)
				{
					return this._changeEditCommand;
				}

				// Runs ChangeEditCommandExecute, which enters edit mode through the property.
				this._changeEditCommand = new SimpleCommand<object, object>(this.ChangeEditCommandExecute);
				return this._changeEditCommand;
			}
		}

		/// <summary>
		/// 選択中のモデルを取得、または設定する
		/// </summary>
		protected T SelectedModel
		{
		    get { return this._selectedModel;       }
		    set
            {
                // There is no equality check, so assigning the same model again still notifies and
                // redraws.
                this._selectedModel = value;
                this.NotifyPropertyChanged(_selectedModelChangedArgs);

                // Writes the field directly, so no IsEditMode notice or OnIsEditModeChanged call
                // happens; SetDetailData then receives false.
                this._isEditMode = false;
                this.SetDetailData(this.SelectedModel, this.IsEditMode);
            }
		}

		/// <summary>
		/// 編集モードを取得、または設定する
		/// </summary>
		public bool IsEditMode
		{
			get { return _isEditMode; }

			set
			{
				// There is no equality check, so setting the same mode still notifies and runs the
				// hook.
				this._isEditMode = value;
				this.NotifyPropertyChanged(_isEditModeChangedArgs);
				this.OnIsEditModeChanged(this.IsEditMode);
			}
		}

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }
		
	    #endregion

        #region メソッド

        /// <summary>
        /// キャンセル処理
        /// </summary>
        /// <param name="sender"></param>
		protected virtual void CancelCommandClick(object sender)
        {
            // Redraws from SelectedModel with the edit flag still as it was, and then leaves edit
            // mode through the property so that the notice and hook run.
            this.SetDetailData(this.SelectedModel, this.IsEditMode);

            // キャンセルボタン押下後は編集中の状態を解除する
            this.IsEditMode = false;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="selectedModel"></param>
        protected void Initialize(T selectedModel, bool isEditMode)
        {
            // Writes the fields directly, so no notices are raised, SetDetailData is not called
            // and OnIsEditModeChanged does not run.
            this._selectedModel = selectedModel;
            this._isEditMode = isEditMode;
        }

        public abstract bool Save();


        /// <summary>
        /// 抽象クラス(編集保存時の処理)
        /// </summary>
        /// <param name="sender"></param>
        protected abstract void SaveCommandClick(object sender);


        /// <summary>
        /// 編集モード変更時の処理
        /// </summary>
        /// <param name="newValue"></param>
		protected virtual void OnIsEditModeChanged(bool newValue)
        {
        }

        /// <summary>
        /// 抽象クラス(入力データ有効性検査)
        /// </summary>
        /// <param name="sender"></param>
		protected abstract bool IsEnableExecuteSave(object sender);

        /// <summary>
        /// 抽象クラス(詳細画面情報の設定)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isEdit"></param>
        public abstract void SetDetailData(T model, bool isEdit);

        /// <summary>
        /// 抽象クラス(入力情報の取得)
        /// </summary>
        protected abstract void GetInputData();


        /// <summary>
        /// 編集ボタンを押した時の処理
        /// </summary>
        /// <param name="param"></param>
		protected virtual void ChangeEditCommandExecute(object param)
        {
            // Goes through the property, so the mode notice is raised and OnIsEditModeChanged
            // runs.
            this.IsEditMode = true;
        }
        #endregion
    }
}

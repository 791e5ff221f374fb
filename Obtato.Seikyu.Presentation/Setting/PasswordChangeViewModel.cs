/*
 * Drives a password change dialog. Three bound text properties raise change notifications, and a
 * lazily created change command stays enabled while any of them holds text. Running it first
 * checks the confirmation, then compares the current entry with the decrypted password stored in
 * the first Setting row. It then encrypts and saves the new password through the setting DAO,
 * broadcasts the stored value over the mediator and closes with true. Cancel closes with false,
 * and a DataAccessException is swallowed, leaving the dialog open.
 */
using System.Linq;

using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Unity;
using System.Diagnostics.CodeAnalysis;
using Obtato.Seikyu.BizLogic.Data;

namespace Obtato.Seikyu.Presentation.Setting
{
	/// <summary>
	/// パスワード変更viewモデルクラスです。
	/// </summary>
	public class PasswordChangeViewModel : ViewModelBaseEX
	{
		/// <summary>
		/// DAOマネージャ
		/// </summary>
		private IDaoManager _daoManager;

		#region 現在のパスワードプロパティ
		private string _currentPassword;
		/// <summary>
		/// Built once for the type and reused by every setter call instead of creating new event
		/// args each time.
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs _currentPasswordChangedArgs = Dialog.ObservableHelper.CreateArgs<PasswordChangeViewModel>(x => x.CurrentPassword);

		/// <summary>
		/// 現在のパスワードを取得または設定します。
		/// </summary>
		public string CurrentPassword
		{
			get { return _currentPassword; }
			set
			{
				_currentPassword = value;
				// Raises the notification on every assignment without comparing against the old
				// value.
				NotifyPropertyChanged(_currentPasswordChangedArgs);
			}
		}
		#endregion

		#region 新しいパスワードプロパティ
		private string _newPassword;
		/// <summary>
		/// ChangedArgs
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs _newPasswordChangedArgs = Dialog.ObservableHelper.CreateArgs<PasswordChangeViewModel>(x => x.NewPassword);

		/// <summary>
		/// 新しいパスワードを取得または設定します。
		/// </summary>
		public string NewPassword
		{
			get { return _newPassword; }
			set
			{
				_newPassword = value;
				NotifyPropertyChanged(_newPasswordChangedArgs);
			}
		}
		#endregion

		#region 新しいパスワード再確認プロパティ
		private string _newPasswordConfirm;
		/// <summary>
		/// ChangedArgs
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs _newPasswordConfirmChangedArgs = Dialog.ObservableHelper.CreateArgs<PasswordChangeViewModel>(x => x.NewPasswordConfirm);

		/// <summary>
		/// 新しいパスワード再確認を取得または設定します。
		/// </summary>
		public string NewPasswordConfirm
		{
			get { return _newPasswordConfirm; }
			set
			{
				_newPasswordConfirm = value;
				NotifyPropertyChanged(_newPasswordConfirmChangedArgs);
			}
		}
		#endregion

		#region パスワード変更コマンドプロパティ
		private SimpleCommand<object, object> _passwordChangeCommand;

		/// <summary>
		/// パスワード変更コマンドを取得します。
		/// </summary>
		public SimpleCommand<object, object> PasswordChangeCommand
		{
			get
			{
				// Created on first access and reused afterwards, so every binding gets the same
				// instance, with IsEnablePasswordChangeCommand as its CanExecute.
				if (_passwordChangeCommand != null) return _passwordChangeCommand;
				_passwordChangeCommand = new SimpleCommand<object, object>(
					IsEnablePasswordChangeCommand,
					PasswordChangeCommandExecute
					);
				return _passwordChangeCommand;
			}
		}
		#endregion

		#region キャンセルコマンドプロパティ
		private SimpleCommand<object, object> _cancelCommand;

		/// <summary>
		/// キャンセルコマンドを取得します。
		/// </summary>
		public SimpleCommand<object, object> CancelCommand
		{
			get
			{
				if (_cancelCommand != null) return _cancelCommand;
				// Only an execute delegate is passed here, unlike the change command, which also
				// gets an enable check.
				_cancelCommand = new SimpleCommand<object, object>(
					CancelCommandExecute
					);
				return _cancelCommand;
			}
		}
		#endregion

		/// <summary>
		/// Both services arrive by property injection and are unset until the container has built
		/// the instance, so the constructor does not touch them.
		/// </summary>
		[Dependency]
		public IDialogService DialogService { get; set; }

		[Dependency]
		public IEncryptionManager EncryptionManager { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PasswordChangeViewModel(IDaoManager daoManager)
		{
			// The DAO manager is the only constructor dependency, and all data access in the
			// change command goes through it.
			_daoManager = daoManager;

			//ウィンドウタイトルを実行アセンブリ情報から取得
			DisplayName = Resources.ApplicationName;
		}

		/// <summary>
		/// ウィンドウロード時の処理
		/// </summary>
		protected override void OnWindowLoaded()
		{
			// Checked before base.OnWindowLoaded runs, so the log line is written for the first
			// load only.
			if (!IsLoaded)
			{
				Logger.Info("パスワード変更表示");
			}
			//ベースウィンドウのIsLoadedプロパティまでを行うので
			base.OnWindowLoaded();
		}

		#region パスワード変更コマンド
		/// <summary>パスワード変更コマンド</summary>
		/// <param name="param">パラメータオブジェクト</param>
		[SuppressMessage("Microsoft.Design",
							"CA1031:DoNotCatchGeneralExceptionTypes",
							Justification = "例外が出た場合はなにもしない。")]
		private void PasswordChangeCommandExecute(object param)
		{
			try
			{
				//「新しいパスワード」と「新しいパスワード再入力」に入力した文字列が一致しない場合、エラー
				if (NewPassword != NewPasswordConfirm)
				{
					DialogService.Show(
						Resources.Message007_M903,
						System.Windows.MessageBoxButton.OK,
						System.Windows.MessageBoxImage.Warning);
					return;
				}

				Logger.Info("パスワード変更");

				//DAOマネージャからSettingDaoを取得
				ISettingDao settingDao = _daoManager.GetDao<ISettingDao>();
				//先頭をSetting情報を取得
				Obtato.Seikyu.Model.Setting setting = settingDao.GetQuery().AsEnumerable().Take(1).First();

				// An empty stored value means no password is set; otherwise it is kept encrypted
				// and decrypted here for the comparison. A Setting row must exist, because First
				// throws on an empty sequence and only DataAccessException is caught.
				string currentPassword;
				if (string.IsNullOrEmpty(setting.DataManagement.Password))
				{
					currentPassword = string.Empty;
				}
				else
				{
					currentPassword = EncryptionManager.Decrypt(setting.DataManagement.Password);
				}

				//「パスワード」がDB値とDialogに入力した「現在のパスワード」が一致しない場合、エラー
				//※DBの「パスワード設定」が空の場合は「現在のパスワード」が空でのみ成り立つ
				if (string.IsNullOrEmpty(setting.DataManagement.Password))
				{
					if (!string.IsNullOrEmpty(CurrentPassword))
					{
						DialogService.Show(
							Resources.Message007_M902,
							System.Windows.MessageBoxButton.OK,
							System.Windows.MessageBoxImage.Warning);
						return;
					}
				}
				else
				{
					// Example: the stored value decrypts to "abc". Entering "abc" passes, while
					// "ABC" fails, because string != compares ordinally and case-sensitively.
					if (CurrentPassword != currentPassword)
					{
						DialogService.Show(
							Resources.Message007_M902,
							System.Windows.MessageBoxButton.OK,
							System.Windows.MessageBoxImage.Warning);
						return;
					}
				}

				//現在のパスワードと新しいパスワードが一致したなら、
				//パスワード変更処理を飛ばして成功終了
				if (CurrentPassword == NewPassword)
				{
					// Closes as success without updating the database or showing the completion
					// box. For example, current "abc" and new "abc" end here.
					RaiseCloseRequest(true);
					return;
				}

				// An empty new password is stored as an empty string, which the checks above then
				// treat as no password set.
				string password;
				if (string.IsNullOrEmpty(NewPassword))
				{
					//新パスワードが空の場合は空文字で保存する
					password = string.Empty;
				}
				else
				{
					//新パスワードを暗号化して保存する
					password = EncryptionManager.Encrypt(NewPassword);
				}

				//SettingからDataManagement属性のPasswordを書き換える
				setting.DataManagement.Password = password;

				//DB保存
				settingDao.Update(setting);

				//パスワード変更完了メッセージ
				DialogService.Show(
					Resources.Message007_M904,
					System.Windows.MessageBoxButton.OK,
					System.Windows.MessageBoxImage.Information);

				// Broadcasts the stored form, meaning the encrypted value or an empty string, not
				// the plain new password.
				Mediator.
					Instance.
					NotifyColleagues<string>("SetPasswordMessage", password);


				// Reached only after the update and the completion box. A DataAccessException from
				// Update skips this line, and the dialog stays open with no message.
				RaiseCloseRequest(true);
			}
			catch (DataAccessException)
			{
			}
		}
		#endregion

		#region キャンセルコマンド実行
		/// <summary>
		/// キャンセルコマンド実行時の処理です。
		/// </summary>
		/// <param name="param">パラメータオブジェクト</param>
		private void CancelCommandExecute(object param)
		{
			Logger.Info("パスワード変更キャンセル");
			// false marks the dialog as cancelled, in contrast to the true sent after a successful
			// or unchanged password.
			RaiseCloseRequest(false);
		}
		#endregion

		#region パスワード変更コマンド実行可能
		/// <summary>
		/// パスワード変更コマンド実行可能です。
		/// </summary>
		/// <param name="param">パラメータオブジェクト</param>
		/// <returns>いずれかの入力項目が入力されている場合はtrue、すべて未入力の場合はfalseを返却します。</returns>
		private bool IsEnablePasswordChangeCommand(object param)
		{
			//入力項目がすべて未入力かを判定
			bool ret = string.IsNullOrEmpty(CurrentPassword) &&
						string.IsNullOrEmpty(NewPassword) &&
						string.IsNullOrEmpty(NewPasswordConfirm);

			// Example: CurrentPassword "x" with the other two empty gives true; all three null or
			// empty gives false.
			return !ret;
		}
		#endregion
	}
}

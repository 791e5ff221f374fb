/*
 * Backs the support and service menu. The constructor fills each ICommand property once with a
 * SimpleCommand. That command either opens a fixed URL from Resources through the online service
 * or runs one of the private Execute methods. Services are not kept in fields: private getters
 * resolve them from the shared Unity container at the moment a command runs, while ProcessProxy is
 * supplied by property injection. Most Execute methods catch failures and show an error box, and
 * the version and network launches also bracket their call with modal-state messages on the
 * mediator.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

using Microsoft.Win32;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.DI;
using System;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.Menu.SupportAndService
{
	/// <summary>
	/// サポート&サービスメニューViewModelクラス
	/// </summary>
	public class SupportAndServiceViewModel : ChildViewModelBase
	{
        #region プロパティ
		#region Commands
			/// <summary>
			/// ヘルプコマンド
			/// </summary>
			public ICommand ShowHelpCommand { get; private set; }

            /// <summary>
            /// FAQコマンド
            /// </summary>
            public ICommand ShowFAQCommand { get; private set; }

			/// <summary>
			/// サポートヘルパー起動コマンド
			/// </summary>
            public ICommand LaunchSupportCommand { get; private set; }

            /// <summary>
            /// 顧客CD指定コマンド
            /// </summary>
            public ICommand ShowVerifyCustomerNoCommand { get; private set; }
            /// <summary>
            /// マイページコマンド
            /// </summary>
            public ICommand ShowMyPageCommand { get; private set; }
			/// <summary>
			/// サポート＆サービスコマンド
			/// </summary>
			public ICommand ShowSupportAndServiceCommand { get; private set; }
            /// <summary>
            /// ユーザ登録コマンド
            /// </summary>
            public ICommand ShowRegistUserCommand { get; private set; }
			/// <summary>
			/// サポートプログラム総合案内コマンド
			/// </summary>
			public ICommand ShowApplySupportCommand { get; private set; }
			/// <summary>
			/// 購買供給制度総合案内コマンド
			/// </summary>
			public ICommand ShowPurchaseSupplyCommand { get; private set; }

			/// <summary>
			/// 税理士事務所検索コマンド
			/// </summary>
			public ICommand ShowAccountOfficeSearchCommand { get; private set; }

			/// <summary>
			/// 法定調書総合案内コマンド
			/// </summary>
			public ICommand ShowLawDocumentsCommand { get; private set; }
			/// <summary>
			/// ObtatoDriveのお申し込みコマンド
			/// </summary>
			public ICommand ShowApplyDBSCommand { get; private set; }
			/// <summary>
			/// 共通DBアクセスのご案内コマンド
			/// </summary>
			public ICommand ShowCommonDBAcessCommand { get; private set; }
			/// <summary>
			/// 福利厚生施設サービスのご案内コマンド
			/// </summary>
			public ICommand ShowWelfareFacilitiesCommand { get; private set; }
			/// <summary>
			/// ObtatoDrive振込帳機能はこちらコマンド
			/// </summary>
			public ICommand ShowFurikomiCommand { get; private set; }
			/// <summary>
			/// オンラインアップデートコマンド
			/// </summary>
			public ICommand OnlineUpdateCommand { get; private set; }

			/// <summary>
			/// ObtatoDriveの開始コマンド
			/// </summary>
			public ICommand ExecuteDBSCommand { get; private set; }

			/// <summary>
			/// インターネット設定コマンド
			/// </summary>
			public ICommand NetworkSettingCommand { get; private set; }

			/// <summary>
			/// バージョン情報コマンド
			/// </summary>
			public ICommand ShowVersionInfoCommand { get; private set; }

			/// <summary>
			/// 顧客CD設定コマンド
			/// </summary>
			public ICommand SetCustomerNoCommand { get; private set; }

		#endregion
        /// <summary>
        /// 書式ダウンロードコマンド
        /// </summary>
        public ICommand LayoutDownloadCommand { get; private set; }


	    /// <summary>
	    /// Unity sets this through property injection only when the view model is built by the
	    /// container, and only after the constructor has run. ExecuteLayoutDownload relies on it
	    /// being set by the time the command executes.
	    /// </summary>
	    [Dependency]
        public IProcessProxy ProcessProxy { get; set; }

        /// <summary>
        /// Every service getter below resolves through this shared container on each access, so the
        /// view model caches no service reference.
        /// </summary>
        private IUnityContainer container
        {
            get { return UnitySingleton.Instance.Container; }
        }


        /// <summary>
        /// Resolved anew on each use; which instance comes back depends on how the container
        /// registers ILogger.
        /// </summary>
        private ILogger logger
        {
            get { return container.Resolve<ILogger>(); }
        }


        /// <summary>
        /// Used by the URL commands and by the version info, online update and user registration
        /// launches.
        /// </summary>
        private IOnlineService onlineService
        {
            get { return container.Resolve<IOnlineService>(); }
        }


        /// <summary>
        /// Used only by ShowHelpCommand.
        /// </summary>
        private IHelpService helpService
        {
            get { return container.Resolve<IHelpService>(); }
        }

        /// <summary>
        /// Shows every error box in this class; the result of Show is never read.
        /// </summary>
        private IDialogService dialogService
        {
            get { return container.Resolve<IDialogService>(); }
        }

		/// <summary>
		/// Used only by ExecuteDBS.
		/// </summary>
		private IDBSService dbsService
		{
			get { return container.Resolve<IDBSService>(); }
		}

        /// <summary>
        /// Used only by ExecuteNetworkSetting.
        /// </summary>
        private ICenterService centerService
        {
            get { return container.Resolve<ICenterService>(); }
        }

        /// <summary>
        /// Used only by ExecuteSupport.
        /// </summary>
        private ISupportHelperService supportHelperService
        {
            get { return container.Resolve<ISupportHelperService>(); }
        }
    #endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SupportAndServiceViewModel()
		{
			//各コマンドに処理を割り当てる
			InitializeCommandFunction();
        }

        /// <summary>
        /// 各コマンドの処理を割り当てる
        /// </summary>
        private void InitializeCommandFunction()
        {
            // The number is cast to HelpTopic and passed as is. Like every command in this method,
            // it ignores its parameter x.
            ShowHelpCommand = new SimpleCommand<object, object>(
                    x => helpService.ShowHelp((HelpTopic)10000)
                );
            // The URL commands have no try/catch, so anything OpenUrl throws is left to
            // SimpleCommand and its caller.
            ShowFAQCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_FAQ)
                );

            ShowMyPageCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_MyPage)
                );
            ShowSupportAndServiceCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_SupportAndService));
            ShowApplySupportCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_ApplySupport)
                );

            ShowPurchaseSupplyCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_ParchaseSupply)
                );
            ShowAccountOfficeSearchCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_AccountOfficeSearch)
                );

            ShowLawDocumentsCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_LawDocuments)
                );
            ShowApplyDBSCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_ApplyDBS)
                );
            ShowCommonDBAcessCommand = new SimpleCommand<object, object>(
                    x => onlineService.OpenUrl(Resources.URL_CommonDBS)
				);
			ShowWelfareFacilitiesCommand = new SimpleCommand<object, object>(
					x => onlineService.OpenUrl(Resources.URL_WelfareFacilities)
				);
			ShowFurikomiCommand = new SimpleCommand<object, object>(
					x => onlineService.OpenUrl(Resources.URL_Furikomi)
				);
				
            // From here on, each command delegates to a private method. Most of those methods wrap
            // the service call with error handling or mediator notifications.
            LaunchSupportCommand = new SimpleCommand<object, object>(
                    x => ExecuteSupport()
                );
            OnlineUpdateCommand = new SimpleCommand<object, object>(
                    x => ExecuteOnlineUpdate()
                );
			ExecuteDBSCommand = new SimpleCommand<object, object>(
					x => ExecuteDBS()
				);
			NetworkSettingCommand = new SimpleCommand<object, object>(
					x => ExecuteNetworkSetting()
				);
			ShowVersionInfoCommand = new SimpleCommand<object, object>(
					x => ExecuteShowVersionInfo()
				);
			ShowRegistUserCommand = new SimpleCommand<object, object>(
                    x => ExecuteUserRegistrationAndChange()
                );
            // The lambda reads ProcessProxy only when the command runs, which is why it can be
            // created here, before property injection has happened.
            LayoutDownloadCommand = new SimpleCommand<object, object>(
                      x => ExecuteLayoutDownload()
                  );

        }


        #region スプラッシュ画面からモードレスで呼び出されている状態で
        /// <summary>
        /// サポートヘルパーの起動処理
        /// </summary>
        private void ExecuteSupport()
        {
            // Any exception from Start, whatever its type, is replaced by the M905 error box. The
            // exception is neither logged nor rethrown.
            try
            {
                supportHelperService.Start();
            }
            catch
            {
                dialogService.Show(
                    Resources.Message010_M905,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }


		/// <summary>
		/// バージョン情報の起動処理
		/// </summary>
		private void ExecuteShowVersionInfo()
		{
			try
			{
				try
				{
					// Sends modal state true before the launch. The outer finally always sends
					// false: after success, after the error box, or when the box itself throws.
					Mediator.
					Instance.
					NotifyColleagues<bool>("SetModalStateMessage", true);

					// A failure here shows M902 but, unlike ExecuteNetworkSetting, writes no log
					// entry.
					onlineService.LaunchVersionInfo();
				}
				catch
				{
					dialogService.Show(
						Resources.Message010_M902,
						MessageBoxButton.OK,
						MessageBoxImage.Hand);
				}
			}
			finally
			{
				Mediator.
				Instance.
				NotifyColleagues<bool>("SetModalStateMessage", false);
			}
		}


		/// <summary>
		/// インターネット設定の起動処理
		/// </summary>
		private void ExecuteNetworkSetting()
		{
			try
			{
				try
				{
					// Same true/false modal-state bracket as ExecuteShowVersionInfo, so listeners
					// see the state cleared on every exit path.
					Mediator.
					Instance.
					NotifyColleagues<bool>("SetModalStateMessage", true);

					// Resources.HelpFile and the number 71000 are passed unchanged to the center
					// service's preference launcher.
					centerService.LaunchPrefUI(Resources.HelpFile, 71000);
				}
				catch (Exception ex)
				{
					// Shows M904, then logs the caught exception with the Log_ShowNetworkFaiure
					// text.
					dialogService.Show(
						Resources.Message010_M904,
						MessageBoxButton.OK,
						MessageBoxImage.Hand);

					//ログを更新
					logger.Error(ex, Resources.Log_ShowNetworkFaiure);
				}
			}
			finally
			{
				Mediator.
				Instance.
				NotifyColleagues<bool>("SetModalStateMessage", false);
			}
		}

		/// <summary>
		/// ObtatoDriveサービスの起動処理
		/// </summary>
		private void ExecuteDBS()
		{
			// A failure in StartObtatoDrive ends in the M914 error box. This launch sends no
			// modal-state message.
			try
			{
				dbsService.StartObtatoDrive();
			}
			catch
			{
				dialogService.Show(
					Resources.Message001_M914,
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
			}
		}

        /// <summary>
        /// オンラインアップデートの起動処理
        /// </summary>
        private void ExecuteOnlineUpdate()
        {
            // A failure shows M901, and nothing is logged.
            try
            {
                onlineService.StartUserUpdateProcess();
            }
            catch
            {
                dialogService.Show(
                    Resources.Message010_M901,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// ユーザ登録処理
        /// </summary>
        private void ExecuteUserRegistrationAndChange()
        {
            // Exceptions from UserRegistrationAndChange are caught and dropped, so this action
            // shows no error message.
            try
            {

                onlineService.UserRegistrationAndChange();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region メニュー画面から呼び出されている場合
        /// <summary>
        /// 書式ダウンロード画面の起動処理
        /// </summary>
        private void ExecuteLayoutDownload()
        {
            // Passes the layout download URL straight to ProcessProxy.Start with no try/catch
            // around it.
            ProcessProxy.Start(Resources.URL_LayoutDownload);
        }
        #endregion


    }
}

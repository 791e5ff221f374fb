/*
 * Backs the environment settings panel, which holds four on/off options mirrored from an
 * EnviromentPanelDTO and commands to open the password change dialog and start an external linkage
 * drive. The constructor loads the DTO into the properties, substituting a default DTO when none
 * is given. GetData copies the properties back into that same DTO and returns it. Services are
 * resolved from the shared container each time a command runs. ParentViewModel is write-only and
 * is handed to the password dialog unchanged.
 */
using System.ComponentModel;
using System.Windows.Input;
using Unity;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 環境設定情報をデータ化するViewModel
    /// </summary>
    public class EnvironmentViewModel : UCSettingViewModelBase<EnviromentPanelDTO>
    {
        /// <summary>
        /// 環境設定情報
        /// </summary>
        private EnviromentPanelDTO _enviromentPanelDTO;
        /// <summary>
        /// 親ViewModel
        /// </summary>
        private ViewModelBaseEX _parentViewModel;

        /// <summary>
        /// 外部連携ドライブの開始コマンド
        /// </summary>
        public ICommand DBSComSettingCommand { get; private set; }

        /// <summary>
        /// The event args are built once and reused by each setter; every setter notifies even when
        /// the value does not change.
        /// </summary>
        private static PropertyChangedEventArgs _isAutoIMEChangedArgs = ObservableHelper.CreateArgs<EnvironmentViewModel>(x => x.IsAutoIMEChanged);
        private static PropertyChangedEventArgs _isIMERomanModeChangedArgs = ObservableHelper.CreateArgs<EnvironmentViewModel>(x => x.IsIMERomanMode);
        private static PropertyChangedEventArgs _isAutoBackupChangedArgs = ObservableHelper.CreateArgs<EnvironmentViewModel>(x => x.IsAutoBackup);
        private static PropertyChangedEventArgs _isSettingDBSChangedArgs = ObservableHelper.CreateArgs<EnvironmentViewModel>(x => x.IsSettingDBS);

        /// <summary>
        /// Created on first read of ChangePasswordCommand and reused after that.
        /// </summary>
        private SimpleCommand<object, object> _changePasswordCommand;

        /// <summary>
        /// パスワード変更の表示コマンド
        /// </summary>
        public SimpleCommand<object, object> ChangePasswordCommand
        {
            get
            {
                if (_changePasswordCommand != null)
                { return _changePasswordCommand; }

                _changePasswordCommand = new SimpleCommand<object, object>(this.ChangePasswordCommandExecute);
                return _changePasswordCommand;
            }
        }

        /// <summary>
        /// 親ビューモデル
        /// </summary>
        public ViewModelBaseEX ParentViewModel
        {
            // The property has no getter; the value is read only when the password dialog is
            // opened.
            set { _parentViewModel = value; }
        }

        private bool _isAutoIMEChanged;
        /// <summary>
        /// IMEの自動切り替えを行うかどうか
        /// </summary>
        public bool IsAutoIMEChanged
        {
            get
            {
                return _isAutoIMEChanged;
            }
            set
            {
                _isAutoIMEChanged = value;
                NotifyPropertyChanged(_isAutoIMEChangedArgs);
            }
        }

        private bool _isIMERomanMode;
        /// <summary>
        /// 半角英数入力がIME Modeの半角英数にするか どうか
        /// </summary>
        public bool IsIMERomanMode
        {
            get
            {
                return _isIMERomanMode;
            }
            set
            {
                _isIMERomanMode = value;
                NotifyPropertyChanged(_isIMERomanModeChangedArgs);
            }
        }

        private bool _isAutoBackup;
        /// <summary>
        /// 自動的にバックアップの作成を行うかどうか
        /// </summary>
        public bool IsAutoBackup
        {
            get
            {
                return _isAutoBackup;
            }
            set
            {
                _isAutoBackup = value;
                NotifyPropertyChanged(_isAutoBackupChangedArgs);
            }
        }

        private bool _isSettingDBS;
        /// <summary>
        /// 弥生シリーズと連携するか どうか
        /// </summary>
        public bool IsSettingDBS
        {
            get
            {
                return _isSettingDBS;
            }
            set
            {
                _isSettingDBS = value;
                NotifyPropertyChanged(_isSettingDBSChangedArgs);
            }
        }

        /// <summary>
        /// チェックボックスの内容を返すプロパティ
        /// </summary>
        public string AutoBackupContent
        {
            // The text is rebuilt from the resource application name on each read; the underscore
            // before B marks the WPF access key.
            get { return string.Format(" {0}終了時にバックアップファイルを作成する(_B)", Resources.ApplicationName); }
        }

        /// <summary>
        /// 表示名を指定し、データを退避する
        /// </summary>
        /// <param name="enviromentDto">環境設定情報</param>
        public EnvironmentViewModel(EnviromentPanelDTO enviromentDto)
        {
            // The display name is set before InitialLoad, which also creates DBSComSettingCommand,
            // so that command exists only once construction finishes.
            DisplayName = "環境設定の編集";
            _enviromentPanelDTO = enviromentDto;
            InitialLoad();
        }

        protected override void InitialLoad()
        {
            // Loading assigns through the property setters, so change notifications are raised
            // during construction.
            ConvertDataToView();
            // The command ignores its parameter; each call to InitialLoad replaces the previous
            // command instance.
            DBSComSettingCommand = new SimpleCommand<object, object>((x) => DBSComSetting());
        }


        /// <summary>
        /// 連携ドライブを開始します。
        /// </summary>
        private void DBSComSetting()
        {
            // 弥生シリーズ連携サービス
            IDBSService dbsService =
                UnitySingleton.Instance.Container.Resolve<IDBSService>();
            // The service is resolved again on every run of the command.
            dbsService.StartObtatoDrive();
        }

        /// <summary>
        /// パスワード変更画面表示
        /// </summary>
        /// <param name="param"></param>
        private void ChangePasswordCommandExecute(object param)
        {
            IDialogService dialogSvc = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // The stored parent is passed to the dialog; it is null if ParentViewModel was never
            // assigned.
            dialogSvc.ShowPasswordChange(this._parentViewModel);
        }

        /// <summary>
        /// 取得したデータを返す
        /// </summary>
        /// <returns></returns>
        public override EnviromentPanelDTO GetData()
        {
            // The current option values are written into the DTO held since construction and that
            // same instance is returned.
            ConvertViewToData();
            return _enviromentPanelDTO;
        }

        protected override void ConvertDataToView()
        {
            // A missing DTO is replaced by a default instance, and its values then populate the
            // properties.
            if (_enviromentPanelDTO == null)
            {
                _enviromentPanelDTO = new EnviromentPanelDTO();
            }

            IsAutoIMEChanged = _enviromentPanelDTO.IsSettingIME;
            IsIMERomanMode = _enviromentPanelDTO.IsSettingIMERoman;
            IsAutoBackup = _enviromentPanelDTO.IsSettingBackup;
            IsSettingDBS = _enviromentPanelDTO.IsSettingDBS;
        }

        protected override void ConvertViewToData()
        {
            if (_enviromentPanelDTO == null)
            {
                _enviromentPanelDTO = new EnviromentPanelDTO();
            }

            // The property names differ from the DTO names: IsAutoBackup maps to IsSettingBackup,
            // IsAutoIMEChanged to IsSettingIME and IsIMERomanMode to IsSettingIMERoman.
            _enviromentPanelDTO.IsSettingBackup = IsAutoBackup;
            _enviromentPanelDTO.IsSettingIME = IsAutoIMEChanged;
            _enviromentPanelDTO.IsSettingIMERoman = IsIMERomanMode;
            _enviromentPanelDTO.IsSettingDBS = IsSettingDBS;
        }
    }
}

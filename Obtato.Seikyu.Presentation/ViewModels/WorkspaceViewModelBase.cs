/*
 * Base for view models shown as tabs in the main window, adding a tab icon, a closeable flag and a
 * close path. The close command raises CloseWorkSpace, and the constructor subscribes
 * OnCloseWorkspace to that event, so by default closing posts a RemoveWorkspaceMessage carrying
 * this instance through Mediator. Subclasses change what closing does by overriding
 * OnCloseWorkspace rather than by handling the command.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Slf;
using Unity;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.PresentationCore.ViewModels;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// メイン画面のタブになるビューモデルの基底クラス。
    /// 閉じるコマンドは CloseWorkSpace イベントを起こし、既定では OnCloseWorkspace がタブの削除を依頼する。
    /// </summary>
    public abstract class WorkspaceViewModelBase : ViewModelBaseEX, IWorkspace
    {
        private static readonly PropertyChangedEventArgs _displayIconUriChangeArgs =
            ObservableHelper.CreateArgs<WorkspaceViewModelBase>(x => x.DisplayIconUri);
        private static readonly PropertyChangedEventArgs _isCloseableChangeArgs =
            ObservableHelper.CreateArgs<WorkspaceViewModelBase>(x => x.IsCloseable);

        private Uri _displayIconUri;
        private bool _isCloseable = true;

        protected WorkspaceViewModelBase()
        {
            CloseWorkSpaceCommand = new SimpleCommand<object, object>(x => OnCloseWorkSpaceCommand());
            // The handler is a virtual method, so an override takes effect here even though it is
            // subscribed from the base constructor; it is added first, so it runs before any
            // handler attached later.
            CloseWorkSpace += OnCloseWorkspace;
        }

        /// <summary>タブを閉じるよう求められたときに発生する。</summary>
        public event EventHandler<EventArgs> CloseWorkSpace;

        /// <summary>タブのアイコン。</summary>
        public Uri DisplayIconUri
        {
            get { return _displayIconUri; }
            set
            {
                if (_displayIconUri != value)
                {
                    _displayIconUri = value;
                    NotifyPropertyChanged(_displayIconUriChangeArgs);
                }
            }
        }

        /// <summary>タブを閉じられるかどうか。</summary>
        public bool IsCloseable
        {
            get { return _isCloseable; }
            set
            {
                if (_isCloseable != value)
                {
                    _isCloseable = value;
                    NotifyPropertyChanged(_isCloseableChangeArgs);
                }
            }
        }

        /// <summary>タブとして置かれていないかどうか。</summary>
        public bool IsNotSetWorkspace { get; set; }

        /// <summary>タブを閉じるコマンド。</summary>
        public ICommand CloseWorkSpaceCommand { get; private set; }

        /// <summary>同じ内容を表示している別のワークスペースを返す。既定では無し。</summary>
        public virtual IWorkspace GetDuplicateViewModel()
        {
            // Null means no other open tab shows the same content.
            return null;
        }

        /// <summary>タブを閉じるときの処理。既定ではメイン画面にタブの削除を依頼する。</summary>
        protected virtual void OnCloseWorkspace(object sender, EventArgs e)
        {
            // The tab itself is the message payload, so the receiver knows which workspace to
            // remove.
            Mediator.Instance.NotifyColleagues<WorkspaceViewModelBase>("RemoveWorkspaceMessage", this);
        }

        private void OnCloseWorkSpaceCommand()
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler is removed in between.
            var handler = CloseWorkSpace;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

using System;
using System.Windows.Input;
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.PresentationCore.ViewModels
{
    /// <summary>
    /// メイン画面のタブ（ワークスペース）。
    /// </summary>
    public interface IWorkspace : IDisposable
    {
        /// <summary>タブの表示名。</summary>
        string DisplayName { get; }

        /// <summary>タブを閉じるコマンド。</summary>
        ICommand CloseWorkSpaceCommand { get; }

        /// <summary>タブを閉じられるかどうか。</summary>
        bool IsCloseable { get; set; }

        /// <summary>タブのヘルプトピック。</summary>
        HelpTopic Topic { get; }

        /// <summary>タブとして置かれていないかどうか。置かれていないワークスペースは重複確認に答えない。</summary>
        bool IsNotSetWorkspace { get; set; }

        /// <summary>同じ内容を表示している別のワークスペースを返す。無ければ null。</summary>
        IWorkspace GetDuplicateViewModel();
    }
}

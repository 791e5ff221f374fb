/*
 * Extends ViewModelBase with an injected logger, a settable help topic and a DisplayName that
 * notifies listeners only when the stored value actually changes. The logger is set by Unity
 * property injection, so it is null until the container builds up the instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Animation;
using Slf;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.Presentation.Dialog;
using Unity;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// ViewModelBaseを継承し、さらに各機能を使いやすくして作成する
    /// 画面ViewModel群をさらに継承するベースクラス
    /// </summary>
    public abstract class ViewModelBaseEX : ViewModelBase
    {
        /// <summary>
        /// ログ
        /// </summary> 
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// リソースに決められているヘルプトピック定数
        /// </summary>
        public virtual HelpTopic Topic { get; set; }

        private String _displayName;
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // Strings are compared by value, so setting the same text twice sends no
                // notification, while going from null to "" counts as a change.
                if (_displayName != value)
                {
                    _displayName = value;
                    //プロパティ変更通知
                    NotifyPropertyChanged(_displayNameChangeArgs);
                }
            }
        }
        /// <summary>
        /// One static event-args instance, built from the property expression, is shared by every
        /// DisplayName notification.
        /// </summary>
        static PropertyChangedEventArgs _displayNameChangeArgs =
            ObservableHelper.CreateArgs<ViewModelBaseEX>(x => x.DisplayName);
    }

}

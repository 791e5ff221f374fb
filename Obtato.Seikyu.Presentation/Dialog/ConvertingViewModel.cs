/*
 * View model for the data conversion progress dialog. ShowDialog passes this instance to the
 * injected DialogService. NotifyMessage turns conversion progress event arguments into the
 * ConvertingMessage text and raises a change notification for it. KeyDownCommand keeps Alt+F4 from
 * closing the dialog. DialogService is set by Unity through the Dependency attribute, so the
 * instance must come from the container before ShowDialog is called.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.Commands;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// データ変換ビューモデル
    /// </summary>
    public class ConvertingViewModel : ViewModelBaseEX
    {
        #region Commmands

        /// <summary>
        /// Created on the first read of KeyDownCommand; later reads return the same instance.
        /// </summary>
        SimpleCommand<object, EventToCommandArgs> _keyDownCommand = null;
        public SimpleCommand<object, EventToCommandArgs> KeyDownCommand
        {
            get
            {
                if (_keyDownCommand != null)
                {
                    return _keyDownCommand;
                }

                // Routes every key event bound to this command into OnKeyDown.
                _keyDownCommand = new SimpleCommand<object, EventToCommandArgs>(OnKeyDown);

                return _keyDownCommand;
            }
        }

        #endregion

        // 送信するメッセージ
        private string _convertingMessage = string.Empty;

        #region プロパティ

        /// <summary>
        /// IDialogServiceのインスタンス
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        #endregion

        /// <summary>
        /// 送信するメッセージ
        /// </summary>
        public string ConvertingMessage
        {
            get
            {
                return _convertingMessage;
            }

            private set
            {
                // String equality is ordinal, so an identical message raises no PropertyChanged
                // event and the view does not refresh.
                if (_convertingMessage == value)
                {
                    return;
                }

                _convertingMessage = value;
                // Reuses the cached static event args instead of allocating a new one on each
                // change.
                NotifyPropertyChanged(_convertingMessageChangeArgs);
            }
        }

        /// <summary>
        /// データ変換画面を表示する
        /// </summary>
        public void ShowDialog()
        {
            // If DialogService was not injected, this throws NullReferenceException.
            DialogService.ShowConvertingDialog(this);
        }

        /// <summary>
        /// ダイアログ（メッセージ書き換え用オーバーロード）
        /// </summary>
        /// <param name="message"></param>
        public void ShowDialog(string message)
        {
            // The message is set before the dialog opens, so the dialog shows the new text from
            // the start.
            ConvertingMessage = message;
            DialogService.ShowConvertingDialog(this);
        }

        /// <summary>
        /// メッセージ送信
        /// </summary>
        /// <param name="args"></param>
        public void NotifyMessage(System.EventArgs args)
        {
            // Each branch matches one conversion step's event args type and fills the same
            // resource format with four values: the major version, the display name of the current
            // target, its number, and MaxConvertNumber. A null argument or any unmatched type
            // leaves the message unchanged. Because the branches are tested in order, only the
            // first matching type is used.
            if( args is PresentationCore.DataConvert.Converting11EventArgs )
            {
                // The preceding is check guarantees this cast is not null.
                var eventArgs = args as PresentationCore.DataConvert.Converting11EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget11To13Helper.ToDisplay(eventArgs.ConvertingTarget11To13),
                        PresentationCore.DataConvert.ConvertingTarget11To13Helper.ToNumber(eventArgs.ConvertingTarget11To13),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if(args is PresentationCore.DataConvert.Converting13EventArgs )
            {
                // Same pattern as the first branch, using the 13-to-14 helper for the display name
                // and number.
                var eventArgs = args as PresentationCore.DataConvert.Converting13EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget13To14Helper.ToDisplay(eventArgs.ConvertingTarget13To14),
                        PresentationCore.DataConvert.ConvertingTarget13To14Helper.ToNumber(eventArgs.ConvertingTarget13To14),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if(args is PresentationCore.DataConvert.Converting14EventArgs)
            {
                // Same pattern, using the 14-to-15 helper.
                var eventArgs = args as PresentationCore.DataConvert.Converting14EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget14To15Helper.ToDisplay(eventArgs.ConvertingTarget14To15),
                        PresentationCore.DataConvert.ConvertingTarget14To15Helper.ToNumber(eventArgs.ConvertingTarget14To15),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if( args is PresentationCore.DataConvert.Converting151EventArgs )
            {
                // Same pattern, using the 151-to-16 helper for the target carried by this args
                // type.
                var eventArgs = args as PresentationCore.DataConvert.Converting151EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget151To16Helper.ToDisplay(eventArgs.ConvertingTarget151To16),
                        PresentationCore.DataConvert.ConvertingTarget151To16Helper.ToNumber(eventArgs.ConvertingTarget151To16),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if( args is PresentationCore.DataConvert.Converting16EventArgs )
            {
                // Same pattern, using the 16-to-17 helper.
                var eventArgs = args as PresentationCore.DataConvert.Converting16EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget16To17Helper.ToDisplay(eventArgs.ConvertingTarget16To17),
                        PresentationCore.DataConvert.ConvertingTarget16To17Helper.ToNumber(eventArgs.ConvertingTarget16To17),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if (args is PresentationCore.DataConvert.Converting17EventArgs)
            {
                // Same pattern, using the 17-to-18 helper.
                var eventArgs = args as PresentationCore.DataConvert.Converting17EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget17To18Helper.ToDisplay(eventArgs.ConvertingTarget17To18),
                        PresentationCore.DataConvert.ConvertingTarget17To18Helper.ToNumber(eventArgs.ConvertingTarget17To18),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if( args is PresentationCore.DataConvert.Converting18EventArgs )
            {
                // Same pattern, using the 18-to-19 helper.
                var eventArgs = args as PresentationCore.DataConvert.Converting18EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget18To19Helper.ToDisplay(eventArgs.ConvertingTarget18To19),
                        PresentationCore.DataConvert.ConvertingTarget18To19Helper.ToNumber(eventArgs.ConvertingTarget18To19),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if( args is PresentationCore.DataConvert.Converting20EventArgs )
            {
                // Same pattern, using the 20-to-21 helper.
                var eventArgs = args as PresentationCore.DataConvert.Converting20EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget20To21Helper.ToDisplay(eventArgs.ConvertingTarget20To21),
                        PresentationCore.DataConvert.ConvertingTarget20To21Helper.ToNumber(eventArgs.ConvertingTarget20To21),
                        eventArgs.MaxConvertNumber
                        );
            }
            else if( args is PresentationCore.DataConvert.Converting21EventArgs)
            {
                // Same pattern, using the 21-to-22 helper; anything after this falls through with
                // no change.
                var eventArgs = args as PresentationCore.DataConvert.Converting21EventArgs;
                ConvertingMessage =
                    string.Format(
                        Properties.Resources.Message001_M919,
                        eventArgs.SeikyuMajorVersion,
                        PresentationCore.DataConvert.ConvertingTarget21To22Helper.ToDisplay(eventArgs.ConvertingTarget21To22),
                        PresentationCore.DataConvert.ConvertingTarget21To22Helper.ToNumber(eventArgs.ConvertingTarget21To22),
                        eventArgs.MaxConvertNumber
                        );
            }
        }

        private void OnKeyDown(EventToCommandArgs args)
        {
            // A null command argument or missing event args is ignored rather than treated as an
            // error.
            if (args == null || args.EventArgs == null)
            {
                return;
            }
            // Only keyboard events matter; any other routed event args produce null and are
            // ignored.
            var keyEventArgs = args.EventArgs as KeyEventArgs;
            if (keyEventArgs == null)
            {
                return;
            }

            // タイトルバーが表示されない為、ALT+F4キーが効かないので抑止する
            if (Keyboard.Modifiers == ModifierKeys.Alt &&
                keyEventArgs.SystemKey == Key.F4)
            {
                // With Alt held, WPF reports F4 through SystemKey rather than Key. Marking the
                // event handled stops the window from closing. Modifiers must equal Alt exactly,
                // so a combination such as Ctrl+Alt+F4 is not suppressed.
                keyEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Created once per type by the static initializer, which finishes before any instance
        /// exists, so the setter never sees it uninitialized.
        /// </summary>
        static PropertyChangedEventArgs _convertingMessageChangeArgs = ObservableHelper.CreateArgs<ConvertingViewModel>(x => x.ConvertingMessage);
    }
}

/*
 * Handles a request forwarded from a second launch: restores and raises the main window, then,
 * unless a modal dialog is open, opens the given form in a new tab when a form ID is given and
 * safe mode is off, and passes the extra data on. Both collaborators are created lazily.
 */
using System;
using Obtato.Seikyu.Presentation.Arguments;

namespace Obtato.Seikyu.Presentation {
    public class SignalActionManager : ISignalActionManager {
        private IWindowSetupManager _winMgr;
        private IWindowSetupManager WinMgr {
            get {
                if (_winMgr == null) {
                    _winMgr = new WindowSetupManager();
                }
                return _winMgr;
            }

            set {
                _winMgr = value;
            }
        }

        private IMediatorMessageManager _medMsgMgr;
        private IMediatorMessageManager MedMsgMgr {
            get {
                if (_medMsgMgr == null) {
                    _medMsgMgr = new MediatorMessageManager();
                }
                return _medMsgMgr;
            }

            set {
                _medMsgMgr = value;
            }
        }

        public void OnSignal(Guid? formId, DateTime? formDate, int? formNo, InitializeWithDataArgs args) {
            // 画面を復旧する。
            MedMsgMgr.RestoreScreen();
            // ウィンドウを最前面に表示する
            WinMgr.Setup();
            // モーダル状態ならば何も処理を行わない
            if (MedMsgMgr.GetModalState()) {
                return;
            }
            // SafeModeでなれけば新しいタブで請求書を開く
            if (formId != null && !MedMsgMgr.GetSafeMode()) {
                MedMsgMgr.AddFormEditWorkspace((Guid)formId, formDate, formNo);
            }
            // エンタープライズコンピューティングデータがあれば
            // ロードする
            MedMsgMgr.RestoreEnterpriseData(args);
        }
    }
}

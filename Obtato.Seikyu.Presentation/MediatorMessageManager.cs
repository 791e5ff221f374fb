/*
 * Forwards requests to the Mediator on the UI thread. Dispatcher.Invoke blocks until the
 * notification has been delivered, so the two query methods pass a callback that writes a local
 * and read it right after; if no colleague calls back they return false. Application.Current must
 * be non-null.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Obtato.Seikyu.Presentation.Arguments;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation {
    public class MediatorMessageManager : IMediatorMessageManager {
        public void RestoreScreen() {
            Dispatcher disp = Application.Current.Dispatcher;
            disp.Invoke(() => {
                // Colleagues of RecoverScreenMessage get no payload, only the notification.
                Mediator.Instance.NotifyColleagues<object>("RecoverScreenMessage", null);
            });
        }

        public bool GetModalState() {
            Dispatcher disp=Application.Current.Dispatcher;
            bool isModal = false;
            disp.Invoke(() => {
                Mediator.Instance.NotifyColleagues(
                    "GetModalStateMessage"
                    , new Action<bool>(b => { isModal = b; }));
            });
            return isModal;
        }

        public bool GetSafeMode() {
            Dispatcher disp = Application.Current.Dispatcher;
            bool isSafeMode = false;
            disp.Invoke(() => {
                Mediator.Instance.NotifyColleagues(
                    "GetSafeMode"
                    , new Action<bool>(b => { isSafeMode = b; }));
            });
            return isSafeMode;
        }

        public void AddFormEditWorkspace(Guid formId, DateTime? dateCreated, int? formNo) {
            Dispatcher disp = Application.Current.Dispatcher;
            disp.Invoke(() => {
                AddFormEditWorkspaceArgs args
                        = new AddFormEditWorkspaceArgs(formId, dateCreated, formNo, false);
                // Colleagues receive the form ID, date and number, with the last constructor
                // argument fixed to false.
                Mediator.Instance.NotifyColleagues(
                    "AddFormEditWorkspaceMessage", args);
            });
        }

        public void RestoreEnterpriseData(InitializeWithDataArgs args) {
            Dispatcher disp = Application.Current.Dispatcher;
            disp.Invoke(() => {
                Mediator.Instance.NotifyColleagues(
                "InitializeWithDataMessage", args);
            });
        }

	}
}

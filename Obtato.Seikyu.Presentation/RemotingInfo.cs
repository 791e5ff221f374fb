/*
 * Because it derives from MarshalByRefObject, a client calling SignalFormFileName through a proxy
 * raises Signal in the server process; with no subscriber the call does nothing.
 */
using System;
using Obtato.Seikyu.Presentation.Arguments;

namespace Obtato.Seikyu.Presentation {
    public class RemotingInfo:MarshalByRefObject {
        //リモートオブジェクト実行メソッド
        public delegate void CallEventHandler(Guid? formId, DateTime? formDate, int? formNo, InitializeWithDataArgs args);
        public event CallEventHandler Signal;

        public void SignalFormFileName(Guid? formId, DateTime? formDate, int? formNo, InitializeWithDataArgs args) {
            if (Signal != null) Signal(formId, formDate, formNo, args);
        }
    }
}

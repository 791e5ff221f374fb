namespace Obtato.Seikyu.Presentation.FormEdit.Arguments {
    using System.ComponentModel;

    /// <summary>
    /// UIで値変更前のイベント用
    /// </summary>
    /// <typeparam name="T">変更値の型</typeparam>
    public class ValueChangingEventArgs<T> : CancelEventArgs {
        /// <summary>
        /// 変更値コンストラクタ
        /// </summary>
        /// <param name="oldValue">変更前旧値</param>
        /// <param name="newValue">変更後新値</param>
        public ValueChangingEventArgs(T oldValue, T newValue) {
            // Both values are fixed at construction; a handler can only set Cancel, so the change
            // is either applied as proposed or refused.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// 変更前のデータ
        /// </summary>
        public T OldValue {
            get;
            private set;
        }

        /// <summary>
        /// 変更後のデータ
        /// </summary>
        public T NewValue {
            get;
            private set;
        }
    }
}

using System;
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Undo;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// ValueWrapperクラスです。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class ValueWrapper<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Defines the _value
        /// </summary>
        private T _value;
        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public T Value
        {
            get { return _value; }
            set
            {
                // The old value is captured before the assignment so both handlers receive the
                // pair.
                var oldValue = _value;
                // There is no equality check. Setting the same value still raises every event
                // unless a ValueChanging handler cancels.
                if (OnValueChanging(oldValue, value))
                {
                    // A cancelled change leaves the value untouched, and neither ValueChanged nor
                    // PropertyChanged fires.
                    return;
                }
                _value = value;
                // ValueChanged runs before PropertyChanged. By this point the field already holds
                // the new value, so handlers reading Value see it.
                OnValueChanged(oldValue, value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Defines the ValueChanging
        /// </summary>
        public event EventHandler<ValueChangingEventArgs<T>> ValueChanging;

        /// <summary>
        /// OnValueChanging
        /// </summary>
        /// <param name="oldValue">The oldValue<see cref="T"/></param>
        /// <param name="newValue">The newValue<see cref="T"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool OnValueChanging(T oldValue, T newValue)
        {
            if (ValueChanging == null)
            {
                return false;
            }
            var args = new ValueChangingEventArgs<T>(oldValue, newValue);
            ValueChanging(this, args);
            // Cancel is read after every subscribed handler has run, so any handler can veto the
            // change.
            return args.Cancel;
        }

        /// <summary>
        /// Defines the ValueChanged
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<T>> ValueChanged;

        /// <summary>
        /// OnValueChanged
        /// </summary>
        /// <param name="oldValue">The oldValue<see cref="T"/></param>
        /// <param name="newValue">The newValue<see cref="T"/></param>
        private void OnValueChanged(T oldValue, T newValue)
        {
            if (ValueChanged == null)
            {
                return;
            }
            // The args are created only when there is a subscriber.
            ValueChanged(this, new ValueChangedEventArgs<T>(oldValue, newValue));
        }

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">The propertyName<see cref="string"/></param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// ValueChangedイベントの引数とするクラスです。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs{T}"/> class.
        /// </summary>
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets the OldValue
        /// </summary>
        public T OldValue { get; private set; }
        /// <summary>
        /// Gets the NewValue
        /// </summary>
        public T NewValue { get; private set; }
    }
}

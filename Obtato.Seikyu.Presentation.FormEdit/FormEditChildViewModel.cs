/*
 * Base view model for the child parts of form editing. It raises PropertyChanged, gives every
 * instance one shared logger, and links each child to its parent and to a founder
 * FormEditViewModel. Setters notify only when the value actually changes. The Founder setter also
 * calls an overridable hook before it notifies. A parent calls InitializeChild to wire a child to
 * itself, and Dispose clears both links again.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit
{
    public class FormEditChildViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private static readonly object syncLock = new object();
        /// <summary>
        /// These are static, so the logger and its lock are shared by every instance of this class
        /// and all its subclasses.
        /// </summary>
        private static ILogger _logger = null;

        private FormEditViewModel _founder;
        /// <summary>
        /// The event args are built once when the type is set up and are reused for every Founder
        /// change notification.
        /// </summary>
        private static PropertyChangedEventArgs _founderChangeArgs = ObservableHelper.CreateArgs<FormEditChildViewModel>(x => x.Founder);

        private object _parent;
        private static PropertyChangedEventArgs _parentChangeArgs = ObservableHelper.CreateArgs<FormEditChildViewModel>(x => x.Parent);

        private string _displayName;
        private static PropertyChangedEventArgs _displayNameChangeArgs = ObservableHelper.CreateArgs<FormEditChildViewModel>(x => x.DisplayName);

        #endregion Fields

        #region Properties

        /// <summary>
        /// Double-checked locking means the container is asked for ILogger only once, on first
        /// access. Later reads return the cached instance without taking the lock.
        /// </summary>
        public ILogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    lock (syncLock)
                    {
                        if (_logger == null)
                        {
                            _logger = UnitySingleton.Instance.Container.Resolve<ILogger>();
                        }
                    }
                }
                return _logger;
            }
        }

        public FormEditViewModel Founder
        {
            get
            {
                return _founder;
            }
            set
            {
                // Assigning the current Founder again is silent: neither OnFounderChanged nor
                // PropertyChanged runs.
                if (_founder != value)
                {
                    _founder = value;
                    // The hook runs after the field is updated but before listeners hear of it. An
                    // override can read the new Founder and update dependent state first.
                    OnFounderChanged();
                    NotifyPropertyChanged(_founderChangeArgs);
                }
            }
        }

        public object Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    NotifyPropertyChanged(_parentChangeArgs);
                }
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // String != compares by value, so assigning an equal string raises no event.
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyPropertyChanged(_displayNameChangeArgs);
                }
            }
        }
        #endregion

        #region メソッド
        /// <summary>Founder更新通知後の処理</summary>
        protected virtual void OnFounderChanged()
        {
        }

        /// <summary>
        /// The child gets this object's Founder as it is at call time. A later change to this
        /// Founder does not reach the child unless it is set again.
        /// </summary>
        protected virtual void InitializeChild(FormEditChildViewModel child)
        {
            child.Parent = this;
            child.Founder = this.Founder;
        }
        #endregion メソッド

        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>プロパティ変更通知</summary>
        /// <param name="args">変更通知の引数</param>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null) PropertyChanged(this, args);
        }

        /// <summary>
        /// 式で指定したプロパティの変更を通知する (例: NotifyPropertyChanged(() => Data))
        /// </summary>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The cast throws if the lambda body is not a member access, as with () => a + b. With
            // a member chain, only the last name is used, so () => Data.Count notifies "Count".
            var member = (MemberExpression)propertyExpression.Body;
            NotifyPropertyChanged(new PropertyChangedEventArgs(member.Member.Name));
        }

        /// <summary>プロパティ変更通知</summary>
        /// <param name="propertyName">プロパティ名</param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion プロパティ変更通知

        #region Disposable

        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
            // Clearing Founder calls OnFounderChanged with a null Founder, so overrides must
            // handle null. Both setters also raise PropertyChanged here.
            Founder = null;
            Parent = null;
        }
        #endregion Disposable
    }
}

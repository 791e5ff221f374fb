/*
 * Holds one enterprise data entry for a WPF screen: its selection state, icon visibility, name,
 * data path and timestamp. Each setter stores the value and raises PropertyChanged only when the
 * new value differs from the stored one. Each property has a static PropertyChangedEventArgs built
 * once from a lambda that names it, and every instance reuses these objects when it notifies. All
 * notifications go through NotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.Presentation.Dialog;
using System.Windows;

namespace Obtato.Seikyu.Presentation.DataManagement
{
    /// <summary>
    /// 企業データ画面用コンテナクラス
    /// </summary>
    public class EnterpriseDataModel : INotifyPropertyChanged
    {
        #region メンバ変数
        private bool _isSelected; // データ選択状態
        /// <summary>
        /// Being static, this args object is created once for the type and passed unchanged on
        /// every IsSelected notification from any instance.
        /// </summary>
        private static PropertyChangedEventArgs _isSelectedChangeArgs = ObservableHelper.CreateArgs<EnterpriseDataModel>(x => x.IsSelected); //データ選択状態
        private Visibility _iconVisibility; // アイコン表示
        private static PropertyChangedEventArgs _iconVisibilityChangeArgs = ObservableHelper.CreateArgs<EnterpriseDataModel>(x => x.IconVisibility); //アイコン表示
        private string _enterpriseName; // 企業名
        private static PropertyChangedEventArgs _enterpriseNameChangeArgs = ObservableHelper.CreateArgs<EnterpriseDataModel>(x => x.EnterpriseName); //企業名
        private string _enterpriseDataPath; // 企業データパス
        private static PropertyChangedEventArgs _enterpriseDataPathChangeArgs = ObservableHelper.CreateArgs<EnterpriseDataModel>(x => x.EnterpriseDataPath); //企業データパス
        private DateTime _enterpriseTimestamp; // タイムスタンプ
        private static PropertyChangedEventArgs _enterpriseTimestampChangeArgs = ObservableHelper.CreateArgs<EnterpriseDataModel>(x => x.EnterpriseTimestamp); //タイムスタンプ
        #endregion

        /// <summary>
        /// EnterpriseDataModel
        /// </summary>
        public EnterpriseDataModel()
        {
            // Nothing can have subscribed yet, so these assignments raise no event. They leave the
            // strings empty rather than null, the timestamp at DateTime.MinValue and the icon
            // Hidden.
            this.EnterpriseName = string.Empty;
            this.IsSelected = false;
            this.EnterpriseDataPath = string.Empty;
            this.EnterpriseTimestamp = DateTime.MinValue;
            // Hidden keeps the icon's layout space reserved, where Collapsed would remove it.
            this.IconVisibility = Visibility.Hidden;
        }
        /// <summary>
        /// PropertyChanged Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// データ選択状態
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The equality guard suppresses redundant notifications. For example, setting true
                // twice raises one event.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.NotifyPropertyChanged(_isSelectedChangeArgs);
                }
            }
        }
        /// <summary>
        /// アイコン表示
        /// </summary>
        public Visibility IconVisibility
        {
            get { return _iconVisibility; }
            set
            {
                if (_iconVisibility != value)
                {
                    _iconVisibility = value;
                    this.NotifyPropertyChanged(_iconVisibilityChangeArgs);
                }
            }
        }
        /// <summary>
        /// 企業名
        /// </summary>
        public string EnterpriseName
        {
            get { return _enterpriseName; }
            set
            {
                // String != compares contents, so assigning an equal string held in a different
                // instance raises nothing. Null and empty still count as different.
                if (_enterpriseName != value)
                {
                    _enterpriseName = value;
                    this.NotifyPropertyChanged(_enterpriseNameChangeArgs);
                }
            }
        }
        /// <summary>
        /// 企業データパス
        /// </summary>
        public string EnterpriseDataPath
        {
            get { return _enterpriseDataPath; }
            set
            {
                if (_enterpriseDataPath != value)
                {
                    _enterpriseDataPath = value;
                    this.NotifyPropertyChanged(_enterpriseDataPathChangeArgs);
                }
            }
        }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public DateTime EnterpriseTimestamp
        {
            get { return _enterpriseTimestamp; }
            set
            {
                // DateTime equality compares ticks only, so a value that differs only in Kind is
                // treated as unchanged and raises no event.
                if (_enterpriseTimestamp != value)
                {
                    _enterpriseTimestamp = value;
                    this.NotifyPropertyChanged(_enterpriseTimestampChangeArgs);
                }
            }
        }
        /// <summary>
        /// プロパティが更新された時に発行
        /// </summary>
        /// <param name="args"></param>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}

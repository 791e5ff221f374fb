namespace Obtato.Seikyu.BizLogic.Undo
{
    using System;

    /// <summary>
    /// コマンド管理インターフェイス
    /// </summary>
    public interface ICommandManager : ICommand, IDisposable
    {
        #region プロパティ

        /// <summary>
        /// 操作開始中かを取得します。
        /// </summary>
        bool IsBegin { get; }

        /// <summary>
        /// 登録数最大数を取得・設定します。
        /// </summary>
        int MaxCount { get; set; }

        /// <summary>
        /// やりなおしできるかを取得します。
        /// </summary>
        bool CanRedo { get; }

        /// <summary>
        /// 元に戻すできるかを取得します。
        /// </summary>
        bool CanUndo { get; }

        /// <summary>
        /// 親コントロールインスタンスを取得・設定します。
        /// </summary>
        object ParentElement { get; set; }
        #endregion

        #region メソッド
        /// <summary>
        /// 登録されているクラスをクリアします。
        /// </summary>
        void Clear();
        #endregion
    }
}

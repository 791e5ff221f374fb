namespace Obtato.Seikyu.BizLogic.Undo
{
    using System;

    /// <summary>
    /// コマンドインターフェイス
    /// </summary>
    public interface ICommand : IDisposable
    {
        /// <summary>
        /// 操作開始
        /// </summary>
        void Begin();

        /// <summary>
        /// 操作終了
        /// </summary>
        void End();

        /// <summary>
        /// 元に戻す
        /// </summary>
        void Undo();

        /// <summary>
        /// やりなおし
        /// </summary>
        void Redo();

        /// <summary>
        /// ステータスチェック
        /// </summary>
        /// <param name="element">情報</param>
        /// <returns>変更の可否</returns>
        bool Inspection(object element);
    }
}

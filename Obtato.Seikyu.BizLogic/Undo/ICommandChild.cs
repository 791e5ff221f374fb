namespace Obtato.Seikyu.BizLogic.Undo
{
    using System;

    /// <summary>
    /// 子アンドゥコマンドインターフェイス
    /// </summary>
    public interface ICommandChild : ICommand, IDisposable
    {
        /// <summary>
        /// 操作されたかを取得します。
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// 親クラスを取得します。
        /// </summary>
        ICommand Parent { get; }
    }
}

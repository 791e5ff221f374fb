namespace Obtato.Seikyu.Presentation.FormEdit.Messages
{
    using System;

    /// <summary>
    /// 明細表でフォーカスを移す向き。向きと位置（最初・最後）を組み合わせて使う。
    /// </summary>
    [Flags]
    public enum Direction
    {
        /// <summary>
        /// 次
        /// </summary>
        Next = 1,

        /// <summary>
        /// 前
        /// </summary>
        Previous = 2,

        /// <summary>
        /// 上
        /// </summary>
        Top = 4,

        /// <summary>
        /// 下
        /// </summary>
        Down = 8,

        /// <summary>
        /// 左
        /// </summary>
        Left = 16,

        /// <summary>
        /// 右
        /// </summary>
        Right = 32,

        /// <summary>
        /// 最初
        /// </summary>
        First = 64,

        /// <summary>
        /// 最後
        /// </summary>
        Last = 128,

        /// <summary>
        /// 現在の位置のまま
        /// </summary>
        Rest = 256,
    }
}

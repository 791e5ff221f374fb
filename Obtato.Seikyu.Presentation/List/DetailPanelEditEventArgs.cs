/*
 * Carries the model targeted by an edit from a detail panel and whether that edit is an addition;
 * both values are fixed at construction because their setters are private.
 */
namespace Obtato.Seikyu.Presentation.List
{
    using System;

    /// <summary>
    /// 詳細パネルからの編集処理に使用するイベント引数クラス
    /// </summary>
    public class DetailPanelEditEventArgs<T> : EventArgs
    {
        public DetailPanelEditEventArgs(T changeTarget, bool isAdd)
        {
            this.ChangeTarget = changeTarget;
            this.IsAdd = isAdd;
        }

        /// <summary>
        /// 更新対象のモデルを取得、設定する
        /// </summary>
        public T ChangeTarget
        {
            get;
            private set;
        }

        /// <summary>
        /// 追加処理か
        /// </summary>
        public bool IsAdd
        {
            get;
            private set;
        }
    }
}

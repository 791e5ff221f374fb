using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// レイアウトファイル選択後のイベントデータを表します。
    /// </summary>
    public class PostLayoutFileSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// <see cref="PostLayoutFileSelectedEventArgs"/> のコンストラクタです。
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public PostLayoutFileSelectedEventArgs( LayoutBase layout )
        {
            // The layout the event carries, assigned once here and read-only to handlers.
            this.Layout = layout;
        }

        /// <summary>
        /// 選択されたレイアウトを取得または設定します。
        /// </summary>
        public LayoutBase Layout { get; private set; }
    }
}

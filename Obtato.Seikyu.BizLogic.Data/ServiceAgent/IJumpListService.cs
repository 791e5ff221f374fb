using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// タスクバーのジャンプリストを更新するサービス。
    /// </summary>
    public interface IJumpListService
    {
        /// <summary> category の項目を items で置き換える </summary>
        void RefreshJumpList(string category, IEnumerable<JumpListParameter> items);
    }
}

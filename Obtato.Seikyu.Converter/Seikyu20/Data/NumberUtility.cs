/*
 * Finds the smallest number not yet in use, given the used numbers sorted in ascending order.
 */
using System.Collections.Generic;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// 番号生成に関する汎用ユーティリティクラス
    /// </summary>
    public static class NumberUtility
    {
        /// <summary>
        /// 昇順で、空きを最初に見つけたタイミングで処理を終える
        /// </summary>
        /// <returns> 空きの番号 </returns>
        public static int GetFirstNotUsed(List<int> sortedNumList)
        {
            // With no numbers used, numbering starts at 1.
            if (sortedNumList.Count == 0)
            {
                return 1;
            }

            if (sortedNumList.Count == 1)
            {
                // A single entry [1] gives 2, and any other single value such as [5] gives 1.
                if (sortedNumList[0] == 1)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }

            // For [1,2,4] the loop stops at i=1 because 2+1 is not 4, and it returns 3. For [3,4]
            // there is no gap between entries, so it returns 5, not 1.
            for (int i = 0; i < sortedNumList.Count-1; i++)
            {
                // 隣との数字が飛んでいたら、飛んだほうの数字を代わりに使う
                if (sortedNumList[i] + 1 != sortedNumList[i+1])
                {
                    return sortedNumList[i] + 1;
                }
            }

            // 途中に空きがなかったら、最後の番号+1を返す。
            return sortedNumList[sortedNumList.Count-1] + 1;
        }
    }
}

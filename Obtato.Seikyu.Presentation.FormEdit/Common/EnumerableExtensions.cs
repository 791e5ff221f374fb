namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 列挙の拡張メソッド（以前の Unity の ObjectBuilder2 にあった ForEach の代わり）
    /// </summary>
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// 各要素に action を実行します。
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}

/*
 * Holds LayoutBase objects in memory keyed by their ID, and every read and write of the dictionary
 * is done inside a lock on one private object. Set and Remove accept any object but act only on
 * LayoutBase instances, and TryGetValue hands back the stored layout typed as object.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Cache
{
    using System;
    using System.Collections.Generic;
    using Obtato.Common.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// <summary>
    /// LayoutTemplateCache のサマリの説明
    /// </summary>
    [CoverageExclusive("請求16のテスト済みクラスをコンバート用に配置したもののため")]
    public class LayoutTemplateCache : Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Cache.IKeyValueDataCache
    {
        private readonly object _lockObject = new object();

        private readonly Dictionary<Guid, LayoutBase> _dic = new Dictionary<Guid, LayoutBase>();

        /// <summary>
        /// キャッシュを削除します。
        /// </summary>
        public void Clear()
        {
            lock (_lockObject)
            {
                _dic.Clear();
            }
        }

        /// <summary>
        /// 指定した識別子と関連付けられているキャッシュを削除します。
        /// </summary>
        public void Remove(object obj)
        {
            // The as cast gives null for a null or non-LayoutBase argument, which turns the call
            // into a no-op.
            var o = obj as LayoutBase;

            lock (_lockObject)
            {
                if (o != null)
                {
                    _dic.Remove(o.ID);
                }
            }
        }

        /// <summary>
        /// 指定した識別子と関連付けられているキャッシュを取得します。
        /// </summary>
        public bool TryGetValue(Guid id, out object val)
        {
            lock (_lockObject)
            {
                LayoutBase o = null;

                // On a miss the dictionary leaves o at null, so val is null and false is returned.
                bool result = _dic.TryGetValue(id, out o);
                val = o;

                return result;
            }
        }

        /// <summary>
        /// キャッシュを登録します。
        /// </summary>
        public void Set(object obj)
        {
            var o = obj as LayoutBase;

            lock (_lockObject)
            {
                if (o != null)
                {
                    // The indexer replaces an entry with the same ID instead of throwing, so
                    // setting a layout twice keeps the latest object.
                    _dic[o.ID] = o;
                }
            }
        }

    }
}

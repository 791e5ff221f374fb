/*
 * A cache that keeps nothing: Set, Remove and Clear do nothing, and TryGetValue always misses, so
 * every caller that asks it must read from storage.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Cache
{
    using System;

    using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
    using Obtato.Seikyu.Converter.Seikyu18.Model;

    /// <summary>
    /// DummyCache のサマリの説明
    /// </summary>
    public class DummyCache : IKeyValueDataCache
    {
        /// <summary>
        /// キャッシュを削除します。
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// 指定した識別子と関連付けられているキャッシュを削除します。
        /// </summary>
        public void Remove(object obj)
        {
        }

        /// <summary>
        /// 指定した識別子と関連付けられているキャッシュを取得します。
        /// </summary>
        public bool TryGetValue(Guid id, out object val)
        {
            // Every lookup misses: the out value is null and false tells the caller to load the
            // data itself.
            val = null;
            return false;
        }

        /// <summary>
        /// キャッシュを登録します。
        /// </summary>
        public void Set(object obj)
        {
        }
    }
}

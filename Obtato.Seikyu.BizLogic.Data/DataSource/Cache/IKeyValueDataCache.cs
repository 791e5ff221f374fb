/*
 * Defines a cache of objects looked up by Guid ID, along with an implementation that does nothing.
 * DummyCache never stores anything, so TryGetValue always reports a miss with a null value and
 * callers always go on to the data source.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.Cache
{
    /// <summary>
    /// ID をキーにしたデータのキャッシュ
    /// </summary>
    public interface IKeyValueDataCache
    {
        void Clear();

        void Remove(object obj);

        bool TryGetValue(Guid id, out object val);

        void Set(object obj);
    }

    /// <summary>
    /// 何もキャッシュしないキャッシュ
    /// </summary>
    public class DummyCache : IKeyValueDataCache
    {
        public void Clear()
        {
        }

        public void Remove(object obj)
        {
        }

        public bool TryGetValue(Guid id, out object val)
        {
            val = null;
            return false;
        }

        public void Set(object obj)
        {
        }
    }
}

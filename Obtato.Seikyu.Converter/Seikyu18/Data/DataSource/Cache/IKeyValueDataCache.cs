/*
 * Lets callers store objects, look one up by a Guid, remove one, or clear them all.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Cache
{
    using System;

    /// <summary>
    /// ID をキーにモデルを保持するキャッシュです。
    /// </summary>
    public interface IKeyValueDataCache
    {
        void Clear();

        void Remove(object obj);

        bool TryGetValue(Guid id, out object val);

        void Set(object obj);
    }
}

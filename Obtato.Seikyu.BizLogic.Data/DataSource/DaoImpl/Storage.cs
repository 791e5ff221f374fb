/*
 * Converts a model to bytes and back with BinaryFormatter, for the Data column of the storage
 * tables.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// モデルをシリアライズ (BinaryFormatter) して保存領域の Data 列に入れます。
    /// </summary>
    internal static class Storage
    {
        /// <summary>
        /// モデルをバイト列にします。
        /// </summary>
        public static byte[] Serialize<T>(T model)
        {
            using (var memoryStream = new MemoryStream())
            {
                // BinaryFormatter requires the object graph to be marked serializable and throws
                // SerializationException otherwise; ToArray returns only the bytes that were
                // written.
                new BinaryFormatter().Serialize(memoryStream, model);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// バイト列からモデルを取り出します。null なら既定値。
        /// </summary>
        public static T ExtractFrom<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }
            using (var memoryStream = new MemoryStream(data))
            {
                // The cast throws InvalidCastException when the stored bytes hold a type other
                // than T.
                return (T)new BinaryFormatter().Deserialize(memoryStream);
            }
        }
    }
}

/*
 * Copies an object graph by writing it to a memory stream with BinaryFormatter and reading it
 * back, so every type the graph reaches must be marked Serializable or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obtato.Seikyu.Converter.Seikyu16.Model.Helpers
{
    public static class DeepCopyHelper
    {
        /// <summary>
        /// シリアライズして読み戻すことで、参照先まで複製したものを返します。null は null のまま返します。
        /// </summary>
        public static T DeepCopy<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }

            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Rewind so that Deserialize starts reading from the first byte written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class DeepCopyHelper
    {
        /// <summary>
        /// シリアライズして読み戻すことで、元と何も共有しない複製を作る。null は null。
        /// </summary>
        public static T DeepCopy<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

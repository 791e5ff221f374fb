/*
 * Writes an object of type T to an XML file and reads one back, building an XmlSerializer for T on
 * each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// T の XmlSerializer でオブジェクトを XML ファイルに書き出す(既存のファイルは置き換える)。
    /// </summary>
    public class XmlSerializerService<T> : IXmlSerializerService<T>
    {
        public void Serialize(string fileName, T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = File.Create(fileName))
            {
                serializer.Serialize(stream, obj);
            }
        }

        public T Deserialize(string fileName)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = File.OpenRead(fileName))
            {
                // The cast holds because the serializer was built for typeof(T); a missing file
                // throws from File.OpenRead.
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}

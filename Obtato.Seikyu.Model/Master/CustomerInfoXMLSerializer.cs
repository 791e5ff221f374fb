/*
 * Writes a whole AddressBook to a file as XML through XmlSerializer, for use by an address-label
 * output module.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 住所録を宛名出力モジュール用の XML ファイル(UTF-8)に書き出す。
    /// </summary>
    public class CustomerInfoXMLSerializer
    {
        /// <summary>
        /// 住所録をファイルに書き出します。既存のファイルは上書きします。
        /// </summary>
        /// <param name="addressBook">住所録</param>
        /// <param name="filePath">出力先のファイル名</param>
        public void Write(AddressBook addressBook, string filePath)
        {
            var serializer = new XmlSerializer(typeof(AddressBook));
            // Passing false for append truncates any existing file, and UTF8Encoding(false) writes
            // no byte order mark; the using block closes the file even if serialization throws.
            using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(writer, addressBook);
            }
        }
    }
}

using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 宛名出力モジュールに渡す住所録(差出人と宛先の一覧)。CustomerInfoXMLSerializer が XML に書き出す。
    /// </summary>
    [Serializable]
    public class AddressBook
    {
        /// <summary>差出人(自社)</summary>
        public Header Company { get; set; }

        /// <summary>宛先</summary>
        public Person[] Data { get; set; }
    }
}

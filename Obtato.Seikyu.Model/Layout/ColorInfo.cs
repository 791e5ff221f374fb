/*
 * Holds one color as four separate bytes (alpha, red, green and blue), each ranging from 0 to 255.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 色情報(ARGB)。WPF の Color を持たずに色を保存するためのクラス。
    /// </summary>
    [Serializable]
    public class ColorInfo
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}

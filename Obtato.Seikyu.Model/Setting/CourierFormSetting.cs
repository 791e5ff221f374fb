using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 宅配送り状のフォーム設定(送り状モジュールの設定 XML をそのまま持つ)
    /// </summary>
    [Serializable]
    public class CourierFormSetting
    {
        /// <summary>設定 XML</summary>
        public string Data { get; set; }
    }
}

using System;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// 列挙値の名前を列挙値に戻す。名前にない文字列は ArgumentException。
        /// </summary>
        public static T Parse<T>(string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}

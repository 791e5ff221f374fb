using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obtato.Seikyu.Converter.Utilities
{
    /// <summary>
    /// あるバージョンのモデルを別のバージョンのモデルに変換します。
    /// 
    /// モデルをシリアライズし、同じ名前の型を変換先のバージョンの名前空間から探して
    /// デシリアライズするため、両方の型のシリアライズされる形 (フィールド名) が同じである必要があります。
    /// 変換先にないフィールドは読み捨て、変換元にないフィールドは既定値になります。
    /// </summary>
    public static class ConversionModelType
    {
        /// <summary>
        /// モデルを変換します。
        /// </summary>
        /// <typeparam name="TNew">変換先の型</typeparam>
        /// <typeparam name="TOld">変換元の型</typeparam>
        /// <param name="model">変換元のモデル</param>
        /// <returns>変換後のモデル。null の場合は既定値</returns>
        public static TNew ConverModel<TNew, TOld>(TOld model)
        {
            if (model == null)
            {
                return default(TNew);
            }
            return ExtractFrom<TNew>(Serialize(model));
        }

        /// <summary>
        /// モデルをバイト列にシリアライズします。
        /// </summary>
        /// <typeparam name="T">モデルの型</typeparam>
        /// <param name="model">モデル</param>
        /// <returns>バイト列</returns>
        public static byte[] Serialize<T>(T model)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, model);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// バイト列を、T の名前空間のモデルとしてデシリアライズします。
        /// </summary>
        /// <typeparam name="T">読み込む型</typeparam>
        /// <param name="data">バイト列</param>
        /// <returns>モデル。data が null の場合は既定値</returns>
        public static T ExtractFrom<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }
            using (var stream = new MemoryStream(data))
            {
                var formatter = new BinaryFormatter
                {
                    Binder = new SeikyuConvertSerializationBinder
                    {
                        ConvertModelNamespace = typeof(T).Namespace
                    }
                };
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

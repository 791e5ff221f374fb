/*
 * Wraps an object under a Guid as a byte array and reads it back again. CreateStorage serializes
 * the object with BinaryFormatter. ExtractFrom deserializes through
 * SeikyuConvertSerializationBinder, with ConvertModelNamespace set to the Seikyu18 model
 * namespace.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Obtato.Seikyu.Converter.Utilities;

namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.DaoImpl.Models
{
	/// <summary>
	/// 汎用保存領域モデル
	/// </summary>
	public class Storage
	{
		/// <summary>
		/// ID
		/// </summary>
		public Guid ID { get; set; }

		/// <summary>
		/// データ
		/// </summary>
		public byte[] Data { get; set; }

		/// <summary>
		/// ストレージを作成します。
		/// </summary>
		/// <typeparam name="T">インスタンスの型</typeparam>
		/// <param name="id">識別するためのID</param>
		/// <param name="model">インスタンス</param>
		/// <returns>ストレージ</returns>
		public static Storage CreateStorage<T>(Guid id, T model)
		{
			using (var memoryStream = new MemoryStream())
			{
				var serializer = new BinaryFormatter();
				serializer.Serialize(memoryStream, model);
				using (var reader = new StreamReader(memoryStream))
				{
					// ToArray copies the whole buffer whatever the stream position is, so the
					// stream does not need to be rewound after Serialize.
					return new Storage { ID = id, Data = memoryStream.ToArray() };
				}
			}
		}

		/// <summary>
		/// ストレージから指定されたインスタンスを取り出します。
		/// </summary>
		/// <typeparam name="T">インスタンスの型</typeparam>
		/// <param name="data">バイナリ配列</param>
		/// <returns>インスタンス</returns>
		public static T ExtractFrom<T>(byte[] data)
		{
			if (data == null)
			{
				// Null data gives default(T), which is null for reference types, and not an
				// exception.
				return default(T);
			}

			var memoryStream = new MemoryStream(data);
			try
			{
				var deserializer = new BinaryFormatter
				                   	{
				                   		Binder = new SeikyuConvertSerializationBinder
				                   		         	{
				                   		            	ConvertModelNamespace = "Obtato.Seikyu.Converter.Seikyu18.Model"
				                   		         	}
				                   	};
				// The cast throws InvalidCastException when the deserialized object is not a T.
				return (T)deserializer.Deserialize(memoryStream);
			}
			finally
			{
				if (memoryStream != null)
					memoryStream.Dispose();
			}
		}
	}
}

/*
 * Runs a read operation and turns any exception it throws into a DataReadException after logging
 * it, so callers only need to catch that one type. Unity fills Logger and IOMessage, and both must
 * be set before Invoke is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Unity;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent.ErrorHandling
{
	/// <summary>
	/// データの読み込み時のエラーを処理します。
	/// </summary>
	public class DataReadErrorHandler
	{
		/// <summary>
		/// ロガー
		/// </summary>
		[Dependency]
		public Slf.ILogger Logger { get; set; }

		/// <summary>
		/// 入出力エラーのメッセージ
		/// </summary>
		[Dependency]
		public DataIOErrorMessage IOMessage { get; set; }

		/// <summary>
		/// 関数を呼び出して、発生した例外を処理します。
		/// </summary>
		/// <typeparam name="T">関数の戻り値の型</typeparam>
		/// <param name="action">関数</param>
		/// <returns>関数の戻り値</returns>
		/// <exception cref="DataReadException">読み込みに失敗した場合</exception>
		public T Invoke<T>(Func<T> action)
		{
			try
			{
				return action.Invoke();
			}
			catch (DataReadException)
			{
				// An exception that is already a DataReadException passes through as it is, so it
				// is not logged or wrapped a second time.
				throw;
			}
			catch (XmlException ex)
			{
				Logger.Error(ex, "ファイルが読み込めませんでした。{0}", ex.Message);
				throw new DataReadException("ファイルの形式が正しくありません。", ex);
			}
			catch (XmlSchemaValidationException ex)
			{
				Logger.Error(ex, "ファイルが読み込めませんでした。{0}", ex.Message);
				throw new DataReadException("ファイルの形式が正しくありません。", ex);
			}
			catch (IOException ex)
			{
				// The message is chosen by Win32 code, so an access-denied failure carries the
				// access-denied text.
				var message = IOMessage.GetMessage(ex);
				Logger.Error(ex, "ファイルが読み込めませんでした。{0}{1}", ex.Message, message);
				throw new DataReadException(message, ex);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが読み込めませんでした。{0}", ex.Message);
				// Any other exception gets an empty message, and the original stays reachable as
				// the inner exception.
				throw new DataReadException(string.Empty, ex);
			}
		}
	}
}

/*
 * Runs a write action and turns any exception it throws into a DataWriteException after logging
 * it. XML and schema errors get a format message, I/O errors get text from DataIOErrorMessage, and
 * everything else gets an empty message. Unity must inject Logger and IOMessage before Invoke
 * runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Unity;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent.ErrorHandling
{
	/// <summary>
	/// データの書き込み時のエラーを処理します。
	/// </summary>
	public class DataWriteErrorHandler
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
		/// <param name="action">関数</param>
		/// <exception cref="DataWriteException">書き込みに失敗した場合</exception>
		public void Invoke(Action action)
		{
			try
			{
				action.Invoke();
			}
			catch (DataWriteException)
			{
				// A DataWriteException from nested handling passes through without another log
				// entry.
				throw;
			}
			catch (XmlException ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。{0}", ex.Message);
				throw new DataWriteException("ファイルの形式が正しくありません。", ex);
			}
			catch (XmlSchemaValidationException ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。{0}", ex.Message);
				throw new DataWriteException("ファイルの形式が正しくありません。", ex);
			}
			catch (IOException ex)
			{
				// The message is looked up from the exception's error code, so a full disk gives
				// the disk-space text.
				var message = IOMessage.GetMessage(ex);
				Logger.Error(ex, "ファイルが書き込めませんでした。{0}{1}", ex.Message, message);
				throw new DataWriteException(message, ex);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。{0}", ex.Message);
				// The catch for Exception must stay last, because the compiler rejects specific
				// catches placed after it.
				throw new DataWriteException(string.Empty, ex);
			}
		}
	}
}

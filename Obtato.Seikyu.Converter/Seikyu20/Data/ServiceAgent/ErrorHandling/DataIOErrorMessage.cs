/*
 * Turns an exception into a short Japanese message for file I/O failures. The HRESULT comes from a
 * function given to the constructor. When Unity builds the object through the parameterless
 * constructor, that function is Marshal.GetHRForException, and the cast is unchecked because that
 * call returns a negative int. The low 16 bits are treated as a Win32 error code. Known codes map
 * to fixed text, and any other code is shown in hexadecimal.
 */
using System;
using System.Runtime.InteropServices;
using Unity;
using Unity.Injection;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent.ErrorHandling
{
	/// <summary>
	/// 入出力エラーのメッセージを管理します。
	/// </summary>
	public class DataIOErrorMessage
	{
		private const uint ERROR_FILE_NOT_FOUND = 0x00000002;			// ファイルが見つかりません。
		private const uint ERROR_PATH_NOT_FOUND = 0x00000003;			// パス名定義が無効です。
		private const uint ERROR_ACCESS_DENIED = 0x00000005;			// アクセスが拒否されました
		private const uint ERROR_SHARING_VIOLATION = 0x00000020;		// 別のプロセスが使用中のため、プロセスはファイルにアクセスできません
		private const uint ERROR_DISK_FULL = 0x00000070;				// ディスクに十分な空き領域がありません
																		//** 【PG注意】さらにエラーメッセージを充実させる場合はココに追加

		private Func<Exception, uint> _getHRForException;

		/// <summary>
		/// 初期化します。
		/// </summary>
		[InjectionConstructor]
		public DataIOErrorMessage()
			: this(ex => unchecked((uint)Marshal.GetHRForException(ex))) { }

		/// <summary>
		/// 初期化します。
		/// </summary>
		/// <param name="getHRForException">例外からHRを取得する関数</param>
		public DataIOErrorMessage(Func<Exception, uint> getHRForException)
		{
			// The function is called once for each GetMessage call.
			_getHRForException = getHRForException;
		}

		/// <summary>
		/// エラーメッセージを取得します。
		/// </summary>
		/// <param name="ex">例外</param>
		/// <returns>エラーメッセージ</returns>
		public string GetMessage(Exception ex)
		{
			var errorCode = GetWin32ErrorForException(ex);

			switch (errorCode)
			{
				case ERROR_FILE_NOT_FOUND:
					return "ファイルが見つかりません。";
				case ERROR_PATH_NOT_FOUND:
					return "パスが見つかりません。";
				case ERROR_ACCESS_DENIED:
					return "アクセスが拒否されました。";
				case ERROR_SHARING_VIOLATION:
					return "別のプロセスが使用中です。";
				case ERROR_DISK_FULL:
					return "ディスクに十分な空き領域がありません。";
				default:
					// Unknown codes are printed as eight hex digits, so code 0x57 becomes
					// "(0x00000057)。".
					return string.Format("(0x{0:X8})。", errorCode);
			}
		}

		/// <summary>
		/// 例外に対応したWin32例外のエラーコードを取得します。
		/// </summary>
		/// <param name="ex">例外</param>
		/// <returns>エラーコード</returns>
		private uint GetWin32ErrorForException(Exception ex)
		{
			// For example, an HRESULT of 0x80070020 is masked to 0x20, which selects the
			// sharing-violation message.
			var hr = _getHRForException(ex);
			// 0x8007xxxx があるので追加で and をかける
			return hr & 0x0000FFFF;
		}
	}
}

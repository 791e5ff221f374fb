/*
 * Converts a version 19 document into version 20 format by copying it into a work folder and
 * updating the copy. CreateTemporaryFile must run before ExecuteDataConvert, which opens a SQL
 * Server Compact connection to the copy and runs only the version converter, with no progress
 * events or timing.
 */
using System;
using System.Linq;
using System.Text;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.DataConvert.To20;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Converter.Seikyu20;
using Obtato.Seikyu.Converter.Properties;
using System.IO;

namespace Obtato.Seikyu.Converter.DataConvert
{
	internal class DataConvertTo20 : DataConvertBase, IDataConvertTo20
	{
		/// <summary>
		/// 20形式用、入力ドキュメントのアクセスコンテナ
		/// </summary>
		public IUnityContainer Seikyu20UnityContainer { get; set; }

		/// <summary>
		/// ファイルシステムサービス
		/// </summary>
		public IFileSystemService FileSystemService { get; set; }

		/// <summary>
		/// 19形式のファイル名を取得・設定する
		/// </summary>
		private string Seikyu19FilePath { get; set; }

		/// <summary>
		/// 処理メソッドで使用する一時ファイルを作成し、使用するtxtファイル名をインスタンスに設定する
		/// </summary>
		/// <returns>一時ファイルのフォルダパス</returns>
		public override string CreateTemporaryFile()
		{
			// 19形式、入力ドキュメントをコンバート開始
			Logger.Info("20.0.1形式へのファイルコンバート");
			// This uses System.IO directly rather than a file system service. Only the first
			// listed file is used, and an empty listing leaves the path null, so Path.Combine
			// throws. File.Copy does not overwrite, so a copy already in the work folder makes it
			// throw IOException. The catch rethrows every failure as ConverterException.
			try
			{
				// 変換用ファイルの一時ファイルのディレクトリパス作成
				var tmpDir = Path.Combine(
					Directory.GetParent(this.TargetPath).FullName,
					Resources.TemporaryFolderConvertTo20);
				Directory.CreateDirectory(tmpDir);

				// 19形式、入力ドキュメントパスからファイルの配列を取得
				var fileList = Directory.GetFiles(this.TargetPath);

				// 配列から19形式、入力ドキュメントファイルのパスを取得
				this.Seikyu19FilePath = fileList.FirstOrDefault();

				// 19形式、入力ドキュメントの一時ファイルパスを作成し設定
				this.ConvertedFilePath = Path.Combine(tmpDir, Path.GetFileName(this.Seikyu19FilePath));

				// 19形式、入力ドキュメントファイルを一時ファイルパスへコピー
				File.Copy(this.Seikyu19FilePath, this.ConvertedFilePath);

				// 一時ファイルのディレクトリパスを返す
				return tmpDir;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。");
				throw new ConverterException(ex.Message, ex);
			}
		}

		/// <summary>
		/// メイン処理を実行する。
		/// </summary>
		public override void ExecuteDataConvert()
		{
			// 20形式接続：20形式データベースに接続
			using (var con20 = Seikyu20DataAccess.CreateConnection(this.ConvertedFilePath))
			{
				con20.Open();

				// SEIKYU20テーブル更新
				this.UpdateSeikyu20Table(con20);
			}
		}

		/// <summary>
		/// SEIKYU20テーブルの更新を行う
		/// </summary>
		/// <param name="connection">20形式接続</param>
		private void UpdateSeikyu20Table(System.Data.SqlServerCe.SqlCeConnection connection)
		{
			// The version step is the only change made to the copy.
			var convertSeikyuVersion = new ConvertSeikyuVersion {Seikyu20DBConnection = connection};
			convertSeikyuVersion.Convert();
		}

		/// <summary>
		/// IDisposable
		/// </summary>
		public void Dispose()
		{

		}
	}
}

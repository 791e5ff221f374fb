/*
 * Converts a copy of a version 17 document into version 18 format in place. CreateTemporaryFile
 * must run first: it creates a work folder under the parent directory of TargetPath, copies the
 * first file listed in TargetPath there and stores the copy's path in ConvertedFilePath.
 * ExecuteDataConvert then opens a SQL Server Compact connection to that copy, builds the shared 18
 * data access object and runs a fixed chain of table converters on that one connection. Dispose
 * releases the containers and the data access object.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Unity;
using Obtato.Seikyu.Converter.DataConvert.To18;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Properties;

namespace Obtato.Seikyu.Converter.DataConvert
{
	internal class DataConvertTo18 : DataConvertBase, IDataConvertTo18
	{
		/// <summary>
		/// Raised before each step's converter starts, so subscribers see the step that is about to
		/// run; the version step raises no event.
		/// </summary>
		public event EventHandler<Converting17EventArgs> ConvertingProcessChanged;

		/// <summary>
		/// 17形式、入力ドキュメントのアクセスコンテナ
		/// </summary>
		public IUnityContainer Seikyu17UnityContainer { get; set; }

		/// <summary>
		/// 18形式(Column指定順序変更版)、入力ドキュメントのアクセスコンテナ
		/// </summary>
		public IUnityContainer Seikyu18UnityContainer { get; set; }

		/// <summary>
		/// ファイルシステムサービス
		/// </summary>
		public IFileSystemService FileSystemService { get; set; }

		/// <summary>
		/// 17形式のファイル名を取得・設定する
		/// </summary>
		private string Seikyu17FilePath { get; set; }

		/// <summary>
		/// 18形式へのデータアクセス
		/// </summary>
		private Seikyu18.Seikyu18DataAccess Seikyu18DataAccess { get; set; }

		/// <summary>
		/// 処理メソッドで使用する一時ファイルを作成し、使用するtxtファイル名をインスタンスに設定する
		/// </summary>
		/// <returns>一時ファイルのフォルダパス</returns>
		public override string CreateTemporaryFile()
		{
			// 18形式、入力ドキュメントをコンバート開始
			Logger.Info("18.0.1形式へのファイルコンバート");
			// Only the first listed file is used and any others are ignored. With an empty listing
			// the path is null, so Path.Combine throws ArgumentNullException and the catch reports
			// it as a ConverterException.
			try
			{
				// 変換用ファイルの一時ファイルのディレクトリパス作成
				var tmpDir = Path.Combine(
					this.FileSystemService.DirectoryGetParent(this.TargetPath).FullName, 
					Resources.TemporaryFolderConvertTo18);
				this.FileSystemService.DirectoryCreateDirectory(tmpDir);

				// 17形式、入力ドキュメントパスからファイルの配列を取得
				var fileList = this.FileSystemService.GetDirectoryFileList(this.TargetPath);

				// 配列から17形式、入力ドキュメントファイルのパスを取得
				this.Seikyu17FilePath = fileList.FirstOrDefault();

				// 17形式、入力ドキュメントの一時ファイルパスを作成し設定
				this.ConvertedFilePath = Path.Combine(tmpDir, Path.GetFileName(this.Seikyu17FilePath));

				// 17形式、入力ドキュメントファイルを一時ファイルパスへコピー
				this.FileSystemService.Copy(this.Seikyu17FilePath, this.ConvertedFilePath);

				// 一時ファイルのディレクトリパスを返す
				return tmpDir;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。");
				// Every failure in the block, from folder creation to the copy, is logged and
				// rethrown as ConverterException with the original as inner exception.
				throw new ConverterException(ex.Message, ex);
			}
		}

		/// <summary>
		/// メイン処理を実行する。
		/// </summary>
		public override void ExecuteDataConvert()
		{
			// The timing pair is not in a finally block, so EndTime is reached only when the
			// conversion finishes without an exception.
			PerformanceLogger.StartTime("18データコンバート");
			// 18形式接続：18形式データベースに接続
			using (var con18 = Seikyu18.Seikyu18DataAccess.CreateConnection(this.ConvertedFilePath))
			{
				// The connection is opened before any converter gets it, and the using block
				// closes it after the last step.
				con18.Open();

				// 18形式の初期化
				this.Seikyu18DataAccess = new Seikyu18.Seikyu18DataAccess
				{
					Container = this.Seikyu18UnityContainer,
				};

				// SEIKYU18テーブル更新
				this.UpdateSeikyu18Table(con18);
			}
			PerformanceLogger.EndTime("18データコンバート");
		}

		/// <summary>
		/// SEIKYU18テーブルの更新を行う
		/// </summary>
		/// <param name="seikyu18Connection">18形式接続</param>
		private void UpdateSeikyu18Table(System.Data.SqlServerCe.SqlCeConnection seikyu18Connection)
		{
			// Steps run in this fixed order on the same connection, with the version step first.
			// Nothing here catches exceptions, so a failing step ends the chain.
			var convertSeikyuVersion = new ConvertSeikyuVersion
			{
				Seikyu18DBConnection = seikyu18Connection,
			};
			convertSeikyuVersion.Convert();

			// The tax type, form and setting converters also get the data access object built in
			// ExecuteDataConvert, so this method must not run before that field is set.
			var convertTaxType = new ConvertTaxType
				{
					Seikyu18DBConnection = seikyu18Connection,
					Seikyu18DataAccess = this.Seikyu18DataAccess
				};
			this.ProcessChanged(ConvertingTarget17To18.TaxTable);
			convertTaxType.Convert();

			var convertTaxRateType = new ConvertTaxRateType
				{
					Seikyu18DBConnection = seikyu18Connection
				};
			this.ProcessChanged(ConvertingTarget17To18.TaxRateTypeTable);
			convertTaxRateType.Convert();

			var convertTaxRate = new ConvertTaxRate
				{
					Seikyu18DBConnection = seikyu18Connection,
				};
			this.ProcessChanged(ConvertingTarget17To18.TaxRateTable);
			convertTaxRate.Convert();

			var convertForm = new ConvertForm
				{
					Seikyu18DBConnection = seikyu18Connection, 
					Seikyu18DataAccess = this.Seikyu18DataAccess
				};
			this.ProcessChanged(ConvertingTarget17To18.FormTable);
			convertForm.Convert();

			var convertSetting = new ConvertSetting
				{ 
					Seikyu18DBConnection = seikyu18Connection, 
					Seikyu18DataAccess = this.Seikyu18DataAccess
				};
			this.ProcessChanged(ConvertingTarget17To18.Setting);
			convertSetting.Convert();
		}

		/// <summary>
		/// 処理の経過を伝達するイベントを実行する
		/// </summary>
		/// <param name="target"></param>
		private void ProcessChanged(ConvertingTarget17To18 target)
		{
			// With no subscribers the method returns without building event arguments.
			if (this.ConvertingProcessChanged == null) return;
			this.ConvertingProcessChanged(this, new Converting17EventArgs(target));
		}

		/// <summary>
		/// IDisposable
		/// </summary>
		public void Dispose()
		{
			if (this.Seikyu17UnityContainer != null)
			{
				this.Seikyu17UnityContainer.Dispose();
			}
			// The data access object stays null until ExecuteDataConvert runs, so a Dispose before
			// any conversion skips it. It is released before the 18 container it was given.
			if (this.Seikyu18DataAccess != null)
			{
				this.Seikyu18DataAccess.Dispose();
			}
			if (this.Seikyu18UnityContainer != null)
			{
				this.Seikyu18UnityContainer.Dispose();
			}
		}
	}
}

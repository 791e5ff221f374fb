/*
 * Converts a version 18 document into version 19 format by rewriting a copy while reading from the
 * untouched original. CreateTemporaryFile must run first: it copies the first file listed in
 * TargetPath into a work folder under the parent directory of TargetPath, keeping the source path
 * in Seikyu18FilePath and the copy's path in ConvertedFilePath. ExecuteDataConvert opens SQL
 * Server Compact connections to both files and runs three phases: version and tax tables on the
 * copy, then data tables read from the original and written to the copy, then product information
 * on the copy alone. Dispose releases the 18 resources.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SqlServerCe;
using Unity;
using Obtato.Seikyu.Converter.DataConvert.To19;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Seikyu18;
using Obtato.Seikyu.Converter.Seikyu19;
using Obtato.Seikyu.Converter.Properties;

namespace Obtato.Seikyu.Converter.DataConvert
{
	internal class DataConvertTo19 : DataConvertBase, IDataConvertTo19
	{
		/// <summary>
		/// Raised for only five steps: the three tax tables, layout templates and product
		/// information.
		/// </summary>
		public event EventHandler<Converting18EventArgs> ConvertingProcessChanged;

		/// <summary>
		/// 18形式(Column指定順序変更版)、入力ドキュメントのアクセスコンテナ
		/// </summary>
		public IUnityContainer Seikyu18UnityContainer { get; set; }

		/// <summary>
		/// 19形式用、入力ドキュメントのアクセスコンテナ
		/// </summary>
		public IUnityContainer Seikyu19UnityContainer { get; set; }

		/// <summary>
		/// ファイルシステムサービス
		/// </summary>
		public IFileSystemService FileSystemService { get; set; }

		/// <summary>
		/// 18形式のファイル名を取得・設定する
		/// </summary>
		private string Seikyu18FilePath { get; set; }

		/// <summary>
		/// 18形式へのデータアクセス
		/// </summary>
		private Seikyu18DataAccess Seikyu18DataAccess { get; set; }

		/// <summary>
		/// 19形式へのデータアクセス
		/// </summary>
		private Seikyu19DataAccess Seikyu19DataAccess { get; set; }

		/// <summary>
		/// 19形式へのデータアクセス(テンプレート専用)
		/// </summary>
		private Seikyu19TemplateDataAccess Seikyu19TemplateDataAccess { get; set; }

		/// <summary>
		/// 処理メソッドで使用する一時ファイルを作成し、使用するtxtファイル名をインスタンスに設定する
		/// </summary>
		/// <returns>一時ファイルのフォルダパス</returns>
		public override string CreateTemporaryFile()
		{
			// 19形式、入力ドキュメントをコンバート開始
			Logger.Info("19.0.1形式へのファイルコンバート");
			// Only the first listed file is used. With an empty listing the source path stays
			// null, so Path.Combine throws ArgumentNullException and the catch reports it as
			// ConverterException. The source path is kept because ExecuteDataConvert opens the
			// original file as well as the copy.
			try
			{
				// 変換用ファイルの一時ファイルのディレクトリパス作成
				var tmpDir = Path.Combine(
					this.FileSystemService.DirectoryGetParent(this.TargetPath).FullName,
					Resources.TemporaryFolderConvertTo19);
				this.FileSystemService.DirectoryCreateDirectory(tmpDir);

				// 18形式、入力ドキュメントパスからファイルの配列を取得
				var fileList = this.FileSystemService.GetDirectoryFileList(this.TargetPath);

				// 配列から18形式、入力ドキュメントファイルのパスを取得
				this.Seikyu18FilePath = fileList.FirstOrDefault();

				// 18形式、入力ドキュメントの一時ファイルパスを作成し設定
				this.ConvertedFilePath = Path.Combine(tmpDir, Path.GetFileName(this.Seikyu18FilePath));

				// 18形式、入力ドキュメントファイルを一時ファイルパスへコピー
				this.FileSystemService.Copy(this.Seikyu18FilePath, this.ConvertedFilePath);

				// 一時ファイルのディレクトリパスを返す
				return tmpDir;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが書き込めませんでした。");
				// Any failure here is logged and rethrown as ConverterException with the original
				// as inner exception.
				throw new ConverterException(ex.Message, ex);
			}
		}

		/// <summary>
		/// メイン処理を実行する。
		/// </summary>
		public override void ExecuteDataConvert()
		{
			// The timing is not in a finally block, so EndTime is reached only when every phase
			// finishes without an exception.
			PerformanceLogger.StartTime("19データコンバート");
			// 19形式接続：18形式からコンバートしたIDBドキュメントに接続
			using (var con19 = Seikyu18DataAccess.CreateConnection(this.ConvertedFilePath))
			{
				// 18形式接続：18形式、入力ドキュメントに接続
				using (var con18 = Seikyu18DataAccess.CreateConnection(this.Seikyu18FilePath))
				{
					// Both connections come from the 18 data access factory. The copy's connection
					// outlives the inner using, so it is still open for UpdateProductInfo after
					// the original's connection has closed.
					con19.Open();

					// Kept in a field so that every data-table converter shares this one instance.
					this.Seikyu19DataAccess = new Seikyu19DataAccess
					{
						Container = this.Seikyu19UnityContainer
					};

					con18.Open();

					// Built after con18 is opened; keeping it in the field also lets Dispose
					// release it.
					this.Seikyu18DataAccess = new Seikyu18DataAccess
					{
						Container = this.Seikyu18UnityContainer
					};

					// SEIKYU19テーブル更新
					this.UpdateSeikyu19Table(con19);

					// その他DATA_SEIKYU19テーブルを更新
					this.UpdateDataSeikyu19Table(con19, con18);
				}

				// 19形式の製品情報取り込みを実行
				this.UpdateProductInfo(con19);
			}
			PerformanceLogger.EndTime("19データコンバート");
		}

		/// <summary>
		/// SEIKYU19テーブルの更新を行う
		/// </summary>
		/// <param name="seikyu19Connection">19形式接続</param>
		private void UpdateSeikyu19Table(SqlCeConnection seikyu19Connection)
		{
			// These steps get only the copy's connection. The version step runs first with no
			// progress event, then tax rate, tax rate type and tax type, each announced before it
			// starts.
			var convertSeikyuVersion = new ConvertSeikyuVersion 
			{ 
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertSeikyuVersion.Convert();

			var convertTaxRate = new ConvertTaxRate
			{
				Seikyu19DBConnection = seikyu19Connection
			};
			this.ProcessChanged(ConvertingTarget18To19.TaxRateTable);
			convertTaxRate.Convert();

			var convertTaxRateType = new ConvertTaxRateType 
			{ 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			this.ProcessChanged(ConvertingTarget18To19.TaxRateTypeTable);
			convertTaxRateType.Convert();

			var convertTaxType = new ConvertTaxType 
			{ 
				Seikyu19DBConnection = seikyu19Connection,
			};
			this.ProcessChanged(ConvertingTarget18To19.TaxTypeTable);
			convertTaxType.Convert();
		}

		/// <summary>
		/// 19形式の製品情報取り込みを実行する。
		/// </summary>
		/// <param name="seikyu19Connection">19形式接続</param>
		private void UpdateProductInfo(SqlCeConnection seikyu19Connection)
		{
			// Runs after the original's connection has closed, so it gets only the copy's
			// connection; its event is raised before it starts.
			var convertProductInfo = new ConvertProductInfo
			{
				Seikyu19DBConnection = seikyu19Connection
			};
			this.ProcessChanged(ConvertingTarget18To19.ProductInfo);
			convertProductInfo.Convert();
		}
		
		/// <summary>
		/// その他DATA_SEIKYU19テーブルの更新を行う
		/// </summary>
		/// <param name="seikyu19Connection">19形式接続</param>
		/// <param name="seikyu18Connection">18形式接続</param>
		private void UpdateDataSeikyu19Table(SqlCeConnection seikyu19Connection, SqlCeConnection seikyu18Connection)
		{
			// Every converter here gets both connections and both data access objects, reading
			// version 18 data from the original and writing to the copy. They run in this order,
			// and the first exception stops the rest because nothing here catches it.
			var convertLayoutTemplate = new ConvertLayoutTemplate
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertLayoutTemplate.Convert();
			// Unlike the other steps, this event is raised after the converter has finished, and
			// none of the steps below raise any event.
			this.ProcessChanged(ConvertingTarget18To19.LayoutTemplate);

			var convertForm = new ConvertForm 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess, 
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertForm.Convert();

			var convertFormHistory = new ConvertFormHistory 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertFormHistory.Convert();

			var convertFormTemplate = new ConvertFormTemplate 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertFormTemplate.Convert();

			var convertProduct = new ConvertProduct 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertProduct.Convert();

			var convertCustomer = new ConvertCustomer 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertCustomer.Convert();

			var convertSetting = new ConvertSetting 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertSetting.Convert();

			var convertStatics = new ConvertStatics 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertStatics.Convert();

			var convertFavorite = new ConvertFavorite 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertFavorite.Convert();

			var convertRecentlyCreatedForm = new ConvertRecentlyCreatedForm 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertRecentlyCreatedForm.Convert();

			var convertSalesPersonSeals = new ConvertSalesPersonSeals 
			{ 
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection, 
				Seikyu19DBConnection = seikyu19Connection, 
			};
			convertSalesPersonSeals.Convert();

			var convertSalesPerson = new ConvertSalesPerson
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertSalesPerson.Convert();

			var convertAbstract = new ConvertAbstract
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertAbstract.Convert();

			// 見積情報
			var convertQuoteSubject = new ConvertQuoteSubject
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertQuoteSubject.Convert();

			var convertQuoteDeliveryDueDate = new ConvertQuoteDeliveryDueDate
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertQuoteDeliveryDueDate.Convert();

			var convertQuoteDealProcess = new ConvertQuoteDealProcess
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertQuoteDealProcess.Convert();

			var convertQuoteDeliveryPlace = new ConvertQuoteDeliveryPlace
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			convertQuoteDeliveryPlace.Convert();

			var convertQuoteExpirationDate = new ConvertQuoteExpirationDate
			{
				Seikyu18DataAccess = this.Seikyu18DataAccess,
				Seikyu19DataAccess = this.Seikyu19DataAccess,
				Seikyu18DBConnection = seikyu18Connection,
				Seikyu19DBConnection = seikyu19Connection,
			};
			// The quote steps end the chain. When this method returns, the inner using closes the
			// original's connection.
			convertQuoteExpirationDate.Convert();
		}

		/// <summary>
		/// 処理の経過を伝達するイベントを実行する
		/// </summary>
		/// <param name="target"></param>
		private void ProcessChanged(ConvertingTarget18To19 target)
		{
			// With no subscribers the method returns without building event arguments.
			if (this.ConvertingProcessChanged == null) return;
			this.ConvertingProcessChanged(this, new Converting18EventArgs(target));
		}

		/// <summary>
		/// IDisposable
		/// </summary>
		public void Dispose()
		{
			// Releases the 18 data access object, which stays null until ExecuteDataConvert runs,
			// and then the 18 container; each is skipped when null.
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

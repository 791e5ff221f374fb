/*
 * Supplies the current data directory and the configured work directory by reading registry values
 * through an injected IRegistoryService. Unity sets Registory through [Dependency], so the object
 * must come from the container before either property is read. Each read queries the service again
 * and nothing is cached.
 */
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent;
using Obtato.Seikyu.Converter.Seikyu20.Common.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
   /// <summary>
   /// 環境値読み込みクラス
   /// </summary>
   public class EnvironmentLoader : IEnvironmentLoader
    {
       /// <summary>
        /// レジストリ
        /// </summary>
        /// <remarks>本体がレジストリから読み込んでインジェクションしている。</remarks>
		[Dependency]
		public IRegistoryService Registory { get; set; }

		/// <summary>
		/// カレントのデータのディレクトリを取得する。
		/// </summary>
	    public string CurrentRootDirectory
	    {
		    get
		    {
				var rootDirectory = Registory.ReadString(RegistoryKey.DataDataSource);
				// A missing value becomes a DataServiceException, so this getter never returns
				// null. An empty string is not rejected.
				if (rootDirectory == null)
				{
					throw new DataServiceException("レジストリーから事業所ディレクトリーが読み込めませんでした。");
				}
				return rootDirectory;
		    }
	    }

		/// <summary>
		/// 設定で指定された作業ディレクトリを取得する。
		/// </summary>
	    public string SettingWorkDirectory
	    {
		    get
		    {
				var workDirectory = Registory.ReadString(RegistoryKey.DataFolder);
				// Like CurrentRootDirectory, only a null read fails here.
				if (workDirectory == null)
				{
					throw new DataServiceException("レジストリーから作業ディレクトリーが読み込めませんでした。");
				}
				return workDirectory;
		    }
	    }
    }
}

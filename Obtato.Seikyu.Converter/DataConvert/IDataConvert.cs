/*
 * Declares the contracts for the upgrade steps that convert data files into a newer release's
 * format. Every step takes a business name, a folder path and a password through DataConvert, logs
 * through an Slf logger and reports the folder holding its output in ConvertedFolderPath. The
 * step-specific interfaces add Unity containers for the releases they work with, a file system
 * service and, for most steps, a progress event. Each step is disposable.
 */
using System;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    ///     データ変換(一つのバージョンアップ)の共通インターフェース
    /// </summary>
    internal interface IDataConvertBase
    {
        /// <summary>
        ///     実際にコンバートを行います。
        /// </summary>
        /// <param name="businessName"> 事業所名 </param>
        /// <param name="targetPath"> コンバートを行うファイルのあるフォルダのパス </param>
        /// <param name="password"> パスワード </param>
        void DataConvert(string businessName, string targetPath, string password);

        /// <summary>
        ///     ロガー
        /// </summary>
        ILogger Logger { get; set; }

        /// <summary>
        ///     事業所名
        /// </summary>
        string BusinessName { get; set; }

        /// <summary>
        ///     変換後のファイルのあるフォルダ
        /// </summary>
        string ConvertedFolderPath { get; }
    }

    /// <summary>
    ///     15.1.1形式へのコンバート
    /// </summary>
    internal interface IDataConvertTo151 : IDataConvertBase, IDisposable
    {
        /// <summary>
        /// Unity container for the 15.1 format; this step declares no progress event.
        /// </summary>
        IUnityContainer Seikyu151UnityContainer { get; set; }

        /// <summary>
        /// In every step, file system access is set through a property rather than passed to a
        /// constructor.
        /// </summary>
        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     15.1.1から16.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo16 : IDataConvertBase, IDisposable
    {
        /// <summary>
        /// The event argument type is named for the step's source release (15.1 here), and later
        /// steps follow the same pattern.
        /// </summary>
        event EventHandler<Converting151EventArgs> ConvertingProcessChanged;

        IUnityContainer Seikyu16UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     16.0.1から17.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo17 : IDataConvertBase, IDisposable
    {
        event EventHandler<Converting16EventArgs> ConvertingProcessChanged;

        /// <summary>
        /// Steps that read one release and write the next declare a container for each side.
        /// </summary>
        IUnityContainer Seikyu16UnityContainer { get; set; }

        IUnityContainer Seikyu17UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     17.0.1から18.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo18 : IDataConvertBase, IDisposable
    {
        event EventHandler<Converting17EventArgs> ConvertingProcessChanged;

        IUnityContainer Seikyu17UnityContainer { get; set; }

        IUnityContainer Seikyu18UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     18.0.1から19.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo19 : IDataConvertBase, IDisposable
    {
        event EventHandler<Converting18EventArgs> ConvertingProcessChanged;

        IUnityContainer Seikyu18UnityContainer { get; set; }

        IUnityContainer Seikyu19UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     19.0.1から20.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo20 : IDataConvertBase, IDisposable
    {
        /// <summary>
        /// Unlike the steps around it, this step declares only the target release's container and
        /// no progress event.
        /// </summary>
        IUnityContainer Seikyu20UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     20.0.1から21.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo21 : IDataConvertBase, IDisposable
    {
        event EventHandler<Converting20EventArgs> ConvertingProcessChanged;

        IUnityContainer Seikyu20UnityContainer { get; set; }

        IUnityContainer Seikyu21UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }

    /// <summary>
    ///     21.0.1から22.0.1のコンバート
    /// </summary>
    internal interface IDataConvertTo22 : IDataConvertBase, IDisposable
    {
        /// <summary>
        /// This step declares only the 22 container, while its event argument type is named for
        /// release 21.
        /// </summary>
        event EventHandler<Converting21EventArgs> ConvertingProcessChanged;

        IUnityContainer Seikyu22UnityContainer { get; set; }

        IFileSystemService FileSystemService { get; set; }
    }
}

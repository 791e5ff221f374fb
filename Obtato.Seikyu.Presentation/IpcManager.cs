/*
 * Hands a second launch's command-line request to the instance already running for the same user,
 * using .NET Remoting over an IPC channel. The singleton is started either as server, publishing a
 * RemotingInfo whose Signal event goes to a signal-action manager, or as client, which connects to
 * that object and calls SignalFormFileName so the call runs in the server process. The two roles
 * exclude each other, and each start succeeds once per process.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Obtato.Seikyu.Presentation.Arguments;

namespace Obtato.Seikyu.Presentation
{
    ///<summary>
    /// .NET Remotingを使用した、プロセス間通信を行うクラス
    ///</summary>
    public class IpcManager
    {

        #region フィールド

        /// <summary>
        /// Fixed part of the channel name; GetProtName appends domain and user so each signed-in
        /// user gets a separate channel.
        /// </summary>
        private const string PORT_NAME = "{135D30F5-760E-418C-95B0-6065F9A676AC}";
        private const string MESSAGE = "message";

        private static readonly IpcManager _instance
            = new IpcManager();

        private ISignalActionManager _signalActionManager;

        #endregion

        #region コンストラクタ

        private IpcManager()
        {
        }

        #endregion

        #region プロパティ

        public static IpcManager Instance
        {
            get { return _instance; }
        }

        public bool IsServerRunning { get; private set; }
        public bool IsClientRunning { get; private set; }

        /// <summary>
        /// Created on first read; a replacement must be assigned before StartServer, because the
        /// event handler is bound there.
        /// </summary>
        private ISignalActionManager _SignalActionManager
        {
            get
            {
                if (_signalActionManager == null)
                {
                    _signalActionManager
                        = new SignalActionManager();
                }

                return _signalActionManager;
            }

            set 
            {
                _signalActionManager = value;
            }
        }

        #endregion

        #region メソッド

        ///<summary>
        /// サーバーを起動する
        ///</summary>
        public void StartServer()
        {
            // サーバーとして既に起動している場合
            if (IsServerRunning)
            {
                // 警告
                throw new PresentationException("既にサーバーとして起動されています。");
            }
            // クライアントとして既に起動している場合
            if (IsClientRunning)
            {
                // 警告
                throw new PresentationException("既にクライアントとして起動されています。");
            }

            // サーバー起動Flagをtrueに設定
            IsServerRunning = true;

            // クライアントが子プロセスのため、ある程度の時間過ぎた際のサーバーの寿命を
            // 無制限に設定する
            System.Runtime.Remoting.Lifetime.LifetimeServices.LeaseTime = TimeSpan.Zero;
            System.Runtime.Remoting.Lifetime.LifetimeServices.RenewOnCallTime = TimeSpan.Zero;
         
            //受信用のハンドルを作成
            System.Runtime.Remoting.Channels.Ipc.IpcServerChannel ipChannel
                = new IpcServerChannel(GetProtName());
                        
            // The running flag is already set, so if creating or registering the channel throws,
            // later StartServer or StartClient calls still fail with the already-running
            // exception.
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(ipChannel, true);

            // 公開するオブジェクトの型とエントリー名を指定して、
            // リモーティング受付を開始
            RemotingInfo registerObject = new RemotingInfo();

            // Binds whichever manager the property returns now; assigning a new one later does not
            // rewire the published object.
            registerObject.Signal += new RemotingInfo.CallEventHandler(_SignalActionManager.OnSignal);

            // Publishes this single instance under "message", the endpoint StartClient builds its
            // URL from.
            System.Runtime.Remoting.RemotingServices.Marshal(
                registerObject,MESSAGE,typeof(RemotingInfo));

         }

        ///<summary>
        /// クライアントを起動する
        ///</summary>
        public void StartClient()
        {
            // サーバーとして既に起動している場合
            if (IsServerRunning)
            {
                // 警告
                throw new PresentationException("既にサーバーとして起動されています。");
            }

            // クライアントとして既に起動している場合
            if (IsClientRunning)
            {
                // 警告
                throw new PresentationException("既にクライアントとして起動されています。");
            }

            // クライアント起動Flagをtrueに設定
            IsClientRunning = true;

            //クライアント側のIPCクライアントチャンネルを作成
            System.Runtime.Remoting.Channels.Ipc.IpcClientChannel IClientCh
                = new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel();

            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(IClientCh, true);

            // The request sent to the server is taken from the parsed command line resolved from
            // the Unity container.
            CommandLineManager commandLineEx
            = UnitySingleton.Instance.Container.Resolve<CommandLineManager>();

            // サーバーにアクセス
            RemotingInfo registerObject = (RemotingInfo)Activator.GetObject(
                typeof(RemotingInfo), "ipc://" + GetProtName() + "/message");

            // Invoked through the remoting proxy; if no server listens on this user's channel, the
            // call throws here.
            registerObject.SignalFormFileName(commandLineEx.FormID, commandLineEx.DateCreated, commandLineEx.FormNo, 
                new InitializeWithDataArgs()
            {
                SeikyuFileName = commandLineEx.SeikyuFileName,
                YDConvertFileName = commandLineEx.YDConvertFileName,
                IsConvert = commandLineEx.IsConvert,
                IsNoConvert = commandLineEx.IsNoConvert
            });
        }

        /// <summary>
        /// With domain "DOMAIN" and user "user" this yields the GUID constant followed by
        /// "_DOMAIN_user", so a client reaches only a server started under the same domain and user
        /// name.
        /// </summary>
        private string GetProtName()
        {
            string BuildKey = PORT_NAME; 
            string Domin = System.Environment.UserDomainName;
            string UserName = System.Environment.UserName;
            string retVal = BuildKey + "_" + Domin + "_" + UserName;
            return retVal;
        }

        #endregion
    }
}

/*
 * Signals that the licence was deactivated. It passes an empty message to
 * InvalidLicenseAuthException.
 */
using System;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// ライセンスを解除したことによる例外。アプリケーションはエラーとせず終了する。
    /// </summary>
    [Serializable]
    public class LicenseDeactivatedException : InvalidLicenseAuthException
    {
        public LicenseDeactivatedException()
            : base(string.Empty)
        {
        }
    }
}

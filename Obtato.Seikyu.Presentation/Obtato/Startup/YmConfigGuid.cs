/*
 * Exposes one fixed GUID through a static property.
 */
using System;
using Obtato.Common.Core;

namespace Obtato.Startup
{
    /// <summary>
    ///     ライセンス認証のクラスのため
    /// </summary>
    [CoverageExclusive("ライセンス認証のクラスのため")]
    public class YmConfigGuid
    {
        /// <summary>
        /// Parses the braced literal again on every read, so each call returns an equal value;
        /// compare results with == or Equals.
        /// </summary>
        public static Guid ModuleDefInfoGuid { get { return new Guid("{6ECCB05F-D505-442E-BB71-D78F473AFAAE}"); } }
    }
}

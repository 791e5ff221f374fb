using System;

using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.DataManagement.Common {

    /// <summary>
    /// 軽減税率が存在していたら発生する例外
    /// </summary>
    [CoverageExclusive("Exceptionクラスのため")]
    public class ReducedTaxRateUsedException : Exception {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReducedTaxRateUsedException() {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReducedTaxRateUsedException(string messge)
            : base(messge) {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReducedTaxRateUsedException(string messge, Exception exception)
            : base(messge, exception) {
        }

    }
}

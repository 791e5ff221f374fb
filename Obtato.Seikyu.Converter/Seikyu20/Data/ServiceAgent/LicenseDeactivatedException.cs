using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
	/// <summary>
	/// ライセンスを解除したに例外。
	/// </summary>
	[System.Serializable]
	public class LicenseDeactivatedException : InvalidLicenseAuthException
	{
		/// <summary>
		/// 初期化
		/// </summary>
		public LicenseDeactivatedException()
			: base(string.Empty) { }
	}
}

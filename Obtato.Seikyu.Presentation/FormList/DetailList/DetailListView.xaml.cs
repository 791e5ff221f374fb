/*
 * Code-behind for a user control that only loads its XAML. It has no handlers or fields of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
	/// <summary>
	/// DetailListView.xaml の相互作用ロジック
	/// </summary>
    [CoverageExclusive("Viewクラスのため")]
	public partial class DetailListView : UserControl
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
		/// </summary>
		public DetailListView()
            : base()
		{
			// Builds the markup-defined tree after the base UserControl constructor has run.
			this.InitializeComponent();
        }
        #endregion

    }
}

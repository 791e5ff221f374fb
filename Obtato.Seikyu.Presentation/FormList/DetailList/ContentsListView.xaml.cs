/*
 * Code-behind for a user control whose only work is loading its XAML. Its content and behavior
 * come from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Common.Core;
using Obtato.Seikyu.PresentationCore.Controls;


namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    [CoverageExclusive("Viewクラスのため")]
    public partial class ContentsListView : UserControl
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentsListView()
            : base()
        {
            // Creates the elements declared in the XAML so the control is ready once construction
            // ends.
            InitializeComponent();
        }

        #endregion

    }
}

/*
 * Code-behind for a user control that adds no logic of its own beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    [CoverageExclusive("Viewクラスのため")]
    public partial class ContentsGroupView : UserControl
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentsGroupView()
            : base()
        {
            // The base UserControl constructor runs first, then InitializeComponent creates the
            // named elements declared in the markup before the control is used.
            this.InitializeComponent();
        }

        #endregion

    }
}

/*
 * Edits a ruled-line form item. Initialize gives a new line black, solid defaults. Save writes the
 * width and line style into a RuledLine model, and Load reads them back. Height is never stored:
 * Load always resets it to a fixed value and switches IsUseHeight off.
 */
using System;
using System.Windows.Media;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class LineViewModel : FormItemViewModel, ILineStyle
    {
        /// <summary>
        /// Starts true, and the setter raises a change notification only when the value actually
        /// differs.
        /// </summary>
        private bool _isUseLine = true;
        public bool IsUseLine
        {
            get { return _isUseLine; }
            set
            {
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    NotifyPropertyChanged(() => IsUseLine);
                }
            }
        }

        private LineArgsViewModel _lineArgs;
        public LineArgsViewModel LineArgs
        {
            get { return _lineArgs; }
            set
            {
                if (_lineArgs != value)
                {
                    _lineArgs = value;
                    NotifyPropertyChanged(() => LineArgs);
                }
            }
        }

        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            LineArgs = new LineArgsViewModel();
            LineArgs.LineBrush = Brushes.Black;
            LineArgs.LineType = LineType.Solid;
            IsUseHeight = false;
        }

        /// <summary>
        /// The RuledLine is created before base.Save so that a new item has a model to write into.
        /// The as-check then skips items whose model is some other type.
        /// </summary>
        public override void Save()
        {
            if (Model == null)
                _model = new RuledLine();

            base.Save();
            var ruledLine = Model as RuledLine;
            if (ruledLine == null)
                return;

            ruledLine.Width = Width;
            ruledLine.Line = LineArgsViewModelHelper.ToLine(LineArgs);
        }

        protected override void Load()
        {
            base.Load();
            var ruledLine = Model as RuledLine;
            if (ruledLine == null)
                return;

            // Only the width comes from the model. The control type and height are forced, so
            // Height is always CmToPixcel of 0.5 whatever was saved.
            LayoutControlType = LayoutControlType.Line;
            Height = BizLogic.Conversion.DoubleHelper.CmToPixcel(0.5);
            Width = ruledLine.Width;

            LineArgs = LineHelper.ToLineArgsViewModel(ruledLine.Line);
            IsUseHeight = false;
        }
    }
}

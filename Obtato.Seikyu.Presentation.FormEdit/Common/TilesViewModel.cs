/*
 * Holds a page laid out as a grid of tiles, where the column and row counts and the margins set
 * the size of one tile's canvas. Each of the four setters stores its value, recomputes CanvasWidth
 * or CanvasHeight through its change hook, then raises its change notice. Page size changes from
 * the base class run the same formulas. LoadLayout fills the grid values from a TileLayout, and
 * CreateViewTiles picks the tiles shown on the current page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class TilesViewModel : PageViewModel,
        UIComponents.ITile,
        UIComponents.IForm
    {
    	private int _columnCount;
    	private static readonly PropertyChangedEventArgs _columnCountChangeArgs = ObservableHelper.CreateArgs<TilesViewModel>(x => x.ColumnCount);
    	public int ColumnCount
    	{
    		get { return _columnCount; }
    		set
    		{
    			// The field is written before the hook so the formula reads the new count; an
    			// equal value skips both the recompute and the notice.
    			if (_columnCount != value)
    			{
    				_columnCount = value;
    				OnColumnCountChanged();
    				NotifyPropertyChanged(_columnCountChangeArgs);
    			}
    		}
    	}

    	private int _rowCount;
    	private static readonly PropertyChangedEventArgs _rowCountChangeArgs = ObservableHelper.CreateArgs<TilesViewModel>(x => x.RowCount);
    	public int RowCount
    	{
    		get { return _rowCount; }
    		set
    		{
    			if (_rowCount != value)
    			{
    				_rowCount = value;
    				OnRowCountChanged();
    				NotifyPropertyChanged(_rowCountChangeArgs);
    			}
    		}
    	}

    	private double _topBottomMargin;
    	private static readonly PropertyChangedEventArgs _topBottomMarginChangeArgs = ObservableHelper.CreateArgs<TilesViewModel>(x => x.TopBottomMargin);
    	public double TopBottomMargin
    	{
    		get { return _topBottomMargin; }
    		set
    		{
    			if (_topBottomMargin != value)
    			{
    				_topBottomMargin = value;
    				OnTopBottomMarginChanged();
    				NotifyPropertyChanged(_topBottomMarginChangeArgs);
    			}
    		}
    	}

        private double _rightLeftMargin;
        private static readonly PropertyChangedEventArgs _rightLeftMarginChangeArgs = ObservableHelper.CreateArgs<TilesViewModel>(x => x.RightLeftMargin);
        public double RightLeftMargin
        {
            get { return _rightLeftMargin; }
            set
            {
                if (_rightLeftMargin != value)
                {
                    _rightLeftMargin = value;
                    OnRightLeftMarginChanged();
                    NotifyPropertyChanged(_rightLeftMarginChangeArgs);
                }
            }
        }

        private readonly ObservableCollection<TilesViewModel> _tiles = new ObservableCollection<TilesViewModel>();
        public ObservableCollection<TilesViewModel> Tiles
        {
            get { return _tiles; }
        }

	    private readonly ObservableCollection<TilesViewModel> _duplicateTiles = new ObservableCollection<TilesViewModel>();
	    public ObservableCollection<TilesViewModel> DuplicateTiles
	    {
		    get { return _duplicateTiles; }
	    }

	    public TilesViewModel()
        {
            LayoutType = LayoutType.Tile;
        }

        /// <summary>
        /// The base class loads first, and a layout that is not a TileLayout leaves the grid values
        /// untouched. Each assignment below recomputes one canvas dimension, so afterwards both
        /// sizes match the loaded values against the current page size.
        /// </summary>
        public override void LoadLayout(LayoutBase layout)
        {
            base.LoadLayout(layout);

            var model = layout as TileLayout;
            if (model == null) return;

            ColumnCount = model.TileColumnCount;
            RowCount = model.TileRowCount;
            TopBottomMargin = model.TopBottomMargin;
	        RightLeftMargin = model.RightLeftMargin;

			LoadControls(model.Controls);
        }

        public void CreateViewTiles(IEnumerable<TilesViewModel> tiles)
        {
            Tiles.Clear();
            // Skips PageIndex items, then takes at most one grid's worth. With 3 columns, 2 rows,
            // PageIndex 0 and 10 tiles, the first 6 are shown.
            foreach (var tile in tiles.Skip(PageIndex).AsEnumerable().Take(ColumnCount * RowCount))
                Tiles.Add(tile);

	        DuplicateTiles.Clear();
	        // Repeats this same instance once per grid cell, so a 3 by 2 grid holds 6 references
	        // to it.
	        for (int i = 0; i < ColumnCount * RowCount; i++)
		        DuplicateTiles.Add(this);
        }

        protected override void OnPageHeightChanged()
        {
            // Height reserves a fixed 4 plus both vertical margins and splits the rest among rows:
            // PageHeight 800, margin 20 and 2 rows give (800 - 4 - 40) / 2 = 378. This is
            // floating-point division, so a RowCount of zero gives infinity or NaN.
            CanvasHeight = (PageHeight - 4 - TopBottomMargin * 2) / RowCount;
        }

        protected override void OnPageWidthChanged()
        {
			// Width reserves 4 per column plus both side margins: PageWidth 600, 3 columns and
			// margin 10 give (600 - 12 - 20) / 3 ≈ 189.33.
			CanvasWidth = (PageWidth - ColumnCount * 4 - RightLeftMargin * 2) / ColumnCount;
        }

        protected virtual void OnColumnCountChanged()
        {
            // Repeats the width formula, so any change to it must be made in all three width
            // hooks.
            CanvasWidth = (PageWidth - ColumnCount * 4 - RightLeftMargin * 2) / ColumnCount;
        }

        protected virtual void OnRowCountChanged()
        {
            CanvasHeight = (PageHeight - 4 - TopBottomMargin * 2) / RowCount;
        }

        protected virtual void OnTopBottomMarginChanged()
        {
            CanvasHeight = (PageHeight - 4 - TopBottomMargin * 2) / RowCount;
        }

        protected virtual void OnRightLeftMarginChanged()
        {
	        CanvasWidth = (PageWidth - ColumnCount * 4 - RightLeftMargin * 2) / ColumnCount;
	    }
	}
}

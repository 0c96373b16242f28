/*
 * Lays out a row or a column of menu items from a start position and passes update and draw calls
 * on to each item. Adding an item, or setting Position or Orientation, lays out every item again
 * from the start.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dragonfly
{
  public class xLegend
  {
    protected xOrientation _orientation;
    protected Vector2 _position;
    protected int _hPadding;
    protected int _vPadding;

    protected Vector2 _itemPosition;

    protected List<xMenuItem> _items = new List<xMenuItem>();
    /// <summary>
    /// A value of -1 means no selection; SelectedItem returns null for it and for any index outside
    /// the list.
    /// </summary>
    protected int _selectedIndex = -1;

    public xMenuItem SelectedItem
    {
      get
      {
        if (_selectedIndex > -1 && _selectedIndex < _items.Count) { return _items[_selectedIndex]; }
        return null;
      }
    }

    public Vector2 Position
    {
      get { return this._position; }
      set 
      { 
        this._position = value;
        refreshItemPositions();
      }
    }

    public xOrientation Orientation
    {
      get { return this._orientation; }
      set 
      {
        this._orientation = value;
        refreshItemPositions();
      }
    }
    public xLegend(int hPadding, int vPadding)
    {
      this._hPadding = hPadding;
      this._vPadding = vPadding;
    }
    public virtual void Update()
    {
      for (int i = 0; i < _items.Count; i++)
      { _items[i].Update(); }
    }
    public virtual void Draw(SpriteBatch sb)
    {
      for (int i = 0; i < _items.Count; i++)
      { _items[i].Draw(sb); }
    }
    public virtual void HandleInput()
    {
    }

    public void Add(xMenuItem item)
    {
      _items.Add(item);
      refreshItemPositions();
    }
    protected virtual void refreshItemPositions()
    {
      // Items are placed by their centres: the cursor moves half an item plus padding, places the
      // item, then moves the other half. With start X 0, padding 10 and widths 100 and 60, the
      // centres land at 60 and 150.
      _itemPosition = _position;
      if (_orientation == xOrientation.Horizontal)
      {
        for (int i = 0; i < _items.Count; i++)
        {
          _itemPosition.X += (_items[i].Dimensions.X * 0.5f) + _hPadding;
          _items[i].Position = _itemPosition;
          _itemPosition.X += _items[i].Dimensions.X * 0.5f;
        }
      }
      else
      {
        // In a column, every item is widened to the widest caption, truncated to an int, so that
        // the bars line up.
        int w = 0; for (int i = 0; i < _items.Count; i++) { if (_items[i].CaptionWidth > w) { w = (int)_items[i].CaptionWidth; } }
        for (int i = 0; i < _items.Count; i++)
        {
          _itemPosition.Y += (_items[i].Dimensions.Y * 0.5f) + _vPadding;
          _items[i].Position = _itemPosition;
          _itemPosition.Y += _items[i].Dimensions.Y * 0.5f;

          _items[i].SetFixedWidth(w);
        }
      }
    }
  }
}

/*
 * Horizontal, price-ordered strip of vehicle buttons inside a dark band, with thin top and bottom
 * borders and a white slider that tracks how far the strip is scrolled. Each button raises
 * Selected with its index; the widget then dims the previous button, highlights the new one and
 * raises SelectionChanged with the vehicle type. Slide and SlideTo shift every button by the same
 * amount and recompute the slider, while the Position setter moves the whole widget vertically.
 */
using System;
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public class gxVehicleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Vehicle type, not the position in the strip.
        /// </summary>
        public int Type;

        public gxVehicleChangedEventArgs(int type)
        {
            Type = type;
        }
    }

    public class gxVehicleSelectWidget
    {
        /// <summary>
        /// Index 0 is the top border, 1 the band and 2 the bottom border; the slider runs along the
        /// bottom border.
        /// </summary>
        private xNullSprite[] _nullSprites;
        private xNullSprite _sliderSprite;
        private List<xTextSprite> _data;
        private List<gxVehicleButtonWidget> _vehicles;
        /// <summary>
        /// Distance from the first to the last button's X at construction, used as the scroll range
        /// for the slider.
        /// </summary>
        private float _totalWidth;
        /// <summary>
        /// Index into the sorted _vehicles list, starting at 0.
        /// </summary>
        private int _selectedVehicle;
        private int _numRows = 1;
        private const int _rowHeight = 220;

        public event EventHandler<gxVehicleChangedEventArgs> SelectionChanged;

        public float Position
        {
            get { return _nullSprites[1].Position.Y; }
            set 
            { 
                // The borders sit half a row height (110) above and below the band center, so with
                // one row they meet the edges of the 220-unit band. Extra rows make the band
                // taller without moving the borders.
                _nullSprites[0].Position.Y = value - _rowHeight / 2;
                _nullSprites[1].Position.Y = value;
                _nullSprites[2].Position.Y = value + _rowHeight / 2;
                _sliderSprite.Position.Y = _nullSprites[2].Position.Y;

                // Only Y changes, so the current horizontal scroll is kept.
                for (int i = 0; i < _vehicles.Count; ++i)
                    _vehicles[i].Position = new Vector2()
                    {
                        X = _vehicles[i].Position.X,
                        Y = value
                    };
            }
        }

        public gxVehicleSelectWidget(int numRows, xScreen parent)
        {
            _numRows = numRows;

            int topHeight = 5,
                bottomHeight = 5;

            _nullSprites = new xNullSprite[3];

            for (int i = 0; i < 3; ++i)
            {
                _nullSprites[i] = new xNullSprite();
                _nullSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _nullSprites[i].Color = Color.Black * .8f;
                _nullSprites[i].Layer = 0.95f;
                // 10 wider than the back buffer so the centered strip covers the full width.
                _nullSprites[i].Width = xCore.Settings.BackBufferWidth + 10;
            }

            _nullSprites[0].Height = topHeight;
            _nullSprites[1].Height = _rowHeight * _numRows;
            _nullSprites[2].Height = bottomHeight;

            _nullSprites[0].VerticalAlignment = xVerticalAlignment.Bottom;
            _nullSprites[1].VerticalAlignment = xVerticalAlignment.Middle;
            _nullSprites[2].VerticalAlignment = xVerticalAlignment.Top;

            // Initial placement, used until the Position setter overrides it.
            _nullSprites[0].Position = xEntity.TransformForResolution(new Vector2(400, 150));
            _nullSprites[1].Position = xEntity.TransformForResolution(new Vector2(400, 240));
            _nullSprites[2].Position = xEntity.TransformForResolution(new Vector2(400, 330));
            
            _sliderSprite = new xNullSprite();
            _sliderSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _sliderSprite.VerticalAlignment = xVerticalAlignment.Top;
            _sliderSprite.Width = 100;
            _sliderSprite.Height = bottomHeight;
            _sliderSprite.Layer = 0.9f;
            _sliderSprite.Color = Color.White;

            _data = new List<xTextSprite>();

            // make vehicles
            _vehicles = new List<gxVehicleButtonWidget>();
            // One button per vehicle type, each reporting taps to onVehicleSelected.
            for (int i = 0; i < gxVehicle.NumVehicleTypes; ++i)
            {
                _vehicles.Add(new gxVehicleButtonWidget(i, 0, i, parent));
                _vehicles[i].Selected += onVehicleSelected;
            }

            // After sorting by price, the loop below reassigns Index so it matches the list
            // position that Select and onVehicleSelected use.
            _vehicles.Sort(gxVehicle.CompareByPrice);

            // position vehicles
            int numOnThisRow = 0;
            for (int i = 0; i < gxVehicle.NumVehicleTypes; ++i)
            {
                _vehicles[i].Index = i;
                // Buttons are 200 apart starting at x 150, so five vehicles span 150 to 950.
                _vehicles[i].Position = new Vector2()
                {
                    X = (150 + i * 200),
                    Y = 0
                };
                numOnThisRow++;
            }

            // With five vehicles this is 800. It needs at least one vehicle type, since it reads
            // index numOnThisRow - 1.
            _totalWidth = _vehicles[numOnThisRow - 1].Position.X - _vehicles[0].Position.X;
        }

        public void Draw(SpriteBatch sb)
        { 
            _nullSprites[0].Draw(sb);
            _nullSprites[1].Draw(sb);
            _nullSprites[2].Draw(sb);

            _sliderSprite.Draw(sb);

            for (int i = 0; i < _data.Count; ++i)
                _data[i].Draw(sb);
            
            for (int i = 0; i < _vehicles.Count; ++i)
                _vehicles[i].Draw(sb);
        }

        private void onVehicleSelected(object sender, gxVehicleSelectedEventArgs e)
        {
            // Tapping the button that is already selected raises no SelectionChanged.
            if (_selectedVehicle != e.Index)
                Select(e.Index);
        }

        public void Slide(float delta)
        {
            // Dragging right is allowed only while the first button is left of x 100, and dragging
            // left only while the last button is right of 660. One delta can carry the strip past
            // those limits, after which further drags that way are ignored.
            if (delta > 0)
            {
                Vector2 pos = _vehicles[0].Position;
                if (pos.X < 100)
                {
                    for (int i = 0; i < _vehicles.Count; ++i)
                    {
                        _vehicles[i].Position = new Vector2()
                        {
                            X = _vehicles[i].Position.X + delta,
                            Y = _vehicles[i].Position.Y
                        };
                    }
                }
            }
            else if (delta < 0)
            {
                Vector2 pos = _vehicles[_vehicles.Count - 1].Position;
                if (pos.X > 660)
                {
                    for (int i = 0; i < _vehicles.Count; ++i)
                    {
                        _vehicles[i].Position = new Vector2()
                        {
                            X = _vehicles[i].Position.X + delta,
                            Y = _vehicles[i].Position.Y
                        };
                    }
                }
            }

            // The slider sits at the scroll fraction times the back-buffer width. With totalWidth
            // 800 and the first button at -350, (150 + 350) / 650 is about 0.77, which on an
            // 853-wide buffer puts the slider near 646.
            float startX = (150 - _vehicles[0].Position.X);
            float endX = _totalWidth - 150;
            float percentage = startX / endX;
            _sliderSprite.Position.X = percentage * xCore.Settings.BackBufferWidth - 10f;
        }

        public void SlideTo(int index)
        {
            // Moves the strip left only, so the target lands 150 from the right edge. On an
            // 800-wide buffer, a button at 950 shifts everything by -300 to land at 650; a button
            // already left of 650 causes no movement.
            float x = xCore.Settings.BackBufferWidth - 150;
            Vector2 pos = _vehicles[index].Position;
            if (pos.X > x)
            {
                float delta = x - _vehicles[index].Position.X;
                for (int i = 0; i < _vehicles.Count; ++i)
                {
                    _vehicles[i].Position = new Vector2()
                    {
                        X = _vehicles[i].Position.X + delta,
                        Y = _vehicles[i].Position.Y
                    };
                }
            }

            float startX = (150 - _vehicles[0].Position.X);
            float endX = _totalWidth - 150;
            float percentage = startX / endX;
            _sliderSprite.Position.X = percentage * xCore.Settings.BackBufferWidth - 10f;
        }

        public void SlideToSelected()
        {
            SlideTo(_selectedVehicle);
        }

        public void Select(int index)
        {
            // The old selection is dimmed before the new one is highlighted, so selecting the
            // current index leaves it highlighted.
            _vehicles[_selectedVehicle].Dim();
            _vehicles[index].Highlight();
            _selectedVehicle = index;

            if (SelectionChanged != null)
                SelectionChanged(this, new gxVehicleChangedEventArgs(_vehicles[index].Type));
        }

        /// <summary>
        /// Linear search by vehicle type; an unknown type leaves the selection unchanged.
        /// </summary>
        public void SelectByType(int type)
        {
            for (int i = 0; i < _vehicles.Count; ++i)
            {
                if (_vehicles[i].Type == type)
                {
                    Select(i);
                    return;
                }
            }
        }

        public void Refresh()
        {
            for (int i = 0; i < _vehicles.Count; ++i)
            {
                // Each button refreshes its own state first, and every button except the selected
                // one is dimmed after it.
                _vehicles[i].Refresh();
                if (_selectedVehicle != i)
                    _vehicles[i].Dim();
            }
        }
    }
}

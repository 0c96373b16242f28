using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;

namespace Dragonfly
{
    /// <summary>
    /// A pooled trail. A node is emitted once Position has moved more than Spacing, fades over
    /// Duration, and then returns to the pool.
    /// </summary>
    public class xRibbonTrail
    {
        /// <summary>
        /// The position.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is relative position enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is relative position enabled; otherwise, <c>false</c>.</value>
        public bool IsRelativePositionEnabled;
        /// <summary>
        /// The duration.
        /// </summary>
        /// <value>The duration.</value>
        public float Duration = 10.0f;
        /// <summary>
        /// Gets or sets the spacing.
        /// </summary>
        /// <value>The spacing.</value>
        public float Spacing = 5.0f;
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public float Width = 5.0f;
        /// <summary>
        /// The color.
        /// </summary>
        public Color Color = Color.Orange;
        /// <summary>
        /// The pool.
        /// </summary>
        private Queue<xRibbonNode> _pool;
        /// <summary>
        /// The active.
        /// </summary>
        private List<xRibbonNode> _active;
        /// <summary>
        /// The last node position.
        /// </summary>
        private Vector2 _lastNodePosition;
        /// <summary>
        /// The direction.
        /// </summary>
        private Vector2 _direction = Vector2.Zero;
        /// <summary>
        /// The previous direction.
        /// </summary>
        private Vector2 _previousDirection = Vector2.Zero;
        /// <summary>
        /// The verts.
        /// </summary>
        private Vector2[] _verts;
        /// <summary>
        /// Initializes a new instance of the <see cref="xRibbonTrail"/> class.
        /// </summary>
        /// <param name="poolSize">Size of the pool.</param>
        public xRibbonTrail(int poolSize)
        {
            // The pool size caps the number of live nodes. Emit does nothing while the pool is
            // empty.
            _pool = new Queue<xRibbonNode>(poolSize);
            _active = new List<xRibbonNode>(poolSize);
            // fill the pool
            for (int i = 0; i < poolSize; i++)
            {
                _pool.Enqueue(new xRibbonNode());
            }
            // init verts
            _verts = new Vector2[4] { Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero };
        }
        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update()
        {
            int n = _active.Count;
            float alpha = 0.0f;
            for (int i = 0; i < n; ++i)
            {
                xRibbonNode node = _active[i];
                // update elapsed time
                node.Elapsed += xCore.ElapsedGameTime;
                // check if node is still active
                if (node.Elapsed < node.Duration)
                {
                    // percentage being completed
                    alpha = node.Elapsed / node.Duration;
                    // fade colour
                    node.Color = Color.Lerp(this.Color, Color.Transparent, alpha);
                    // check if conditions are met
                    if (IsRelativePositionEnabled)
                    {
                        // position the node
                        node.Position.X = this.Position.X + node.Distance * (float)Math.Cos(node.Angle);
                        // In relative mode, each node is placed at its Distance and Angle from the
                        // current Position, so the whole trail moves with its owner.
                        node.Position.Y = this.Position.Y + node.Distance * (float)Math.Sin(node.Angle);
                    }
                    // start building mesh
                    if (i > 0)
                    {
                        var previousNode = _active[i - 1];
                        // find the direction vector
                        _direction.X = node.Position.X - previousNode.Position.X;
                        _direction.Y = node.Position.Y - previousNode.Position.Y;
                        _direction.Normalize();
                        node.Radial = _direction;
                        // scale by the node width
                        _direction.X = node.Radial.X * node.Width;
                        _direction.Y = node.Radial.Y * node.Width;
                        // scale the previous node direction by its width
                        _previousDirection.X = previousNode.Radial.X * previousNode.Width;
                        _previousDirection.Y = previousNode.Radial.Y * previousNode.Width;
                        // build the ribbon face
                        _verts[0].X = node.Position.X + _direction.Y * -1.0f;
                        _verts[0].Y = node.Position.Y + _direction.X;
                        _verts[3].X = node.Position.X + _direction.Y;
                        _verts[3].Y = node.Position.Y + _direction.X * -1.0f;
                        //
                        _verts[1].X = previousNode.Position.X + _previousDirection.Y * -1.0f;
                        _verts[1].Y = previousNode.Position.Y + _previousDirection.X;
                        _verts[2].X = previousNode.Position.X + _previousDirection.Y;
                        _verts[2].Y = previousNode.Position.Y + _previousDirection.X * -1.0f;
                        //
                        xGraphics.Instance.AddTempSolidPolygon(_verts, node.Color, 0.1f);
                    }
                }
                else
                {
                    // remove the node from active list
                    _active.RemoveAt(i);
                    // place node back in pool
                    _pool.Enqueue(node);
                    // update list stuff
                    n = _active.Count;
                    i--;
                }
            }
        }
        /// <summary>
        /// Emit this instance.
        /// </summary>
        public void Emit()
        {
            // check pool
            if (_pool.Count < 1)
            {
                return;
            }
            // calculate the distance
            if ((Position - _lastNodePosition).Length() > Spacing)
            {
                // grab a node
                var node = _pool.Dequeue();
                // add reset it back to full
                node.Elapsed = 0.0f;
                // inste a node
                node.Color = this.Color;
                // insta width
                node.Width = this.Width;
                // insta duration
                node.Duration = this.Duration;
                // insta position
                node.Position = this.Position;
                // reset last position to keep continuinty
                _lastNodePosition = Position;
                // add it to the active list
                _active.Add(node);
            }
        }
        /// <summary>
        /// Emit the specified distance and angle.
        /// </summary>
        /// <param name="distance">Distance.</param>
        /// <param name="angle">Angle.</param>
        public void Emit(float distance, float angle)
        {
            // check pool
            if (_pool.Count < 1)
            {
                return;
            }
            // calculate the distance
            if ((Position - _lastNodePosition).Length() > Spacing)
            {
                // invoke relative mode
                IsRelativePositionEnabled = true;
                // grab a node
                var node = _pool.Dequeue();
                // add reset it back to full
                node.Elapsed = 0.0f;
                // inste a node
                node.Color = this.Color;
                // insta width
                node.Width = this.Width;
                // insta duration
                node.Duration = this.Duration;
                // insta position
                node.Position = this.Position;
                // update distance
                node.Distance = distance;
                // update angle
                node.Angle = angle;
                // reset last position to keep continuinty
                _lastNodePosition = this.Position;
                // add it to the active list
                _active.Add(node);
            }
        }
        /// <summary>
        /// Reset this instance.
        /// Returns all active nodes to the pool.
        /// </summary>
        public void Reset()
        {
            // _lastNodePosition is kept, so the next Emit still needs Spacing distance from the
            // last node.
            for (int i = 0; i < _active.Count; ++i)
            {
                _pool.Enqueue(_active[i]);
            }
            _active.Clear();
        }
    }
}

/*
 * Builds a playable level from the content-pipeline description "Levels/test_0". Land platforms
 * and land physics edges are scaled by _levelScale and turned into physics bodies in the base
 * class's world. The platforms' fill and stroke shapes are registered once with xGraphics as
 * textured and solid polygons. The constructor's order matters: _landTextureName must be set
 * before loadLandPlatforms reads it, and loadLandPlatforms must fill the platform lists before
 * initGraphics walks them. The player's vehicle is then spawned, its events are wired to the base
 * handlers, and the result sprites are laid out. Each Update reports the distance travelled and
 * moves a desert backdrop along with the vehicle.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;

using Dragonfly;

using RenviRenContentData;

namespace RenviRen
{
    public class gxLevelMode : gxGameMode
    {
        // internal things
        private gxLandscape _cityscape;

        // graphics data for all landscape graphics
        List<List<Vector2[]>> _objFillVertices;
        /// <summary>
        /// The outer index is the platform and the inner list holds that platform's fill polygons;
        /// index i lines up with _landPlatforms[i] and _landStrokeVertices[i].
        /// </summary>
        List<List<Vector2[]>> _landFillVertices;
        List<List<Vector2[]>> _sandFillVertices;
        List<List<Vector2[]>> _greenFillVertices;

        List<Vector2[]> _sandStrokeVertices;
        List<Vector2[]> _objStrokeVertices;
        List<Vector2[]> _landStrokeVertices;
        List<Vector2[]> _greenStrokeVertices;

        // physics data for level
        List<gxObject> _objects;

        List<gxPlatform> _landPlatforms;  // actual terrain
        List<gxPlatform> _greenPlatforms; // grass
        List<gxPlatform> _sandPlatforms;  // sand (bad for boosting)

        List<gxPhysicsEdge> _landPhysicsEdges;
        List<gxPhysicsEdge> _greenPhysicsEdges;
        List<gxPhysicsEdge> _sandPhysicsEdges;

        // name of the terrain texture
        string _landTextureName;

        // sizes of the above lists
        int _numObjectPolygons;
        int _numLandPlatforms;
        int _numGreenPlatforms;
        int _numSandPlatforms;

        /// <summary>
        /// Multiplier from level-description units to world units; Update divides by it again, so
        /// one displayed metre is 10 world units along X.
        /// </summary>
        const float _levelScale = 10f;

        // used for retrieving textures that have been preloaded by the loading
        // screen & which are needed at various points in the level screen
        xAssetManager _assets;

        /// <summary>
        /// Always 0 here; this mode samples no terrain height under the vehicle.
        /// </summary>
        public override float VehicleHeight { get { return 0; } }

        public int TerrIndex = 1;

        // ctor
        public gxLevelMode(xCamera2D camera, xScreen screen)
            : base(camera,screen.LocalAssets)
        {
            _assets = screen.LocalAssets;

            float width = xCore.Settings.BackBufferWidth;

            // XNA's ContentManager caches loaded assets by name, so the loaders below scale and
            // modify this shared description object in place.
            gxLevelDescription levelData = screen.Content.Load<gxLevelDescription>("Levels/test_0");

            _terrainTex = screen.LocalAssets.GetTex("pavement");
            // Must be assigned before loadLandPlatforms runs, because that method looks up the
            // land texture by this name.
            _landTextureName = levelData.LandTextureName;

            loadLandPlatforms(levelData);
            loadLandPhysicsEdges(levelData);

            // Reads the lists and counts that loadLandPlatforms builds; calling it earlier would
            // index null lists.
            initGraphics();

            // calculate vehicle spawn spot
            Vector2 spawn = levelData.StartPosition;
            // Only the spawn moves 50 units toward negative Y; the distance origin takes X from
            // the unshifted start, which is the same value because X is untouched.
            spawn.Y -= 50f;
            _vehicleStartPoint = levelData.StartPosition.X;

            // setup vehicle
            int vType = gxProfile.Instance.Data.ActiveVehicle;

            // The vehicle is created in the same physics world as the edges so it can collide with
            // them; the four handlers are base-class methods.
            _vehicle = gxVehicle.Create(_world,spawn,vType,screen.LocalAssets);
            _vehicle.Immobilized += new EventHandler(onVehicleImmobilized);
            _vehicle.JumpStarted += new EventHandler(onVehicleJumpStarted);
            _vehicle.JumpSuccess += new EventHandler(onVehicleJumpSuccess);
            _vehicle.JumpFail += new EventHandler(onVehicleJumpFailed);

            _controller = gxController.Create(_vehicle,xCore.Screens["game"]);

            // alignment stuffz
            for (int i = 0; i < _miscSprites.Count; i++)
            {
                // Needs at least six sprites in _miscSprites, since indices 0 to 5 are set below.
                // By default sprite 1 sits on layer 0.75 and the rest on 0.5, and sprite 2 is
                // LawnGreen while the rest are Yellow until sprites 1 and 3 are recoloured.
                _miscSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _miscSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _miscSprites[i].Layer = (i == 1) ? 0.75f : 0.5f;
                _miscSprites[i].Scale = 1.2f;
                _miscSprites[i].Color = (i == 2) ? Color.LawnGreen : Color.Yellow;
            }

            _miscSprites[1].Color = Color.OrangeRed;
            _miscSprites[3].Color = Color.OrangeRed;

            _miscSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
            // Centred sprites take reference-layout coordinates through TransformForResolution,
            // while sprite 1 uses raw back-buffer pixels, right-aligned 20 pixels from the right
            // edge and 85 down.
            _miscSprites[0].Position = xEntity.TransformForResolution(new Vector2(400,200));
            _miscSprites[1].Position = new Vector2(width - 20,85);
            _miscSprites[2].Position = xEntity.TransformForResolution(new Vector2(400,300));
            _miscSprites[4].Position = xEntity.TransformForResolution(new Vector2(400,250));
            _miscSprites[5].Position = xEntity.TransformForResolution(new Vector2(400,350));
            _miscSprites[3].Position = xEntity.TransformForResolution(new Vector2(400,440));

            _miscSprites[0].Text = "You travelled";
            // Sprite 1 starts empty, and sprite 2 gets no text in this constructor.
            _miscSprites[1].Text = string.Empty;
            _miscSprites[3].Text = "Tap to retry";
            _miscSprites[4].Text = "and earned";
            _miscSprites[5].Text = "checking rank...";

           _cityscape = new gxLandscape(gxLandscapeType.Desert, 400, 140, screen.LocalAssets);
        }

        // polygon vertex graphics
        void initGraphics()
        {
            // vertices/colors necessary for drawing polygons
            Vector2[] vertices = null;
            List<Vector2[]> thickLine = null;

            // render data for polygon fills
            for (int i = 0; i < _numLandPlatforms; i++)
            {
                // Each fill polygon of platform i becomes a textured polygon tinted with that
                // platform's FillColor; the polygons are registered only once, at construction.
                for (int j = 0; j < _landFillVertices[i].Count; j++)
                {
                    Vector2[] v = _landFillVertices[i][j];  // vertices for current polygon
                    xGraphics.Instance.AddTexturedPolygon(v, _landPlatforms[i].FillColor, .1f, .01f);
                }

                // render border/line strokes
                vertices = _landPlatforms[i].Polygon.StrokeVertices;
                
                // One segment is made per consecutive vertex pair, so 5 stroke vertices give 4
                // segments and 8 solid polygons; with 0 or 1 vertices the loop bound is below 1
                // and no strokes are added. The points come from the platform's Polygon, not from
                // _landStrokeVertices.
                for (int j = 0; j < vertices.Length - 1; j++)
                {
                    thickLine = xPolygonTools.CreateThickLine(
                        vertices[j],
                        vertices[j + 1],
                        _landPlatforms[i].Polygon.StrokeThickness);

                    // Only the first two shapes returned by CreateThickLine are added, both in the
                    // stroke colour.
                    xGraphics.Instance.AddSolidPolygon(thickLine[0], _landPlatforms[i].Polygon.StrokeColor, .1f);
                    xGraphics.Instance.AddSolidPolygon(thickLine[1], _landPlatforms[i].Polygon.StrokeColor, .1f);
                }
            }
        }

        // ----------------------------------- level data loading functions

        // load polygon data (physics & graphics)
        void loadLandPlatforms(gxLevelDescription levelData)
        {
            // The three lists below are filled in lockstep, so index i refers to the same platform
            // in each.
            _numLandPlatforms = levelData.LandPlatforms.Count;
            _landPlatforms = new List<gxPlatform>(_numLandPlatforms);

            _landFillVertices = new List<List<Vector2[]>>(_numLandPlatforms);
            _landStrokeVertices = new List<Vector2[]>(_numLandPlatforms);

           

            // A texture name stored as the literal text "null" falls back to the "circles"
            // texture.
            if (_landTextureName == "null")  _landTextureName = "circles";

            Texture2D landTexture = _assets.GetTex(_landTextureName);

            for (int i = 0; i < _numLandPlatforms; i++)
            {
                // ScaleFactor is set on the description before its vertices are read and before
                // the platform is built from it.
                levelData.LandPlatforms[i].ScaleFactor = _levelScale;
                _landFillVertices.Add(levelData.LandPlatforms[i].FillVertices);

                _landStrokeVertices.Add(levelData.LandPlatforms[i].StrokeVertices);

                _landPlatforms.Add(new gxPlatform(levelData.LandPlatforms[i],landTexture));
            }
        }

        // load line data (physics only)
        void loadLandPhysicsEdges(gxLevelDescription levelData)
        {
            int size = levelData.LandPhysicsEdges.Count;
            _landPhysicsEdges = new List<gxPhysicsEdge>(size);

            for (int i = 0; i < size; i++)
            {
                // Scale changes the description's edge in place, before the physics edge is built
                // from it in _world.
                levelData.LandPhysicsEdges[i].Scale(_levelScale);
                _landPhysicsEdges.Add(new gxPhysicsEdge(levelData.LandPhysicsEdges[i], _world));

                // Land edges get restitution 0.55 and friction 1.2, both set on the edge's Body.
                _landPhysicsEdges[i].Body.Restitution = 0.55f;
                _landPhysicsEdges[i].Body.Friction = 1.2f;

            }
        }

        /// <summary>
        /// Builds grass edges the same way as land edges, but with friction 0.9 and restitution
        /// 0.25 set on the edge object rather than on its Body.
        /// </summary>
        void loadGreenPhysicsEdges(gxLevelDescription levelData)
        {
            int size = levelData.GreenPhysicsEdges.Count;
            _greenPhysicsEdges = new List<gxPhysicsEdge>(size);

            for (int i = 0; i < size; i++)
            {
                levelData.GreenPhysicsEdges[i].Scale(_levelScale);
                _greenPhysicsEdges.Add(new gxPhysicsEdge(levelData.GreenPhysicsEdges[i], _world));

                _greenPhysicsEdges[i].Friction = 0.9f;
                _greenPhysicsEdges[i].Restitution = 0.25f;
            }
        }
        /// <summary>
        /// Sand edges get friction 0.99 and restitution 0, so contacts with them do not bounce.
        /// </summary>
        void loadSandPhysicsEdges(gxLevelDescription levelData)
        {
            int size = levelData.SandPhysicsEdges.Count;
            _sandPhysicsEdges = new List<gxPhysicsEdge>(size);

            for (int i = 0; i < size; i++)
            {
                levelData.SandPhysicsEdges[i].Scale(_levelScale);
                _sandPhysicsEdges.Add(new gxPhysicsEdge(levelData.SandPhysicsEdges[i], _world));

                _sandPhysicsEdges[i].Friction = .99f;
                _sandPhysicsEdges[i].Restitution = 0.0f;
            }
        }

        /// <summary>
        /// Builds one gxObject per object polygon in the physics world, textured with the land
        /// texture under the same "null" fallback; the fill and stroke lists share index i with
        /// _objects.
        /// </summary>
        void loadObjects(gxLevelDescription levelData)
        {
            _numObjectPolygons = levelData.ObjectPolygons.Count;
            _objects = new List<gxObject>(_numObjectPolygons);

            _objFillVertices = new List<List<Vector2[]>>(_numLandPlatforms);
            _objStrokeVertices = new List<Vector2[]>(_numLandPlatforms);

            if (_landTextureName == "null")  _landTextureName = "circles";

            Texture2D landTexture = _assets.GetTex(_landTextureName);
                
            for (int i = 0; i < _numObjectPolygons; i++)
            {
                _objFillVertices.Add(levelData.ObjectPolygons[i].FillVertices);
                _objStrokeVertices.Add(levelData.ObjectPolygons[i].StrokeVertices);

                _objects.Add(new gxObject(levelData.ObjectPolygons[i],_world,landTexture));
            }
        }

        /// <summary>
        /// Grass platforms are built with a null texture, and no ScaleFactor is set on their
        /// descriptions.
        /// </summary>
        void loadGreenPlatforms(gxLevelDescription levelData)
        {
            _numGreenPlatforms = levelData.GreenPlatforms.Count;
            _greenPlatforms = new List<gxPlatform>(_numGreenPlatforms);

            _greenFillVertices = new List<List<Vector2[]>>(_numGreenPlatforms);
            _greenStrokeVertices = new List<Vector2[]>(_numGreenPlatforms);

            for (int i = 0; i < _numGreenPlatforms; i++)
            {
                _greenFillVertices.Add(levelData.GreenPlatforms[i].FillVertices);
                _greenStrokeVertices.Add(levelData.GreenPlatforms[i].StrokeVertices);

                _greenPlatforms.Add(new gxPlatform(levelData.GreenPlatforms[i],null));
            }
        }

        void loadSandPlatforms(gxLevelDescription levelData)
        {
            _numSandPlatforms = levelData.SandPlatforms.Count;
            _sandPlatforms = new List<gxPlatform>(_numSandPlatforms);

            _sandFillVertices = new List<List<Vector2[]>>(_numSandPlatforms);
            _sandStrokeVertices = new List<Vector2[]>(_numSandPlatforms);

            // Every sand platform shares the "waves" texture.
            Texture2D sandTexture = _assets.GetTex("waves");

            for(int i = 0; i < _numSandPlatforms; i++)
            {
                _sandFillVertices.Add(levelData.SandPlatforms[i].FillVertices);
                _sandStrokeVertices.Add(levelData.SandPlatforms[i].StrokeVertices);

                _sandPlatforms.Add(new gxPlatform(levelData.SandPlatforms[i],sandTexture));
            }
        }
        // ---------------------------------------- rendering stuff

        public override void Update()
        {
            // The base update runs first, so the vehicle position read below is the one it leaves.
            base.Update();

            // Distance is the X travelled divided by _levelScale, so a start of 1000 and an X of
            // 5000 give 400, shown as "400m". The custom format groups thousands with
            // xCore.Culture's separator, so 12345.6 becomes "12,346m" in a comma culture, and a
            // value that rounds to 0 prints only "m".
            float dist = (_vehicle.Position.X - _vehicleStartPoint) / _levelScale;
            _distSprite.Text = dist.ToString("#,###m",xCore.Culture);

            // The backdrop is updated from the vehicle's X every frame.
            _cityscape.Update(_vehicle.Position.X);
        }

        /// <summary>
        /// Draws nothing as the background in this mode.
        /// </summary>
        public override void DrawBackground(SpriteBatch sb)
        {
        }
    }
}

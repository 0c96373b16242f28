/*
 * Holds everything that makes up one level and loads it from compiled content: fill polygons for
 * objects and three platform kinds, matching lists of physics edge paths, texture and file names,
 * a boundary, and start and finish points. Code that builds a level in memory grows the lists
 * through the Add methods, each of which appends a fresh empty shape and hands it back for the
 * caller to fill. On load, the reader instead replaces each list wholesale with one deserialized
 * through the gxPolygon and gxPath readers. The constructor's empty lists therefore matter only
 * for levels built in code.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace RenviRenContentData
{
    public class gxLevelDescription
    {
        public List<gxPolygon> ObjectPolygons
        {
            get { return _objectPolygons; }
            set { _objectPolygons = value; }
        }

        public List<gxPolygon> LandPlatforms
        {
            get { return _landPlatforms; }
            set { _landPlatforms = value; }
        }

        public List<gxPolygon> GreenPlatforms
        {
            get { return _greenPlatforms; }
            set { _greenPlatforms = value; }
        }

        public List<gxPolygon> SandPlatforms
        {
            get { return _sandPlatforms; }
            set { _sandPlatforms = value; }
        }

        public List<gxPath> LandPhysicsEdges
        {
            get { return _landPhysicsEdges; }
            set { _landPhysicsEdges = value; }
        }

        public List<gxPath> GreenPhysicsEdges
        {
            get { return _greenPhysicsEdges; }
            set { _greenPhysicsEdges = value; }
        }

        public List<gxPath> SandPhysicsEdges
        {
            get { return _sandPhysicsEdges; }
            set { _sandPhysicsEdges = value; }
        }

        public string LandTextureName
        {
            get { return _landTextureName; }
            set { _landTextureName = value; }
        }

        public string LevelFileName
        {
            get { return _levelFileName; }
            set { _levelFileName = value; }
        }

        public Vector4 LevelBoundary
        {
            get;
            set;
        }

        public Vector2 StartPosition
        {
            get;
            set;
        }

        public Vector2 FinishPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Every list starts empty rather than null, so the Add methods, and callers enumerating a
        /// new unloaded description, need no null checks.
        /// </summary>
        private List<gxPolygon> _objectPolygons        = new List<gxPolygon>();
        private List<gxPolygon> _landPlatforms         = new List<gxPolygon>();
        private List<gxPolygon> _greenPlatforms        = new List<gxPolygon>();
        private List<gxPolygon> _sandPlatforms         = new List<gxPolygon>();
        private List<gxPath> _landPhysicsEdges         = new List<gxPath>();
        private List<gxPath> _greenPhysicsEdges        = new List<gxPath>();
        private List<gxPath> _sandPhysicsEdges         = new List<gxPath>();
        /// <summary>
        /// Both names default to the literal string "null", not a null reference, until they are
        /// set or loaded.
        /// </summary>
        private string _landTextureName               = "null";
        private string _levelFileName                = "null";

        public gxLevelDescription()
        {
        }

        /// <summary>
        /// Appends a new empty path and returns that same object. Because gxPath is a class, edges
        /// added to the returned path show up in the list. The other six Add methods follow the
        /// same pattern, each for its own list.
        /// </summary>
        public gxPath AddLandPhysicsEdge()
        {
            _landPhysicsEdges.Add(new gxPath());
            return (_landPhysicsEdges[_landPhysicsEdges.Count - 1]);
        }

        public gxPath AddGreenPhysicsEdge()
        {
            _greenPhysicsEdges.Add(new gxPath());
            return (_greenPhysicsEdges[_greenPhysicsEdges.Count - 1]);
        }

        public gxPath AddSandPhysicsEdge()
        {
            _sandPhysicsEdges.Add(new gxPath());
            return (_sandPhysicsEdges[_sandPhysicsEdges.Count - 1]);
        }

        public gxPolygon AddLandPlatform()
        {
            _landPlatforms.Add(new gxPolygon());
            return (_landPlatforms[_landPlatforms.Count - 1]);
        }

        public gxPolygon AddObjectPolygon()
        {
            _objectPolygons.Add(new gxPolygon());
            return (_objectPolygons[_objectPolygons.Count - 1]);
        }

        public gxPolygon AddGreenPlatform()
        {
            _greenPlatforms.Add(new gxPolygon());
            return (_greenPlatforms[_greenPlatforms.Count - 1]);
        }

        public gxPolygon AddSandPlatform()
        {
            _sandPlatforms.Add(new gxPolygon());
            return (_sandPlatforms[_sandPlatforms.Count - 1]);
        }
    }

    public class gxLevelDescriptionReader : ContentTypeReader<gxLevelDescription>
    {
        /// <summary>
        /// Reads twelve values in a fixed order: seven lists, two strings, a Vector4 and two
        /// Vector2s. Each list comes through ReadObject, which hands every element to the matching
        /// type reader, such as gxPolygonContentReader or gxPathReader. Each loaded list replaces
        /// whatever list the instance held before.
        /// </summary>
        protected override gxLevelDescription Read(ContentReader input, gxLevelDescription existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new gxLevelDescription();
            }
            existingInstance.ObjectPolygons        = input.ReadObject<List<gxPolygon>>();
            existingInstance.LandPlatforms         = input.ReadObject<List<gxPolygon>>();
            existingInstance.GreenPlatforms        = input.ReadObject<List<gxPolygon>>();
            existingInstance.SandPlatforms         = input.ReadObject<List<gxPolygon>>();
            existingInstance.LandPhysicsEdges      = input.ReadObject<List<gxPath>>();
            existingInstance.GreenPhysicsEdges     = input.ReadObject<List<gxPath>>();
            existingInstance.SandPhysicsEdges      = input.ReadObject<List<gxPath>>();
            // The strings and vectors follow the seven lists in the stream, so content that placed
            // them earlier would shift every later read.
            existingInstance.LandTextureName       = input.ReadString();
            existingInstance.LevelFileName         = input.ReadString();
            existingInstance.LevelBoundary         = input.ReadVector4();
            existingInstance.StartPosition         = input.ReadVector2();
            existingInstance.FinishPosition        = input.ReadVector2();
            return (existingInstance);
        }
    }
}

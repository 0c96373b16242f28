/*
 * Describes a button as plain data and rebuilds it from compiled content. The reader fills one
 * instance field by field from a ContentReader, and reuses an existing instance when the content
 * pipeline passes one in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RenviRenContentData
{
    public class gxButtonDescription
    {
        public string Name
        {
            get;
            set;
        }

        public Vector2 Position
        {
            get;
            set;
        }

        public int HitRegionShapeType
        {
            get;
            set;
        }

        public Vector4 HitRegion
        {
            get;
            set;
        }

        public bool IsTap
        {
            get;
            set;
        }

        public gxButtonDescription()
        {
            Name = "default";
        }

    }

    public class gxButtonDescriptionReader : ContentTypeReader<gxButtonDescription>
    {
        /// <summary>
        /// Reads exactly five values in a fixed order: string, Vector2, Int32, Vector4, Boolean.
        /// The binary stream must hold them in that order, or every later read is misaligned.
        /// </summary>
        protected override gxButtonDescription Read(ContentReader input, gxButtonDescription existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new gxButtonDescription();
            }
            existingInstance.Name = input.ReadString();
            existingInstance.Position = input.ReadVector2();
            existingInstance.HitRegionShapeType = input.ReadInt32();
            existingInstance.HitRegion = input.ReadVector4();
            existingInstance.IsTap = input.ReadBoolean();

            return (existingInstance);
        }
    }
}

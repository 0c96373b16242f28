/*
 * Sets a Buggy's damping, torque, suspension and wheel geometry, runs init with the Buggy type,
 * then shifts the chassis sprite's origin and copies it to the decal sprite.
 */
namespace RenviRen
{
    public class gxBuggy : gxVehicle
    {
        public gxBuggy(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Buggy;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 3.5f;
            _frontSpringFreq = 3.0f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 36;
            _frontWheelBase = 37;
            _wheelHeight = 25;

            _trailDistance = 40;
            _trailRotation = 0;



            // Init
            init(world, position, (int)gxVehicleTypes.Buggy, assets);
            // Applied after init, so an origin of (50, 20) ends as (42, 23).
            _chassisSprite.Origin.X = _chassisSprite.Origin.X - 8;
            _chassisSprite.Origin.Y = _chassisSprite.Origin.Y + 3;

            // Copied after the shift so that the decal uses the same moved origin as the chassis.
            _decalSprite.Origin = _chassisSprite.Origin;

        }


    }
}

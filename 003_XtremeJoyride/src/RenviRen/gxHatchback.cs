/*
 * Sets a Hatchback's damping, torque, stiffer suspension and wheel geometry, calls init with the
 * Hatchback type, then moves the chassis origin and mirrors it on the decal sprite.
 */
namespace RenviRen
{
    public class gxHatchback : gxVehicle
    {
        public gxHatchback(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Hatchback;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            // Springs of 4.5 rear and 3.5 front are 1.0 and 0.5 above the common 3.5/3.0 pair.
            _rearSpringFreq = 4.5f;
            _frontSpringFreq = 3.5f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 33;
            _frontWheelBase = 42;
            _wheelHeight = 21;

            _trailDistance = 50;
            _trailRotation = 0;



            // Init
            init(world, position, (int)gxVehicleTypes.Hatchback, assets);
            _chassisSprite.Origin.X = _chassisSprite.Origin.X - 8;


            // Copied after the 8-unit X shift so that the decal follows it.
            _decalSprite.Origin = _chassisSprite.Origin;

        }


    }
}

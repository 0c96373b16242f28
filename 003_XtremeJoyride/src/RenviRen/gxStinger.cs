/*
 * Sets a Stinger's damping, torque, suspension and wheel geometry, then calls init with the
 * Stinger type.
 */
namespace RenviRen
{
    public class gxStinger : gxVehicle
    {
        public gxStinger(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Stinger;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 3.5f;
            // The front frequency is written as the integer 3, which converts to the same 3.0 the
            // other vehicles use.
            _frontSpringFreq = 3;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 35;
            _frontWheelBase = 40.5f;
            _wheelHeight = 22;

            // A trail distance of 45 matches Cheetah and is 15 short of the usual 60.
            _trailDistance = 45;
            _trailRotation = 0;

            // Init
            init(world, position, (int)gxVehicleTypes.Stinger, assets);
            _chassisSprite.Origin.X = _chassisSprite.Origin.X - 0;
            _chassisSprite.Origin.Y = _chassisSprite.Origin.Y - 0;

        }

    }
}

/*
 * Sets a Micro's damping, torque, suspension and wheel geometry and a -2 chassis X offset, then
 * calls init with the Micro type.
 */
namespace RenviRen
{
    public class gxMicro : gxVehicle
    {
        public gxMicro(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Micro;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            // Spring frequencies of 5.25 rear and 5.0 front are the highest here, 1.75 and 2.0
            // above the common 3.5/3.0 pair.
            _rearSpringFreq = 5.25f;
            _frontSpringFreq = 5.0f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 34.5f;
            _frontWheelBase = 31.5f;
            _wheelHeight = 21;

            _trailDistance = 60;
            _trailRotation = 0;

            _chassisOffset = new Microsoft.Xna.Framework.Vector2(-2, 0);

            // Init
            init(world, position, (int)gxVehicleTypes.Micro, assets);
        }

    }
}

/*
 * Sets a Minibus's damping, torque, suspension and wheel geometry and a -11 chassis X offset, the
 * largest shift here, then calls init with the Minibus type.
 */
namespace RenviRen
{
    public class gxMinibus : gxVehicle
    {
        public gxMinibus(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Minibus;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 5.0f;
            _frontSpringFreq = 4.0f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 49;
            // A front base of 66 and a wheel height of 35 are the largest values of their kind
            // here.
            _frontWheelBase = 66;
            _wheelHeight = 35;

            _trailDistance = 60;
            _trailRotation = 0;

            _chassisOffset = new Microsoft.Xna.Framework.Vector2(-11, 0);

            // Init
            init(world, position, (int)gxVehicleTypes.Minibus, assets);
        }

    }
}

/*
 * Sets a Cruiser's damping, torque, suspension and wheel geometry and a chassis offset of -9 on X,
 * then calls init with the Cruiser type.
 */
namespace RenviRen
{
    public class gxCruiser : gxVehicle
    {
        public gxCruiser(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Cruiser;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 3.5f;
            _frontSpringFreq = 3.0f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 43;
            _frontWheelBase = 42;
            // Wheel height 29 ties with Meadow; only Rocket, Spyder, Tornado, Truck, Sunflower and
            // Minibus set more.
            _wheelHeight = 29;

            _trailDistance = 60;
            _trailRotation = 0;

            _chassisOffset = new Microsoft.Xna.Framework.Vector2(-9, 0);

            // Init
            init(world, position, (int)gxVehicleTypes.Cruiser, assets);
        }

    }
}

/*
 * Sets a Rocket's damping, torque, suspension and wheel geometry, then calls init with the Rocket
 * type; its values match Spyder, Tornado and Truck field for field.
 */
namespace RenviRen
{
    public class gxRocket : gxVehicle
    {
        public gxRocket(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Rocket;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 3.5f;
            _frontSpringFreq = 3.0f;
            _springDamping = 0.85f;
            // Density 2.5 is the value most vehicles here share; Bullet and Lightning use 1.5 and
            // Sunflower uses 6.5.
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 36;
            _frontWheelBase = 36;
            _wheelHeight = 30;

            _trailDistance = 60;
            _trailRotation = 0;


            // Init
            init(world, position, (int)gxVehicleTypes.Rocket, assets);
        }

    }
}

/*
 * Sets a Sunflower's damping, torque, suspension and wheel geometry, then calls init with the
 * Sunflower type.
 */
namespace RenviRen
{
    public class gxSunflower : gxVehicle
    {
        public gxSunflower(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            int vehicleType = (int)gxVehicleTypes.Sunflower;
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);


            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            // Springs of 4.5 rear and 4.0 front are firmer than the common 3.5/3.0 pair.
            _rearSpringFreq = 4.5f;
            _frontSpringFreq = 4.0f;
            _springDamping = 0.85f;
            // Density 6.5 is the highest here, 2.6 times the 2.5 most vehicles use.
            _density = 6.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 44;
            _frontWheelBase = 38.5f;
            _wheelHeight = 33;

            _trailDistance = 60;
            _trailRotation = 0;


            // Init
            init(world, position, (int)gxVehicleTypes.Sunflower, assets);
        }

    }
}

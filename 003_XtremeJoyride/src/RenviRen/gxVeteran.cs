/*
 * Sets up the Veteran vehicle. Its constructor fills the inherited gxVehicle damping, torque,
 * spring, density, wheel-base and trail fields, then calls init with the Veteran type number, so
 * those values are in place when init runs.
 */
namespace RenviRen
{
    public class gxVeteran : gxVehicle
    {
        public gxVeteran(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {

            _linDamping = 0.02f;
            _rearTorque = 0.1f;
            _rearSpringFreq = 3.5f;
            _frontSpringFreq = 3.0f;
            _springDamping = 0.85f;
            _density = 2.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 46;
            _frontWheelBase = 44;
            _wheelHeight = 16;

            _trailDistance = 60;
            _trailRotation = 0;

            // Init
            init(world, position, (int)gxVehicleTypes.Veteran, assets);
        }

    }
}

/*
 * Sets a Bullet's handling and geometry, including the angular damping, front torque, top speed
 * and nitro force that most vehicles here leave unset, then calls init with the Bullet type.
 */
namespace RenviRen
{
    public class gxBullet : gxVehicle
    {
        public gxBullet(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {
            // Linear damping of 0.005 is a quarter of the 0.02 that most vehicles here use.
            _linDamping = 0.005f;
            _angDamping = 10;

            _rearTorque = 0.3f;
            _frontTorque = 14;

            _rearSpringFreq = 3.5f;
            _frontSpringFreq = 3f;
            _springDamping = 0.85f;

            _maxSpeed = 180;
            _nitroForce = 0.425f;
            _density = 1.5f;  //Overall weight

            _springAxis = new Microsoft.Xna.Framework.Vector2(0, -1.35f);

            _rearWheelBase = 39;
            _frontWheelBase = 38;
            _wheelHeight = 15;

            _trailDistance = 60;
            _trailRotation = 0;

            init(world, position, (int)gxVehicleTypes.Bullet, assets);
        }
    }
}

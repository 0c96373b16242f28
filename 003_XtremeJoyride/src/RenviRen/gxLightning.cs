/*
 * Sets a Lightning's handling and geometry, sharing Bullet's damping, torque, spring, speed cap,
 * nitro and density values but with its own wheel geometry and a -9 chassis X offset, then calls
 * init with the Lightning type.
 */
namespace RenviRen
{
    public class gxLightning : gxVehicle
    {
        public gxLightning(FarseerPhysics.Dynamics.World world, Microsoft.Xna.Framework.Vector2 position, Dragonfly.xAssetManager assets)
        {


            _linDamping = 0.005f;
            // Angular damping of 10 is set only here and in Bullet.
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

            _rearWheelBase = 51;
            _frontWheelBase = 44;
            _wheelHeight = 14;

            _trailDistance = 60;
            _trailRotation = 0;

            _chassisOffset = new Microsoft.Xna.Framework.Vector2(-9, 0);

            // Init
            init(world, position, (int)gxVehicleTypes.Lightning, assets);
        }
    }
}

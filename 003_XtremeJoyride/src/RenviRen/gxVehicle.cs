/*
 * Builds and runs a two-wheeled physics vehicle on Farseer. init turns base specs and profile
 * upgrades into tuning values, creates a breakable chassis body and two wheel bodies held by
 * spring line joints, and sets up sprites, timers, trails and a smoke emitter. Each frame Update
 * advances the timers, ramps motor speed and torque through refreshMotors, burns fuel, debounces
 * wheel contact, copies physics poses onto sprites at 100 pixels per physics unit, counts airborne
 * flips and drives the two-second stop timer that ends in the Immobilized event. Collision and
 * separation callbacks set the ground flags that Update reads and raise the jump events, while
 * public actions such as UseNitro, TriggerNitroBurst, UseThrust and ApplyBrakes push impulses and
 * forces onto the bodies. init must run before Update, Draw or any action, because they all use
 * the bodies, joints and timers it creates.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public abstract class gxVehicle
    {
        /// <summary>
        /// Position is the chassis sprite position in pixels, shifted 90 pixels along X in Update;
        /// WorldPosition is the raw chassis body position in physics units.
        /// </summary>
        public Vector2 Position;
        public Vector2 WorldPosition;
        /// <summary>
        /// Speed is the length of the chassis linear velocity in physics units, refreshed each
        /// Update and compared against 1.0 in the motionless check.
        /// </summary>
        public float Speed;
        public float Acceleration;

        public Body MainBody
        {
            get { return _chassisBody.MainBody; }
        }

        public xSprite ChassisSprite
        {
            get { return _chassisSprite; }
        }

        public xSprite[] WheelSprites
        {
            get { return _wheelSprites; }
        }

        public float MaxSpeed
        {
            get { return _maxSpeed; }
        }

        public bool IsAiControlled;
        public bool IsMotorEnabled;
        /// <summary>
        /// IsWheelOnGround uses the debounced per-wheel flags, so it stays true for up to
        /// _wheelAirTimeout seconds after a wheel leaves the terrain; IsOnGround also counts
        /// chassis contact.
        /// </summary>
        public bool IsOnGround;
        public bool IsWheelOnGround;
        public bool IsWheelieActive;
        public bool IsBroken;
        public bool IsGravityActive;
        public bool IsAntigravActive;
        public bool IsThrustActive;
        public bool IsNitroActive;
        public bool IsNitroRechargeActive;
        public bool IsDescending;
        public int Health;
        /// <summary>
        /// NumRotations counts airborne rotations of at least three quarters of a turn, and any
        /// chassis collision or wheel touch on terrain sets it back to zero.
        /// </summary>
        public int NumRotations;
        public int Type;
        public int WheelType;
        public int Level;
        public gxGameoverReason GameoverReason;

        public event EventHandler Immobilized;
        public event EventHandler JumpStarted;
        public event EventHandler JumpSuccess;
        public event EventHandler JumpFail;
        public event EventHandler WheelieStarted;
        public event EventHandler WheelieSuccess;
        public event EventHandler WheelieFail;

        public const int NumVehicleTypes = 19;
        public const int NumWheelRimPackTypes = 3;
        /// <summary>
        /// Two lanes of collision filters: lower-lane bodies use the LOWER sets and upper-lane
        /// bodies the UPPER sets. Farseer lets two fixtures touch only when each one's CollidesWith
        /// includes the other's category. So a lower chassis (Cat1) still meets an upper chassis
        /// (Cat10), and a lower wheel (Cat3) still meets an upper wheel (Cat30). A lower chassis
        /// never meets an upper wheel, and a lower wheel never meets an upper chassis.
        /// </summary>
        public const Category CC_CHASSIS_LOWER = Category.Cat1;
        public const Category CC_CHASSIS_UPPER = Category.Cat10;
        public const Category CC_CHASSIS_COLLIDE_LOWER = 
            Category.All & ~Category.Cat20 & ~Category.Cat30;
        public const Category CC_CHASSIS_COLLIDE_UPPER = Category.All & ~Category.Cat3;
        public const Category CC_WHEEL_LOWER = Category.Cat3;
        public const Category CC_WHEEL_UPPER = Category.Cat30;
        public const Category CC_WHEEL_COLLIDE_LOWER = Category.All & ~Category.Cat10 & ~Category.Cat20;
        public const Category CC_WHEEL_COLLIDE_UPPER = Category.All & ~Category.Cat1;

        /// <summary>
        /// In Traffic mode this very high angular damping holds the chassis almost rigid against
        /// spinning; a hit from a fixture tagged 1 briefly swaps it for the normal value.
        /// </summary>
        public const float ANG_DAMPING_TRAFFIC = 1000.0f;

        /// <summary>
        /// Wheel body positions in physics units, copied from the wheel bodies each Update; index 0
        /// is rear and 1 is front, as everywhere else in this class.
        /// </summary>
        public Vector2[] WheelPositions = new Vector2[2];
        public float NitroFuel = 1.0f;
        public float RegularFuel = 1.0f;
        /// <summary>
        /// NumNitroBottles and MaxNitroBottles are only initialised here; the nitro logic in this
        /// class works from NitroFuel, a fraction from 0 to 1 that can drop to -0.1.
        /// </summary>
        public int NumNitroBottles = 1;
        public int MaxNitroBottles = 5;

        protected xSprite _chassisSprite = null;
        protected xSprite _decalSprite = null;
        protected xSprite _wheelBaseSprite;
        protected xSprite[] _wheelSprites = new xSprite[2];
        protected xSimpleEmitter _smokeEmitter = null;
        protected xRibbonTrail[] _trails = new xRibbonTrail[2];
        protected xRibbonTrail[] _gravTrails = new xRibbonTrail[4];
        protected xTimer _stopTimer;
        protected xTimer _nitroBurstTimer;
        protected xTimer _nitroRechargeTimer;
        protected xTimer _jumpRechargeTimer;
        protected xTimer _damageTimer;
        protected xTimer _dampingTimer;
        /// <summary>
        /// Index 0 ramps the rear motor torque and index 1 ramps the front. Completion of the front
        /// timer starts the rear one, so the ramps run one after the other.
        /// </summary>
        protected xTimer[] _motorTimers = new xTimer[2];
        protected Body[] _wheelBodies = new Body[2];
        /// <summary>
        /// The breakable chassis; MainBody is the intact body, and BrokenBodies holds the pieces
        /// once Break runs, either here in doDamage or through the physics world.
        /// </summary>
        protected BreakableBody _chassisBody = null;
        protected LineJoint[] _springs = new LineJoint[2];
        protected float _skinUpdateTime = 0.0f;
        protected int _activeSkin = 0;
        protected int _numActiveGhostSkins;
        protected const int _maxNumGhostSkins = 5;
        /// <summary>
        /// Ghost copies of the vehicle sprites, drawn only during a nitro burst; Update refreshes
        /// them one at a time in round-robin order to leave a trail of past poses.
        /// </summary>
        protected gxVehicleGhost[] _skins = new gxVehicleGhost[_maxNumGhostSkins];
        protected Vector2[] _skinPositions = new Vector2[_maxNumGhostSkins];
        protected bool _isChassisOnGround = false;
        /// <summary>
        /// Raw per-wheel terrain contact, set and cleared by the wheel collision callbacks;
        /// _isWheelOnGround below is the debounced value that Update derives from it and
        /// _wheelTimeouts.
        /// </summary>
        protected bool[] _isWheelCurrentlyOnGround = new bool[2] { false, false };
        protected bool[] _isWheelOnGround = new bool[2] { false, false };
        protected bool _isImmobilized = false;
        protected int _driveWheel = 1; // 0 for rear, 1 for front
        /// <summary>
        /// Sign of the angular velocity when the current airborne spin began, or 0 before any spin;
        /// flip counting only accumulates while the sign stays the same.
        /// </summary>
        protected int _rotationDirection = 0;
        /// <summary>
        /// Motor ramp durations in seconds: index 0 for the rear torque ramp and index 1 for the
        /// front speed and torque ramp, which is a quarter as long.
        /// </summary>
        protected float[] _accelerations = new float[2];
        protected float _fuelConsumption = 0.0f;
        protected float _fuelRestoration = 0.15f;
        protected float _startNitroBurstFuel = 0.0f;
        protected float _maxNitroBurstDuration = 3.0f;
        protected float _nitroForce;
        protected float _nitroSpeedFactor = 0.5f;
        protected float _thrustTime = 0.0f;
        protected float _jumpImpulse = 0.0f;
        protected float _antigravRotation = 0.0f;
        protected float _jumpStartRotation = 0.0f;
        protected float _totalDriveTime = 0.0f;
        protected float _nitroCooldownTime = 0.0f;
        protected float _trailDistance = 0.0f;
        protected float _trailRotation = 0.0f;
        protected float _maxDamageSpeed;
        protected float _wheelieHeight = 0.0f;
        protected float _minWheelieHeight = 0.0f;
        protected float[] _manualMotorPower = new float[2];
        protected float[] _wheelTimeouts = new float[2] { 0.0f, 0.0f };
        protected float _frontSpringFreq;
        protected float _rearSpringFreq;
        protected const float _nomParticleSpeed = 0.3f;
        protected const float _hiParticleSpeed = 4.0f;
        protected float _springDamping;
        protected float _maxSpeed;
        protected float _density;
        protected float _linDamping = 0.0f;
        protected float _angDamping;
        protected float _rearTorque;
        protected float _frontTorque;
        protected float _rearWheelBase;
        protected float _frontWheelBase;
        protected float _wheelHeight;
        protected float _brakeForce;
        /// <summary>
        /// Grace period in seconds: a wheel that has lost terrain contact still counts as grounded
        /// until this much time has passed, so small bounces do not read as jumps.
        /// </summary>
        protected const float _wheelAirTimeout = 0.25f;
        protected Vector2 _springAxis;
        protected Vector2 _chassisDims;
        protected Vector2 _chassisOffset;
        protected Vector2 _gravForce = Vector2.UnitY;
        protected Vector2 _v1;
        protected Vector2 _v2;
        protected Vector2 _v3;
        protected Vector2[] _tempVerts = new Vector2[3];
        protected gxBackgroundScreen _backgroundScreen;

        protected gxVehicle()
        {
            
        }

        protected void init(World world, Vector2 position, int vehicleType, 
            xAssetManager assets)
        {
            Type = vehicleType;

            // first and foremost retrieve some fundamental data points
            var specs = GetBaseSpecs();
            var monsterData = gxProfile.Instance.GetVehicleData(vehicleType);
            var rimData = monsterData.WheelRimData;

            // NEW BEHAVIOR SETTINGS
            // (Feb. 23, 2013)
            _linDamping = 0.02f - 0.005f * (specs.Speed - 1);
            // Tuning is linear in the spec ratings. Example with Speed 3, Power 2, Control 2 and
            // SpeedUpgrade 1: linear damping 0.01, angular damping 4, rear torque 2.52, front
            // torque 8.5, brake force 35, nitro force 0.1, max speed 80 + 20*3 = 140, ramp times
            // 16 s (rear) and 4 s (front).
            _angDamping = 1.0f + 3.0f * (specs.Control - 1);
            _rearTorque = 0.5f + 1.0f * (specs.Speed - 1) + 0.02f * (specs.Power - 1);
            _frontTorque = 5.0f + 1.0f * (specs.Speed - 1) + 1.5f * (specs.Power - 1);
            _brakeForce = 25.0f + 10.0f * (specs.Control - 1);
            _nitroForce = 0.025f + 0.025f * specs.Speed;
            _maxDamageSpeed = 3.5f + 1.5f * (specs.Strength - 1);
            // The spring frequencies add onto whatever value the two fields already hold when init
            // runs, rather than replacing it.
            _rearSpringFreq += 0.5f * (specs.Speed - 1) + 0.25f * specs.Power;
            _frontSpringFreq += 0.5f * (specs.Speed - 1) + 0.25f * specs.Power;
            _springDamping = 0.95f;
            _maxSpeed = 80.0f + 20.0f * (specs.Speed + monsterData.SpeedUpgrade - 1);
            _accelerations[0] = 20.0f - 1.0f * (specs.Speed - 1) - 2.0f * (specs.Power - 1);
            _accelerations[1] = _accelerations[0] * 0.25f;
            // Example: NitroUpgrade 2 gives a full-tank burst of 3.5 + 5 = 8.5 seconds. Fuel
            // consumption is charged once per Update call, so at 0.00005 a full tank lasts 20000
            // updates.
            _maxNitroBurstDuration = 3.5f + 2.5f * monsterData.NitroUpgrade;
            _fuelConsumption = 0.00003f + 0.00001f * (specs.Speed - 1);

            // In menu mode fuel never drains, so a preview vehicle keeps driving.
            if (gxLevelManager.Mode == gxGameModes.Menu)
                _fuelConsumption = 0.0f;

            // Health is Strength + 1, plus one with any strength upgrade; for example Strength 3
            // with an upgrade gives 5, the same value GetMaxHealth computes.
            Health = specs.Strength - 1 + 2;

            if (monsterData.StrengthUpgrade > 0)
            {
                Health++;
            }

            // Scales the unit-Y gravity vector by 10.
            _gravForce *= 10.0f;

            // Only the rear wheel gets this speed-dependent friction; the front wheel fixture is
            // fixed at 3 further down.
            float rearWheelFriction = 10.0f + 4.0f * (specs.Speed - 1);

            // physics data
            _wheelHeight = gxVehicleIconWidget.GetWheelHeight(vehicleType);
            // The wheel offsets come out in pixels; the rear one is subtracted from the spawn X
            // and the front one added when placing the wheels.
            gxVehicleIconWidget.GetWheelOffsets(vehicleType, out _rearWheelBase, out _frontWheelBase);
            var chassisSpriteName = gxVehicleIconWidget.GetVehicleSprite(vehicleType);
            var decalSpriteName = gxVehicleIconWidget.GetDecalSprite(vehicleType, monsterData.DecalType);

            // The chassis sprite starts at the spawn position in pixels, and its position divided
            // by 100 becomes the physics body position a few lines down.
            _chassisSprite = xSprite.CreateFromSpritesheet(chassisSpriteName, "ss_objects", assets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Color = monsterData.ChassisColor;
            _chassisSprite.Layer = 0.75f;
            _chassisSprite.Position = position;

            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            // A negative DecalType means no decal, so the decal sprite is still created but drawn
            // transparent.
            _decalSprite.Color = monsterData.DecalType > -1 ? 
                monsterData.DecalColor : Color.Transparent;
            _decalSprite.Layer = 0.7f;
            _decalSprite.Position = position;
            // Sharing the chassis origin keeps the decal pivoting about the same point when Update
            // copies the chassis rotation onto it.
            _decalSprite.Origin = _chassisSprite.Origin;

            // The outline vertices are in sprite pixels; they are scaled by 0.01 into physics
            // units and then moved so their centroid sits at the body origin plus _chassisOffset
            // converted to physics units.
            Vertices chassisVerts = GetChassisVerts(vehicleType);

            const float scale = 0.01f;
            var scaleVector = new Vector2(scale);
            chassisVerts.Scale(ref scaleVector);

            var offset = -chassisVerts.GetCentroid() + _chassisOffset / 100.0f;
            chassisVerts.Translate(ref offset);

            // create the chassis
            _chassisBody = BodyFactory.CreateBreakableBody(world, chassisVerts, _density);
            // The breakable body's strength and break velocity scale decide when Farseer splits
            // the chassis into pieces on its own; doDamage can also force a break.
            _chassisBody.Strength = 750.0f;
            _chassisBody.BreakVelocityScale = 0.8f;
            _chassisBody.MainBody.BodyType = BodyType.Dynamic;
            _chassisBody.MainBody.Position = _chassisSprite.Position / 100.0f;
            _chassisBody.MainBody.CollisionCategories = CC_CHASSIS_LOWER;
            _chassisBody.MainBody.CollidesWith = CC_CHASSIS_COLLIDE_LOWER;
            _chassisBody.MainBody.LinearDamping = _linDamping;
            _chassisBody.MainBody.AngularDamping = _angDamping;
            _chassisBody.MainBody.Restitution = 0.1f;
            _chassisBody.MainBody.Friction = 0.9f;
            // Tag 1 marks a chassis body and tag 2 a wheel body.
            _chassisBody.MainBody.xMiscInt = 1;

            // Menu previews never hook chassis collisions, so they take no damage and never raise
            // JumpFail or reset NumRotations from chassis contact.
            if (gxLevelManager.Mode != gxGameModes.Menu)
            {
                _chassisBody.MainBody.OnCollision += onChassisCollision;
                _chassisBody.MainBody.OnSeparation += onChassisSeparation;
            }

            // The jump impulse scales with chassis mass, so vehicles of any weight get a similar
            // velocity change; for example a mass of 0.772 gives an impulse of exactly 4.
            _jumpImpulse = 4.0f * _chassisBody.MainBody.Mass / 0.772f;

            // setup the wheels
            var spritesheet = assets.GetSpritesheet("ss_objects");
            // The wheel sprite name is looked up only for its source rectangle width, which sizes
            // the wheel base sprite and therefore the collision radius.
            var wheelSpriteName = "obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(vehicleType);
            var rimSpriteName = "rim_pack_" + rimData.PackType + "_" + rimData.RimType;
            var wheelSpriteSourceRect = spritesheet.SourceRects[wheelSpriteName];
            // Buggy wheels sit at layer 0.65, just behind the chassis at 0.75; every other type
            // draws its wheels at 0.8.
            float wheelLayer = (Type != (int)gxVehicleTypes.Buggy ? 0.8f : _chassisSprite.Layer - 0.1f);

            // Create the base sprite first so the wheels can use it's dimensions
            _wheelBaseSprite = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", assets);
            _wheelBaseSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _wheelBaseSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _wheelBaseSprite.Color = monsterData.WheelBaseColor;
            _wheelBaseSprite.Layer = wheelLayer;
            // This scale makes the base sprite as wide as the vehicle's wheel sprite; the rims
            // copy it, and so does the physics radius below.
            _wheelBaseSprite.Scale = (float)wheelSpriteSourceRect.Width / _wheelBaseSprite.SourceRectangle.Width;

            Color wheelColor = monsterData.WheelRimColor;

            // Builds the rear wheel (i = 0) and the front wheel (i = 1): sprite, circle body,
            // fixture and spring joint, in that order. Each joint needs the wheel body to exist
            // already.
            for (int i = 0; i < 2; i++)
            {
                // create the wheel sprites
                _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Color = wheelColor;
                _wheelSprites[i].Layer = wheelLayer + 0.01f;
                _wheelSprites[i].Scale = _wheelBaseSprite.Scale;
                _wheelSprites[i].Position.X = position.X + (i != 0 ? 
                    _frontWheelBase : -_rearWheelBase);
                _wheelSprites[i].Position.Y = position.Y + _wheelHeight;

                _wheelBodies[i] = new Body(world);
                _wheelBodies[i].BodyType = BodyType.Dynamic;
                _wheelBodies[i].Position = _wheelSprites[i].Position / 100.0f;
                _wheelBodies[i].CollisionCategories = CC_WHEEL_LOWER;
                _wheelBodies[i].CollidesWith = CC_WHEEL_COLLIDE_LOWER;
                _wheelBodies[i].xMiscInt = 2;

                const float dens = 1.5f;
                // The radius is half the scaled sprite width converted from pixels to physics
                // units; for example a 64-pixel-wide wheel gives 64 * 0.005 = 0.32.
                float radius = _wheelBaseSprite.SourceRectangle.Width * _wheelBaseSprite.Scale * 0.005f;

                var wFixture = _wheelBodies[i].CreateFixture(
                new CircleShape(radius, dens));

                // The fixture tag is the wheel index, so the wheel callbacks can use f1.xMiscInt
                // directly as an index into the per-wheel ground arrays.
                wFixture.Friction = (i != 0 ? 3f : rearWheelFriction);
                wFixture.xMiscInt = i;

                _wheelBodies[i].OnCollision += onWheelCollision;
                _wheelBodies[i].OnSeparation += onWheelSeparation;

                // The line joint anchors at the wheel centre and lets the wheel slide along
                // _springAxis with the given spring frequency and damping, while its motor spins
                // the wheel.
                _springs[i] = new LineJoint(_chassisBody.MainBody,
                    _wheelBodies[i], _wheelBodies[i].Position, _springAxis);
                // These are only starting values: refreshMotors overwrites speed and torque for
                // both joints on every Update while fuel remains.
                _springs[i].MaxMotorTorque = (_driveWheel != 0 ? _frontTorque : _rearTorque);
                _springs[i].MotorSpeed = _maxSpeed;
                _springs[i].Frequency = (i != 0 ? _frontSpringFreq : _rearSpringFreq);
                _springs[i].DampingRatio = _springDamping;

                world.AddJoint(_springs[i]);

                _v1 = _wheelBodies[i].Position;
            }

            // _minWheelieHeight is a quarter of the full wheelbase in pixels.
            _minWheelieHeight = (_frontWheelBase + _rearWheelBase) * 0.25f;

            // timers
            _stopTimer = new xTimer(2.0f);
            // Reaching the end of the stop timer is what immobilizes the vehicle; Update starts it
            // for destruction or when the vehicle stays stuck, and stops it when the vehicle
            // recovers.
            _stopTimer.Completed += onStopTimerCompleted;

            // ClearOnStop is false so the burst timer keeps its Progress after it finishes; Update
            // then winds that Progress down over five seconds of cooldown, which fades the nitro
            // speed bonus out gradually.
            _nitroBurstTimer = new xTimer(1.0f);
            _nitroBurstTimer.ClearOnStop = false;
            _nitroBurstTimer.Completed += onNitroBurstTimerCompleted;

            // After nitro use, the recharge delay is shorter for faster vehicles; for example
            // Speed 3 gives 3.5 - 0.7 = 2.8 seconds before refilling starts.
            var burstDuration = 3.5f - 0.35f * (specs.Speed - 1);
            _nitroRechargeTimer = new xTimer(burstDuration);
            _nitroRechargeTimer.Completed += onNitroRechargeTimerCompleted;

            _jumpRechargeTimer = new xTimer(5.0f);
            _jumpRechargeTimer.Completed += onJumpRechargeTimerCompleted;

            // The motor timers also keep their Progress when stopped, because refreshMotors reads
            // it every frame to scale speed and torque.
            for (int i = 0; i < 2; i++)
            {
                _motorTimers[i] = new xTimer(_accelerations[i]);
                _motorTimers[i].ClearOnStop = false;
            }

            // Chaining the timers means the front ramp finishes first and then starts the rear
            // torque ramp.
            _motorTimers[0].Completed += onRearMotorTimerCompleted;
            _motorTimers[1].Completed += onFrontMotorTimerCompleted;

            _damageTimer = new xTimer(1.0f);

            // The damping timer only exists in Traffic mode, which is why Update and
            // onChassisCollision check the mode before touching it. When it completes, the chassis
            // returns to the rigid traffic damping.
            if (gxLevelManager.Mode == gxGameModes.Traffic)
            {
                _dampingTimer = new xTimer(4.0f);
                _dampingTimer.Completed += delegate
                {
                    _chassisBody.MainBody.AngularDamping = ANG_DAMPING_TRAFFIC;
                };
            }

            // prepare the trail ribbons
            for (int i = 0; i < 2; i++)
            {
                // Two ribbon trails, placed on opposite sides of the chassis while the vehicle
                // spins in the air.
                _trails[i] = new xRibbonTrail(500);
                _trails[i].Duration = 1.3f;
                _trails[i].Color = Color.GreenYellow * 0.7f;
                _trails[i].Width = 2.0f;
                _trails[i].Spacing = 5.0f;
            }

            // prepare the particle emitter
            var spriteSheet = assets.GetSpritesheet("ss_objects");
            _smokeEmitter = new xSimpleEmitter("obj_smoke", spriteSheet, 250, 
                Color.Black);
            _smokeEmitter.EmitDelay = 0.05f;
            _smokeEmitter.EmitDelayRange = 0.05f;
            _smokeEmitter.InitialScale = 0.5f;
            _smokeEmitter.FinalScale = 1.0f;
            _smokeEmitter.Layer = 0.9f;
            _smokeEmitter.ParticleLifetime = 1.5f;
            _smokeEmitter.ParticleLifetimeRange = 0.5f;
            _smokeEmitter.ParticleHeadingOffset = (float)-Math.PI;
            _smokeEmitter.ParticleHeadingRange = (float)Math.PI / 4.0f;
            _smokeEmitter.ParticleSpeed = 1.2f;
            _smokeEmitter.ParticleSpeedRange = 0.75f;
            _smokeEmitter.IsParticleDraggingEnabled = true;

            // Every ghost holds references to the live sprites passed in here.
            for (int i = 0; i < _maxNumGhostSkins; i++)
                _skins[i] = new gxVehicleGhost(_chassisSprite, _decalSprite,
                    _wheelBaseSprite, _wheelSprites);

            _numActiveGhostSkins = _maxNumGhostSkins;

            // The background screen receives the damage and nitro screen tints, but only for the
            // vehicle that is not AI-controlled.
            _backgroundScreen = (gxBackgroundScreen)xCore.Screens.BackgroundScreen;

            // deal with nitro a bit
            NitroFuel = 0.0f;
            // Nitro starts empty; once this recharge timer completes, Update refills it by 0.0005
            // per frame.
            _nitroRechargeTimer.Restart();

            // start with the gas off
            startMotor();

            // Traffic damping is applied last, after every other setting, so the chassis starts
            // out nearly unable to rotate.
            if (gxLevelManager.Mode == gxGameModes.Traffic)
                _chassisBody.MainBody.AngularDamping = ANG_DAMPING_TRAFFIC;
        }

        /// <summary>
        /// The order of steps matters: burst and fuel first so motor values are current, then
        /// ground debounce, then sprite sync. Everything after the _isImmobilized early return
        /// (game-state timers, nitro recharge, break and flip checks) stops once the vehicle has
        /// been immobilized.
        /// </summary>
        public void Update()
        {
            _nitroBurstTimer.Update();

            if (_nitroBurstTimer.IsActive)
            {
                // Nitro drains linearly over the burst; for example starting at 0.6, halfway
                // through the burst it reads 0.3.
                NitroFuel = _startNitroBurstFuel * (1.0f - _nitroBurstTimer.Progress);

                // Every 0.1 seconds only the ghost at _activeSkin is moved to the current pose;
                // the loop skips the others, so with five ghosts the trail covers about the last
                // half second.
                if (_skinUpdateTime >= 0.1f)
                {
                    // update all the active skins
                    for (int i = 0; i < _numActiveGhostSkins; i++)
                    {
                        if (i == _activeSkin)
                        {
                            _skins[i].ChassisSprite.Position = _chassisSprite.Position;
                            _skins[i].ChassisSprite.Rotation = _chassisSprite.Rotation;
                            _skins[i].DecalSprite.Position = _decalSprite.Position;
                            _skins[i].DecalSprite.Rotation = _decalSprite.Rotation;
                            _skins[i].WheelSprites[0].Position = _wheelSprites[0].Position;
                            _skins[i].WheelSprites[1].Position = _wheelSprites[1].Position;
                        }
                    }

                    // The modulo keeps the index cycling through 0 to _numActiveGhostSkins - 1.
                    _activeSkin++;
                    _activeSkin %= _numActiveGhostSkins;
                    _skinUpdateTime = 0.0f;
                }

                _skinUpdateTime += xCore.ElapsedGameTime;
            }
            else if (_nitroBurstTimer.Progress > 0.0f)
            {
                // Cooldown drives Progress from 1 down to 0 over five seconds; for example 2.5
                // seconds after the burst Progress is 0.5, and refreshMotors still adds a speed
                // bonus of 0.25 * _maxSpeed.
                _nitroCooldownTime += xCore.ElapsedGameTime;
                _nitroBurstTimer.Progress = 1.0f - _nitroCooldownTime / 5.0f;
            }

            // Motors are ramped only while there is fuel; fuel drops by a fixed amount per frame
            // rather than per second.
            if (RegularFuel > 0.0f)
            {
                _motorTimers[0].Update();
                _motorTimers[1].Update();

                refreshMotors();

                RegularFuel -= _fuelConsumption;

                if (RegularFuel <= 0.0f)
                {
                    RegularFuel = 0.0f;

                    // chances are we will have finished building by now
                    if (_chassisBody.MainBody != null)
                        _chassisBody.MainBody.LinearDamping = 1.0f;
                }
            }
            else if (_springs[0].MotorEnabled)
            {
                // This branch runs only once, because it turns off the rear motor that its
                // condition tests. It zeroes both motors and raises damping so the vehicle coasts
                // to a stop.
                GameoverReason = gxGameoverReason.OutofGas;
                _springs[0].MotorSpeed = 0.0f;
                _springs[1].MotorSpeed = 0.0f;
                _springs[0].MaxMotorTorque = 0.0f;
                _springs[1].MaxMotorTorque = 0.0f;
                _springs[0].MotorEnabled = false;
                _springs[1].MotorEnabled = false;

                // chances are we will have finished building by now
                if (_chassisBody.MainBody != null)
                    _chassisBody.MainBody.LinearDamping = 1.0f;
            }

     

            // Debounce for each wheel: while contact is lost the timeout grows, and the wheel
            // still counts as grounded until it reaches 0.25 seconds; any new contact resets it.
            if (_isWheelCurrentlyOnGround[0] == false)
            {
                _wheelTimeouts[0] += xCore.ElapsedGameTime;
                _isWheelOnGround[0] = (_wheelTimeouts[0] < _wheelAirTimeout);
            }
            else
            {
                _wheelTimeouts[0] = 0.0f;
                _isWheelOnGround[0] = true;
            }

            if (_isWheelCurrentlyOnGround[1] == false)
            {
                _wheelTimeouts[1] += xCore.ElapsedGameTime;
                _isWheelOnGround[1] = (_wheelTimeouts[1] < _wheelAirTimeout);
            }
            else
            {
                _wheelTimeouts[1] = 0.0f;
                _isWheelOnGround[1] = true;
            }

            // IsOnGround, read by the collision callbacks, reflects the previous frame's debounced
            // state plus current chassis contact.
            IsWheelOnGround = _isWheelOnGround[0] || _isWheelOnGround[1];
            IsOnGround = IsWheelOnGround || _isChassisOnGround;

            // Total drive time starts the five-second grace period before the motionless check can
            // start the stop timer.
            _totalDriveTime += xCore.ElapsedGameTime;

            // update the sprite
            if (_chassisBody.MainBody != null)
            {
                // Physics positions are multiplied by 100 to get sprite pixels; rotations are
                // copied as they are.
                _chassisSprite.Position = _chassisBody.MainBody.Position * 100.0f;
                _chassisSprite.Rotation = _chassisBody.MainBody.Rotation;
                _decalSprite.Position = _chassisSprite.Position;
                _decalSprite.Rotation = _chassisSprite.Rotation;
            }

            _wheelSprites[0].Position = _wheelBodies[0].Position * 100.0f;
            _wheelSprites[1].Position = _wheelBodies[1].Position * 100.0f;
            _wheelSprites[0].Rotation = _wheelBodies[0].Rotation;
            _wheelSprites[1].Rotation = _wheelBodies[1].Rotation;

            // The 90-pixel X offset is applied here to the published position.
            Position.X = _chassisSprite.Position.X + 90.0f;
            Position.Y = _chassisSprite.Position.Y;

            WorldPosition = _chassisBody.MainBody.Position;

            WheelPositions[0] = _wheelBodies[0].Position;
            WheelPositions[1] = _wheelBodies[1].Position;

            if (_chassisBody.MainBody != null)
                Speed = _chassisBody.MainBody.LinearVelocity.Length();

            // trail updating
            _trails[0].Update();
            _trails[1].Update();

            // Once immobilized, the vehicle still tracks its pose and trails, but game-state
            // timers, nitro recharge, break detection and flip counting no longer advance.
            if (_isImmobilized)
                return;

            // timer updating
            _stopTimer.Update();
            // The damage timer only marks the two-second window in which doDamage ignores further
            // hits.
            _damageTimer.Update();

            if (gxLevelManager.Mode == gxGameModes.Traffic)
                _dampingTimer.Update();

            // Refill runs only after the recharge timer has fired and raised
            // IsNitroRechargeActive; it stops once fuel reaches 1, which from empty takes 2000
            // frames.
            if (_nitroRechargeTimer.IsActive)
                _nitroRechargeTimer.Update();

            if (_jumpRechargeTimer.IsActive)
                _jumpRechargeTimer.Update();

            if (IsNitroRechargeActive)
            {
                if (NitroFuel < 1.0f)
                {
                    NitroFuel += 0.0005f;
                }
                else
                {
                    IsNitroRechargeActive = false;
                }
            }

            // On the first frame the chassis is found broken, the wheels lose 90% of their
            // velocity and a two-second stop timer starts with reason Destroyed; after that the
            // later branch restarts the timer if something stopped it.
            if (IsBroken == false)
            {
                if (_chassisBody.Broken)
                {
                    _wheelBodies[0].LinearVelocity = _wheelBodies[0].LinearVelocity * 0.1f;
                    _wheelBodies[1].LinearVelocity = _wheelBodies[1].LinearVelocity * 0.1f;

                    if (_stopTimer.IsActive == false)
                    {
                        GameoverReason = gxGameoverReason.Destroyed;
                        _stopTimer.Start(2.0f);
                    }

                    IsBroken = true;
                }
            }
            else if (_stopTimer.IsActive == false)
            {
                GameoverReason = gxGameoverReason.Destroyed;
                _stopTimer.Start(2.0f);
            }

            // Flip counting only runs while airborne; d is the rotation since the spin began, in
            // radians.
            if (IsOnGround == false)
            {
                // If the spin direction changes, or this is the first airborne frame with a
                // nonzero spin, the else branch restarts the measurement from the current rotation
                // and direction.
                if (_rotationDirection == Math.Sign(_chassisBody.MainBody.AngularVelocity))
                {
                    float d = _chassisBody.MainBody.Rotation - _jumpStartRotation;

                    // enough of a flip has happened to spawn the trails
                    if (Math.Abs(d) > 0.75f &&
                        Math.Abs(_chassisBody.MainBody.AngularVelocity) > 1.0f)
                    {
                        // The trails sit _trailDistance pixels from the chassis centre at opposite
                        // angles, offset by _trailRotation, and are emitted only after 0.75
                        // radians of turn at more than 1 radian per second.
                        float rot = _chassisSprite.Rotation + _trailRotation;
                        _trails[0].Position.X = _chassisSprite.Position.X + _trailDistance * (float)Math.Cos(rot);
                        _trails[0].Position.Y = _chassisSprite.Position.Y + _trailDistance * (float)Math.Sin(rot);
                        _trails[1].Position.X = _chassisSprite.Position.X + _trailDistance * (float)Math.Cos(rot + (float)Math.PI);
                        _trails[1].Position.Y = _chassisSprite.Position.Y + _trailDistance * (float)Math.Sin(rot + (float)Math.PI);
                        _trails[0].Emit();
                        _trails[1].Emit();
                    }

                    // see if we've done a return
                    if (Math.Abs(d) >= (2.0f * (float)Math.PI - 0.5f * (float)Math.PI))
                    {
                        // A rotation counts at 1.5 pi, about 270 degrees, not a full turn; the
                        // start angle then moves to the current rotation so the next count needs
                        // another 270 degrees.
                        NumRotations++;
                        _jumpStartRotation = _chassisBody.MainBody.Rotation;
                    }
                }
                else
                {
                    _jumpStartRotation = _chassisBody.MainBody.Rotation;
                    _rotationDirection = Math.Sign(_chassisBody.MainBody.AngularVelocity);
                }
            }

            // determine if the vehicle is completely motionless
            if (IsBroken == false && Speed < 1.0f && _totalDriveTime > 5.0f)
            {
                // A slow vehicle after five seconds is treated as stuck when no wheel is grounded
                // or fuel is gone; slow on its wheels with fuel cancels a pending stop timer
                // instead.
                if (IsWheelOnGround == false || RegularFuel <= 0.0f)
                {
                    if (_stopTimer.IsActive == false)
                    {
                        GameoverReason = gxGameoverReason.Flipped;
                        _stopTimer.Start(2.0f);
                    }
                }
                else if (_stopTimer.IsActive)
                {
                    // Stopping here cancels a pending Flipped or Destroyed countdown; since
                    // IsBroken is checked first, a broken vehicle never reaches this line.
                    _stopTimer.Stop();
                }
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // A broken vehicle draws only its wheels here; its chassis pieces are drawn through
            // DrawBrokenParts.
            if (IsBroken == false)
            {
                _chassisSprite.Draw(sb);
                _decalSprite.Draw(sb);

                if (_nitroBurstTimer.IsActive)
                {
                    for (int i = 0; i < _numActiveGhostSkins; i++)
                        _skins[i].Draw(sb);
                }
            }

            _wheelSprites[0].Draw(sb);
            _wheelSprites[1].Draw(sb);

            // A single base sprite serves both wheels: it is moved to each wheel and drawn twice,
            // so after Draw its Position is the front wheel's.
            _wheelBaseSprite.Position = _wheelSprites[0].Position;
            _wheelBaseSprite.Draw(sb);
            _wheelBaseSprite.Position = _wheelSprites[1].Position;
            _wheelBaseSprite.Draw(sb);
        }

        /// <summary>
        /// Draws each fragment of a broken chassis as solid polygons in the chassis colour; with no
        /// fragments it returns at once.
        /// </summary>
        public void DrawBrokenParts()
        {
            if (_chassisBody.BrokenBodies.Count == 0)
                return;

            // draw the broken bodies
            for (int i = 0; i < _chassisBody.BrokenBodies.Count; i++)
            {
                // Each fragment's body transform turns its local polygon vertices into world
                // coordinates, which are then scaled by 100 into pixels.
                var b = _chassisBody.BrokenBodies[i];
                Transform t;
                b.GetTransform(out t);

                for (int j = 0; j < b.FixtureList.Count; j++)
                {
                    // The cast assumes every fragment fixture is a polygon, as the breakable body
                    // was built from polygon vertices.
                    var s = (PolygonShape)b.FixtureList[j].Shape;
                    int num = s.Vertices.Count;

                    // A new array is created for each fixture because vertex counts differ from
                    // one fragment to the next.
                    _tempVerts = new Vector2[num];

                    for (int k = 0; k < num; k++)
                    {
                        _tempVerts[k] = MathUtils.Multiply(ref t, s.Vertices[k]);
                        _tempVerts[k] *= 100.0f;
                    }

                    xGraphics.Instance.AddTempSolidPolygon(_tempVerts, _chassisSprite.Color,
                        0.01f);
                }
            }
        }

        /// <summary>
        /// The rear ramp has finished: the rear motor gets full speed and full rear torque.
        /// </summary>
        protected void onRearMotorTimerCompleted(object sender,
            EventArgs e)
        {
            _springs[0].MotorSpeed = _maxSpeed;
            _springs[0].MaxMotorTorque = _rearTorque;
        }

        protected void onFrontMotorTimerCompleted(object sender,
            EventArgs e)
        {
            _springs[1].MotorSpeed = _maxSpeed;
            _springs[1].MaxMotorTorque = _frontTorque;
            // Starting the rear timer here chains the ramps, so rear torque builds only after the
            // front has reached full power.
            _motorTimers[0].Start();
        }

        /// <summary>
        /// When a burst ends, nitro flags clear and the recharge delay starts again before any
        /// refill.
        /// </summary>
        void onNitroBurstTimerCompleted(object sender, EventArgs e)
        {
            IsNitroActive = false;
            IsNitroRechargeActive = false;
            _nitroRechargeTimer.Restart();
        }

        /// <summary>
        /// Lets Update refill NitroFuel a little each frame until it reaches 1.
        /// </summary>
        protected void onNitroRechargeTimerCompleted(object sender, EventArgs e)
        {
            IsNitroRechargeActive = true;
        }

        void onJumpRechargeTimerCompleted(object sender, EventArgs e)
        {
            // nothing yet
        }

        /// <summary>
        /// f1 is the chassis fixture and f2 the fixture it hit; damage and ground state are
        /// considered only for main terrain and fixtures tagged 1. JumpFail and the NumRotations
        /// reset happen for any contact, and returning true keeps the contact active.
        /// </summary>
        protected bool onChassisCollision(Fixture f1, Fixture f2, Contact c)
        {
            if (f2.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN || f2.xMiscInt == 1)
            {
                // Relative speed between the two bodies decides damage; for example with Strength
                // 3 the threshold is 3.5 + 3 = 6.5.
                _v1 = f1.Body.LinearVelocity - f2.Body.LinearVelocity;

                if (_v1.Length() > _maxDamageSpeed)
                {
                    if (f2.xMiscInt == 1)
                    {
                        doDamage();
                    }
                    else if (f2.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN)
                    {
                        // A hard terrain hit hurts only when neither wheel counts as grounded, so
                        // landing on the wheels never costs health.
                        if (!_isWheelOnGround[0] && !_isWheelOnGround[1])
                            doDamage();
                    }
                }

                if (f2.xMiscInt == 1)
                {
                    // A hit from a fixture tagged 1 restores normal angular damping; in Traffic
                    // mode the damping timer brings back the rigid traffic value four seconds
                    // later.
                    _chassisBody.MainBody.AngularDamping = _angDamping;

                    if (gxLevelManager.Mode == gxGameModes.Traffic)
                        _dampingTimer.Start();
                }

                // Contact with a fixture tagged 1 also sets this flag, but onChassisSeparation
                // clears it only on leaving main terrain.
                _isChassisOnGround = true;
            }

            // IsOnGround still holds the value Update computed last frame, so a chassis hit during
            // a jump counts as a failed landing.
            if (IsOnGround == false)
            {
                if (JumpFail != null)
                    JumpFail(this, null);
            }

            NumRotations = 0;

            return true;
        }

        protected void onChassisSeparation(Fixture f1, Fixture f2)
        {
            // Only main terrain clears the chassis ground flag.
            if (f2.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN)
            {
                _isChassisOnGround = false;
            }
        }

        /// <summary>
        /// Touching terrain after being airborne turns the drive wheel's motor back on and raises
        /// JumpSuccess before NumRotations is reset, so JumpSuccess handlers still see the flip
        /// count.
        /// </summary>
        protected bool onWheelCollision(Fixture f1, Fixture f2, Contact c)
        {
            if (f2.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN)
            {
                if (IsOnGround == false)
                {
                    _springs[_driveWheel].MotorEnabled = true;

                    if (JumpSuccess != null)
                        JumpSuccess(this, null);
                }

                NumRotations = 0;
                // f1 is this wheel's own fixture, whose tag is the wheel index 0 or 1.
                _isWheelCurrentlyOnGround[f1.xMiscInt] = true;
            }

            return true;
        }

        protected void onWheelSeparation(Fixture f1, Fixture f2)
        {
            if (f2.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN)
            {
                // A jump begins when the second wheel leaves the terrain; the current rotation
                // becomes the reference for flip counting.
                _isWheelCurrentlyOnGround[f1.xMiscInt] = false;

                if (!_isWheelCurrentlyOnGround[0] && !_isWheelCurrentlyOnGround[1])
                {
                    if (JumpStarted != null)
                        JumpStarted(this, null);

                    _jumpStartRotation = _chassisBody.MainBody.Rotation;
                }
            }
        }

        /// <summary>
        /// The final step of a game over: Immobilized is raised first, then the motors go off and
        /// Update stops its game-state logic.
        /// </summary>
        protected void onStopTimerCompleted(object sender, EventArgs e)
        {
            if (Immobilized != null)
                Immobilized(this, null);

            stopMotor();
            _isImmobilized = true;
        }

        /// <summary>
        /// Turning the joint motors on and restarting the front ramp means speed and torque build
        /// up from the timer's start rather than jumping to full.
        /// </summary>
        void startMotor()
        {
            IsMotorEnabled = true;
            _springs[0].MotorEnabled = true;
            _springs[1].MotorEnabled = true;
            _motorTimers[1].Restart();
        }

        void stopMotor()
        {
            IsMotorEnabled = false;
            _springs[0].MotorEnabled = false;
            _springs[1].MotorEnabled = false;
            // Restarting the front ramp here means a later restart of the motor ramps up again
            // from the beginning.
            _motorTimers[1].Restart();
        }

        /// <summary>
        /// Both wheels share one target speed: the front ramp progress plus half the nitro burst
        /// progress, times _maxSpeed. With the front ramp done and a fresh burst, speed is 1.5 *
        /// _maxSpeed. Torque ramps separately for each wheel.
        /// </summary>
        protected void refreshMotors()
        {
            _springs[0].MotorSpeed = _maxSpeed * 
                (_motorTimers[1].Progress + _nitroBurstTimer.Progress * _nitroSpeedFactor);
            _springs[1].MotorSpeed = _maxSpeed *
                (_motorTimers[1].Progress + _nitroBurstTimer.Progress * _nitroSpeedFactor);
            _springs[0].MaxMotorTorque = _rearTorque * _motorTimers[0].Progress;
            _springs[1].MaxMotorTorque = _frontTorque * _motorTimers[1].Progress;
        }

        void doDamage()
        {
            // After a hit, the two-second damage timer ignores further hits, so one crash costs at
            // most one point.
            if (_damageTimer.IsActive == false)
            {
                Health--;

                // Health is clamped at zero, and reaching it breaks the chassis; on a later frame
                // Update sees the break and starts the Destroyed countdown.
                if (Health <= 0)
                {
                    Health = 0;
                    _chassisBody.Break();
                }

                // Health-loss feedback and the damage tint go only to the vehicle that is not
                // AI-controlled.
                if (IsAiControlled == false)
                    gxLevelManager.Instance.Controller.TriggerHealthLoss();

                if (IsAiControlled == false)
                    _backgroundScreen.TriggerDamageTint();

                _damageTimer.Start(2.0f);
            }
        }

        /// <summary>
        /// Both values are clamped to 0 through 1 before being stored, rear at index 0 and front at
        /// index 1.
        /// </summary>
        public void SetManualMotorPower(float rear, float front)
        {
            rear = MathHelper.Clamp(rear, 0.0f, 1.0f);
            front = MathHelper.Clamp(front, 0.0f, 1.0f);

            _manualMotorPower[0] = rear;
            _manualMotorPower[1] = front;
        }

        /// <summary>
        /// Adds 0.15 fuel per counted rotation, capped at 1; for example two rotations at 0.5 fuel
        /// give 0.8. An empty tank cannot be refilled this way.
        /// </summary>
        public void RegisterSuccessfulFlip()
        {
            if (RegularFuel <= 0.0f)
                return;

            RegularFuel += _fuelRestoration * NumRotations;

            RegularFuel = MathHelper.Clamp(RegularFuel, 0.0f, 1.0f);
        }

        public void TriggerJumpUp()
        {
            // The impulse points toward negative Y, opposite to the unit-Y gravity vector, at
            // three times the base jump impulse; the one-second recharge blocks repeated jumps.
            if (_jumpRechargeTimer.IsActive == false)
            {
                _v1.X = 0.0f;
                _v1.Y = -_jumpImpulse * 3.0f;
                _chassisBody.MainBody.ApplyLinearImpulse(ref _v1);

                _jumpRechargeTimer.Start(1.0f);
            }
        }

        public void IncreaseLevel()
        {
            changeLevel(1);
        }

        public void DecreaseLevel()
        {
            changeLevel(0);
        }

        /// <summary>
        /// Moves the vehicle between lane 0 and lane 1. Both bodies are placed at a fixed height in
        /// physics units, the wheels lower by the wheel height, then the filter sets are swapped
        /// and a push along +Y is applied. Calling with the current level changes nothing.
        /// </summary>
        void changeLevel(int newLevel)
        {
            if (Level != newLevel)
            {
                // old values
                float wheelHeight = _wheelHeight / 100.0f;
                // -2.3000002 is a fixed Y position in physics units; only the X positions are
                // kept.
                float groundDist = -2.3000002f;

                // reposition the body
                _chassisBody.MainBody.Position = new Vector2
                {
                    X = _chassisBody.MainBody.Position.X,
                    Y = groundDist
                };
                // The wheels go the wheel height below the chassis, the same offset init used when
                // it first built the vehicle.
                _wheelBodies[0].Position = new Vector2
                {
                    X = _wheelBodies[0].Position.X,
                    Y = groundDist + wheelHeight
                };
                _wheelBodies[1].Position = new Vector2
                {
                    X = _wheelBodies[1].Position.X,
                    Y = groundDist + wheelHeight
                };

                // adjust the collision categories
                if (newLevel == 0)
                {
                    // Every body of the vehicle must switch lanes together, otherwise the chassis
                    // and its own wheels would use filters from different lanes.
                    _chassisBody.MainBody.CollisionCategories = CC_CHASSIS_LOWER;
                    _chassisBody.MainBody.CollidesWith = CC_CHASSIS_COLLIDE_LOWER;
                    _wheelBodies[0].CollisionCategories = CC_WHEEL_LOWER;
                    _wheelBodies[0].CollidesWith = CC_WHEEL_COLLIDE_LOWER;
                    _wheelBodies[1].CollisionCategories = CC_WHEEL_LOWER;
                    _wheelBodies[1].CollidesWith = CC_WHEEL_COLLIDE_LOWER;
                }
                else
                {
                    _chassisBody.MainBody.CollisionCategories = CC_CHASSIS_UPPER;
                    _chassisBody.MainBody.CollidesWith = CC_CHASSIS_COLLIDE_UPPER;
                    _wheelBodies[0].CollisionCategories = CC_WHEEL_UPPER;
                    _wheelBodies[0].CollidesWith = CC_WHEEL_COLLIDE_UPPER;
                    _wheelBodies[1].CollisionCategories = CC_WHEEL_UPPER;
                    _wheelBodies[1].CollidesWith = CC_WHEEL_COLLIDE_UPPER;
                }

                // Level is updated only after the move and the impulses.
                _chassisBody.MainBody.ApplyLinearImpulse(Vector2.UnitY * 2.5f);
                _wheelBodies[0].ApplyLinearImpulse(Vector2.UnitY * 1.0f);
                _wheelBodies[1].ApplyLinearImpulse(Vector2.UnitY * 1.0f);
                Level = newLevel;
            }
        }

        /// <summary>
        /// Ignored while a burst is running. The burst length scales with the current fuel; for
        /// example 0.6 fuel with an 8.5-second maximum gives 5.1 seconds, and zero fuel starts a
        /// zero-length burst.
        /// </summary>
        public void TriggerNitroBurst()
        {
            if (_nitroBurstTimer.IsActive == false)
            {
                float duration = _maxNitroBurstDuration * NitroFuel;
                _startNitroBurstFuel = NitroFuel;
                // Resetting the cooldown clock means the post-burst fade, which Update drives,
                // starts over from full progress after this burst.
                _nitroCooldownTime = 0.0f;

                _nitroBurstTimer.Start(duration);

                if (IsAiControlled == false)
                    _backgroundScreen.TriggerNitroTint(duration);
                
                IsNitroActive = true;
            }
        }

        /// <summary>
        /// Meant to be called every frame the button is held; each call pushes both wheels forward
        /// and slightly down and uses 0.002 fuel, so a full tank lasts 500 calls.
        /// </summary>
        public void UseNitro()
        {
            if (_chassisBody.MainBody != null)
            {
                // Once fuel is pinned at -0.1, this check blocks further calls until the recharge
                // refill brings fuel back to zero or above.
                if (NitroFuel < 0.0f)
                    return;
                if (IsWheelOnGround == false)
                    return;

                // The impulse is mostly +X, with a component along +Y one tenth as large.
                _v1.X = _nitroForce * 0.5f;
                _v1.Y = _nitroForce * 0.05f;

                _wheelBodies[0].ApplyLinearImpulse(ref _v1);
                _wheelBodies[1].ApplyLinearImpulse(ref _v1);

                // A small constant force along +Y.
                _v1.X = 0.0f;
                _v1.Y = 0.01f;

                // apply a small impulse
                _wheelBodies[0].ApplyForce(ref _v1);
                _wheelBodies[1].ApplyForce(ref _v1);

                NitroFuel -= 0.002f;

                // precision issues...
                if (NitroFuel <= 0.0f)
                    NitroFuel = -0.1f;

                IsNitroActive = true;
                IsNitroRechargeActive = false;
                // Each use resets the recharge delay, so refilling waits until nitro has been
                // unused for the full delay.
                _nitroRechargeTimer.Restart();
            }
        }

        /// <summary>
        /// Pushes along the chassis' local up direction (rotation minus pi/2) with one jump impulse
        /// at each wheel position, two in total, and costs 0.2 nitro. It checks neither fuel level
        /// nor ground contact.
        /// </summary>
        public void UseThrust()
        {
            if (_chassisBody.MainBody != null)
            {
                float chassisAngle = _chassisSprite.Rotation - MathHelper.PiOver2;
                _v1.X = _jumpImpulse * (float)Math.Cos(chassisAngle);
                _v1.Y = _jumpImpulse * (float)Math.Sin(chassisAngle);
                var rearWheelPosition = _wheelBodies[0].Position;
                var frontWheelPosition = _wheelBodies[1].Position;

                // apply the thrust impulses
                _chassisBody.MainBody.ApplyLinearImpulse(ref _v1, ref rearWheelPosition);
                // Because the impulses act at the wheel positions rather than the centre of mass,
                // they can also add spin when the wheels are not placed evenly around it.
                _chassisBody.MainBody.ApplyLinearImpulse(ref _v1, ref frontWheelPosition);

                NitroFuel -= 0.2f;

                // As in UseNitro, an empty tank is pinned at -0.1.
                if (NitroFuel <= 0.0f)
                    NitroFuel = -0.1f;
                
                IsThrustActive = true;
            }
        }

        public void ApplyBrakes()
        {
            if (_chassisBody.MainBody != null)
            {
                // The brake force opposes the current velocity on each axis, with sizes set by the
                // chassis angle: on level ground (rotation 0) it is the full brake force against X
                // motion and none against Y.
                _v1 = _chassisBody.MainBody.LinearVelocity;

                // save some instructions...
                if (_v1.Length() > 0.0f)
                {
                    _v1.X = -Math.Sign(_v1.X) * _brakeForce * (float)Math.Cos(_chassisSprite.Rotation);
                    _v1.Y = -Math.Sign(_v1.Y) * _brakeForce * (float)Math.Sin(_chassisSprite.Rotation);

                    _chassisBody.MainBody.ApplyForce(ref _v1);
                }
            }
        }

        public void ApplyTorque(float t)
        {
            if (_chassisBody.MainBody != null)
            {
                // Player rotation control works only while regular fuel remains.
                if (RegularFuel > 0.0f)
                    _chassisBody.MainBody.ApplyTorque(t);
            }
        }

        public void ApplyAngularImpulse(float t)
        {
            if (_chassisBody.MainBody != null)
            {
                if (RegularFuel > 0.0f)
                    _chassisBody.MainBody.ApplyAngularImpulse(t);
            }
        }

        /// <summary>
        /// Removes the chassis and springs from the level manager's world, which must be the same
        /// world that was passed to init, and then disposes of the three bodies.
        /// </summary>
        public void Dispose()
        {
            var world = gxLevelManager.Instance.World;
            world.RemoveBreakableBody(_chassisBody);
            world.RemoveJoint(_springs[0]);
            world.RemoveJoint(_springs[1]);
            _chassisBody.MainBody.Dispose();
            _wheelBodies[0].Dispose();
            _wheelBodies[1].Dispose();
        }

        /// <summary>
        /// Comma-separated type, wheel type and a fixed 0; for example Type 4 with WheelType 2
        /// gives "4,2,0".
        /// </summary>
        public string GetData()
        {
            string data = string.Empty;
            data += Type + ",";
            data += WheelType + ",";
            data += "0";

            return data;
        }

        public gxVehicleBaseSpecs GetBaseSpecs()
        {
            return gxVehicleIconWidget.GetSpecs(Type);
        }

        public gxVehicleData GetProfileData()
        {
            return gxProfile.Instance.GetVehicleData(Type);
        }

        /// <summary>
        /// Matches the starting Health from init: Strength + 1, plus one with any strength upgrade.
        /// </summary>
        public int GetMaxHealth()
        {
            var specs = GetBaseSpecs();
            int health = specs.Strength;
            var monsterData = GetProfileData();

            if (monsterData.StrengthUpgrade > 0)
                health++;

            return health + 1;
        }

        /// <summary>
        /// Orders widgets by ascending price, with null placed before any widget and two nulls
        /// counted as equal.
        /// </summary>
        public static int CompareByPrice(gxVehicleButtonWidget x,
            gxVehicleButtonWidget y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (y == null)
                    return 1;
                else if (x.Specs.Price == y.Specs.Price)
                    return 0;
                else if (x.Specs.Price > y.Specs.Price)
                    return 1;
                else
                    return -1;
            }
        }

        /// <summary>
        /// Ascending by price; with no null checks, both arguments must be non-null.
        /// </summary>
        public static int CompareByPrice(gxVehicleBaseSpecs x, 
            gxVehicleBaseSpecs y)
        {
            if (x.Price == y.Price)
                return 0;
            else if (x.Price > y.Price)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// Same ordering as the button overload, but uses each widget's sort-adjusted price instead
        /// of the raw spec price.
        /// </summary>
        public static int CompareByPrice(gxVehiclePurchaseWidget x,
            gxVehiclePurchaseWidget y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (y == null)
                    return 1;
                else
                {
                    var xs = x.GetSortAdjustedPrice();
                    var ys = y.GetSortAdjustedPrice();

                    if (xs == ys)
                        return 0;
                    else if (xs > ys)
                        return 1;
                    else
                        return -1;
                }
            }
        }

        /// <summary>
        /// Maps each of the 19 vehicle type ids, matching NumVehicleTypes, to its concrete
        /// subclass; any other id returns null, so callers must check the result.
        /// </summary>
        public static gxVehicle Create(World world, Vector2 position, 
            int type, xAssetManager assets)
        {
            switch (type)
            {
                case (int)gxVehicleTypes.Truck:
                    return new gxTruck(world, position, assets);
                case (int)gxVehicleTypes.Hatchback:
                    return new gxHatchback(world, position, assets);
                case (int)gxVehicleTypes.Buggy:
                    return new gxBuggy(world, position, assets);
                case (int)gxVehicleTypes.Stinger:
                    return new gxStinger(world, position, assets);
                case (int)gxVehicleTypes.Sunflower:
                    return new gxSunflower(world, position, assets);
                case (int)gxVehicleTypes.Rugged:
                    return new gxRugged(world, position, assets);
                case (int)gxVehicleTypes.Elegant:
                    return new gxElegant(world, position, assets);
                case (int)gxVehicleTypes.Cheetah:
                    return new gxCheetah(world, position, assets);
                case (int)gxVehicleTypes.Bullet:
                    return new gxBullet(world, position, assets);
                case (int)gxVehicleTypes.Charger:
                    return new gxCharger(world, position, assets);
                case (int)gxVehicleTypes.Cruiser:
                    return new gxCruiser(world, position, assets);
                case (int)gxVehicleTypes.Meadow:
                    return new gxMeadow(world, position, assets);
                case (int)gxVehicleTypes.Micro:
                    return new gxMicro(world, position, assets);
                case (int)gxVehicleTypes.Minibus:
                    return new gxMinibus(world, position, assets);
                case (int)gxVehicleTypes.Nano:
                    return new gxNano(world, position, assets);
                case (int)gxVehicleTypes.Regal:
                    return new gxRegal(world, position, assets);
                case (int)gxVehicleTypes.Storm:
                    return new gxStorm(world, position, assets);
                case (int)gxVehicleTypes.Veteran:
                    return new gxVeteran(world, position, assets);
                case (int)gxVehicleTypes.Lightning:
                    return new gxLightning(world, position, assets);
            }

            return null;
        }

        public static string GetChassisDataString(int vehicleType)
        {
            const string str =
                "%5B%7B%22Name%22%3A%22phys_car_truck%22%2C%22X%22%3A%5B55%2C75%2C79%2C92%2C95%2C116%2C120%2C125%2C127%2C127%2C126%2C124%2C42%2C19%2C13%2C10%2C8%2C1%2C0%2C3%2C40%2C45%2C52%5D%2C%22Y%22%3A%5B0%2C0%2C0%2C13%2C16%2C16%2C16%2C20%2C25%2C32%2C36%2C38%2C36%2C35%2C35%2C35%2C35%2C25%2C23%2C17%2C16%2C16%2C4%5D%7D%2C%7B%22Name%22%3A%22phys_car_rally%22%2C%22X%22%3A%5B3%2C11%2C37%2C52%2C64%2C85%2C100%2C107%2C113%2C116%2C117%2C117%2C115%2C11%2C1%2C1%5D%2C%22Y%22%3A%5B0%2C3%2C2%2C2%2C4%2C13%2C15%2C17%2C20%2C24%2C32%2C36%2C38%2C35%2C34%2C21%5D%7D%2C%7B%22Name%22%3A%22phys_car_buggy%22%2C%22X%22%3A%5B33%2C51%2C61%2C65%2C103%2C107%2C110%2C110%2C103%2C35%2C16%2C11%2C8%2C1%2C0%2C0%2C1%2C23%2C27%5D%2C%22Y%22%3A%5B0%2C1%2C14%2C18%2C19%2C19%2C20%2C29%2C38%2C36%2C35%2C35%2C35%2C26%2C16%2C11%2C7%2C7%2C7%5D%7D%2C%7B%22Name%22%3A%22phys_car_stinger%22%2C%22X%22%3A%5B57%2C70%2C85%2C106%2C113%2C127%2C126%2C125%2C50%2C28%2C19%2C14%2C11%2C4%2C0%2C1%2C3%2C17%2C38%5D%2C%22Y%22%3A%5B0%2C0%2C11%2C10%2C10%2C17%2C32%2C34%2C36%2C36%2C36%2C36%2C36%2C29%2C24%2C19%2C14%2C12%2C4%5D%7D%2C%7B%22Name%22%3A%22phys_car_sunflower%22%2C%22X%22%3A%5B14%2C94%2C115%2C124%2C130%2C147%2C150%2C148%2C147%2C76%2C23%2C13%2C6%2C0%2C4%2C6%5D%2C%22Y%22%3A%5B0%2C0%2C0%2C3%2C6%2C28%2C32%2C48%2C53%2C54%2C54%2C54%2C52%2C49%2C8%2C5%5D%7D%2C%7B%22Name%22%3A%22phys_car_rugged%22%2C%22X%22%3A%5B48%2C86%2C90%2C93%2C95%2C110%2C122%2C131%2C137%2C138%2C138%2C138%2C41%2C15%2C9%2C5%2C3%2C1%2C0%2C0%2C0%2C2%2C40%5D%2C%22Y%22%3A%5B0%2C2%2C3%2C12%2C14%2C15%2C18%2C22%2C30%2C37%2C41%2C43%2C41%2C40%2C40%2C40%2C40%2C40%2C23%2C14%2C10%2C7%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_elegant%22%2C%22X%22%3A%5B64%2C74%2C89%2C100%2C125%2C133%2C143%2C143%2C143%2C136%2C24%2C12%2C7%2C4%2C2%2C0%2C3%2C21%2C35%2C44%5D%2C%22Y%22%3A%5B0%2C0%2C5%2C13%2C15%2C16%2C23%2C36%2C39%2C42%2C41%2C41%2C41%2C41%2C39%2C28%2C16%2C11%2C4%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_cheetah%22%2C%22X%22%3A%5B45%2C58%2C64%2C83%2C106%2C118%2C120%2C108%2C8%2C4%2C1%2C0%2C1%2C2%2C13%2C41%5D%2C%22Y%22%3A%5B0%2C1%2C2%2C12%2C14%2C22%2C36%2C37%2C32%2C32%2C31%2C21%2C14%2C11%2C10%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_bullet%22%2C%22X%22%3A%5B54%2C74%2C102%2C117%2C125%2C128%2C128%2C127%2C119%2C28%2C15%2C10%2C7%2C2%2C0%2C2%2C3%2C38%5D%2C%22Y%22%3A%5B0%2C0%2C12%2C15%2C21%2C25%2C29%2C32%2C34%2C35%2C35%2C35%2C35%2C29%2C26%2C12%2C8%2C2%5D%7D%2C%7B%22Name%22%3A%22phys_car_charger%22%2C%22X%22%3A%5B69%2C76%2C101%2C124%2C131%2C137%2C139%2C139%2C138%2C132%2C21%2C12%2C8%2C3%2C0%2C3%2C5%2C16%2C19%5D%2C%22Y%22%3A%5B0%2C0%2C14%2C16%2C17%2C22%2C24%2C38%2C41%2C44%2C42%2C42%2C42%2C37%2C34%2C19%2C13%2C4%2C2%5D%7D%2C%7B%22Name%22%3A%22phys_car_cruiser%22%2C%22X%22%3A%5B37%2C72%2C81%2C96%2C127%2C132%2C139%2C139%2C139%2C131%2C74%2C22%2C12%2C8%2C0%2C2%2C3%2C18%2C24%5D%2C%22Y%22%3A%5B0%2C3%2C4%2C15%2C20%2C21%2C29%2C39%2C41%2C45%2C47%2C47%2C47%2C47%2C42%2C20%2C17%2C6%2C3%5D%7D%2C%7B%22Name%22%3A%22phys_car_meadow%22%2C%22X%22%3A%5B18%2C74%2C89%2C127%2C144%2C149%2C155%2C154%2C153%2C145%2C75%2C17%2C10%2C4%2C1%2C3%2C15%5D%2C%22Y%22%3A%5B0%2C0%2C0%2C19%2C25%2C29%2C38%2C46%2C49%2C51%2C51%2C50%2C50%2C47%2C45%2C19%2C2%5D%7D%2C%7B%22Name%22%3A%22phys_car_micro%22%2C%22X%22%3A%5B14%2C57%2C65%2C69%2C80%2C98%2C103%2C109%2C112%2C112%2C106%2C41%2C17%2C11%2C7%2C4%2C1%2C0%2C3%2C9%5D%2C%22Y%22%3A%5B1%2C1%2C1%2C1%2C12%2C15%2C16%2C21%2C29%2C35%2C39%2C38%2C37%2C37%2C37%2C37%2C32%2C27%2C17%2C7%5D%7D%2C%7B%22Name%22%3A%22phys_car_minibus%22%2C%22X%22%3A%5B59%2C119%2C130%2C135%2C166%2C185%2C189%2C191%2C194%2C194%2C186%2C96%2C59%2C27%2C4%2C1%2C0%2C4%2C6%2C7%2C7%2C7%5D%2C%22Y%22%3A%5B1%2C1%2C1%2C1%2C30%2C41%2C43%2C45%2C60%2C62%2C66%2C69%2C69%2C67%2C63%2C59%2C55%2C25%2C13%2C8%2C5%2C3%5D%7D%2C%7B%22Name%22%3A%22phys_car_nano%22%2C%22X%22%3A%5B36%2C55%2C78%2C90%2C96%2C99%2C101%2C101%2C99%2C95%2C48%2C30%2C15%2C10%2C7%2C4%2C0%2C0%2C16%2C18%5D%2C%22Y%22%3A%5B0%2C0%2C12%2C15%2C18%2C21%2C30%2C35%2C38%2C40%2C40%2C40%2C39%2C39%2C39%2C39%2C32%2C24%2C3%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_regal%22%2C%22X%22%3A%5B69%2C86%2C106%2C115%2C135%2C146%2C149%2C152%2C156%2C155%2C151%2C35%2C16%2C9%2C3%2C0%2C1%2C2%2C3%2C16%2C23%2C33%2C43%5D%2C%22Y%22%3A%5B0%2C0%2C11%2C14%2C16%2C18%2C18%2C19%2C31%2C35%2C41%2C40%2C39%2C38%2C36%2C35%2C22%2C17%2C15%2C13%2C11%2C4%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_storm%22%2C%22X%22%3A%5B35%2C59%2C63%2C73%2C76%2C103%2C113%2C125%2C129%2C132%2C133%2C133%2C128%2C37%2C21%2C10%2C5%2C1%2C1%2C5%2C26%5D%2C%22Y%22%3A%5B0%2C0%2C0%2C7%2C9%2C11%2C12%2C15%2C16%2C17%2C25%2C30%2C35%2C35%2C35%2C34%2C32%2C29%2C18%2C11%2C3%5D%7D%2C%7B%22Name%22%3A%22phys_car_veteran%22%2C%22X%22%3A%5B43%2C66%2C70%2C85%2C116%2C135%2C142%2C143%2C143%2C133%2C27%2C16%2C11%2C8%2C3%2C1%2C1%2C1%2C38%5D%2C%22Y%22%3A%5B0%2C0%2C0%2C9%2C10%2C15%2C19%2C26%2C30%2C36%2C35%2C35%2C35%2C34%2C29%2C17%2C12%2C10%2C1%5D%7D%2C%7B%22Name%22%3A%22phys_car_lightning%22%2C%22X%22%3A%5B58%2C88%2C140%2C152%2C156%2C158%2C156%2C155%2C47%2C19%2C15%2C2%2C0%2C0%2C0%2C51%5D%2C%22Y%22%3A%5B0%2C0%2C13%2C19%2C22%2C23%2C32%2C35%2C35%2C35%2C35%2C28%2C16%2C12%2C10%2C1%5D%7D%5D";

            // The constant is percent-escaped text; unescaping gives the JSON that GetChassisVerts
            // parses.
            var s = Uri.UnescapeDataString(str);

            return s;
        }

        public static Vertices GetChassisVerts(int vehicleType)
        {
            string s = GetChassisDataString(vehicleType);
            // The whole list is parsed on every call, and the element at vehicleType is the
            // outline; an id outside the list throws from the indexer.
            var l = xJSON.Deserialize<List<xVertexData>>(s);

            var data = l[vehicleType];
            var v = new Vertices();

            // X and Y are parallel arrays of pixel coordinates paired by index, so they must have
            // the same length.
            for (int j = 0; j < data.X.Length; j++)
                v.Add(new Vector2(data.X[j], data.Y[j]));

            return v;
        }

        public static List<gxVehicleBaseSpecs> GetSpecsSortedByPrice()
        {
            var l = new List<gxVehicleBaseSpecs>();

            for (int i = 0; i < NumVehicleTypes; i++)
            {
                gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(i);
                // Stamping Type keeps each entry's vehicle id after sorting has changed its
                // position in the list.
                specs.Type = i;
                l.Add(specs);
            }

            // Uses the base-specs overload of CompareByPrice; List.Sort is not stable, so vehicles
            // with equal prices may come out in any order.
            l.Sort(CompareByPrice);

            return l;
        }
    }
}

/*
 * Drives a gxVehicle under computer control. Init builds the vehicle from the given type, marks it
 * AI-controlled and tints its chassis. It then adds a soft fixed-angle joint toward angle zero and
 * attaches a circular sensor body with a revolute joint, and the sensor's callbacks keep
 * _trackingBody pointing at an overlapping body ahead. Update ticks both one-second timers and
 * then the vehicle, while Draw and DrawBrokenParts pass straight through. Init has to run before
 * Update, Draw or Dispose, because _vehicle is null until then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Dragonfly;
using Dragonfly.Physics;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.DebugViews;
using Dragonfly.GamerServicesComponent;
using FarseerPhysics.Dynamics.Joints;
using RenviRen.Localization;

namespace RenviRen
{
    public class gxAiVehicle
    {
        private gxVehicle _vehicle;
        private World _world;
        private FixedAngleJoint _angleJoint;
        private RevoluteJoint _sensorJoint;
        private Body _sensorBody;
        private Body _trackingBody;

        private xTimer _nitroActionTimer;
        private xTimer _thrustActionTimer;

        /// <summary>
        /// Shared by every instance: Init gives the main body and the sensor the current value and
        /// then increments it, so the first AI vehicle gets group 0 and the second gets group 1.
        /// </summary>
        static private short _aiNumber = 0;

        float _followDistance = 4;
               
        public gxVehicle Vehicle
        {
            get { return _vehicle; }
        }

        public gxAiVehicle(World world)
        {
            _nitroActionTimer = new xTimer(1.0f);
            _nitroActionTimer.Completed += onNitroActionTimerCompleted;

            _thrustActionTimer = new xTimer(1.0f);
            _thrustActionTimer.Completed += onThrustActionTimerCompleted;
        
            _world = world;
        }
        
        public void Update()
        {
            _nitroActionTimer.Update();
            _thrustActionTimer.Update();

            _vehicle.Update();
        }

        public void Draw(SpriteBatch sb)
        {
            _vehicle.Draw(sb);
        }

        public void DrawBrokenParts()
        {
            if (_vehicle.IsBroken == true)
                _vehicle.DrawBrokenParts();
        }

        void onNitroActionTimerCompleted(object sender, EventArgs e)
        {
        }
    
        void onThrustActionTimerCompleted(object sender, EventArgs e)
        {
      
        }
      
        public void Init(Vector2 position, int vehicleType, Color color, xAssetManager assets)
        {

            _vehicle = gxVehicle.Create(_world, position, vehicleType, assets);
            _vehicle.IsAiControlled = true;

            _vehicle.MainBody.CollisionGroup = _aiNumber;


            // color
            _vehicle.ChassisSprite.Color = color;


            // angle joint
            _angleJoint = JointFactory.CreateFixedAngleJoint(_world, _vehicle.MainBody);
            // A target angle of 0, a MaxImpulse of 0.2 and a softness of 0.9999 make the joint
            // nudge the body toward level rather than lock it.
            _angleJoint.Enabled = true;
            _angleJoint.MaxImpulse = 0.2f;
            _angleJoint.TargetAngle = 0;
            _angleJoint.Softness = 0.9999f;


            // create sensor
            _sensorBody = BodyFactory.CreateCircle(_world, _followDistance, 0.01f);
            // Scaled down by 100, so a position of (500, 300) puts the sensor at (5, 3).
            _sensorBody.Position = position / 100;
            _sensorBody.CollisionGroup = _aiNumber;
            _sensorBody.IsSensor = true;
            _sensorBody.IsStatic = false;
            _sensorBody.OnCollision +=onSensorCollision;
            _sensorBody.OnSeparation +=onSensorSeparation;

            // Anchors the sensor to the main body so that it travels with the vehicle.
            _sensorJoint = JointFactory.CreateRevoluteJoint(_world, _vehicle.MainBody, _sensorBody, Vector2.Zero);
            _sensorJoint.Enabled = true;

            _aiNumber++;
        }


        public void Dispose()
        {
            _world.RemoveJoint(_sensorJoint);
            _world.RemoveJoint(_angleJoint);
            _sensorBody.Dispose();
            _vehicle.Dispose();
        }

     
        /// <summary>
        /// Acts only when both fixtures carry xMiscInt 1, and then tracks f2's body if its X is
        /// greater than f1's: with f1 at X 10, an f2 at 12 is tracked and one at 8 is not.
        /// Returning false makes Farseer disable the contact, so there is no physical response.
        /// </summary>
        bool onSensorCollision(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            if (f1.xMiscInt != 1 || f2.xMiscInt != 1)
                return false;

            Vector2 pos = f2.Body.Position;
            if (pos.X > f1.Body.Position.X)
                _trackingBody = f2.Body;
            
            return false;
        }

        /// <summary>
        /// Clears the target only when the separating fixtureB belongs to the tracked body; any
        /// other separation leaves it unchanged.
        /// </summary>
        void onSensorSeparation(Fixture fixtureA, Fixture fixtureB)
        {
            if (fixtureB.Body == _trackingBody)
                _trackingBody = null;

        }

            

    }
}

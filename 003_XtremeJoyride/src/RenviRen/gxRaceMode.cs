/*
 * Runs a race against four AI vehicles on flat terrain made of a lower and an upper track. Both
 * tracks are streamed through two-slot arrays: a continuation is added within 5000 units before
 * the end of segment 0, and the old pair is destroyed once the player is more than 5000 units past
 * it. The player's vehicle gets the base event handlers and a controller, and an AI car of random
 * type is deployed ahead of the player whenever the AI manager reports a vehicle disposed. Each
 * frame records the rearmost and foremost vehicle X, picks the active lower segment and terrain
 * index, and shows the distance. A pre-solve hook can disable terrain contacts for the player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

using Dragonfly;

namespace RenviRen
{
	public class gxRaceMode : gxGameMode
	{
		public int TerrIndex = 1;
		public int TerrainIntensity = -1;
		public int ActiveTerr;

		private gxFlatTerrainSegment[] _lowerTerrain = new gxFlatTerrainSegment[2];
		private gxFlatTerrainSegment[] _upperTerrain = new gxFlatTerrainSegment[2];

		private gxAiManager _aiManager;
		private float _backVehicleX;
		private float _frontVehicleX;

		const float _bufferDistance = 5000f;

		/// <summary>
		/// Shared by every instance; Next(9) picks vehicle types 0 to 8.
		/// </summary>
		private static Random _rand = new Random();

		private xAssetManager _assets;

		public gxRaceMode(xCamera2D camera, xAssetManager assets)
			: base(camera,assets)
		{
			_terrainTex = assets.GetTex("pavement");

			// --- setup game-mode terrain
			Vector2 groundStart = Vector2.Zero;
			// The upper track starts 1.7 terrain units toward negative Y from the lower one;
			// InitGraphics is called before the first Create.
			Vector2 groundEnd = new Vector2(0f, -1.7f);
			gxFlatTerrainSegment.InitGraphics(2);
			_lowerTerrain[0] = gxFlatTerrainSegment.Create(_world, groundStart, groundStart, true, 0);
			_upperTerrain[0] = gxFlatTerrainSegment.Create(_world, groundEnd, groundEnd, true, 1);

			Vector2 spawn = _lowerTerrain[0].LeadingEdge;
			// The player spawns 1200 units past the lower track's leading edge and 100 units
			// toward negative Y.
			spawn.X += 1200f;
			spawn.Y -= 100f;
			_vehicleStartPoint = spawn.X;

			// --- setup the game vehicle
			int vType = gxProfile.Instance.Data.ActiveVehicle;
			
			_vehicle = gxVehicle.Create(_world,spawn,vType,assets);
			_vehicle.Immobilized += new EventHandler(onVehicleImmobilized);
			_vehicle.JumpStarted += new EventHandler(onVehicleJumpStarted);
			_vehicle.JumpSuccess += new EventHandler(onVehicleJumpSuccess);
			_vehicle.JumpFail += new EventHandler(onVehicleJumpFailed);

			_controller = gxController.Create(_vehicle,xCore.Screens["game"]);

			// ---------- achievement graphics stuff
			float width = xCore.Settings.BackBufferWidth;

			for (int i = 0; i < _miscSprites.Count; i++)
			{
				_miscSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_miscSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_miscSprites[i].Layer = (i == 1) ? 0.75f : 0.5f;
				_miscSprites[i].Scale = 1.2f;
				_miscSprites[i].Color = (i == 2) ? Color.LawnGreen : Color.Yellow;
			}

			_miscSprites[1].Color = Color.OrangeRed;
			_miscSprites[3].Color = Color.OrangeRed;
			
			_miscSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
			_miscSprites[0].Position = xEntity.TransformForResolution(new Vector2(400,200));
			// Unlike the centred sprites, this one uses raw back-buffer pixels, 30 from the right
			// edge and 100 down.
			_miscSprites[1].Position = new Vector2(width - 30,100);
			_miscSprites[2].Position = xEntity.TransformForResolution(new Vector2(400,300));
			_miscSprites[4].Position = xEntity.TransformForResolution(new Vector2(400,250));
			_miscSprites[5].Position = xEntity.TransformForResolution(new Vector2(400,350));
			_miscSprites[3].Position = xEntity.TransformForResolution(new Vector2(400,440));


			// --- setup AI vehicles
			int aiCars = 4;
			_aiManager = new gxAiManager(aiCars, _world);
			_aiManager.VehicleDisposed += new EventHandler(onAiVehicleDisposed);

			for (int i = 0; i < aiCars; i++)
			{
				// AI car i spawns 200 + 200i units ahead of the player's spawn, which gives 200,
				// 400, 600 and 800.
				_aiManager.Deploy(spawn + new Vector2((200 + i*200), 0f), _rand.Next(9), assets);
			}

			_assets = assets;
		}

		public override void Update()
		{
			base.Update();
			_aiManager.Update();

			// Both bounds start at the player's X, so with no AI cars they equal it. The else-if
			// is enough, because a car behind the rear bound cannot also be ahead of the front
			// bound.
			_backVehicleX = _vehicle.Position.X;
			_frontVehicleX = _vehicle.Position.X;

			int num = _aiManager.ActiveVehicles.Count;
			gxVehicle v = null;

			for (int i = 0; i < num; i ++)
			{
				v = _aiManager.ActiveVehicles[i].Vehicle;
				if (v.Position.X < _backVehicleX)
				{
					_backVehicleX = v.Position.X;
				}
				else if(v.Position.X > _frontVehicleX)
				{
					_frontVehicleX = v.Position.X;
				}
			}

			Vector2 lowerStart, upperStart, lowerEnd, upperEnd;

			if (_vehicle.Position.X < _lowerTerrain[0].TrailingEdge.X)
			{
				if (Math.Abs(_vehicle.Position.X - _lowerTerrain[0].TrailingEdge.X) < _bufferDistance &&
					_lowerTerrain[1] == null)
				{
					// Both tracks are extended together, keyed on the lower track's edge, so the
					// two slot arrays stay in step.
					lowerStart = _lowerTerrain[0].TrailingEdge / 100f;
					upperStart = _upperTerrain[0].TrailingEdge / 100f;
					lowerEnd = _lowerTerrain[0].SeamlessEdge;
					upperEnd = _upperTerrain[0].SeamlessEdge;

					_lowerTerrain[1] = gxFlatTerrainSegment.Create(_world, lowerStart, lowerEnd, false, 0);
					_upperTerrain[1] = gxFlatTerrainSegment.Create(_world, upperStart, upperEnd, false, 1);
				}
			}
			else
			{
				if (_lowerTerrain[1] != null &&
					Math.Abs(_vehicle.Position.X - _lowerTerrain[0].TrailingEdge.X) > _bufferDistance)
				{
					_lowerTerrain[0].Destroy();
					_lowerTerrain[0] = _lowerTerrain[1];
					_lowerTerrain[1] = null;

					_upperTerrain[0].Destroy();
					_upperTerrain[0] = _upperTerrain[1];
					_upperTerrain[1] = null;

					TerrIndex = 0;
				}
			}

			// Compares world X directly with the next segment's leading edge; slot 1 becomes
			// active once the player reaches that edge.
			if (_lowerTerrain[1] != null)
				ActiveTerr = (_vehicle.Position.X < _lowerTerrain[1].LeadingEdge.X) ? 0 : 1;
			else
				ActiveTerr = 0;

			// Reset every frame so the search covers the whole active segment; if no point lies
			// ahead, TerrIndex stays 1, which also replaces the 0 set on a swap.
			TerrIndex = 1;
			for (int i = TerrIndex; i < _lowerTerrain[ActiveTerr].Pts.Length; i++)
			{
				if (_lowerTerrain[ActiveTerr].Pts[i].X > _vehicle.Position.X / 100f)
				{
					TerrIndex = i;
					break;
				}
			}

			float dist = (_vehicle.Position.X - _vehicleStartPoint)/10f;
			_distSprite.Text = dist.ToString("#,###m",xCore.Culture);
		}

		public override void DrawVehicle(SpriteBatch sb)
		{
			base.DrawVehicle(sb);
			_aiManager.Draw(sb);
		}

		public override void DrawBroken()
		{
			base.DrawBroken();
			_aiManager.DrawBrokenParts();
		}

		void onAiVehicleDisposed(object sender, EventArgs e)
		{
			// The new car is placed 2000 units ahead of the player's current X, at Y -300.
			_aiManager.Deploy(new Vector2(_vehicle.Position.X + 2000f, -300f), _rand.Next(9), _assets);
		}

		protected override void onVehicleImmobilized(object sender, EventArgs e)
    {
			base.onVehicleImmobilized(sender, e);
    }

		public void SendScore()
		{
			// Uses the same distance as the HUD, truncated toward zero, so 1234.9 becomes 1234.
			int score = (int)((_vehicle.Position.X - _vehicleStartPoint) / 10f);
    }

		/// <summary>
		/// Runs before a contact is solved. It returns early unless one body has TERRAIN_MAIN with
		/// an xMiscFloat of at least 1, and one body has an xMiscInt of 1 or 2.
		/// </summary>
		protected override void physicsPreSolve(Contact contact, ref Manifold oldManifold)
		{
			Body a = contact.FixtureA.Body;
			Body b = contact.FixtureB.Body;

			// only care about boost pad contacts
			if (a.xMiscInt != (int)gxCollisionType.TERRAIN_MAIN && b.xMiscInt != (int)gxCollisionType.TERRAIN_MAIN) return;

			// if that boost is inactive, get out
			if ((a.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN && a.xMiscFloat < 1f) ||
				(b.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN && b.xMiscFloat < 1f))
			{
				return;
			}

			// no one should ever hit a boost without it causing trouble
			if (a.xMiscInt != 1 && b.xMiscInt != 1 && a.xMiscInt != 2 && b.xMiscInt != 2) return;

			// only the big boost boon works across levels
			int vLevel = (int)_vehicle.MainBody.xMiscFloat;
			// Both levels are truncated to ints, so a vehicle float of 1.9 against a terrain float
			// of 2.0 gives 1 < 2 and disables the contact. When both bodies carry TERRAIN_MAIN,
			// a's value is used.
			int bLevel = (int)((a.xMiscInt == (int)gxCollisionType.TERRAIN_MAIN) ? a.xMiscFloat : b.xMiscFloat);

			if (vLevel < bLevel) contact.Enabled = false;

			// make sure big boost only works when car is on the ground
			const float yTOL = 0.3f;
			// Checks the player's first two wheel positions whichever bodies are touching; if
			// either is above 0.3 in Y, the contact is disabled.
			if(_vehicle.WheelPositions[0].Y > yTOL || _vehicle.WheelPositions[1].Y > yTOL) contact.Enabled = false;
		}
	}
}

/*
 * Current per-vehicle save record holding unlock and purchase state, chassis, wheel and rim
 * choices, colors, upgrade levels and decal state. DecalColor is the serialized decal color and
 * rejects Transparent, while RealDecalColor reads the same backing field with no setter.
 * CopyFromLegacy maps an older record, and IsUpgradePurchased reports upgrade ownership by a
 * numeric type.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using System;
using System.Runtime.Serialization;

namespace RenviRen
{
    [DataContract]
	public class gxVehicleData
	{
		#region Fields

		[DataMember]
		public bool IsUnlocked;

		[DataMember]
		public bool IsPurchased;

		[DataMember]
		public int ChassisType;

		[DataMember]
		public int WheelBaseType;

		[DataMember]
		public gxWheelRimData WheelRimData;

		[DataMember]
		public Color ChassisColor;

		[DataMember]
		public Color WheelBaseColor;

		[DataMember]
		public Color WheelRimColor;

		[DataMember]
		public int SpeedUpgrade;

		[DataMember]
		public int GravityUpgrade;

		[DataMember]
		public int ControlUpgrade;

		[DataMember]
		public int NitroUpgrade;

		[DataMember]
		public int FuelUpgrade;

		[DataMember]
		public int StrengthUpgrade;

        [DataMember]
		public Color DecalColor
		{
			get
			{
				return _decalColor;
			}

			set
			{
				// Any attempt to set Transparent throws a plain Exception, including one made
				// while deserializing.
				if (value == Color.Transparent)
				{
					throw new System.Exception();
				}

				_decalColor = value;
			}
		}

		public Color RealDecalColor
		{
			get
			{
				return _decalColor;
			}
		}

		[DataMember]
		public bool[] IsDecalUnlocked = new bool[4];

		[DataMember]
		public int DecalType = -1;

		private Color _decalColor = Color.White;

		#endregion

		#region Methods

        public gxVehicleData()
        {
        }

		/// <summary>
		/// Only types 0, 1 and 2 map to speed, nitro and strength; any other type, such as 3,
		/// returns false.
		/// </summary>
		public bool IsUpgradePurchased(int type)
		{
            switch (type)
            {
                case 0: return SpeedUpgrade > 0;
                case 1: return NitroUpgrade > 0;
                case 2: return StrengthUpgrade > 0;
            }

            return false;
		}

        /// <summary>
        /// Chassis and unlock state carry over, the chassis color resets to red, and a legacy
        /// unlock also marks the vehicle purchased. The legacy wheel and color types are not
        /// copied.
        /// </summary>
        public void CopyFromLegacy(gxLegacyVehicleData data)
        {
            ChassisType = data.ChassisType;
            ChassisColor = Color.Red;

            IsUnlocked = data.IsUnlocked;
            IsPurchased = data.IsUnlocked;
        }

		#endregion
    }
}

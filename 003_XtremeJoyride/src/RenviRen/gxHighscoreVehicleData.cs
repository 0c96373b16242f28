/*
 * Holds a vehicle's chassis, wheel base, rim and decal choices and their colors as a data
 * contract. GetData turns the whole object into a string through xJSON.Serialize. Unless set, the
 * colors start as red, white, gray and white, and DecalType starts at -1.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract]
	public class gxHighscoreVehicleData
	{
		#region Fields

		[DataMember]
		public int ChassisType;

        [DataMember]
		public int WheelBaseType;

        [DataMember]
		public gxWheelRimData WheelRimData;

        [DataMember]
        public int DecalType = -1;

		[DataMember]
		public Color ChassisColor = Color.Red;

        [DataMember]
        public Color DecalColor = Color.White;

		[DataMember]
		public Color WheelBaseColor = Color.Gray;

		[DataMember]
		public Color WheelRimColor = Color.White;

		#endregion

		#region Methods

        public gxHighscoreVehicleData()
        {
        }

		public string GetData()
		{
			return xJSON.Serialize(this);
		}

		#endregion
	}
}

/*
 * Legacy inventory, serialized under the contract name gxInventoryData, that holds legacy vehicles
 * plus wheel and color unlock flags. The constructor fills the vehicle array with 19 default
 * entries.
 */
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract(Name="gxInventoryData")]
	public class gxLegacyInventoryData
	{
		#region Fields

		[DataMember]
		public gxLegacyVehicleData[] Vehicles;

		[DataMember]
		public bool[] IsWheelUnlocked;

		[DataMember]
		public bool[] IsColorUnlocked;

		#endregion

		#region Methods

		public gxLegacyInventoryData()
		{
			Vehicles = new gxLegacyVehicleData[19];
			for (int i = 0; i < 19; i++)
			{
				Vehicles[i] = new gxLegacyVehicleData();
				Vehicles[i].ChassisType = i;
				Vehicles[i].ColorType = i;
				Vehicles[i].WheelType = i;
				// Only vehicle 0 starts unlocked. For example, index 3 gets chassis, color and
				// wheel type 3 and stays locked.
				Vehicles[i].IsUnlocked = i == 0;
			}
		}

		#endregion
	}
}

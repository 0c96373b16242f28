/*
 * Legacy per-vehicle record, serialized under the contract name gxVehicleData, that holds an
 * unlock flag and integer chassis, wheel and color types.
 */
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract(Name="gxVehicleData")]
	public class gxLegacyVehicleData
	{
		#region Fields

		[DataMember]
		public bool IsUnlocked;

		[DataMember]
		public int ChassisType;

		[DataMember]
		public int WheelType;

		[DataMember]
		public int ColorType;

		#endregion

		#region Methods

		public gxLegacyVehicleData()
		{
		}

		#endregion
	}
}

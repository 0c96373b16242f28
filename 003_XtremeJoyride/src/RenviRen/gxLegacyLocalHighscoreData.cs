/*
 * One run's distance, cash and time, serialized under the contract name gxLocalHighscoreData, not
 * the struct's name.
 */
using System;
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract(Name="gxLocalHighscoreData")]
	public struct gxLegacyLocalHighscoreData
	{
		#region Fields

		[DataMember]
		public int Distance;

		[DataMember]
		public int CashEarned;

		[DataMember]
		public DateTime Timestamp;

		#endregion
	}
}

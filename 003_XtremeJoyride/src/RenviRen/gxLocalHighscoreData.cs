/*
 * Serializable record of one run's distance, jumps, flips, cash, vehicle and time. CopyFromLegacy
 * carries over only distance, cash earned and timestamp from a legacy record, and leaves the jump,
 * flip and vehicle fields as they were.
 */
using System;
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract]
	public struct gxLocalHighscoreData
	{
		#region Fields

		[DataMember]
		public int Distance;

		[DataMember]
		public int JumpDistance;

		[DataMember]
		public int NumJumps;

		[DataMember]
		public int NumFlips;

		[DataMember]
		public int CashEarned;

		[DataMember]
		public int VehicleType;

		[DataMember]
		public DateTime Timestamp;
        #endregion

		/// <summary>
		/// Because this is a struct, the copied values land only in the variable the method is
		/// called on.
		/// </summary>
		public void CopyFromLegacy(gxLegacyLocalHighscoreData data)
		{
            Distance = data.Distance;
            CashEarned = data.CashEarned;
            Timestamp = data.Timestamp;
		}
	}
}

/*
 * A serializable pair of numbers: a rim pack and a rim type.
 */
using System.Runtime.Serialization;

namespace RenviRen
{
	[DataContract]
	public struct gxWheelRimData
	{
		#region Fields

		[DataMember]
		public int PackType;

		[DataMember]
		public int RimType;

		#endregion
	}
}

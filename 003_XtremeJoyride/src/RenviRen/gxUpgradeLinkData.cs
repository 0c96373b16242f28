/*
 * Data contract with one serialized AppID string, initialized empty.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace RenviRen
{
	[DataContract]
	public class gxUpgradeLinkData
	{
		[DataMember]
		public string AppID = string.Empty;
	}
}

/*
 * Builds the default vehicle inventory for a new profile: 19 vehicles whose chassis type equals
 * their index, in red, white and gray, and six rim-pack flags that start locked.
 */
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace RenviRen
{
  [DataContract]
  public class gxInventoryData
  {
    [DataMember] public gxVehicleData[] Vehicles;
    [DataMember] public bool[] IsRimPackUnlocked;

    public gxInventoryData()
    {
      this.Vehicles = new gxVehicleData[19];
      this.IsRimPackUnlocked = new bool[6];
      for (int index = 0; index < 19; ++index)
      {
        this.Vehicles[index] = new gxVehicleData();
        this.Vehicles[index].ChassisType = index;
        this.Vehicles[index].ChassisColor = Color.Red;
        this.Vehicles[index].DecalColor = Color.White;
        this.Vehicles[index].WheelBaseColor = Color.Gray;
        this.Vehicles[index].WheelRimColor = Color.Gray;
        // Only vehicle 0 starts unlocked, so a fresh profile owns exactly one car.
        this.Vehicles[index].IsUnlocked = index == 0;
      }
    }
  }
}

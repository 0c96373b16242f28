/*
 * Accumulates statistics for one run: counts of jumps, fails and flips, total jump distance, cash
 * totals, the best single jump and flip, and a snapshot of the active vehicle's appearance taken
 * at construction. Callers feed events through the Log methods or overwrite the cash figures with
 * SetCash. GetData wraps the object in gxTotalMetrics and serializes it to JSON.
 */
using System;
using Dragonfly;

namespace RenviRen
{
    public class gxGameMetrics
    {
        /// <summary>
        /// Distance, LongestJump and MostFlips have public setters, so callers may overwrite them
        /// directly; the other counters change only through the methods below.
        /// </summary>
        public Int32 Distance { get; set; }
        public Int32 JumpDistance { get; private set; }
        public Int32 Jumps { get; private set; }
        public Int32 Fails { get; private set; }
        public Int32 Flips { get; private set; }
        public Int32 TotalCash { get; private set; }
        public Int32 BonusCash { get; private set; }
        public Int32 LongestJump { get; set; }
        public Int32 MostFlips { get; set; }

        /// <summary>
        /// Filled once in the constructor; nothing in this class updates it afterwards.
        /// </summary>
        public gxHighscoreVehicleData VehicleData { get; private set; }
        //---------------------------------------------------
        //
        // gxGameMetrics
        //
        // Captures the vehicle data from the profile for computing score.
        //
        //---------------------------------------------------
        public gxGameMetrics()
        {
            // Reads the profile's active vehicle; if that is null, the first field copy below
            // throws.
            gxVehicleData vehicleData = gxProfile.Instance.ActiveVehicle;

            VehicleData = new gxHighscoreVehicleData();
            VehicleData.ChassisType = vehicleData.ChassisType;
            VehicleData.ChassisColor = vehicleData.ChassisColor;
            VehicleData.DecalType = vehicleData.DecalType;
            VehicleData.DecalColor = vehicleData.DecalColor;
            VehicleData.WheelBaseType = vehicleData.WheelBaseType;
            VehicleData.WheelBaseColor = vehicleData.WheelBaseColor;
            VehicleData.WheelRimColor = vehicleData.WheelRimColor;
            VehicleData.WheelRimData = vehicleData.WheelRimData;
        }
        //---------------------------------------------------
        //
        // LogJump
        //
        // Writes info about a jump.
        //
        //---------------------------------------------------
        public void LogJump(Int32 distance)
        {
            // A distance of 0 still counts as a jump, and LongestJump changes only when a strictly
            // larger distance arrives, so a tie keeps the earlier value.
            Jumps++;
            JumpDistance += distance;
            if(distance > LongestJump)
            {
                LongestJump = distance;
            }
        }
        //---------------------------------------------------
        //
        // LogFail
        //
        // Writes info about the player failing to make a jump.
        //
        //---------------------------------------------------
        public void LogFail()
        {
            Fails++;
        }
        //---------------------------------------------------
        //
        // LogFlip
        //
        // Writes info about the player's flips.
        //
        //---------------------------------------------------
        public void LogFlip(Int32 numFlips)
        {
            // MostFlips holds the largest count from a single call, not the running total:
            // LogFlip(2) then LogFlip(3) gives Flips 5 and MostFlips 3.
            Flips += numFlips;
            if(numFlips > MostFlips)
            {
                MostFlips = numFlips;
            }
        }
        //---------------------------------------------------
        //
        // LogCash
        //
        // Writes info about how much cash the player made.
        //
        //---------------------------------------------------
        public void LogCash(Int32 regular, Int32 bonus)
        {
            // TotalCash includes the bonus, while BonusCash tracks that share alone: LogCash(100,
            // 20) twice gives TotalCash 240 and BonusCash 40.
            TotalCash += regular + bonus;
            BonusCash += bonus;
        }
        //---------------------------------------------------
        //
        // SetCash
        //
        // Sets the total cash to be equal to the passed in parameters.
        //
        //---------------------------------------------------
        public void SetCash(Int32 regular, Int32 bonus)
        {
            // Replaces the totals rather than adding to them, discarding any cash logged before.
            TotalCash = regular + bonus;
            BonusCash = bonus;
        }
        //---------------------------------------------------
        //
        // GetData
        //
        // Serializes the data as JSON
        //
        //---------------------------------------------------
        public string GetData()
        {
            // A new gxTotalMetrics is built from this object on every call.
            return xJSON.Serialize(new gxTotalMetrics(this));
        }
    }
}

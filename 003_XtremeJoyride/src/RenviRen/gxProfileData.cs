/*
 * Declares the data contracts that the profile serializes to JSON. They cover the saved profile
 * with its cash, inventory, highscores and metrics, the settings, the stored and received
 * messages, and the cloud-save wrapper and server responses. The types are plain containers that
 * gxProfile fills, reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace RenviRen
{
  [DataContract]
  public class gxRecordData
  {
    [DataMember] public int RecordID;
  }

  [DataContract]
  public class gxCloudSaveResponseData
  {
    /// <summary>
    /// Carries the same RecordID as gxRecordData, which is the type the cloud-save callback reads.
    /// </summary>
    [DataMember] public int RecordID;
    [DataMember] public string SaveData;
  }

  [DataContract]
  public class gxCloudSaveData
  {
    [DataMember] public gxProfileData Profile;
    [DataMember] public gxSettingsData Settings;
    [DataMember] public string DataVersion;
    [DataMember] public string AppVersion;
  }

  [DataContract]
  public class gxProfileData
  {
    [DataMember] public int Cash;
    [DataMember] public int ActiveVehicle;
    /// <summary>
    /// Both start at -1 and are replaced by server values: CloudSaveID from a cloud-save response,
    /// and AdUnit from check-in data.
    /// </summary>
    [DataMember] public int CloudSaveID = -1;
    [DataMember] public int AdUnit = -1;
    [DataMember] public string Nickname;
    [DataMember] public gxInventoryData Inventory;
    [DataMember] public gxLocalHighscoreData[] Highscores;
    [DataMember] public gxTotalMetrics OverallMetrics;
    [DataMember] public gxTotalMetrics[] VehicleMetrics;
  }

  [DataContract]
  public class gxTotalMetrics
  {
    [DataMember] public int TotalDistance;
    [DataMember] public int TotalCashEarned;
    [DataMember] public int TotalFlips;
    [DataMember] public int TotalJumpDistance;
    [DataMember] public int TotalJumps;
    [DataMember] public int TotalFails;
    [DataMember] public int LongestJump;
    [DataMember] public int MostFlips;

    public gxTotalMetrics()
    {
    }

    /// <summary>
    /// Seeds totals from a single run. LongestJump and MostFlips start at that run's values, and
    /// RecordMetrics later keeps them as maxima.
    /// </summary>
    public gxTotalMetrics(gxGameMetrics metrics)
    {
      this.TotalDistance = metrics.Distance;
      this.TotalCashEarned = metrics.TotalCash;
      this.TotalFlips = metrics.Flips;
      this.TotalJumpDistance = metrics.JumpDistance;
      this.TotalJumps = metrics.Jumps;
      this.TotalFails = metrics.Fails;
      this.LongestJump = metrics.LongestJump;
      this.MostFlips = metrics.MostFlips;
    }
  }

  [DataContract]
  public class gxSettingsData
  {
    /// <summary>
    /// Serialized through this property. The enum is stored in an int backing field that defaults
    /// to Tilt.
    /// </summary>
    [DataMember]
    public gxControlType ControlType
    {
      get
      {
        return (gxControlType) this._controlType;
      }
      set
      {
        this._controlType = (int) value;
      }
    }
    [DataMember] public bool IsMusicEnabled = true;
    [DataMember] public bool IsSoundFxEnabled = true;
    private int _controlType = (int) gxControlType.Tilt;
  }

  [DataContract]
  public class gxProfileMessagesData
  {
    /// <summary>
    /// Starts as an empty list so that a new or default message store can be appended to by
    /// UpdateMessages.
    /// </summary>
    [DataMember] public List<gxSingleMessageData> Messages = new List<gxSingleMessageData>();
  }

  [DataContract]
  public class gxWebMessagesData
  {
    /// <summary>
    /// A received batch arrives as an array, and UpdateMessages copies only new IDs into the stored
    /// list.
    /// </summary>
    [DataMember] public gxSingleMessageData[] Messages;
  }

  [DataContract]
  public class gxSingleMessageData
  {
    [DataMember] public int MessageID = -1;
    /// <summary>
    /// Once this reaches 5, IsMessageAvailable marks the message as shown.
    /// </summary>
    [DataMember] public int ShowAttempts = 0;
    [DataMember] public int Type = -1;
    [DataMember] public bool HasBeenShown = false;
    [DataMember] public string UriAddress = null;
    [DataMember] public string ClickAddress = null;
    [DataMember] public System.DateTime TimeCreated;
    [DataMember] public System.DateTime TimeReceived;
    [DataMember] public System.DateTime TimeLastShown;
  }
}

/*
 * Data contracts for the game's web data. gxSendUserData carries an ad unit and a nation. Each
 * leaderboard reply is a field name plus an array of entries: single-run entries hold one run's
 * stats and its vehicle data as text, and overall entries hold a player's totals and number of
 * cars.
 */
using System.Runtime.Serialization;

namespace RenviRen
{
  [DataContract]
  public class gxSendUserData
  {
    [DataMember] public int AdUnit;
    [DataMember] public string Nation;
  }

  [DataContract]
  public class gxSingleRunHighscoreData
  {
    [DataMember] public string Field;
    [DataMember] public gxSingleRunHighscoreEntry[] Highscores;
  }

  [DataContract]
  public class gxSingleRunHighscoreEntry
  {
    [DataMember] public string Nickname;
    [DataMember] public string NationCode;
    [DataMember] public string VehicleData;
    [DataMember] public int Distance;
    [DataMember] public int CashEarned;
    [DataMember] public int MostFlips;
    [DataMember] public int LongestJump;
  }

  [DataContract]
  public class gxOverallHighscoreData
  {
    [DataMember] public string Field;
    [DataMember] public gxOverallHighscoreEntry[] Highscores;
  }

  [DataContract]
  public class gxOverallHighscoreEntry
  {
    [DataMember] public string Nickname;
    [DataMember] public string NationCode;
    [DataMember] public int TotalDistance;
    [DataMember] public int TotalCashEarned;
    [DataMember] public int NumCars;
  }
}

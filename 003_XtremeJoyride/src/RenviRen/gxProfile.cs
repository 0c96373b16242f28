/*
 * Holds the single player profile in memory and keeps it in step with three JSON files in the
 * user's documents folder: profile, settings and messages. Initialize builds the singleton with
 * default data, then Load replaces that data from the files, so Instance is null until Initialize
 * runs. Game screens change cash, inventory, highscores and metrics through the purchase and
 * record methods, and most of these write the profile straight back. The profile and settings can
 * also be packed into a URI-escaped JSON string for the web service and restored from one.
 * Received messages are merged by ID, picked in list order and retired once shown or after five
 * show attempts.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;

using Dragonfly;

namespace RenviRen
{
  public class gxProfile
  {
    private System.Collections.Generic.Dictionary<string, bool> _isWaitingToSave = new System.Collections.Generic.Dictionary<string, bool>();
    private static gxProfile _singleton;
    private const string _legacyProfileKey = "profile_data";
    private const string _settingsKey = "profile_settings";
    private const string _messagesKey = "profile_messages";
    private const string _profileFilename = "profile_data.txt";
    private const string _settingsFilename = "profile_settings.txt";
    private const string _messagesFilename = "profile_messages.txt";
    /// <summary>
    /// Multiplier state lives only in these fields. Neither field is part of gxProfileData, so it
    /// is not written to any save file.
    /// </summary>
    private float _multiplier = 1f;
    private bool[] _isMultiplierPurchased = new bool[2];

    /// <summary>
    /// Length of the highscore table for a fresh profile. A loaded file brings its own array, and
    /// the loops below use Highscores.Length rather than this constant.
    /// </summary>
    public const int NumScoresToKeep = 10;
    private gxProfileData _profileData = new gxProfileData();
    private gxSettingsData _settingsData = new gxSettingsData();
    private gxProfileMessagesData _messageData = new gxProfileMessagesData();

    /// <summary>
    /// Set only by Initialize, so it is null before that call.
    /// </summary>
    public static gxProfile Instance
    {
      get
      {
        return gxProfile._singleton;
      }
    }

    public gxSendUserData CheckInData { get; private set; }

    public float Multiplier { get { return this._multiplier; } }

    public bool[] IsMultiplierPurchased { get { return this._isMultiplierPurchased; } }

    public int Cash
    {
      get
      {
        return this._profileData.Cash;
      }
      set
      {
        this._profileData.Cash = value;
      }
    }

    public int NumCars
    {
      get
      {
        // Counts vehicles that are either unlocked or purchased. A fresh inventory unlocks only
        // vehicle 0, which gives 1. The loop reads 19 entries, so the inventory must hold at least
        // that many.
        int num1 = 0;
        for (int index = 0; index < 19; ++index)
        {
          if (this._profileData.Inventory.Vehicles[index].IsUnlocked || this._profileData.Inventory.Vehicles[index].IsPurchased)
            ++num1;
        }
        return num1;
      }
    }

    public string Nickname
    {
      get
      {
        return this._profileData.Nickname;
      }
      set
      {
        this._profileData.Nickname = value;
      }
    }

    public int Highscore
    {
      get
      {
        // Slot 0 holds the best distance because SaveScore keeps the table sorted from longest to
        // shortest.
        return this._profileData.Highscores[0].Distance;
      }
    }

    public gxProfileData Data
    {
      get
      {
        return this._profileData;
      }
    }

    public gxSettingsData Settings
    {
      get
      {
        return this._settingsData;
      }
    }

    public gxProfileMessagesData Messages
    {
      get
      {
        return this._messageData;
      }
    }

    public gxVehicleData ActiveVehicle
    {
      get
      {
        // The stored ActiveVehicle is an index into Vehicles. A value outside the array throws
        // IndexOutOfRangeException.
        return this._profileData.Inventory.Vehicles[this._profileData.ActiveVehicle];
      }
    }

    public bool IsLoaded { get; private set; }

    /// <summary>
    /// Both gates compare lifetime distance, which only RecordMetrics increases. Messages may show
    /// above 10000, and the upsell above 20000.
    /// </summary>
    public bool IsReadyForUpsell
    {
      get
      {
        return this._profileData.OverallMetrics.TotalDistance > 20000;
      }
    }

    public bool IsReadyForMessages
    {
      get
      {
        return this._profileData.OverallMetrics.TotalDistance > 10000;
      }
    }

    /// <summary>
    /// Reading this property has side effects. Messages with five or more show attempts are marked
    /// shown, and the messages file is saved if any were marked. The scan stops at the first
    /// message still unshown, so only messages before it get the attempt check. Example: attempts
    /// [5, 2] marks the first message shown, saves, and returns true for the second.
    /// </summary>
    public bool IsMessageAvailable
    {
      get
      {
        bool hasChanges = false;
        foreach (gxSingleMessageData singleMessageData in this._messageData.Messages)
        {
          if (singleMessageData.ShowAttempts >= 5)
          {
            singleMessageData.HasBeenShown = true;
            hasChanges = true;
          }
          if (!singleMessageData.HasBeenShown)
          {
            if (hasChanges)
              this.SaveMessages();
            return true;
          }
        }
        if (hasChanges)
          this.SaveMessages();
        return false;
      }
    }

    /// <summary>
    /// Returns the first unshown message in list order, or null when all are shown. Calling
    /// IsMessageAvailable first retires messages with five attempts before this one picks.
    /// </summary>
    public gxSingleMessageData NextMessage
    {
      get
      {
        foreach (gxSingleMessageData singleMessageData in this._messageData.Messages)
        {
          if (!singleMessageData.HasBeenShown)
            return singleMessageData;
        }
        return null;
      }
    }

    /// <summary>
    /// Loaded fires after Load or a cloud restore. DataChanged fires after a nickname change.
    /// SavedToCloud fires once a cloud save ID has been stored.
    /// </summary>
    public event EventHandler Loaded;

    public event EventHandler Saved;

    public event EventHandler SavedToCloud;

    public event EventHandler DataChanged;

    /// <summary>
    /// Defaults are built here so that a missing or empty file still leaves usable data after Load.
    /// </summary>
    private gxProfile()
    {
      this.createDefaultProfileData();
    }

    /// <summary>
    /// Replaces any existing singleton. Nothing can subscribe to the new instance before Load runs,
    /// so Loaded has no handlers on this first load; a later Load or RestoreFromCloudSave raises it
    /// for subscribers.
    /// </summary>
    public static void Initialize()
    {
      gxProfile._singleton = new gxProfile();
      gxProfile._singleton.Load();
    }

    /// <summary>
    /// Asks for confirmation through the Guide, and the answer arrives in
    /// freeGiftMessageBoxCallback. Returns without doing anything while a Guide dialog is already
    /// visible.
    /// </summary>
    public void IssueFreeGift()
    {
      if (Guide.IsVisible)
        return;
      Guide.BeginShowMessageBox("Are you sure?", "This will overwrite all your existing data", (IEnumerable<string>) new string[2]
      {
        "yes",
        "no"
      }, 0, MessageBoxIcon.Alert, new AsyncCallback(this.freeGiftMessageBoxCallback), (object) null);
    }

    /// <summary>
    /// Inserts the run at the first slot it strictly beats by distance, shifting lower entries down
    /// one and dropping the last. Returns false if it beats none. Example with 10 slots and a run
    /// beating slot 2: slots 9..3 take the entries from 8..2, then slot 2 gets the new values. The
    /// profile is saved before the scan and again after an insert.
    /// </summary>
    public bool SaveScore(gxGameMetrics metrics)
    {
      this.SaveProfile();
      for (int index = 0; index < this._profileData.Highscores.Length; ++index)
      {
        if (metrics.Distance > this._profileData.Highscores[index].Distance)
        {
          // Walks from the bottom up so that each entry is copied before it is overwritten.
          for (int slot = this._profileData.Highscores.Length - 1; slot > index; --slot)
            this._profileData.Highscores[slot] = this._profileData.Highscores[slot - 1];
          this._profileData.Highscores[index].Distance = metrics.Distance;
          this._profileData.Highscores[index].CashEarned = metrics.TotalCash;
          this._profileData.Highscores[index].JumpDistance = metrics.JumpDistance;
          this._profileData.Highscores[index].NumJumps = metrics.Jumps;
          this._profileData.Highscores[index].NumFlips = metrics.Flips;
          this._profileData.Highscores[index].VehicleType = this._profileData.ActiveVehicle;
          this._profileData.Highscores[index].Timestamp = DateTime.Now;
          this.SaveProfile();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Writes the profile file, then the settings file. Settings are written as they stand in
    /// memory, without pulling live sound or control values as SaveSettings does.
    /// </summary>
    public void SaveProfile()
    {
      this.saveProfileToFile();
      this.saveSettingsToFile();
    }

    public void SaveSettings()
    {
      // Refreshes settings from live state before writing. Control type comes from gxLevelManager
      // and sound flags from the sound manager; both flags fall back to enabled when no sound
      // manager exists yet.
      this._settingsData.ControlType = gxLevelManager.Control;
      if (gxSoundManager.Instance != null)
      {
        this._settingsData.IsMusicEnabled = gxSoundManager.Instance.IsMusicEnabled;
        this._settingsData.IsSoundFxEnabled = gxSoundManager.Instance.IsSoundFxEnabled;
      }
      else
      {
        this._settingsData.IsMusicEnabled = true;
        this._settingsData.IsSoundFxEnabled = true;
      }
      this.saveSettingsToFile();
    }

    public void Load()
    {
      // Profile is loaded before settings. Each step keeps the in-memory defaults when its file is
      // empty or unreadable, and writes them out when the file is missing. Messages are loaded
      // separately through LoadMessages.
      this.loadProfileFromFile();
      this.loadSettingsFromFile();
      this.IsLoaded = true;
      if (this.Loaded == null)
        return;
      this.Loaded(this, null);
    }

    public void LoadMessages()
    {
      this.loadMessagesFromFile();
    }

    public void SaveMessages()
    {
      this.saveMessagesToFile();
    }

    /// <summary>
    /// Sets both flags, since NumCars counts either flag but IsVehicleOwned checks only IsUnlocked.
    /// The purchase methods only set flags and save; PurchaseBet is the only one that changes Cash.
    /// The sound here is played without checking xCore.Settings.IsMuted, and
    /// gxSoundManager.Instance must exist.
    /// </summary>
    public void PurchaseVehicle(int type)
    {
      this._profileData.Inventory.Vehicles[type].IsUnlocked = true;
      this._profileData.Inventory.Vehicles[type].IsPurchased = true;
      gxSoundManager.Instance.PlayPurchaseSfx();
      this.SaveProfile();
    }

    public void PurchaseDecal(int vehicleType, int decalType)
    {
      this._profileData.Inventory.Vehicles[vehicleType].IsDecalUnlocked[decalType] = true;
      gxSoundManager.Instance.PlayPurchaseSfx();
      this.SaveProfile();
    }

    public void PurchaseRimPack(int packType)
    {
      this._profileData.Inventory.IsRimPackUnlocked[packType] = true;
      gxSoundManager.Instance.PlayPurchaseSfx();
      this.SaveProfile();
    }

    /// <summary>
    /// Forces one upgrade level to 1 without saving or playing a sound: 0 is speed, 1 nitro, 2
    /// strength, and any other value is ignored.
    /// </summary>
    public void FixUpgrade(int vehicleType, int upgradeType)
    {
      switch (upgradeType)
      {
        case 0:
          this._profileData.Inventory.Vehicles[vehicleType].SpeedUpgrade = 1;
          break;
        case 1:
          this._profileData.Inventory.Vehicles[vehicleType].NitroUpgrade = 1;
          break;
        case 2:
          this._profileData.Inventory.Vehicles[vehicleType].StrengthUpgrade = 1;
          break;
      }
    }

    /// <summary>
    /// Raises the chosen level by one with the same 0/1/2 mapping, with no upper bound here. An
    /// unknown type leaves flag false, so nothing is played or saved.
    /// </summary>
    public void PurchaseUpgrade(int vehicleType, int upgradeType)
    {
      bool flag = true;
      switch (upgradeType)
      {
        case 0:
          ++this._profileData.Inventory.Vehicles[vehicleType].SpeedUpgrade;
          break;
        case 1:
          ++this._profileData.Inventory.Vehicles[vehicleType].NitroUpgrade;
          break;
        case 2:
          ++this._profileData.Inventory.Vehicles[vehicleType].StrengthUpgrade;
          break;
        default:
          flag = false;
          break;
      }
      if (!flag)
        return;
      if (!xCore.Settings.IsMuted)
        gxSoundManager.Instance.PlayPurchaseSfx();
      this.SaveProfile();
    }

    /// <summary>
    /// Subtracts with no balance check, so the caller must ensure betAmount does not exceed Cash if
    /// Cash is to stay non-negative.
    /// </summary>
    public void PurchaseBet(int betAmount)
    {
      this._profileData.Cash -= betAmount;
      if(!xCore.Settings.IsMuted)
          gxSoundManager.Instance.PlayPurchaseSfx();
      this.SaveProfile();
    }

    public bool IsVehicleOwned(int type)
    {
      // Checks only IsUnlocked, so vehicle 0 counts as owned from the start.
      return this._profileData.Inventory.Vehicles[type].IsUnlocked;
    }

    public bool IsVehicleInUse(int type)
    {
      return this._profileData.ActiveVehicle == type;
    }

    public bool IsRimPackUnlocked(int rimPack)
    {
      // Pack 0 always counts as unlocked, whatever its stored flag. Other packs read the six-entry
      // array, so an index above 5 throws.
      if (rimPack != 0)
        return this._profileData.Inventory.IsRimPackUnlocked[rimPack];
      return true;
    }

    public gxVehicleData GetVehicleData(int type)
    {
      return this._profileData.Inventory.Vehicles[type];
    }

    /// <summary>
    /// These checks compare against slot 0 only and need a strict improvement: a distance of 500
    /// against a best of 500 returns false. The table is sorted by distance, so cash and flips are
    /// compared with the longest run's values.
    /// </summary>
    public bool IsBestDistance(gxGameMetrics metrics)
    {
      if (this._profileData.Highscores.Length > 0 && metrics.Distance > this._profileData.Highscores[0].Distance)
        return true;
      return false;
    }

    public bool IsBestCash(gxGameMetrics metrics)
    {
      if (this._profileData.Highscores.Length > 0 && metrics.TotalCash > this._profileData.Highscores[0].CashEarned)
        return true;
      return false;
    }

    public bool IsBestFlips(gxGameMetrics metrics)
    {
      if (this._profileData.Highscores.Length > 0 && metrics.Flips > this._profileData.Highscores[0].NumFlips)
        return true;
      return false;
    }

    public bool IsBestRank(gxGameMetrics metrics)
    {
      return false;
    }

    public void SetVehicleColor(int vehicleType, Color color)
    {
      this._profileData.Inventory.Vehicles[vehicleType].ChassisColor = color;
      this.SaveProfile();
    }

    /// <summary>
    /// Saves only when the type changes, but always pushes it to gxLevelManager so the two agree
    /// even when nothing was written.
    /// </summary>
    public void ChangeControlType(gxControlType newType)
    {
      if (this._settingsData.ControlType != newType)
      {
        this._settingsData.ControlType = newType;
        this.SaveProfile();
      }
      gxLevelManager.Control = newType;
    }

    public void ChangeNickname()
    {
      if (Guide.IsVisible)
        return;
      // The current nickname prefills the keyboard, and the entered text is handled in
      // setNicknameCallback.
      Guide.BeginShowKeyboardInput(PlayerIndex.One, "Choose a nickname", "Specify your epic nickname (max. 20 letters)", gxProfile.Instance.Nickname, new AsyncCallback(this.setNicknameCallback), null);
    }

    /// <summary>
    /// Adds a finished run's stats to the chosen vehicle's totals and to the overall totals;
    /// LongestJump and MostFlips keep maxima instead of sums. Cash is credited, but nothing is
    /// saved here. The updated overall totals are then sent to the web service.
    /// </summary>
    public void RecordMetrics(int vehicleType, gxGameMetrics metrics)
    {
      this._profileData.Cash += metrics.TotalCash;
      // gxTotalMetrics is a class, so this local refers to the stored array element, and the
      // updates below change the profile directly.
      gxTotalMetrics vehicleMetric = this._profileData.VehicleMetrics[vehicleType];
      vehicleMetric.TotalDistance += metrics.Distance;
      vehicleMetric.TotalJumps += metrics.Jumps;
      vehicleMetric.TotalFails += metrics.Fails;
      vehicleMetric.TotalJumpDistance += metrics.JumpDistance;
      vehicleMetric.TotalFlips += metrics.Flips;
      vehicleMetric.TotalCashEarned += metrics.TotalCash;
      if (metrics.LongestJump > vehicleMetric.LongestJump)
        vehicleMetric.LongestJump = metrics.LongestJump;
      if (metrics.MostFlips > vehicleMetric.MostFlips)
        vehicleMetric.MostFlips = metrics.MostFlips;
      this._profileData.OverallMetrics.TotalDistance += metrics.Distance;
      this._profileData.OverallMetrics.TotalJumps += metrics.Jumps;
      this._profileData.OverallMetrics.TotalFails += metrics.Fails;
      this._profileData.OverallMetrics.TotalJumpDistance += metrics.JumpDistance;
      this._profileData.OverallMetrics.TotalFlips += metrics.Flips;
      this._profileData.OverallMetrics.TotalCashEarned += metrics.TotalCash;
      if (metrics.LongestJump > this._profileData.OverallMetrics.LongestJump)
        this._profileData.OverallMetrics.LongestJump = metrics.LongestJump;
      if (metrics.MostFlips > this._profileData.OverallMetrics.MostFlips)
        this._profileData.OverallMetrics.MostFlips = metrics.MostFlips;
      gxWeb.Instance.SendUserRecords(this._profileData.OverallMetrics, null);
    }

    /// <summary>
    /// Appends received messages whose MessageID is not yet stored. The comparison runs against the
    /// list as it grows, so an ID repeated within one batch is added once. Example: stored {1,2}
    /// and received {2,3,3} adds a single message 3. Saves only when something was added.
    /// </summary>
    public void UpdateMessages(gxWebMessagesData data)
    {
      bool isStored = false;
      bool isAdded = false;
      foreach (gxSingleMessageData receivedMessage in data.Messages)
      {
        isStored = false;
        foreach (gxSingleMessageData storedMessage in this._messageData.Messages)
        {
          if (receivedMessage.MessageID == storedMessage.MessageID)
            isStored = true;
        }
        if (!isStored)
        {
          this._messageData.Messages.Add(receivedMessage);
          isAdded = true;
        }
      }
      if (!isAdded)
        return;
      this.SaveMessages();
    }

    /// <summary>
    /// Marks every stored entry with that ID, and saves the file even when none matched.
    /// </summary>
    public void SetMessageShown(int messageID)
    {
      foreach (gxSingleMessageData singleMessageData in this._messageData.Messages)
      {
        if (singleMessageData.MessageID == messageID)
        {
          singleMessageData.HasBeenShown = true;
          singleMessageData.TimeLastShown = DateTime.Now;
        }
      }
      this.SaveMessages();
    }

    /// <summary>
    /// DataVersion and AppVersion are left unset. The JSON is URI-escaped for transport, and
    /// RestoreFromCloudSave unescapes it first.
    /// </summary>
    public string GetCloudSaveData()
    {
      gxCloudSaveData cloudSaveData = new gxCloudSaveData();
      cloudSaveData.Profile = this._profileData;
      cloudSaveData.Settings = this._settingsData;
      string str = xJSON.Serialize(cloudSaveData);
      return Uri.EscapeDataString(str);
    }

    public void ReloadFromLegacySave()
    {
      this.reloadLegacySaveFile();
    }

    /// <summary>
    /// Rebuilds default data but keeps the nickname, then unlocks vehicles 1 to 3, sets cash to
    /// 100000 and saves. Each PurchaseVehicle call also saves and plays a sound, so the sound
    /// manager must exist. createDefaultProfileData also resets CheckInData.
    /// </summary>
    public void CompensateForLostUpdateSave()
    {
      // The nickname is captured first because createDefaultProfileData replaces it with
      // "anonymous".
      string nickname = this._profileData.Nickname;
      this.createDefaultProfileData();
      this.PurchaseVehicle(1);
      this.PurchaseVehicle(2);
      this.PurchaseVehicle(3);
      this._profileData.Cash = 100000;
      this._profileData.Nickname = nickname;
      this.SaveProfile();
    }

    public void RestoreFromCloudSave(string strData)
    {
      strData = Uri.UnescapeDataString(strData);
      gxCloudSaveData cloudSaveData = xJSON.Deserialize<gxCloudSaveData>(strData);
      this._profileData = cloudSaveData.Profile;
      // This writes the restored profile together with the settings still in memory. The restored
      // settings are written by SaveSettings below.
      this.SaveProfile();
      this._settingsData = cloudSaveData.Settings;
      // Sound and control values are pushed to their owners before SaveSettings because
      // SaveSettings reads them back from there. In the other order, the old live values would be
      // written over the restored ones.
      if (gxSoundManager.Instance != null)
      {
        gxSoundManager.Instance.IsMusicEnabled = this._settingsData.IsMusicEnabled;
        gxSoundManager.Instance.IsSoundFxEnabled = this._settingsData.IsSoundFxEnabled;
      }
      gxLevelManager.Control = this._settingsData.ControlType;
      this.SaveSettings();
      this.IsLoaded = true;
      if (this.Loaded != null)
        this.Loaded(this, null);
      gxAnalyticsManager.Instance.LogCloudRestore();
    }

    public void SaveToCloud()
    {
      string cloudSaveData = gxProfile.Instance.GetCloudSaveData();
      // The upload is asynchronous, and the resulting record ID is handled in
      // sendCloudSaveDataCallback.
      gxWeb.Instance.SendCloudSaveData(cloudSaveData, new AsyncCallback(this.sendCloudSaveDataCallback));
    }

    public void SetCheckInData(gxSendUserData data)
    {
      this.CheckInData = data;
      // AdUnit is copied into the profile so it is stored on the next save. CheckInData itself is
      // not part of any save file.
      this._profileData.AdUnit = data.AdUnit;
    }

    public void PurchaseCashPack(int cashAmount)
    {
      this._profileData.Cash += cashAmount;
      this.SaveProfile();
    }

    public void PurchaseMultiplier(int index, float multiplier)
    {
      // Each index can be bought once, and a repeat call returns early. _multiplier keeps the
      // latest value, but GetCashMultiplier does not read it. Only indexes 0 and 1 exist.
      if (this._isMultiplierPurchased[index])
        return;
      this._multiplier = multiplier;
      this._isMultiplierPurchased[index] = true;
    }

    public float GetCashMultiplier()
    {
      // Index 1 takes priority over index 0: owning both gives 3, only index 0 gives 2, and
      // neither gives 1.
      if (this._isMultiplierPurchased[1])
        return 3f;
      if (this._isMultiplierPurchased[0])
        return 2f;
      return 1f;
    }

    private void freeGiftMessageBoxCallback(IAsyncResult result)
    {
      int? nullable = Guide.EndShowMessageBox(result);
      // Null means the box was dismissed. Only button index 0, "yes", goes on to reset the profile
      // and open the gift screen.
      if (!nullable.HasValue || !(nullable.GetValueOrDefault() == 0 & nullable.HasValue))
        return;
      this.CompensateForLostUpdateSave();
      xCore.Screens.Goto("gift");
    }

    private void reloadLegacySaveFile()
    {
    }

    private void writeToFile(string filename, string data)
    {
    }

    private string readFromFile(string filename)
    {
      return null;
    }

    private void saveProfileToFile()
    {
      // Each save serializes with xJSON and overwrites the whole file under MyDocuments as UTF-8.
      string str = xJSON.Serialize(this._profileData);
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._profileFilename);
      File.WriteAllText(path, str, Encoding.UTF8);
    }

    private void saveSettingsToFile()
    {
      string str = xJSON.Serialize(this._settingsData);
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._settingsFilename);
      File.WriteAllText(path, str, Encoding.UTF8);
    }

    private void saveMessagesToFile()
    {
      string str = xJSON.Serialize(this._messageData);
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._messagesFilename);
      File.WriteAllText(path, str, Encoding.UTF8);
    }

    private void loadProfileFromFile()
    {
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._profileFilename);
      // A missing file gets the current data written so the next load finds it. An empty file
      // keeps the current data. A parse error is logged and keeps the current data, and defaults
      // are built only if the field is null.
      if (!File.Exists(path))
      {
        this.saveProfileToFile();
      }
      else
      {
        string str = File.ReadAllText(path, Encoding.UTF8);
        if (string.IsNullOrEmpty(str))
          return;
        try
        {
          this._profileData = xJSON.Deserialize<gxProfileData>(str);
        }
        catch (Exception ex)
        {
          gxAnalyticsManager.Instance.Log("Profile load error: " + ex.Message);
          if (this._profileData != null)
            return;
          this.createDefaultProfileData();
        }
      }
    }

    private void loadSettingsFromFile()
    {
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._settingsFilename);
      if (!File.Exists(path))
      {
        this.saveSettingsToFile();
      }
      else
      {
        string str = File.ReadAllText(path, Encoding.UTF8);
        if (string.IsNullOrEmpty(str))
          return;
        try
        {
          // On a parse error, rebuilt default settings are saved through SaveSettings, which also
          // picks up live control and sound values.
          this._settingsData = xJSON.Deserialize<gxSettingsData>(str);
        }
        catch (Exception)
        {
          gxAnalyticsManager.Instance.Log("Load error: settings");
          if (this._settingsData != null)
            return;
          this.createDefaultSettingsData();
          this.SaveSettings();
        }
      }
    }

    private void loadMessagesFromFile()
    {
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      string path = Path.Combine(folderPath, gxProfile._messagesFilename);
      if (!File.Exists(path))
      {
        this.saveMessagesToFile();
      }
      else
      {
        string str = File.ReadAllText(path, Encoding.UTF8);
        if (string.IsNullOrEmpty(str))
          return;
        try
        {
          // Follows the same missing, empty and error handling as the profile load, with rebuilt
          // defaults saved right away.
          this._messageData = xJSON.Deserialize<gxProfileMessagesData>(str);
        }
        catch
        {
          gxAnalyticsManager.Instance.Log("Load error: messages");
          if (this._messageData != null)
            return;
          this.createDefaultMessagesData();
          this.SaveMessages();
        }
      }
    }

    private void createDefaultProfileData()
    {
      // Builds a fresh profile: nickname "anonymous", ten highscore slots with UTC minimum
      // timestamps, empty overall and per-vehicle metrics for all 19 vehicles, the default
      // inventory and 10000 cash. It also resets CheckInData, which lives outside the profile
      // data.
      this._profileData = new gxProfileData();
      this._profileData.Nickname = "anonymous";
      this._profileData.Highscores = new gxLocalHighscoreData[gxProfile.NumScoresToKeep];
      for (int index = 0; index < gxProfile.NumScoresToKeep; ++index)
        this._profileData.Highscores[index].Timestamp = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
      this._profileData.OverallMetrics = new gxTotalMetrics();
      this._profileData.Inventory = new gxInventoryData();
      this._profileData.VehicleMetrics = new gxTotalMetrics[19];
      for (int index = 0; index < 19; ++index)
        this._profileData.VehicleMetrics[index] = new gxTotalMetrics();
      this._profileData.Cash = 10000;
      this.CheckInData = new gxSendUserData();
    }

    private void createDefaultSettingsData()
    {
      this._settingsData = new gxSettingsData();
    }

    private void createDefaultMessagesData()
    {
      this._messageData = new gxProfileMessagesData();
    }

    private void setNicknameCallback(IAsyncResult result)
    {
      string str = Guide.EndShowKeyboardInput(result);
      // A null or empty entry becomes "john doe", and anything over 20 characters is cut: 25
      // letters keep the first 20. The callback then saves and raises DataChanged.
      if (string.IsNullOrEmpty(str))
        str = "john doe";
      if (str.Length > 20)
        str = str.Substring(0, 20);
      gxProfile.Instance.Nickname = str;
      gxProfile.Instance.SaveProfile();
      if (this.DataChanged == null)
        return;
      this.DataChanged(this, null);
    }

    private void sendCloudSaveDataCallback(IAsyncResult result)
    {
      try
      {
        using HttpWebResponse response = (HttpWebResponse) ((HttpWebRequest) result.AsyncState).EndGetResponse(result);
        gxRecordData record = xJSON.Deserialize<gxRecordData>(response.GetResponseStream());
        gxProfile.Instance.Data.CloudSaveID = record.RecordID;
        gxProfile.Instance.SaveProfile();
        if (this.SavedToCloud == null)
          return;
        this.SavedToCloud(this, null);
      }
      catch (Exception)
      {
      }
    }
  }
}

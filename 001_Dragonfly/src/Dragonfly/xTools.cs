using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

namespace Dragonfly
{
  public class xTools
  {
    public xTools() { }

    public static void Serialize<T>(T item, StreamWriter stream)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      serializer.Serialize(stream, item);
      // Closes the writer passed in, whereas Deserialize leaves its reader open.
      stream.Close();
    }
    public static T Deserialize<T>(StreamReader stream)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));

      return (T)serializer.Deserialize(stream);
    }

    /// <summary>
    /// Takes the handler by ref because removing a delegate produces a new instance; once every
    /// subscriber is removed, the caller's field becomes null.
    /// </summary>
    public static void RemoveEventSubscribers(ref EventHandler eventHandler)
    {
      if (eventHandler != null) { Delegate[] subscribers = eventHandler.GetInvocationList(); foreach (Delegate d in subscribers) { eventHandler -= (EventHandler)d; } }
    }
    public static xSprite GetFlag(string nationCode, xSpritesheet spritesheet) 
    { 
      // The sprite name is the nation code in lower case, so codes match whatever their case.
      return xSprite.CreateFromSpritesheet(nationCode.ToLower(), spritesheet); 
    }

    public static string GetCountryNameWithLanguage() 
    {
      return CultureInfo.CurrentCulture.DisplayName;
    }
    public static string GetCountryName()
    {
      return RegionInfo.CurrentRegion.DisplayName;
    }
    public static string GetCountryTwoLetterISOName()
    {
      return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    public static string GetCopyrightNote() 
    {
      // Uses the current year from the local clock.
      return "Copyright © " + DateTime.Now.Year + " Contoso Studio";
    }
  }
}

/*
 * Converts a device buffer of space-separated "0x.." hex bytes into an editable list of parsing
 * fields, and converts that list back into a buffer. Lookup tables for each codec version come
 * from an XML file and are kept in static state, so Init must run before GetDLParsingGlobalData or
 * parsing can find anything. DLPBufferToDLPDom walks the bytes, and DLPDomToDLPBuffer rebuilds
 * bytes from the first rule's output fields. SetDefault and SetToDefault both go through the
 * parser. When the stored default starts with two zero bytes, the demo buffer takes its place on
 * the way in, and the way out maps the demo buffer back to that default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using NGSolutionGlobals;

namespace NGDLParsingCodec
{
  public static class DLParsingCodec
  {
    #region Class variables
    private static bool init = false;
    /// <summary>
    /// Keyed by the version attribute text exactly as the file writes it, for example "1.8". Add
    /// throws on a repeated version, and Init's catch then empties the whole map.
    /// </summary>
    private static Dictionary<string, DLParsingGlobalData> DLParsingGlobalDataVersions = new Dictionary<string, DLParsingGlobalData>();
    #endregion


    #region Static Member Functions
    /// <summary>
    /// Expects a DLPData root with one DLPVersion element per version. A missing required attribute
    /// or a missing Settings/DefaultBuffer node throws and abandons the entire load. Does nothing
    /// if the file is absent or a load has already succeeded.
    /// </summary>
    public static void Init(string codecFile)
    {
      // Loading happens once. init is set only after the whole file has been read, so a failed
      // load leaves init false and no versions, and a later call can load again.
      if (init == false && File.Exists(codecFile) )
      {
        try
        {
          XmlDocument xdco = new XmlDocument();
          string xmlstr = File.ReadAllText(codecFile);
          xdco.LoadXml(xmlstr);

          foreach (XmlNode xnVersion in xdco.SelectNodes("DLPData/DLPVersion"))
          {
            DLParsingGlobalData gd = new DLParsingGlobalData();
            gd.Version = xnVersion.Attributes["version"].InnerText;
            // The version is registered before its contents are read, so a later failure inside it
            // is undone only by the catch clearing every version.
            DLParsingCodec.DLParsingGlobalDataVersions.Add( gd.Version, gd );

            #region Default Demo Buffer
            gd.DefaultDemoBuffer = xnVersion.SelectSingleNode("Settings/DefaultBuffer").InnerText;
            #endregion

            #region Seperator section
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/SeperatorFields/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                // The name, value and type attributes are always read. A description is read only
                // when the element has more than three attributes, and with exactly three it is
                // null.
                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Seperator, xn2.Attributes["type"].InnerText
                  , null, null, gd);
                gd.Seperators.Add(ft);
                // Separators go into DataMap, so the parser matches them as byte sequences in the
                // same way as data fields.
                gd.AddToDataMap(ft);
                ft = null;
              }
            }
            #endregion

            #region Date Formats
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/DateFormats/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Date_Format, xn2.Attributes["type"].InnerText
                  , null, null, gd);
                gd.DateFormats.Add(ft);
                // Entries in SettingMap change the parser's current modifier state instead of
                // producing an output field.
                gd.AddToSettingMap(ft);
                ft = null;
              }
            }
            #endregion

            #region Simple Date Formats
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/SimpleDateFormats/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Date_Format, xn2.Attributes["type"].InnerText
                  , null, null, gd);
                gd.SimpleDateFormats.Add(ft);
                // Simple date formats reach SettingMap but none of the DateFormats or
                // GenderOptions lists, which the parser checks when it gets a SettingMap hit.
                gd.AddToSettingMap(ft);
                ft = null;
              }
            }
            #endregion

            #region Date Seperators
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/DateSeperators/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Date_Format, xn2.Attributes["type"].InnerText
                  , null, null, gd);
                gd.DateSeperators.Add(ft);
                // Date separators are looked up in DataMap by the parser, in the two bytes that
                // follow a date format.
                gd.AddToDataMap(ft);
                ft = null;
              }
            }
            #endregion

            #region Gender Options
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/GenderOptions/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Date_Format, xn2.Attributes["type"].InnerText
                  , null, null, gd);
                gd.GenderOptions.Add(ft);
                gd.AddToSettingMap(ft);
                ft = null;
              }
            }
            #endregion

            #region Enable Features
            // Feature names are upper-cased, so their case does not matter, and unknown names are
            // ignored. A feature is switched on only when its list is non-empty, which is what
            // lets the section below index DateFormats[0] and GenderOptions[0].
            foreach (XmlNode xn in xnVersion.SelectNodes("Settings/SupportedFeatures/Feature"))
            {
              switch (xn.Attributes["name"].InnerText.ToUpper())
              {
                case "DATE_FORMATTING":
                  if (gd.DateFormats.Count > 0)
                  {
                    gd.SupportDateFormats = true;
                  }
                  break;
                case "DATE_SEPERATORS":
                  if (gd.DateSeperators.Count > 0)
                  {
                    gd.SupportDateSeperators = true;
                  }
                  break;
                case "GENDER_FORMATTING":
                  if (gd.GenderOptions.Count > 0)
                  {
                    gd.SupportGenderOptions = true;
                  }
                  break;
              }
            }
            #endregion

            #region Data Fields
            foreach (XmlNode xn in xnVersion.SelectNodes("DataDictionaries/DataFields/Group"))
            {
              string groupName = xn.Attributes["name"].InnerText;
              // These placeholders have empty values and type "0". They are declared once per
              // group, so a value set by one field carries into later fields of the same group.
              DLParsingField defaultDateFormat = new DLParsingField("", "", "", "", GlobalEnumerations.DLFieldTypes.Date_Format, "0", null, null, gd);
              DLParsingField defaultDateSeperator = new DLParsingField("", "", "", "", GlobalEnumerations.DLFieldTypes.Date_Format, "0", null, null, gd);
              foreach (XmlNode xn2 in xn.SelectNodes("Fields/Field"))
              {
                string modifierType = xn2.Attributes["type"].InnerText.Trim();

                // Type "1" marks a date field and "2" a gender field, and anything else becomes
                // "0". A type also drops to "0" when its feature is off. For example, a field of
                // type "2" in a version with no GenderOptions is stored as "0".
                if (modifierType.Trim().Equals("1"))
                {
                  if (gd.SupportDateFormats == false)
                  {
                    modifierType = "0";
                  }
                  else
                  {
                    defaultDateFormat = gd.DateFormats[0];
                    defaultDateSeperator = gd.DateSeperators[0];
                  }
                }
                else if (modifierType.Trim().Equals("2"))
                {
                  if (gd.SupportGenderOptions == false)
                  {
                    modifierType = "0";
                  }
                  else
                  {
                    // The default gender option is kept in the date-format slot, and the separator
                    // slot keeps whatever value it already had.
                    defaultDateFormat = gd.GenderOptions[0];
                  }
                }
                else
                {
                  modifierType = "0";
                }

                DLParsingField ft = new DLParsingField(xn2.Attributes["name"].InnerText, xn2.Attributes["value"].InnerText, groupName,
                  xn2.Attributes.Count > 3 ? xn2.Attributes["description"].InnerText : null, GlobalEnumerations.DLFieldTypes.Field, modifierType, defaultDateFormat, defaultDateSeperator,
                  gd);
                gd.DataFields.Add(ft);
                gd.AddToDataMap(ft);
                ft = null;
              }
            }

            #endregion
          }
          init = true;
        }
        catch (Exception)
        {
          DLParsingCodec.DLParsingGlobalDataVersions.Clear();
        }
      }
    }

    /// <summary>
    /// Returns null before a successful Init or for an empty version. With keys loaded in the order
    /// 1.3, 1.8, 1.9, a request for "2.0" gets 1.9 and "1.5" gets 1.3. "1.9.0" also gets 1.9,
    /// because its defined build number makes it greater than "1.9".
    /// </summary>
    public static DLParsingGlobalData GetDLParsingGlobalData(string Version ) 
    {
      if (init == false || string.IsNullOrEmpty(Version))
      {
        return null;
      }

      // new Version throws for strings it cannot parse, such as "abc" or "1". The range check
      // takes the last enumerated key as the highest version.
      Version max = new Version( DLParsingCodec.DLParsingGlobalDataVersions.Last().Key);
      Version min = new Version(DLParsingCodec.DLParsingGlobalDataVersions.First().Key);
      Version V = new Version( Version );
      int m = V.CompareTo( max );

      // An exact string match wins over the numeric comparison. Any non-matching version below the
      // last key falls back to the first entry, not only versions below it.
      if (DLParsingCodec.DLParsingGlobalDataVersions.ContainsKey(Version))
      {
        return DLParsingCodec.DLParsingGlobalDataVersions[Version];
      }
      else if( m > 0 )
      {
        return DLParsingCodec.DLParsingGlobalDataVersions.Last().Value;
      }
      else if (m < 0)
      {
        return DLParsingCodec.DLParsingGlobalDataVersions.First().Value;
      }
      
      // Reached when the two versions compare equal but the strings differ. For example, "01.9"
      // parses the same as "1.9" yet is not a key, so the result is null.
      return null;
    }

    /// <summary>
    /// Parses only when the version is exactly "1.9", "1.8" or "1.3". For other versions the
    /// parameter object is left untouched but true is still returned.
    /// </summary>
    public static bool DLPBufferToDLPDom(ref DLParsingParaCat paraCat, string buffer )
    {
      if( paraCat == null || string.IsNullOrEmpty(buffer) )
      {
        return false;
      }

      if (paraCat.GlobalData.Version == "1.9" || paraCat.GlobalData.Version == "1.8" || paraCat.GlobalData.Version == "1.3")
      {
        #region Clear Buffer

        // The demo buffer is substituted only when both the stored default and the incoming buffer
        // begin with two zero bytes.
        if (paraCat.DefaultBuffer.StartsWith("0x00 0x00") && buffer.StartsWith("0x00 0x00"))
        {
          buffer = paraCat.GlobalData.DefaultDemoBuffer;
        }

        #endregion

        // This can enable the parameter but never disables it.
        if (paraCat.EnableDisableParameter.CurrentValue.Value == "1")
        {
          paraCat.IsEnabled = true;
        }

        DLParsingGlobalData globalData = paraCat.GlobalData;

        #region *** Modifier Fields ***

        DLParsingField genderCurrent = null;
        DLParsingField dateFormatCurrent = null;
        DLParsingField dateSepCurrent = null;

        #endregion

        // For example, "0x1b 0x2c " becomes "1B 2C " and then splits into "1B", "2C" and an empty
        // token. The trailing empty token is removed below.
        buffer = buffer.Replace("0x", "").ToUpper();
        string cString = "";

        List<DLParsingField> outputFields = new List<DLParsingField>();
        List<string> dChar = buffer.Split(' ').ToList();
        if (dChar.Count < 1)
        {
          return false;
        }
        //remove last blank space
        if (string.IsNullOrEmpty(dChar[dChar.Count - 1]))
        {
          dChar.RemoveAt(dChar.Count - 1);
        }

        // Parsing starts from the first date format and separator, and these stay in effect until
        // a date-format setting in the buffer changes them.
        if( globalData.SupportDateFormats && globalData.DateFormats.Count > 0 && globalData.DateSeperators.Count > 0)
        {
          dateFormatCurrent = globalData.DateFormats[0];
          dateSepCurrent = globalData.DateSeperators[0];
        }

        if (globalData.SupportGenderOptions)
        {
          // This is the gender option with an empty value, or null if there is none.
          genderCurrent = globalData.GenderOptions.FirstOrDefault(s => s.Value == "");
        }

        // Bytes are joined onto cString until the text matches a key, so a two-byte key such as
        // "1B2C" is found after its second byte.
        for (int k = 0; k < dChar.Count; k++ )
        {
          cString += dChar[k];

          #region Settings
          // SettingMap is checked before DataMap. A hit that is neither a date format nor a gender
          // option leaves cString in place, so the next byte is appended to it.
          if (globalData.SettingMap.ContainsKey(cString))
          {
            #region Date Format, Date Seperator, Gender
            if (globalData.DateFormats.Contains(globalData.SettingMap[cString]))
            {
              dateFormatCurrent = globalData.SettingMap[cString];
              // The two bytes after a date format are taken as its separator only if together they
              // form a DataMap key. In that case both are consumed.
              if ((k + 2) < dChar.Count)
              {
                string seperator = dChar[k + 1] + dChar[k + 2];
                if (globalData.DataMap.ContainsKey(seperator))
                {
                  dateSepCurrent = globalData.DataMap[seperator];
                  k += 2;
                }
              }
              cString = "";
            }
            else if (globalData.GenderOptions.Contains(globalData.SettingMap[cString]))
            {
              genderCurrent = globalData.SettingMap[cString];
              cString = "";
            } 
            #endregion
          #endregion
          #region Data
          }
          else if (globalData.DataMap.ContainsKey(cString))
          {
            // The copy receives its own Modifier and Seperator, so the shared template in DataMap
            // stays unchanged.
            DLParsingField pft = globalData.DataMap[cString].ShallowCopy();

            if (pft.ModifierType.Trim().Equals("1"))
            {
              if (paraCat.GlobalData.SupportDateFormats)
              {
                pft.Modifier = dateFormatCurrent;
              }
              if (paraCat.GlobalData.SupportDateSeperators)
              {
                pft.Seperator = dateSepCurrent;
              }
            }
            // A gender setting applies to the next gender field only and then falls back to the
            // empty-value option. Date settings, by contrast, stay in effect for all later date
            // fields.
            if (globalData.DataMap[cString].ModifierType.Trim().Equals("2"))
            {
              if (paraCat.GlobalData.SupportGenderOptions)
              {
                pft.Modifier = genderCurrent;
                genderCurrent = null;
                genderCurrent = globalData.GenderOptions.First(s => s.Value == "");
              }
            }
            outputFields.Add(pft);
            cString = "";
          #endregion
          #region End of DLP Structure
          }
          else
          {
            // Unmatched text is dropped once it reaches two bytes, so keys longer than two bytes
            // can never match here. The pair "00" "00" accumulates to "0000" and ends parsing.
            if (cString.Length == 4)
            {
              #region End of DLP Structure
              if (cString == "0000")
              {
                break;
              }
              #endregion
              cString = "";
            }
          }
          #endregion
        }
        #region Create Data Structure
        // This guarantees that Rules[0] exists for every caller that indexes it after parsing.
        if (paraCat.Rules.Count == 0)
        {
          paraCat.Rules.Add(new DLParsingRule("Untitled", paraCat.GlobalData));
        }

        // The first rule's fields are replaced each time; any other rules are left as they are.
        paraCat.Rules[0].OutputFields.Clear();
        foreach (DLParsingField pft in outputFields)
        {
          paraCat.Rules[0].OutputFields.Add(pft);
        }
        // The buffer has had "0x" removed and been upper-cased by now. That is why the stored
        // default and the demo buffer are also compared that way.
        if (buffer == paraCat.DefaultBuffer.Replace("0x","").ToUpper() || buffer == paraCat.GlobalData.DefaultDemoBuffer.Replace("0x","").ToUpper())
        {
          paraCat.Rules[0].RuleName = "Factory Defaults";
        }
        #endregion

      }
      UpdateDateFormattingSettings(paraCat);

      return true;
    }

    static void UpdateDateFormattingSettings(DLParsingParaCat paraCat)
    {
      string strDlpVer = paraCat.GlobalData.Version;
      string.Compare(strDlpVer, "1.8");
    }
    /// <summary>
    /// Builds buf with every modifier and buf2 without the modifiers that equal the defaults. Any
    /// exception, such as an empty Rules list or a missing list entry, makes the method return
    /// false with an empty buffer.
    /// </summary>
    public static bool DLPDomToDLPBuffer(DLParsingParaCat paraCat, out string buffer )
    {
      try {
        buffer = "";
        string buf = ""; string buf2 = "";
        if (paraCat.GlobalData.Version == "1.9" || paraCat.GlobalData.Version == "1.8" || paraCat.GlobalData.Version == "1.3")
        {
          foreach (DLParsingField pft in paraCat.Rules[0].OutputFields)
          {
            // A field parsed from the demo buffer is given the default date modifiers even when
            // the buffer has none. buf2 leaves those defaults out so it can still equal the demo
            // buffer.
            if (pft.ModifierType == "1" && pft.Modifier != null && pft.Seperator != null)
            {
              buf += pft.Modifier.Value + pft.Seperator.Value;

              if (String.Compare(paraCat.GlobalData.DateFormats[0].Value, pft.Modifier.Value) != 0 ||
                String.Compare(paraCat.GlobalData.DateSeperators[0].Value, pft.Seperator.Value) != 0)
              {
                buf2 += pft.Modifier.Value + pft.Seperator.Value;
              }
            }
            if (pft.ModifierType == "2" && pft.Modifier != null)
            {
              buf += pft.Modifier.Value;
              if (String.Compare(paraCat.GlobalData.GenderOptions[0].Value, pft.Modifier.Value) != 0)
              {
                buf2 += pft.Modifier.Value;
              }
            }
            buf += pft.Value;
            buf2 += pft.Value;
          }
        }

        //Patch the buffer
        buf = buf.PadRight((int)paraCat.Memory * 2, '0');
        // Padding with '0' fills the buffer to Memory bytes at two hex digits each. PadRight never
        // shortens, so an over-long result keeps its length.
        buf2 = buf2.PadRight((int)paraCat.Memory * 2, '0');

        // For Memory 4 and buf "1B2C", the padded text "1B2C0000" becomes "0x1B 0x2C 0x00 0x00".
        // Text of odd length makes the final Substring throw, which ends in the catch.
        for (int k = 0; k < buf.Length; k += 2)
        {
          buffer += "0x" + buf.Substring(k, 2) + " ";
        }
        buffer = buffer.Trim();

        string buffer2 = "";
        for (int k = 0; k < buf2.Length; k += 2)
        {
          buffer2 += "0x" + buf2.Substring(k, 2) + " ";
        }
        buffer2 = buffer2.Trim();

        //set to defaut buffer to display null buffer instead of actual buffer if it's using the demo
        //buffer or if the buffer matches the original sample buffer 
        if ((buffer2.ToUpper() == paraCat.GlobalData.DefaultDemoBuffer.Trim().ToUpper() && paraCat.DefaultBuffer.StartsWith("0x00 0x00"))
          || (buffer.ToUpper() == paraCat.GlobalData.DefaultDemoBuffer.Trim().ToUpper() && paraCat.DefaultBuffer.StartsWith("0x00 0x00")))
        {
          // This reverses the demo substitution made while parsing, so a zero default produces the
          // same zero buffer again.
          buffer = paraCat.DefaultBuffer;
        }
        return true;
      }
      catch (Exception) {
        buffer = "";
      }
      return false;
    }

    /// <summary>
    /// buffer must not be null, since StartsWith is called on it. The stored default is set before
    /// parsing because the parser compares against it.
    /// </summary>
    public static void SetDefault(DLParsingParaCat ParaCat, string buffer)
    {
      ParaCat.DefaultBuffer = buffer;

      //Inorder to reset do not use the buffer, use the codedefault
      if (buffer.StartsWith("0x00 0x00"))
      {
        DLPBufferToDLPDom(ref ParaCat, ParaCat.GlobalData.DefaultDemoBuffer);
      }
      else
      {
        DLPBufferToDLPDom(ref ParaCat, buffer);
      }

      // The defaults hold the same field objects as OutputFields, not copies.
      foreach (DLParsingRule dr in ParaCat.Rules)
      {
        dr.DefaultOutputFields.Clear();
        
        foreach (DLParsingField pft in dr.OutputFields)
        {
          dr.DefaultOutputFields.Add(pft);
        }
      }

      // Rules[0] exists here because parsing these versions always adds a rule if there is none.
      if (ParaCat.GlobalData.Version == "1.9" || ParaCat.GlobalData.Version == "1.8" || ParaCat.GlobalData.Version == "1.3")
      {
        ParaCat.Rules[0].RuleName = "Factory Defaults";
      } 
    }

    /// <summary>
    /// Re-parses from the stored default, or from the demo buffer when the default begins with two
    /// zero bytes. DefaultOutputFields is not changed.
    /// </summary>
    public static void SetToDefault(DLParsingParaCat ParaCat)
    {
      //Inorder to reset do not use the buffer, use the codedefault
      //use the buffer, if the buffer is a custom buffer otherwise use the demo buffer
      if (ParaCat.DefaultBuffer.StartsWith("0x00 0x00"))
      {
        DLPBufferToDLPDom(ref ParaCat, ParaCat.GlobalData.DefaultDemoBuffer);
      }
      else
      {
        DLPBufferToDLPDom(ref ParaCat, ParaCat.DefaultBuffer);
      }

      if (ParaCat.GlobalData.Version == "1.9" || ParaCat.GlobalData.Version == "1.8" || ParaCat.GlobalData.Version == "1.3")
      {
        ParaCat.Rules[0].RuleName = "Factory Defaults";
      }
    }
    #endregion

  }//End DLParsingCodec
}//End Namespace

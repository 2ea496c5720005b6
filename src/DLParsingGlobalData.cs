using System.Collections.Generic;

namespace NGDLParsingCodec
{
  public class DLParsingGlobalData
  {
    #region Class variables
    public string Version;
    public string DefaultDemoBuffer;
    public bool SupportDateFormats = false;
    public bool SupportDateSeperators = false;
    public bool SupportGenderOptions = false;
    public List<DLParsingField> Seperators = new List<DLParsingField>();
    public List<DLParsingField> DateFormats = new List<DLParsingField>();
    public List<DLParsingField> SimpleDateFormats = new List<DLParsingField>();
    public List<DLParsingField> DateSeperators = new List<DLParsingField>();
    public List<DLParsingField> GenderOptions = new List<DLParsingField>();
    public List<DLParsingField> DataFields = new List<DLParsingField>();
    // Keyed by a field's Value, the hex code that the parse looks up.
    public Dictionary<string, DLParsingField> DataMap = new Dictionary<string, DLParsingField>();
    public Dictionary<string, DLParsingField> SettingMap = new Dictionary<string, DLParsingField>();
    #endregion


    #region Member Functions
    // The first field filed under a code keeps it: SimpleDateFormats repeats codes of DateFormats,
    // and the parse finds a date format by the entry that DateFormats holds.
    public void AddToDataMap(DLParsingField field)
    {
      DataMap.TryAdd(field.Value, field);
    }

    public void AddToSettingMap(DLParsingField field)
    {
      SettingMap.TryAdd(field.Value, field);
    }
    #endregion
  }//End DLParsingGlobalData
}//End Namespace

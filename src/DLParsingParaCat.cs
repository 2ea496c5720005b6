using System.Collections.Generic;

namespace NGDLParsingCodec
{
  /// <summary>
  /// A parameter category of the reader's DL parsing setting, created by the caller.
  /// </summary>
  public class DLParsingParaCat
  {
    #region Class variables
    public DLParsingGlobalData GlobalData;
    public string DefaultBuffer = "";
    // The category's size in bytes.
    public uint Memory;
    public bool IsEnabled = false;
    public List<DLParsingRule> Rules = new List<DLParsingRule>();
    // CurrentValue.Value "1" enables the category.
    public DLParsingParameter EnableDisableParameter = new DLParsingParameter();
    #endregion
  }//End DLParsingParaCat
}//End Namespace

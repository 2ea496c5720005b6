/*
 * A named rule tied to one version's data. It keeps the fields it outputs now and the default
 * fields restored on reset. Both lists start empty and non-null.
 */
using System.Collections.Generic;

namespace NGDLParsingCodec
{
  public class DLParsingRule
  {
    #region Class variables
    public string RuleName;
    public DLParsingGlobalData GlobalData;
    public List<DLParsingField> OutputFields = new List<DLParsingField>();
    public List<DLParsingField> DefaultOutputFields = new List<DLParsingField>();
    #endregion


    #region Constructor
    public DLParsingRule(string ruleName, DLParsingGlobalData globalData)
    {
      RuleName = ruleName;
      GlobalData = globalData;
    }
    #endregion
  }//End DLParsingRule
}//End Namespace

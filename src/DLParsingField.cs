/*
 * A codec field. It holds a name, a Value that serves as its code, a group, a description and a
 * kind. It may link to a modifier field and a separator field, and it holds the version data it
 * belongs to.
 */
using NGSolutionGlobals;

namespace NGDLParsingCodec
{
  public class DLParsingField
  {
    #region Class variables
    public string Name;
    public string Value;
    public string Group;
    public string Description;
    public GlobalEnumerations.DLFieldTypes FieldType;
    public string ModifierType;
    public DLParsingField Modifier;
    public DLParsingField Seperator;
    public DLParsingGlobalData GlobalData;
    #endregion


    #region Constructor
    public DLParsingField(string name, string value, string group, string description, GlobalEnumerations.DLFieldTypes fieldType,
      string modifierType, DLParsingField modifier, DLParsingField seperator, DLParsingGlobalData globalData)
    {
      Name = name;
      Value = value;
      Group = group;
      Description = description;
      FieldType = fieldType;
      ModifierType = modifierType;
      Modifier = modifier;
      Seperator = seperator;
      GlobalData = globalData;
    }
    #endregion


    #region Member Functions
    /// <summary>
    /// MemberwiseClone copies fields by reference. The copy therefore shares its Modifier,
    /// Seperator and GlobalData objects with the original, and editing those through one shows
    /// through the other.
    /// </summary>
    public DLParsingField ShallowCopy()
    {
      return (DLParsingField)this.MemberwiseClone();
    }
    #endregion
  }//End DLParsingField
}//End Namespace

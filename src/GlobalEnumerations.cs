/*
 * Kinds of codec field: separator, date format or ordinary data field.
 */
namespace NGSolutionGlobals
{
  public static class GlobalEnumerations
  {
    #region Enumerations
    public enum DLFieldTypes
    {
      Seperator,
      Date_Format,
      Field
    }
    #endregion
  }//End GlobalEnumerations
}//End Namespace

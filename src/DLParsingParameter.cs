/*
 * Holds a parameter's current value, built together with the parameter itself.
 */
namespace NGDLParsingCodec
{
  public class DLParsingParameter
  {
    #region Class variables
    public DLParsingParameterValue CurrentValue = new DLParsingParameterValue();
    #endregion
  }//End DLParsingParameter
}//End Namespace

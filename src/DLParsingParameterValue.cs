namespace NGDLParsingCodec
{
  public class DLParsingParameterValue
  {
    #region Class variables
    /// <summary>
    /// The value is held as text. Callers set "1" here before parsing.
    /// </summary>
    public string Value;
    #endregion
  }//End DLParsingParameterValue
}//End Namespace

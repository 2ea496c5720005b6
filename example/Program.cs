/*
 * Runs the codec once from the command line. The first argument picks a version, and the codec XML
 * beside the program is loaded. It builds an enabled 64-byte category on that version's data, sets
 * an all-zero default and prints the default fields. If a second argument is given, it parses that
 * buffer, prints the fields and encodes them back. Finally it resets the category to its default.
 * GlobalData and Memory must be set before SetDefault, since the category carries no data of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NGDLParsingCodec;

namespace NGDLParsingCodecExample
{
  /// <summary>
  /// Usage: example VERSION [BUFFER]. Loads the codec file beside the program, sets a category's
  /// default, parses and encodes BUFFER, then resets the category to its default.
  /// </summary>
  public static class Program
  {
    #region Static Member Functions
    public static int Main(string[] args)
    {
      // With no arguments the version is empty, and the tests expect an empty version to find no
      // data, so Main then returns 1.
      string version = args.Length > 0 ? args[0] : "";
      DLParsingCodec.Init(Path.Combine(AppContext.BaseDirectory, "DLParsingCodec.xml"));
      DLParsingGlobalData globalData = DLParsingCodec.GetDLParsingGlobalData(version);
      if (globalData == null)
      {
        Console.WriteLine("No codec data for version \"" + version + "\".");
        return 1;
      }

      DLParsingParaCat paraCat = new DLParsingParaCat();
      paraCat.GlobalData = globalData;
      paraCat.Memory = 64;
      paraCat.EnableDisableParameter.CurrentValue.Value = "1";
      // Memory sizes the default: 64 gives "0x00 0x00 … 0x00", with 64 entries joined by single
      // spaces.
      DLParsingCodec.SetDefault(paraCat, string.Join(" ", Enumerable.Repeat("0x00", (int)paraCat.Memory)));
      // The category starts with no rules, so Rules[0] relies on SetDefault having added one.
      Console.WriteLine("Version " + globalData.Version + ", rule \"" + paraCat.Rules[0].RuleName + "\", default fields:");
      PrintFields(paraCat.Rules[0].DefaultOutputFields);

      if (args.Length > 1)
      {
        // The category is passed by ref, so the call may replace the caller's reference.
        if (DLParsingCodec.DLPBufferToDLPDom(ref paraCat, args[1]))
        {
          Console.WriteLine("Parsed fields:");
          PrintFields(paraCat.Rules[0].OutputFields);
          string buffer;
          DLParsingCodec.DLPDomToDLPBuffer(paraCat, out buffer);
          Console.WriteLine("Encoded buffer: " + buffer);
        }
        else
        {
          Console.WriteLine("The buffer could not be parsed.");
        }
      }

      DLParsingCodec.SetToDefault(paraCat);
      Console.WriteLine("Reset to rule \"" + paraCat.Rules[0].RuleName + "\" with " + paraCat.Rules[0].OutputFields.Count + " fields.");
      return 0;
    }

    static void PrintFields(List<DLParsingField> fields)
    {
      foreach (DLParsingField field in fields)
      {
        string line = "  " + field.Name;
        // Type "1" prints both Modifier and Seperator, and type "2" prints only Modifier; any
        // other type prints just the name, so those links are never read for it.
        if (field.ModifierType == "1")
        {
          line += " (" + field.Modifier.Name + ", " + field.Seperator.Name + ")";
        }
        else if (field.ModifierType == "2")
        {
          line += " (" + field.Modifier.Name + ")";
        }
        Console.WriteLine(line);
      }
    }
    #endregion
  }//End Program
}//End Namespace

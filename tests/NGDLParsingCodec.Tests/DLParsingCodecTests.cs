/*
 * xUnit tests of the codec against the shipped XML file. They cover the version lookup, which
 * modifier types each version keeps, parsing a hex buffer into fields, encoding fields back into a
 * buffer, and setting and restoring defaults. Each test builds its category through NewParaCat: 64
 * bytes, enabled, on the data of one version.
 */
using System;
using System.IO;
using System.Linq;
using NGDLParsingCodec;
using Xunit;

namespace NGDLParsingCodec.Tests
{
  public class DLParsingCodecTests
  {
    #region Helpers
    // Init loads once a process, so every test shares the load of the shipped codec file.
    private static DLParsingParaCat NewParaCat(string version)
    {
      DLParsingCodec.Init(Path.Combine(AppContext.BaseDirectory, "DLParsingCodec.xml"));
      DLParsingParaCat paraCat = new DLParsingParaCat();
      paraCat.GlobalData = DLParsingCodec.GetDLParsingGlobalData(version);
      paraCat.Memory = 64;
      paraCat.EnableDisableParameter.CurrentValue.Value = "1";
      return paraCat;
    }

    private static string Zeros()
    {
      return string.Join(" ", Enumerable.Repeat("0x00", 64));
    }
    #endregion


    #region Init and GetDLParsingGlobalData
    [Fact]
    public void LookupGivesExactVersionElseNewestOrOldest()
    {
      // Called only so the codec file is loaded; the lookups below do not use this category.
      NewParaCat("1.9");
      Assert.Equal("1.8", DLParsingCodec.GetDLParsingGlobalData("1.8").Version);
      // 2.0 is above every stored version and gets 1.9; 1.0 is below them and gets 1.3; 1.5,
      // between 1.3 and 1.8, also gets 1.3.
      Assert.Equal("1.9", DLParsingCodec.GetDLParsingGlobalData("2.0").Version);
      Assert.Equal("1.3", DLParsingCodec.GetDLParsingGlobalData("1.0").Version);
      Assert.Equal("1.3", DLParsingCodec.GetDLParsingGlobalData("1.5").Version);
      Assert.Null(DLParsingCodec.GetDLParsingGlobalData(""));
    }

    [Fact]
    public void FieldsKeepModifierTypeOnlyWhereTheVersionSupportsTheFeature()
    {
      DLParsingGlobalData v13 = NewParaCat("1.3").GlobalData;
      DLParsingGlobalData v18 = DLParsingCodec.GetDLParsingGlobalData("1.8");
      DLParsingGlobalData v19 = DLParsingCodec.GetDLParsingGlobalData("1.9");
      // Code 0209 keeps type "0" in 1.3 and has "1" from 1.8. Code 020C has "2" only in 1.9.
      Assert.Equal("0", v13.DataMap["0209"].ModifierType);
      Assert.Equal("0", v13.DataMap["020C"].ModifierType);
      Assert.Equal("1", v18.DataMap["0209"].ModifierType);
      Assert.Equal("0", v18.DataMap["020C"].ModifierType);
      Assert.Equal("1", v19.DataMap["0209"].ModifierType);
      Assert.Equal("2", v19.DataMap["020C"].ModifierType);
    }
    #endregion


    #region DLPBufferToDLPDom
    [Fact]
    public void ParseAppliesModifiersSkipsUnknownBytesAndStopsAtEnd()
    {
      DLParsingParaCat paraCat = NewParaCat("1.9");
      // Bytes go in pairs. 04 03 and 03 2D come before 02 09 and become its YYYYMMDD modifier and
      // Dash separator. 01 0D is Carriage Return. 05 01 then 02 0C gives Sex with M/F. 7F 7F adds
      // no field. The second 02 0C has no gender code before it. 00 00 ends the parse, so the
      // trailing 02 01 adds nothing.
      string buffer = "0x04 0x03 0x03 0x2D 0x02 0x09 0x01 0x0D 0x05 0x01 0x02 0x0C 0x7F 0x7F 0x02 0x0C 0x00 0x00 0x02 0x01";

      Assert.True(DLParsingCodec.DLPBufferToDLPDom(ref paraCat, buffer));

      Assert.True(paraCat.IsEnabled);
      DLParsingField[] fields = paraCat.Rules[0].OutputFields.ToArray();
      Assert.Equal(new[] { "Date of Birth", "Carriage Return", "Sex", "Sex" }, fields.Select(f => f.Name));
      Assert.Equal("YYYYMMDD", fields[0].Modifier.Name);
      Assert.Equal("Dash", fields[0].Seperator.Name);
      Assert.Equal("M/F", fields[2].Modifier.Name);
      // The modifier exists even with no gender code before it; only its Value is empty.
      Assert.Equal("", fields[3].Modifier.Value);
    }

    [Fact]
    public void ParseRejectsNullCategoryAndEmptyBuffer()
    {
      DLParsingParaCat paraCat = null;
      // A null category returns false rather than throwing.
      Assert.False(DLParsingCodec.DLPBufferToDLPDom(ref paraCat, "0x02 0x01"));
      paraCat = NewParaCat("1.9");
      Assert.False(DLParsingCodec.DLPBufferToDLPDom(ref paraCat, ""));
    }

    [Fact]
    public void ParseLeavesRulesOfOtherVersions()
    {
      DLParsingParaCat paraCat = NewParaCat("1.9");
      // Swaps in empty data for version 2.0; the parse still succeeds but creates no rule.
      paraCat.GlobalData = new DLParsingGlobalData();
      paraCat.GlobalData.Version = "2.0";

      Assert.True(DLParsingCodec.DLPBufferToDLPDom(ref paraCat, "0x02 0x01 0x00 0x00"));
      Assert.Empty(paraCat.Rules);
    }
    #endregion


    #region DLPDomToDLPBuffer
    [Fact]
    public void EncodeGivesParsedBufferBackPaddedToMemory()
    {
      DLParsingParaCat paraCat = NewParaCat("1.9");
      string buffer = "0x02 0x01 0x01 0x09 0x04 0x03 0x03 0x2D 0x02 0x09 0x05 0x01 0x02 0x0C";
      DLParsingCodec.DLPBufferToDLPDom(ref paraCat, buffer);

      string encoded;
      Assert.True(DLParsingCodec.DLPDomToDLPBuffer(paraCat, out encoded));
      // The 14 parsed bytes come back unchanged, followed by 64 − 14 = 50 zero bytes to fill
      // Memory.
      Assert.Equal(buffer + string.Concat(Enumerable.Repeat(" 0x00", 64 - 14)), encoded);
    }

    [Fact]
    public void EncodeOfDemoFieldsGivesStoredZeroDefault()
    {
      DLParsingParaCat paraCat = NewParaCat("1.8");
      // With 1.8 data an all-zero default gives demo fields, and encoding them yields exactly the
      // 64 zeros again.
      DLParsingCodec.SetDefault(paraCat, Zeros());

      string encoded;
      Assert.True(DLParsingCodec.DLPDomToDLPBuffer(paraCat, out encoded));
      Assert.Equal(Zeros(), encoded);
    }
    #endregion


    #region SetDefault and SetToDefault
    [Fact]
    public void SetDefaultWithZerosGivesDemoFieldsAsFactoryDefaults()
    {
      DLParsingParaCat paraCat = NewParaCat("1.3");
      DLParsingCodec.SetDefault(paraCat, Zeros());

      DLParsingRule rule = paraCat.Rules[0];
      Assert.Equal("Factory Defaults", rule.RuleName);
      Assert.Equal(20, rule.OutputFields.Count);
      Assert.Equal("First Name", rule.OutputFields[0].Name);
      // Assert.Equal compares item by item, and DLParsingField keeps the default Equals, so both
      // lists must hold the same field objects.
      Assert.Equal(rule.OutputFields, rule.DefaultOutputFields);
    }

    [Fact]
    public void SetToDefaultBringsDefaultFieldsBack()
    {
      DLParsingParaCat paraCat = NewParaCat("1.9");
      DLParsingCodec.SetDefault(paraCat, Zeros());
      // Four bytes parse to a single field, replacing the defaults in OutputFields.
      DLParsingCodec.DLPBufferToDLPDom(ref paraCat, "0x02 0x03 0x00 0x00");
      Assert.Single(paraCat.Rules[0].OutputFields);

      DLParsingCodec.SetToDefault(paraCat);
      // Only names are compared, so the check holds whether reset restores the default objects or
      // copies of them.
      Assert.Equal(paraCat.Rules[0].DefaultOutputFields.Select(f => f.Name), paraCat.Rules[0].OutputFields.Select(f => f.Name));
      Assert.Equal("Factory Defaults", paraCat.Rules[0].RuleName);
    }
    #endregion
  }//End DLParsingCodecTests
}//End Namespace

/*
 * Serializable CTI display settings: two pattern lists, one for the main line and one for other
 * lines, set at construction and exposed read-only, plus the default pattern chosen for each. The
 * two defaults are the properties registered by AddChangeListener. GetPatternSample previews a
 * pattern by filling its placeholders with fixed sample values and two resource texts.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;


namespace CALBEREL.Atlas.Visualization.Config.Server
{
  [DataContract]
  public class CFGCTISettings : ATVisualParamObject
  {
    #region variables
    [DataMember] private ArrayList m_patternListMainLine;
    [DataMember] private ArrayList m_patternListOtherLines;
    #endregion

    #region constants
    public const string ParamDefaultPatternMainLine = "DefaultPatternMainLine";
    public const string ParamDefaultPatternOtherLines = "DefaultPatternOtherLines";
    #endregion
    
    #region constructors
    /// <summary>
    /// The lists are stored by reference, so this object and the caller share them; the default
    /// patterns start null.
    /// </summary>
    public CFGCTISettings(ArrayList a_patternListMainLine, ArrayList a_patternListOtherLines)
    {
      m_patternListMainLine = a_patternListMainLine;
      m_patternListOtherLines = a_patternListOtherLines;
    }
    #endregion
    
    #region properties
    [DataMember]
    public string DefaultPatternMainLine { get; set; }

    [DataMember]
    public string DefaultPatternOtherLines { get; set; }

    
    public ArrayList PatternListMainLine
    {
      get { return m_patternListMainLine; }
    }

    public ArrayList PatternListOtherLines
    {
      get { return m_patternListOtherLines; }
    }
    #endregion

    #region methods
    public void AddChangeListener()
    {
      base.AddChangeListener(new ATVisualParamChangeListener("CFGCTISettings", new[] {ParamDefaultPatternMainLine, ParamDefaultPatternOtherLines })); 
    }

    /// <summary>
    /// Replaces each known «...» placeholder, so "«firstname short» «name», «extension»" becomes
    /// the sample initial, surname and 182. Unknown placeholders stay as written, and a_pattern
    /// must not be null.
    /// </summary>
    public string GetPatternSample(string a_pattern)
    {
      return a_pattern.Replace("«name»", "Maier")
                      .Replace("«firstname»", "Anton")
                      .Replace("«firstname short»", "A.")
                      .Replace("«callno»", "089555012-182")
                      .Replace("«extension»", "182")
                      .Replace("«linename»", "+49(89)555012-182")
                      .Replace("«linetype»", ResX.Ids_CFGCTISettings_LineType)
                      .Replace("«lineindex»", ResX.Ids_CFGCTISettings_LineIndex);
    }

    public override string ToString()
    {
      return ResX.Ids_Settings;
    }
    #endregion
  }
}

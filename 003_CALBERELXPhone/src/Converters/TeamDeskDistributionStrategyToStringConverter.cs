/*
 * Translates queue distribution strategies into localized text and back. Convert yields a short
 * name by default, or a longer description when the parameter reads "desc", through two switch
 * helpers. ConvertBack compares a string only against the short-name resources, so text from the
 * description path does not map back and ends as RoundRobin. In design mode, fixed text is
 * returned instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using CALBEREL.Atlas.TeamDesk;

using CALBEREL.XPhone.Properties;

using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Transforms TeamDesk distribution strategy values into readable assignment strategies.
  /// </summary>
  public sealed class TeamDeskDistributionStrategyToStringConverter : IValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Convert the assigned distribution strategy into a readable assignment strategy either on selected items or in the whole combobox.
    /// </summary>
    /// <param name="a_value">The assigned distribution strategy.</param>
    /// <param name="a_targetType">The selected item's type.</param>
    /// <param name="a_parameter">The string providing which description is required.null for selected items and "desc" for the whole combobox.</param>
    /// <param name="a_culture">The current culture information.</param>
    /// <returns>The readable assignment strategy as string.</returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // In design mode every value shows as the fixed text "Strategy", and no resources are read.
      if (ViewModelBase.IsInDesignModeStatic)
        return "Strategy";

      // Values of other types, including null, pass through unchanged.
      if (a_value is ATCallCenterQueueStrategy)
      {
        // string.Equals compares ordinally and case-sensitively, so "Desc" or any other non-null
        // parameter selects the short name, as a null parameter does.
        if (a_parameter != null && a_parameter.ToString().Equals("desc"))
          return ProcessDistributionStrategyDescription((ATCallCenterQueueStrategy)a_value);

        return ProcessDistributionStrategy((ATCallCenterQueueStrategy)a_value);
      }

      return a_value;
    }

    /// <summary>
    /// Transfers a distribution strategy text back into a <see cref="ATCallCenterQueueStrategy"/>.
    /// </summary>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Each check uses ordinal string equality against the current resource text, and the checks
      // run in order. If two resources held the same text, the earlier strategy would win.
      if (a_value is String)
      {
        if ((String)a_value == Resource.TeamDeskStrategyRingAll)
          return ATCallCenterQueueStrategy.RingAll;

        if ((String)a_value == Resource.TeamDeskStrategyLongestIdleAgent)
          return ATCallCenterQueueStrategy.LongestIdleAgent;

        if ((String)a_value == Resource.TeamDeskStrategyRoundRobin)
          return ATCallCenterQueueStrategy.RoundRobin;

        if ((String)a_value == Resource.TeamDeskStrategyTopDown)
          return ATCallCenterQueueStrategy.TopDown;

        if ((String)a_value == Resource.TeamDeskStrategyAgentWithLeastTalkTime)
          return ATCallCenterQueueStrategy.AgentWithLeastTalkTime;

        if ((String)a_value == Resource.TeamDeskStrategyAgentWithFewestCalls)
          return ATCallCenterQueueStrategy.AgentWithFewestCalls;

        if ((String)a_value == Resource.TeamDeskStrategySequentiallyByAgentOrder)
          return ATCallCenterQueueStrategy.SequentiallyByAgentOrder;

        if ((String)a_value == Resource.TeamDeskStrategyRandom)
          return ATCallCenterQueueStrategy.Random;

        if ((String)a_value == Resource.TeamDeskStrategyRingProgressively)
          return ATCallCenterQueueStrategy.RingProgressively;
      }

      // Non-strings, null, and text matching no short name, including any description text, all
      // become RoundRobin.
      return ATCallCenterQueueStrategy.RoundRobin;
    }

    #endregion

    #region + Private Methods +

    /// <summary>
    /// Gives the short localized name for each named strategy. A value outside these cases shows
    /// the RingAll text, which ConvertBack then turns into RingAll.
    /// </summary>
    private static Object ProcessDistributionStrategy(ATCallCenterQueueStrategy a_value)
    {
      switch (a_value)
      {
        case ATCallCenterQueueStrategy.RingAll:
          return Resource.TeamDeskStrategyRingAll;

        case ATCallCenterQueueStrategy.LongestIdleAgent:
          return Resource.TeamDeskStrategyLongestIdleAgent;

        case ATCallCenterQueueStrategy.RoundRobin:
          return Resource.TeamDeskStrategyRoundRobin;

        case ATCallCenterQueueStrategy.TopDown:
          return Resource.TeamDeskStrategyTopDown;

        case ATCallCenterQueueStrategy.AgentWithLeastTalkTime:
          return Resource.TeamDeskStrategyAgentWithLeastTalkTime;

        case ATCallCenterQueueStrategy.AgentWithFewestCalls:
          return Resource.TeamDeskStrategyAgentWithFewestCalls;

        case ATCallCenterQueueStrategy.SequentiallyByAgentOrder:
          return Resource.TeamDeskStrategySequentiallyByAgentOrder;

        case ATCallCenterQueueStrategy.Random:
          return Resource.TeamDeskStrategyRandom;

        case ATCallCenterQueueStrategy.RingProgressively:
          return Resource.TeamDeskStrategyRingProgressively;

        default:
          return Resource.TeamDeskStrategyRingAll;
      }
    }

    /// <summary>
    /// Gives description text for the listed strategies. Every other value, including
    /// SequentiallyByAgentOrder and RingProgressively, shows the enum's ToString text: its member
    /// name, or its number for undefined values.
    /// </summary>
    private static Object ProcessDistributionStrategyDescription(ATCallCenterQueueStrategy a_value)
    {
      switch (a_value)
      {
        case ATCallCenterQueueStrategy.RingAll:
          return Resource.TeamDeskStrategyRingAllDesc;

        case ATCallCenterQueueStrategy.LongestIdleAgent:
          return Resource.TeamDeskStrategyLongestIdleAgentDesc;

        case ATCallCenterQueueStrategy.RoundRobin:
          return Resource.TeamDeskStrategyRoundRobinDesc;

        case ATCallCenterQueueStrategy.TopDown:
          return Resource.TeamDeskStrategyTopDownDesc;

        case ATCallCenterQueueStrategy.AgentWithLeastTalkTime:
          return Resource.TeamDeskStrategyAgentWithLeastTalkTimeDesc;

        case ATCallCenterQueueStrategy.AgentWithFewestCalls:
          return Resource.TeamDeskStrategyAgentWithFewestCallsDesc;

        case ATCallCenterQueueStrategy.Random:
          return Resource.TeamDeskStrategyRandomDesc;

        default:
          return a_value.ToString();
      }
    } // ProcessDistributionStrategyDescription()

    #endregion

  } // class TeamDeskDistributionStrategyToStringConverter

} // namespace CALBEREL.XPhone.Converters

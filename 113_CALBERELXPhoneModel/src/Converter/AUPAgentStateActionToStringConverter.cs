/*
 * Turns an agent state action plus a provider (CTI or TeamDesk) into a localized resource string
 * for WPF single and multi bindings, and turns that text back into an action. A static table keyed
 * by (provider, action) is the only mapping. The typed Convert looks a pair up in it, and the
 * reverse Convert scans its values for matching text. The object-based Convert accepts a bare
 * action, which defaults to CTI, or a tuple in either order, where a bool true means TeamDesk. The
 * multi-value Convert applies the same rules to two separate bound values. Inputs that match
 * nothing give DependencyProperty.UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class AUPAgentStateActionToStringConverter : IValueConverter, IMultiValueConverter
	{
		public static readonly AUPAgentStateActionToStringConverter Instance = new AUPAgentStateActionToStringConverter();

		/// <summary>
		/// Tuple keys compare by value, so a freshly created tuple finds its entry. Only these six
		/// pairs exist, and any other pair misses.
		/// </summary>
		private static readonly IReadOnlyDictionary<Tuple<XPAgentProvider, AUPAgentStateAction>, ATResourceString> m_data = new Dictionary<Tuple<XPAgentProvider, AUPAgentStateAction>, ATResourceString>()
		{
			{ Tuple.Create(XPAgentProvider.CTI,      AUPAgentStateAction.NoChange       ), ResX.Ids_ConfigurationPresence_ACDDoNotChangeObj        },
			{ Tuple.Create(XPAgentProvider.CTI,      AUPAgentStateAction.Login    ), ResX.Ids_ConfigurationPresence_ACDLogOnObj              },
			{ Tuple.Create(XPAgentProvider.CTI,      AUPAgentStateAction.Logoff         ), ResX.Ids_ConfigurationPresence_ACDLogOffObj             },
			{ Tuple.Create(XPAgentProvider.TeamDesk, AUPAgentStateAction.NoChange       ), ResX.Ids_ConfigurationPresence_TeamDeskDoNotChangeObj   },
			{ Tuple.Create(XPAgentProvider.TeamDesk, AUPAgentStateAction.Login    ), ResX.Ids_ConfigurationPresence_TeamDeskLogOnObj         },
			{ Tuple.Create(XPAgentProvider.TeamDesk, AUPAgentStateAction.Logoff         ), ResX.Ids_ConfigurationPresence_TeamDeskLogOffObj        },
		};

		public string Convert(AUPAgentStateAction a_action, XPAgentProvider a_agentProvider = XPAgentProvider.CTI)
		{
			// The key is built provider first to match the table; swapping the arguments here
			// would make every lookup miss.
			if (m_data.TryGetValue(Tuple.Create(a_agentProvider, a_action), out var state))
				return state.ToString();
			// A pair that is not in the table shows as empty text, not as UnsetValue.
			return string.Empty;
		}

		public AUPAgentStateAction Convert(string a_action)
		{
			if (string.IsNullOrWhiteSpace(a_action))
				return default;
			// The provider is lost on the way back, because CTI and TeamDesk texts for the same
			// action both yield that action. With no match, FirstOrDefault returns a default pair
			// whose Key is null.
			var result = m_data.FirstOrDefault(x => x.Value.ToString() == a_action);
			// A null Key falls back to the enum's default value.
			return result.Key?.Item2 ?? default;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (XPServices.IsInDesignMode)
				return "Do not change logon status";
			// A bare action is looked up with the CTI provider.
			if (value is AUPAgentStateAction state)
				return Convert(state);
			else if (value is Tuple<AUPAgentStateAction, XPAgentProvider> tuple1)
				return Convert(tuple1.Item1, tuple1.Item2);
			else if (value is Tuple<XPAgentProvider, AUPAgentStateAction> tuple2)
				return Convert(tuple2.Item2, tuple2.Item1);
			else if (value is Tuple<AUPAgentStateAction, bool> tuple3)
				return Convert(tuple3.Item1, tuple3.Item2 ? XPAgentProvider.TeamDesk : XPAgentProvider.CTI);
			else if (value is Tuple<bool, AUPAgentStateAction> tuple4)
				return Convert(tuple4.Item2, tuple4.Item1 ? XPAgentProvider.TeamDesk : XPAgentProvider.CTI);
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string info)
				return Convert(info);
			return DependencyProperty.UnsetValue;
		}

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (XPServices.IsInDesignMode)
				return "Do not change logon status";
			// A null array and an empty array are both treated as nothing to convert.
			if ((values?.Length ?? 0) == 0)
				return DependencyProperty.UnsetValue;
			if (values.Length == 1)
				return Convert(values[0], targetType, parameter, culture);
			else if (values.Length == 2)
			{
				// For example, values {Login, TeamDesk} or {TeamDesk, Login} both resolve to the
				// TeamDesk logon text.
				if (values[0] is AUPAgentStateAction tempAction1 && values[1] is XPAgentProvider tempAgent1)
					return Convert(tempAction1, tempAgent1);
				if (values[1] is AUPAgentStateAction tempAction2 && values[0] is XPAgentProvider tempAgent2)
					return Convert(tempAction2, tempAgent2);
				if (values[0] is AUPAgentStateAction action && values[1] is bool useTeamDesk)
					return Convert(action, useTeamDesk ? XPAgentProvider.TeamDesk : XPAgentProvider.CTI);
				if (values[1] is AUPAgentStateAction action2 && values[0] is bool useTeamDesk2)
					return Convert(action2, useTeamDesk2 ? XPAgentProvider.TeamDesk : XPAgentProvider.CTI);
			}
			return DependencyProperty.UnsetValue;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			// Reverse conversion of multi bindings is not supported, so a single UnsetValue is
			// returned.
			return new object[] { DependencyProperty.UnsetValue };
		}
	}
}

/*
 * Parses and formats a requested change to a queue's agent order, and decides whether that request
 * can be applied to a given set of agents. The request comes either as a string or under the
 * "CallCenterAgentPositions" key of command data, in one of three forms: "-" to move up, "+" to
 * move down, or "=n,n,..." to give explicit positions. ToString writes the same forms back.
 * IsEnabled and PositionsEnabled both read the private Enabled check, which combines the parsed
 * request, the queue strategy and the queue's current agent order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public sealed class ATCallCenterAgentPositions
    {
        /// <summary>
        /// Returns null when there is no command data or no value under the key. Format errors from
        /// the string parser propagate to the caller.
        /// </summary>
        public static ATCallCenterAgentPositions TryParse(IATCommandData? a_commandData)
        {
            if (a_commandData == null || !a_commandData.GetCommandData<string>("CallCenterAgentPositions", out string? l_serialized))
            {
                return null;
            }

            return TryParse(l_serialized);
        }

        /// <summary>
        /// Available says whether the check could run at all. Enabled says whether the request fits
        /// the agents, and null means no constraint applies.
        /// </summary>
        private static (bool Available, bool? Enabled) Enabled(List<ATCallCenterUser> a_agents, ATCallCenterQueue a_queue, IATCommandData? a_commandData)
        {
            if (a_agents == null)
            {
                return new ValueTuple<bool, bool?>(false, null);
            }

            try
            {
                // Any exception thrown in this block, including a malformed position string, is
                // swallowed. The method then falls through to (false, null), which makes IsEnabled
                // return false.
                ATCallCenterAgentPositions? l_positions = TryParse(a_commandData);

                // With no request, or a strategy that ignores agent order, the result is available
                // with no constraint.
                if (l_positions == null || !a_queue.Strategy.IsAgentOrderUsed())
                {
                    return new ValueTuple<bool, bool?>(true, null);
                }

                ATUri[] l_order = a_queue?.AgentsOrder;

                if (l_order == null)
                {
                    return new ValueTuple<bool, bool?>(false, false);
                }

                if (a_agents.Count == 0)
                {
                    return new ValueTuple<bool, bool?>(false, false);
                }

                if (l_positions.MoveUp)
                {
                    // Moving up makes sense only if some selected agent is below first place. For
                    // example, positions 1 and 3 give true.
                    return new ValueTuple<bool, bool?>(true, a_agents.Any(a => ATCallCenterQueue.AgentPosition(l_order, a.XmppAddress) > 1));
                }

                if (l_positions.MoveDown)
                {
                    // Moving down makes sense only if some selected agent sits above the last slot
                    // of the order.
                    return new ValueTuple<bool, bool?>(true, a_agents.Any(a => ATCallCenterQueue.AgentPosition(l_order, a.XmppAddress) < l_order.Length));
                }

                if (l_positions.Positions != null)
                {
                    if (l_positions.Positions.Length == 0)
                    {
                        return new ValueTuple<bool, bool?>(true, null);
                    }

                    // An explicit list must name exactly one position per selected agent. For
                    // example, "=1,0,0" with three agents gives true.
                    return new ValueTuple<bool, bool?>(true, a_agents.Count == l_positions.Positions.Length);
                }
            }
            catch
            { }

            return new ValueTuple<bool, bool?>(false, null);
        }

        public static bool IsEnabled(IEnumerable<ATCallCenterUser> a_agents, ATCallCenterQueue a_queue, IATCommandData? a_commandData)
        {
            var l_enabled = Enabled(a_agents?.ToList(), a_queue, a_commandData);

            // Enabled is allowed only when the check ran and no constraint said no. A null Enabled
            // counts as allowed.
            return l_enabled.Available && (l_enabled.Enabled ?? true);
        }

        public static bool? PositionsEnabled(IEnumerable<ATCallCenterUser> a_agents, ATCallCenterQueue a_queue, IATCommandData? a_commandData)
        {
            // Passes on the raw tri-state, so a caller can tell "no constraint" (null) apart from
            // "not allowed" (false).
            return Enabled(a_agents?.ToList(), a_queue, a_commandData).Enabled;
        }

        public static ATCallCenterAgentPositions? TryParse(string a_serialized)
        {
            if (string.IsNullOrEmpty(a_serialized))
            {
                return null;
            }

            if (a_serialized == "-")
            {
                return new ATCallCenterAgentPositions()
                {
                    MoveUp = true
                };
            }

            if (a_serialized == "+")
            {
                return new ATCallCenterAgentPositions()
                {
                    MoveDown = true
                };
            }

            if (a_serialized.StartsWith("="))
            {
                List<int> l_positions = new List<int>();

                foreach (string l_num in a_serialized.Substring(1).Split(','))
                {
                    // Every entry must be a non-negative integer. Zero may repeat, but each
                    // positive position may appear only once: "=1,0,0" parses, while "=2,2" or "="
                    // alone throw.
                    if (!int.TryParse(l_num, out int l_pos) || l_pos < 0 || (l_pos > 0 && l_positions.Contains(l_pos)))
                    {
                        throw new ArgumentOutOfRangeException(nameof(a_serialized), "Invalid position format: " + a_serialized);
                    }

                    l_positions.Add(l_pos);
                }

                return new ATCallCenterAgentPositions()
                {
                    Positions = l_positions.ToArray()
                };
            }

            throw new ArgumentOutOfRangeException(nameof(a_serialized), "Unknown position format: " + a_serialized);
        }

        public bool MoveUp { get; private set; }
        public bool MoveDown { get; private set; }

        public int[] Positions { get; private set; }

        /// <summary>
        /// The flags are checked in the same order that parsing sets them, so a parsed value
        /// written back gives the same string. Empty means no request.
        /// </summary>
        public override string ToString()
        {
            if (MoveUp)
            {
                return "-";
            }

            if (MoveDown)
            {
                return "+";
            }

            if (Positions != null)
            {
                return "=" + string.Join(",", Positions);
            }

            return string.Empty;
        }
    }
}

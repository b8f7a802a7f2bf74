/*
 * Icon states 1 to 6, each state followed by its Hover variant.
 */
namespace CALBEREL.XPhone.Converters;

public enum ForwardingIconStates : int
{
  All = 1,
  AllHover = 2,
  OnlyOutbound = 3,
  OnlyOutboundHover = 4,
  OutboundExceptionalInbound = 5,
  OutboundExceptionalInboundHover = 6
}

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Net.Sockets;
	using System.Text;


	/// <summary>
	/// Extension Methods for <see cref="IPAddress"/>.
	/// </summary>
	internal static class IPAddressExtensions
	{
		/// <summary>
		/// Parse from notation '192.168.4.7/24' and returns address and subnet.
		/// </summary>
		/// <remarks>
		/// Supported notations: CIDR Notation.
		/// </remarks>
		public static (IPAddress address, IPAddress subnetMask) ParseNetworkAddress(this string a_networkAddress)
		{
			// An empty string also raises an ArgumentNullException, not an ArgumentException.
			if (string.IsNullOrEmpty(a_networkAddress))
			{
				throw new ArgumentNullException(nameof(a_networkAddress));
			}

			var parts = a_networkAddress.Split('/');

			// parse address to IP4 or IP6
			var address = IPAddress.Parse(parts[0]);

			// remaining characters represent subnet mask
			var maskPrefix = parts.Length > 1 ? Int32.Parse(parts[1]) : DefaultSubnetPrefix(address);
			// The prefix is passed unchecked. Its valid range is whatever MaskFromPrefixLength
			// accepts for the address family.
			var maskString = VALMEBEX.IceLink.TransportAddress.MaskFromPrefixLength(maskPrefix, address.AddressFamily == AddressFamily.InterNetworkV6);
			var mask = IPAddress.Parse(maskString);

			return (address, mask);
		}

		/// <summary>
		/// Parse from notation '192.168.4.7/24' and returns address and subnet and numeric network id.
		/// </summary>
		/// <remarks>
		/// Supported notations: CIDR Notation.
		/// The optional network id is one character:
		/// '0' ... '9'	: is a numeric network id
		/// 'W' / 'w'	: equal to network id '0'
		/// 'B' / 'b'	: bad network
		/// </remarks>
		public static (IPAddress address, IPAddress subnetMask, int? nId) ParseNetworkAddressFilter(this string a_networkAddressFilter)
		{
			if (string.IsNullOrEmpty(a_networkAddressFilter))
			{
				throw new ArgumentNullException(nameof(a_networkAddressFilter));
			}

			var parts = a_networkAddressFilter.Split('/');

			// parse address to IP4 or IP6
			var address = IPAddress.Parse(parts[0]);

			// remaining characters represent subnet mask
			var maskPrefix = parts.Length > 1 ? Int32.Parse(parts[1]) : DefaultSubnetPrefix(address);
			var maskString = VALMEBEX.IceLink.TransportAddress.MaskFromPrefixLength(maskPrefix, address.AddressFamily == AddressFamily.InterNetworkV6);
			var mask = IPAddress.Parse(maskString);

			// this is an optional value:
			int? nid = default;
			// A missing or empty third part leaves the id null, which is treated the same as 'b'.
			if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
			{
				// Only the first character is checked for 'b' or 'w'. Any other value must parse
				// as a whole integer or a FormatException is thrown.
				var part2 = parts[2][0];
				if (part2 == 'B' || part2 == 'b')
				{
					// bad network, do not use:
					nid = default;
				}
				else if (part2 == 'W' || part2 == 'w')
				{
					nid = 0;
				}
				else
				{
					nid = Int32.Parse(parts[2]);
				}
			}

			return (address, mask, nid);
		}

		/// <summary>
		/// Try to parse a sequence of IP address strings to an array of IP addresses.
		/// </summary>
		/// <remarks>
		/// The ordering of the sequence remains unchanged.
		/// </remarks>
		public static IPAddress[] TryParseAddresses(this string[] a_addresses)
		{
			// not to be confused with 'Any':
			if (a_addresses != null && a_addresses.Length == 0)
			{
				// A shared empty array is returned, so callers must not rely on getting a fresh
				// instance.
				return s_emptyAddresses;
			}

			var addresses = new List<IPAddress>();
			foreach (var address in a_addresses)
			{
				// Strings that do not parse are dropped silently. The result can be shorter than
				// the input.
				if (IPAddress.TryParse(address, out var ipAddress))
				{
					addresses.Add(ipAddress);
				}
			}

			return addresses.ToArray();
		}

		/// <summary>
		/// Apply the filter on an array of IP addresses to find all addresses 
		/// that are contained in networks that corresponds to the specified network addresses.
		/// </summary>
		/// <remarks>
		/// The ordering of the sequence remains unchanged.
		/// </remarks>
		/// <seealso cref="ParseNetworkAddressFilter"/>
		public static IPAddress[] ApplyNetworkAddressFilter(this IPAddress[] a_addresses, params string[] a_networkAddressFilter)
		{
			// not to be confused with 'Any':
			if (a_addresses != null && a_addresses.Length == 0)
			{
				return s_emptyAddresses;
			}

			// if there is no ACL, keep all:
			if (a_networkAddressFilter != null && a_networkAddressFilter.Length == 0)
			{
				// With no filters, the caller's own array instance is returned.
				return a_addresses;
			}

			// parse the ACLs, system checks on all called functions:
			return ApplyNetworkAddressFilter(a_addresses, a_networkAddressFilter.Select(x => x.ParseNetworkAddressFilter()).ToArray());
		}

		/// <summary>
		/// Apply the filter on an array of IP addresses to find all addresses 
		/// that are contained in networks that corresponds to the specified network addresses.
		/// </summary>
		/// <remarks>
		/// The ordering of the sequence remains unchanged.
		/// </remarks>
		/// <seealso cref="ParseNetworkAddressFilter"/>
		public static IPAddress[] ApplyNetworkAddressFilter(this IPAddress[] a_addresses, params (IPAddress address, IPAddress subnetMask, int? nId)[] a_networkAddressFilter)
		{
			// not to be confused with 'Any':
			if (a_addresses != null && a_addresses.Length == 0)
			{
				return s_emptyAddresses;
			}

			// if there is no ACL, keep all:
			if (a_networkAddressFilter != null && a_networkAddressFilter.Length == 0)
			{
				return a_addresses;
			}

			// convert inbound tuple array to object array:
			var networkAddressFilter = a_networkAddressFilter.Select(x => x.ToTuple()).ToList(); // C# 7.0

			// if there is no nid, append a default nid:
			if (!networkAddressFilter.Any(x => x.Item3.HasValue)) // C# 6.0
			{
				networkAddressFilter.Add(Tuple.Create(IPAddress.Any, IPAddress.Any, (int?)0));
			}

			// presorted with nid property:
			var networkAddressMatches = new List<Tuple<IPAddress, int>>();

			foreach (var ipAdress in a_addresses)
			{
				// The first filter whose subnet contains the address decides its fate, so filter
				// order matters. A matching filter without a network id drops the address even
				// when a later filter would keep it.
				var acl = networkAddressFilter.FirstOrDefault(x => IsInSameSubnet(ipAdress, x.Item1, x.Item2)); // C# 6.0
				// A null id means the matching filter was a 'b' entry or had no id part, so the
				// address is skipped.
				if (acl?.Item3 != null) // C# 6.0
				{
					networkAddressMatches.Add(Tuple.Create(ipAdress, acl.Item3.Value)); // C# 6.0
				}
			}

			// sort the matches based on the acl nid and create correct sequence
			return networkAddressMatches.OrderByDescending(x => x.Item2).Select(x => x.Item1).ToArray(); // C# 6.0
		}

		/// <summary>
		/// Create a formatted string for conventient tracing.
		/// </summary>
		/// <seealso cref="ParseNetworkAddressFilter"/>
		public static string Trace(this (IPAddress address, IPAddress subnetMask, int? nId)[] a_networkAddressFilter)
		{
			// not to be confused with 'Any':
			if (a_networkAddressFilter != null && a_networkAddressFilter.Length == 0)
			{
				return "NetworkACLs(0)";
			}

			var b = new StringBuilder();
			b.Append($"NetworkACLs({a_networkAddressFilter.Length}): ");

			var first = true;
			foreach (var acl in a_networkAddressFilter)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					b.Append(", ");
				}

				// This is the reverse of the parser: null is written as "b" and 0 as "w", so the
				// output can be parsed again.
				var nid = !acl.nId.HasValue ? "b" : acl.nId.Value != 0 ? $"{acl.nId}" : "w";

				b.Append($"{acl.address}/{acl.subnetMask.SubnetPrefix()}/{nid}");
			}

			return b.ToString();
		}

		static readonly IPAddress[] s_emptyAddresses = new IPAddress[0];

		/// <summary>
		/// Calculates the default subnet prefix depending on the IP address (80s Rule).
		/// </summary>
		public static int DefaultSubnetPrefix(this IPAddress a_address)
		{
			if (a_address == null)
			{
				return 0;
			}

			var ip4bytes = a_address.GetAddressBytes();

			// IPv6 addresses throw here. Filters for IPv6 must therefore always carry an explicit
			// prefix.
			if (ip4bytes.Length != 4)
			{
				throw new ArgumentOutOfRangeException("DefaultSubnet's are only defined for IP4.");
			}

			var octet0 = ip4bytes[0];
			if (octet0 >= 0 && octet0 <= 127)
			{
				return 8;
			}

			if (octet0 >= 128 && octet0 <= 191)
			{
				return 16;
			}

			if (octet0 >= 192 && octet0 <= 223)
			{
				return 24;
			}

			return 0;
		}

		/// <summary>
		/// Extract the subnet prefix from a subnet mask.
		/// </summary>
		public static int SubnetPrefix(this IPAddress a_subnetMask)
		{
			if (a_subnetMask == null)
			{
				return 0;
			}

			// Get the subnet mask in byte format
			var subnetBytes = a_subnetMask.GetAddressBytes();

			var result = 0;
			for (var i = 0; i < subnetBytes.Length; i++)
			{
				var b = subnetBytes[i];
				for (var j = 7; j >= 0; j--)
				{
					if ((b & (1 << j)) == 0)
					{
						break;
					}

					result++;
				}
			}

			return result;
		}

		/// <summary>
		/// Calculate the network address.
		/// </summary>
		public static IPAddress GetNetworkAddress(this IPAddress a_address, IPAddress a_subnetMask)
		{
			if (a_address == null)
			{
				throw new ArgumentNullException(nameof(a_address));
			}

			if (a_subnetMask == null)
			{
				throw new ArgumentNullException(nameof(a_subnetMask));
			}

			var ip = a_address.GetAddressBytes();
			var mask = a_subnetMask.GetAddressBytes();

			// An IPv4 address has 4 bytes and an IPv6 address has 16, so an address and a mask
			// from different families cannot be combined.
			if (ip.Length != mask.Length)
			{
				throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
			}

			var n = new byte[ip.Length];

			for (var i = 0; i < n.Length; i++)
			{
				n[i] = (byte)(ip[i] & mask[i]);
			}

			return new IPAddress(n);
		}

		/// <summary>
		/// Determine if two ip addresses share an equal network address.
		/// </summary>
		public static bool IsInSameSubnet(this IPAddress a_address2, IPAddress a_address, IPAddress a_subnetMask)
		{
			if (a_address2 == null)
			{
				// is only true, if both addresses are null
				return a_address == null;
			}

			if (a_address == null)
			{
				throw new ArgumentNullException(nameof(a_address));
			}

			if (a_subnetMask == null)
			{
				throw new ArgumentNullException(nameof(a_subnetMask));
			}

			if (a_address.AddressFamily != a_subnetMask.AddressFamily || a_address2.AddressFamily != a_subnetMask.AddressFamily)
			{
				return false;
			}

			var network1 = a_address.GetNetworkAddress(a_subnetMask);
			// Both addresses are masked with the same mask.
			var network2 = a_address2.GetNetworkAddress(a_subnetMask);

			return network1.Equals(network2);
		}


		/// <summary>
		/// Trace all WiFi or Ethernet related network interfaces.
		/// </summary>
		public static string[] TraceNetworkInterfaces()
		{
			var ret = new List<string>();
			try
			{
				// Only Wi-Fi and Ethernet interfaces are listed. Loopback, tunnel and other types
				// are left out.
				foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
						item.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
					{
						// look for IP4 or IP6 addresses
						foreach (var info in item.GetIPProperties().UnicastAddresses)
						{
							// is there a valid IP4 or IP6 address?
							if (info.Address.AddressFamily == AddressFamily.InterNetwork ||
								info.Address.AddressFamily == AddressFamily.InterNetworkV6)
							{
								ret.Add($"{info.Address}/{item.NetworkInterfaceType}: {item.Name}, {item.Description}");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Lines collected before the failure are kept, and the error is appended as the
				// last entry.
				ret.Add($"FAILED: {ex.Message}");
			}

			return ret.ToArray();
		}

		internal static void Test()
		{
			var xx = new[]
			{
				IPAddress.Parse("192.168.4.7"),
				IPAddress.Parse("192.168.1.6"),
				IPAddress.Parse("10.22.23.4")
			};

			// The results are discarded, so these calls only exercise parsing and matching without
			// checking output.
			xx.ApplyNetworkAddressFilter("192.168.0.0/3");
			xx.ApplyNetworkAddressFilter("192.168.0.0/16");
			xx.ApplyNetworkAddressFilter("192.168.4.0/24");
			xx.ApplyNetworkAddressFilter("10.22.0.0/16/w");
			xx.ApplyNetworkAddressFilter("10.22.0.0/16/10", "192.168.0.0/16/2");
			xx.ApplyNetworkAddressFilter("10.22.0.0/16/10", "192.168.1.0/24/8", "192.168.4.0/24/6");
		}
	}
}

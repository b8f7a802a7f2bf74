/*
 * Calls the supplied setter with a key's value only when the dictionary contains that key;
 * otherwise nothing happens.
 */
using System;
using System.Collections.Generic;

using System.Collections;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
	static class Extensions4IDictionary
	{
		public static void GetValue<TKey, TVal>(this IDictionary<TKey, TVal> a_dict, TKey a_key, Action<TVal> out_val)
		{
			if (false == a_dict.ContainsKey(a_key))
				return;
			out_val(a_dict[a_key]);
		}
	}
}

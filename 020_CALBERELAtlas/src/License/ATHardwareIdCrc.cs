/*
 * Computes and checks a one-character check symbol for identifiers written in a 32-symbol
 * alphabet. Get removes dashes, uppercases the text and rejects empty or out-of-alphabet input
 * with ArgumentException. It then weights each symbol's alphabet index by its 1-based position,
 * sums the results, takes the sum modulo 32 and maps it back to a symbol. IsValid takes a
 * 32-character identifier and treats its last character as the check symbol. It compares that
 * symbol, ignoring case, with Get applied to the first 31 characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.License
{
	public class ATHardwareIdCrc
	{
		public const string ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";

		/// <summary>
		/// Reverse lookup from each symbol to its index in ValidChars, 0 to 31.
		/// </summary>
		private readonly Dictionary<Char, Int32> _symbolToValue;

		public ATHardwareIdCrc()
		{
			_symbolToValue = new Dictionary<char, int>();

			for (int i = 0; i < ValidChars.Length; i++)
			{
				_symbolToValue.Add(ValidChars[i], i);
			}
		}

		public String Get(String hardwareId)
		{
			String prepared = Prepare(hardwareId);

			if (HasInvalidContent(prepared))
			{
				throw new ArgumentException();
			}

			Int32 pos = GetPos(prepared);
			return GetCharacter(pos);
		}

		private String Prepare(String base32)
		{
			String result = base32.Replace("-", "");
			result = result.ToUpper();

			return result;
		}

		private Boolean HasInvalidContent(String toCheck)
		{
			if (String.IsNullOrEmpty(toCheck))
			{
				return true;
			}

			return toCheck.Any(s => !ValidChars.Contains(s));
		}

		private Int32 GetPos(String prepared)
		{
			Int32 sum = GetSum(prepared);
			Int32 index = sum % 32;

			return index;
		}

		private Int32 GetSum(String base32)
		{
			Int32 result = 0;

			for (Int32 p = 0; p < base32.Length; p++)
			{
				Char symbol = base32[p];

				Int32 value = _symbolToValue[symbol];
				// Weight is position + 1: "a-z" becomes "AZ", giving 1×1 + 2×2 = 5, and 5 % 32 = 5
				// selects 'S'. With the at most 31 characters IsValid passes, the sum stays at or
				// below 31 × 496 = 15376.
				value *= p + 1;

				result += value;
			}

			return result;
		}

		private String GetCharacter(Int32 index)
		{
			return ValidChars[index].ToString();
		}

		public Boolean IsValid(String hardwareId)
		{
			if (IsInvalidArgument(hardwareId))
			{
				throw new ArgumentException();
			}

			String extractedCrc = ExtractCrc(hardwareId);

			String hardwareIdWithoutCrc = GetHardwareIdWithoutCrc(hardwareId);
			String expectedCrc = Get(hardwareIdWithoutCrc);

			return AreEqual(extractedCrc, expectedCrc);
		}

		private Boolean IsInvalidArgument(String hardwareId)
		{
			// The length of 32 is checked before dashes are removed, so dashes count toward it and
			// shorten the part that gets summed.
			return (String.IsNullOrEmpty(hardwareId) || (String.IsNullOrWhiteSpace(hardwareId) || (hardwareId.Length != 32)));
		}

		private String ExtractCrc(String hardwareId)
		{
			Int32 pos = hardwareId.Length - 1;
			String result = hardwareId.Substring(pos, length: 1);

			return result;
		}

		private String GetHardwareIdWithoutCrc(String hardwareId)
		{
			Int32 length = hardwareId.Length - 1;
			String result = hardwareId.Substring(0, length);

			return result;
		}

		private Boolean AreEqual(String extractedCrc, String expectedCrc)
		{
			Int32 result = String.Compare(extractedCrc, expectedCrc, StringComparison.InvariantCultureIgnoreCase);

			return (result == 0);
		}
	}
}

using System;
using System.Text;

namespace CALBEREL.Atlas.ExtensionMethods.Exception
{
	/// <summary>
	/// Provides several extension methods for exceptions
	/// </summary>
	public static class ExtensionMethodsException
	{
		/// <summary>
		/// returns a string including all error messages
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static string Resolve(this System.Exception value)
		{
			// Messages run from the outermost exception inward, one per line. A null exception
			// gives an empty string. AggregateException branches other than InnerException are not
			// walked.
			var returnValue = new StringBuilder();

			for (var error = value; error != null; error = error.InnerException)
			{
				if (returnValue.Length > 0)
				{
					returnValue.Append(Environment.NewLine);
				}

				returnValue.Append(error.Message);
			}

			return returnValue.ToString();
		}
	}
}

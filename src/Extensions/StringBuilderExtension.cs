/*
 * Adds an EndsWith test to StringBuilder by comparing its tail.
 */
using System;
using System.Text;

namespace GroundSchool.Core.Extensions
{
	public static class StringBuilderExtension
	{
		/// <summary>
		/// Defaults to a current-culture comparison.
		/// </summary>
		public static bool EndsWith(this StringBuilder sb, string test) => sb.EndsWith(test, StringComparison.CurrentCulture);

		public static bool EndsWith(this StringBuilder sb, string test, StringComparison comparison)
		{
			// A builder shorter than the test string cannot end with it.
			if (sb.Length < test.Length) {
				return false;
			}

			return sb.ToString(sb.Length - test.Length, test.Length).Equals(test, comparison);
		}
	}
}

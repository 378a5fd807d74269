/*
 * Orders strings naturally by splitting each into tokens and comparing the two token streams pair
 * by pair. A token is a whitespace run, a digit run, a decimal-separator mark or a single other
 * character. The nested enumerator splits one string under the comparer's culture, reporting each
 * token's kind in WhatFound and, for digit runs, the parsed value in Digit. Compare advances two
 * enumerators in step and returns on the first differing kind, number or text. If no pair differs,
 * it falls back to the first whitespace difference and then to overall length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ElnoVan
{
	public class NaturalStringComparer : IComparer<string>
	{
		/// <summary>
		/// Member order matters: Compare subtracts these ordinals when token kinds differ, so a
		/// digit run (0) sorts before any separator, which sorts before text (4) and whitespace
		/// (5); "1" against "a" gives 0 - 4 = -4.
		/// </summary>
		private enum ComparePart
		{ Number, CurrencyPoint, NumericPoint, PercentPoint, String, Whitespace }

		private class NativeEnumerator : IEnumerator<string>
		{
			private string m_value;
			private int m_index;
			private StringBuilder subPart = new StringBuilder(30);
			private string[] numericParts;
			private CultureInfo m_culture;

			public ComparePart WhatFound { get; private set; }
			public decimal Digit { get; private set; }

			public NativeEnumerator(string value, CultureInfo culture)
			{
				m_value = value;
				m_culture = culture;
				// Digits are matched against the culture's native digit strings rather than with
				// char.IsDigit.
				numericParts = culture.NumberFormat.NativeDigits;
			}

			public string Current { get { return subPart.ToString(); } }

			public void Dispose()
			{ }

			object System.Collections.IEnumerator.Current { get { return this.subPart.ToString(); } }

			public bool MoveNext()
			{
				if (m_index == m_value.Length)
					return false;

				WhatFound = ComparePart.String;
				var isWhiteSpace = false;

				subPart.Length = 0;
				var startAt = m_index;

				// A whitespace run becomes one token and skips the digit scan below.
				while (m_index < m_value.Length && char.IsWhiteSpace(m_value[m_index]))
				{
					isWhiteSpace = true;
					WhatFound = ComparePart.Whitespace;
					subPart.Append(m_value[m_index]);
					m_index++;
				}

				string temp;
				// The buffer is checked before each append, so once it exceeds 28 characters the
				// run is cut and a longer digit string yields more than one token.
				if (!isWhiteSpace)
					while (m_index < m_value.Length && (temp = IsDigit(m_value, m_index)) != null && subPart.Length <= 28)
					{
						WhatFound = ComparePart.Number;
						subPart.Append(temp);
						m_index += temp.Length;
					}

				if (WhatFound == ComparePart.Whitespace)
					return true;

				decimal decimalVal;
				if (WhatFound == ComparePart.Number)
				{
					// If the run does not parse as a decimal, the scan rewinds to startAt and the
					// first character goes through the checks below on its own.
					if (decimal.TryParse(subPart.ToString(), out decimalVal))
					{
						Digit = decimalVal;
						return true;
					}

					WhatFound = ComparePart.String;
					m_index = startAt;
					subPart.Length = 0;
				}

				// The three separators are tried in this order, so where a culture uses one text
				// for several of them, as the invariant culture does with ".", the token is
				// reported as CurrencyPoint.
				temp = m_culture.NumberFormat.CurrencyDecimalSeparator;
				if (StartsWithAtPoint(m_value, temp, m_index))
				{
					subPart.Append(temp);
					WhatFound = ComparePart.CurrencyPoint;
					m_index += temp.Length;
					return true;
				}

				temp = m_culture.NumberFormat.NumberDecimalSeparator;
				if (StartsWithAtPoint(m_value, temp, m_index))
				{
					subPart.Append(temp);
					WhatFound = ComparePart.NumericPoint;
					m_index += temp.Length;
					return true;
				}

				temp = m_culture.NumberFormat.PercentDecimalSeparator;
				if (StartsWithAtPoint(m_value, temp, m_index))
				{
					subPart.Append(temp);
					WhatFound = ComparePart.PercentPoint;
					m_index += temp.Length;
					return true;
				}

				// Any other character is a one-character String token, so "abc" yields three
				// tokens.
				WhatFound = ComparePart.String;
				subPart.Append(m_value[m_index]);
				m_index++;

				return true;
			}

			private string IsDigit(string s, int index)
			{
				foreach (var numerical in numericParts)
					if (StartsWithAtPoint(s, numerical, index))
						return numerical;

				return null;
			}

			public void Reset()
			{
				m_index = 0;
				subPart.Length = 0;
			}

			/// <summary>
			/// True only when all of value matches at searchIndex; running off the end of searching
			/// returns false.
			/// </summary>
			private bool StartsWithAtPoint(string searching, string value, int searchIndex)
			{
				int valueIndex = 0;
				for (; searchIndex < searching.Length && valueIndex < value.Length; searchIndex++, valueIndex++)
					if (searching[searchIndex] != value[valueIndex])
						return false;

				return valueIndex == value.Length;
			}
		}

		private CultureInfo m_culture;

		/// <summary>
		/// Provides a NaturalStringComparer that uses the current UI culture
		/// </summary>
		public static NaturalStringComparer UiCultureInstance { get; private set; }

		/// <summary>
		/// Provides a NaturalStringComparer that uses the invariant culture
		/// </summary>
		public static NaturalStringComparer InvariantInstance { get; private set; }

		static NaturalStringComparer()
		{
			// The UI culture is read once, when the type initializes, and later changes to
			// CurrentUICulture do not reach this instance.
			UiCultureInstance = new NaturalStringComparer(CultureInfo.CurrentUICulture);
			InvariantInstance = new NaturalStringComparer(CultureInfo.InvariantCulture);
		}

		public NaturalStringComparer(CultureInfo culture)
		{
			if (culture == null)
				throw new ArgumentNullException("culture");

			m_culture = culture;
		}

		/// <summary>
		/// null sorts before any string and equals another null.
		/// </summary>
		public int Compare(string x, string y)
		{
			// Handle the easy cases first
			if (x == null)
				if (y != null)
					return -1;
				else
					return 0;
			if (y == null)
				return 1;

			// Get an iterator
			var enum1 = new NativeEnumerator(x, m_culture);
			var enum2 = new NativeEnumerator(y, m_culture);

			int result;
			var whiteSpaceResult = 0;
			// The non-short-circuit & in the loop condition advances both enumerators on every
			// pass, so more1 and more2 are both current after the loop.
			bool more1, more2;
			// The loop stops as soon as either string runs out of tokens. The string that runs
			// out of tokens first then sorts first.
			while ((more1 = enum1.MoveNext()) & (more2 = enum2.MoveNext()))
			{
				if (enum1.WhatFound != enum2.WhatFound)
				{
					// More artibrarily decided. 
					return (int)enum1.WhatFound - (int)enum2.WhatFound;
				}

				if (enum1.WhatFound == ComparePart.Number)
				{
					// Numbers compare by value, so "file9" against "file10" reaches 9 against 10
					// and returns negative, while "07" and "7" tie here.
					result = enum1.Digit.CompareTo(enum2.Digit);
					if (result != 0)
						return result;
				}
				else if (enum1.WhatFound == ComparePart.String)
				{
					// Text tokens use string.CompareTo, which compares with the current culture
					// rather than m_culture.
					result = enum1.Current.CompareTo(enum2.Current);
					if (result != 0)
						return result;
				}
				else if (enum1.WhatFound == ComparePart.Whitespace && whiteSpaceResult == 0)
				{
					// GIST - This is a weird case, but only set the whitespace result if
					// all these preceeding what-founds were equal.
					whiteSpaceResult = enum1.Current.CompareTo(enum2.Current);
				}
			}

			if (more1 != more2)
				return more1 ? 1 : -1;

			// If all previous parts were the same and there was whitespace, then the
			// whitespace difference is the larger one.
			if (whiteSpaceResult != 0)
				return whiteSpaceResult;

			// Equal token streams still differ by length: "007" and "7" both yield the number 7,
			// and 3 - 1 = 2 puts "7" first.
			return x.Length - y.Length;
		}
	}
}

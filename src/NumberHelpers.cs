/*
 * Parses strings into numbers without throwing, returning 0 or a given default on failure;
 * ParseFontSize is the exception and can throw. To yields inclusive integer ranges. The Invariant
 * variants fix the culture, so "1,234.5" parses the same on every machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
  public static class NumberHelpers
  {
    public static int TryParseInt(this string s)
    {
      // Uses the current culture; int.TryParse sets value to 0 on failure, so "abc" gives 0.
      int value;
      int.TryParse(s, out value);
      return value;
    }

    static FontSizeConverter fontSizeConverter = new FontSizeConverter();

    public static double ParseFontSize(this string s)
    {
      // FontSizeConverter accepts unit suffixes and returns device-independent pixels, so "12pt"
      // gives 16; text it can't read throws.
      return Convert.ToDouble(fontSizeConverter.ConvertFrom(null, CultureInfo.InvariantCulture, s), CultureInfo.InvariantCulture);
    }

    public static double TryParseDouble(this string s, IFormatProvider ifp, double defaultValue)
    {
      // Allows surrounding spaces, a sign, a decimal point, thousands separators and an exponent,
      // so " -1,234.5e1 " gives -12345 with the invariant culture.
      if (!double.TryParse(s,
        NumberStyles.AllowLeadingWhite
        | NumberStyles.AllowTrailingWhite
        | NumberStyles.AllowLeadingSign
        | NumberStyles.AllowDecimalPoint
        | NumberStyles.AllowThousands
        | NumberStyles.AllowExponent,
        ifp,
        out var value))
      {
        return defaultValue;
      }
      return value;
    }

    public static double TryParseDoubleInvariant(this string s)
    {
      return TryParseDouble(s, CultureInfo.InvariantCulture, 0);
    }

    public static double TryParseDoubleInvariant(this string s, double defaultValue)
    {
      return TryParseDouble(s, CultureInfo.InvariantCulture, defaultValue);
    }

    public static int TryParseInt32(this string s, IFormatProvider ifp, int defaultValue)
    {
      // NumberStyles.Integer permits only whitespace and a sign, so "1,000" falls back to the
      // default.
      if (!int.TryParse(s,
        NumberStyles.Integer,
        ifp,
        out var value))
      {
        return defaultValue;
      }
      return value;
    }

    public static int TryParseInt32Invariant(this string s)
    {
      return TryParseInt32(s, CultureInfo.InvariantCulture, 0);
    }

    public static int TryParseInt32Invariant(this string s, int defaultValue)
    {
      return TryParseInt32(s, CultureInfo.InvariantCulture, defaultValue);
    }

    public static IEnumerable<int> To(this int first, int last)
    {
      // Both ends are included: 1.To(3) yields 1, 2, 3, and a first value greater than last yields
      // nothing.
      for (int i = first; i <= last; i++)
      {
        yield return i;
      }
    }
  }
}

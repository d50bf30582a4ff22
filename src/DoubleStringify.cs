/*
 * Turns a double into short text with a magnitude suffix, such as 1.23K or 4.5M. Both methods
 * round to a whole number, strip three digits at a time and count the steps to pick a suffix. Past
 * Q, the suffix becomes two letters from the alphabet table. Stringify returns one string and
 * raises a kept part that ends in 9. GetFormattedNumber returns the digits and the suffix apart,
 * truncated.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class DoubleStringify : MonoBehaviour
{
    /// <summary>
    /// Holds the number text and the suffix separately, as GetFormattedNumber returns them.
    /// </summary>
    public struct FormattedNumber
    {
        public string value;

        public string unit;

        public FormattedNumber(string value, string unit)
        {
            this.value = value;
            this.unit = unit;
        }
    }

    /// <summary>
    /// Gives the letters for two-letter suffixes once the named ones run out.
    /// </summary>
    private static string[] alphabet = "a b c d e f g h i j k l m n o p q r s t u v w x y z".Split(' ');

    public static string[] suffixes = new string[6]
    {
        string.Empty,
        "K",
        "M",
        "B",
        "T",
        "Q"
    };

    public static string Stringify(double nb, int precision = 2)
    {
        // Each stripped group has only three digits, so a precision above 3 could not be filled.
        precision = Mathf.Min(precision, 3);
        string integerPart = nb.ToString("F0");
        string decimalPart = string.Empty;
        int suffixIndex = 0;
        // Each pass strips three digits, and decimalPart keeps the group right after the leading
        // one. 1234567 gives "1", "234" and index 2, which is M. A minus sign is not a digit.
        while (integerPart.TrimStart('-').Length >= 4)
        {
            decimalPart = integerPart.Substring(integerPart.Length - 3);
            integerPart = integerPart.Substring(0, integerPart.Length - 3);
            suffixIndex++;
        }
        if (precision < decimalPart.Length)
        {
            decimalPart = decimalPart.Substring(0, precision);
        }
        int lastDigits = 0;
        if (decimalPart != string.Empty)
        {
            // Only the last kept digit is tested below, and % 100 leaves it unchanged.
            lastDigits = int.Parse(decimalPart) % 100;
        }
        string result = string.Empty;
        // A kept part ending in 9 gets one unit of its last place added. 1290000 at precision 2
        // becomes 1.29 + 0.01 and shows as 1.3M. The parts are read with a dot whatever the culture.
        if (lastDigits % 10 - 9 == 0)
        {
            result = System.Math.Round(double.Parse(integerPart + "." + decimalPart, CultureInfo.InvariantCulture) + System.Math.Pow(10, -precision), precision).ToString();
        }
        else if (decimalPart == "00")
        {
            // This happens at precision 2 when the kept digits are zeros, so 5000000 shows as 5M
            // rather than 5.00M.
            result = integerPart;
        }
        else
        {
            // Formatting the parsed double drops trailing zeros, so 1.20 shows as 1.2.
            result = double.Parse(integerPart + "." + decimalPart, CultureInfo.InvariantCulture).ToString();
        }
        string suffix;
        // With six named suffixes, step 6 gives aa, step 7 gives ab and step 32 gives ba.
        if (suffixIndex >= suffixes.Length)
        {
            suffixIndex -= suffixes.Length;
            string firstLetter = alphabet[Mathf.FloorToInt((float)suffixIndex / alphabet.Length)];
            string secondLetter = alphabet[suffixIndex % alphabet.Length];
            suffix = firstLetter + secondLetter;
        }
        else
        {
            suffix = suffixes[suffixIndex];
        }
        return result + suffix;
    }

    /// <summary>
    /// Uses the same grouping as Stringify but skips the 9 adjustment and keeps trailing zeros. For
    /// example, 1290000 at precision 2 gives 1.29 and M.
    /// </summary>
    public static FormattedNumber GetFormattedNumber(double nb, int precision)
    {
        precision = Mathf.Min(precision, 3);
        string integerPart = nb.ToString("F0");
        string decimalPart = string.Empty;
        int suffixIndex = 0;
        string suffix;
        while (integerPart.TrimStart('-').Length >= 4)
        {
            decimalPart = integerPart.Substring(integerPart.Length - 3);
            integerPart = integerPart.Substring(0, integerPart.Length - 3);
            suffixIndex++;
        }
        if (suffixIndex >= suffixes.Length)
        {
            suffixIndex -= suffixes.Length;
            string firstLetter = alphabet[Mathf.FloorToInt((float)suffixIndex / alphabet.Length)];
            string secondLetter = alphabet[suffixIndex % alphabet.Length];
            suffix = firstLetter + secondLetter;
        }
        else
        {
            suffix = suffixes[suffixIndex];
        }
        if (precision < decimalPart.Length)
        {
            decimalPart = decimalPart.Substring(0, precision);
        }
        // A dot is added only when kept digits remain, so 999 stays 999.
        decimalPart = ((decimalPart.Length <= 0) ? decimalPart : ("." + decimalPart));
        return new FormattedNumber(integerPart + decimalPart, suffix);
    }
}

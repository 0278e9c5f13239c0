/*
 * Formats values for display. Durations are shown in the largest unit that fits, large numbers get
 * a metric suffix, and WordByNumber picks the Russian noun form that agrees with a count.
 */
using System;

public class TextUtils
{
    static readonly string[] suffixes = { "", "k", "M", "G", "T", "P" };
    static readonly string[] timeUnits = { "мс", "с", "мин", "ч", "сут", "мес", "лет" };
    static readonly long[] timeSizes = { 0, 1000, 60000, 3600000, 86400000, 2592000000, 31536000000 };
    
    /// <summary>
    /// Checks units from largest to smallest, divides by the first size not above ms and rounds to
    /// one decimal. A month counts as 30 days and a year as 365. Example: 90000 ms gives "1.5 мин".
    /// Below 1000 the value stays in мс.
    /// </summary>
    public static string GetTimeUnits(long ms)
    {
        var unit = timeUnits[0];
        double time = ms;
        for (var i = timeSizes.Length - 1; i >= 1; i--) {
            if (time >= timeSizes[i]) {
                time /= timeSizes[i];
                unit = timeUnits[i];
                break;
            }
        }
        return string.Format("{0} {1}", System.Math.Round(time, 1), unit);
    }

    /// <summary>
	/// Округление до единиц, тысяч.
	/// </summary>
	/// <param name="n">Число.</param>
	public static string GetNumericSuffix(double n)
    {
		var suffix = "";
        // Divides by 1000 per step and stops at P. Example: 1234567 becomes 1.23 with suffix M,
        // which rounds to "1M". Values under 1000 are only rounded.
        for (var i = 0; (n >= 1000) && (i < suffixes.Length - 1); i++)
        {
            n /= 1000;
            suffix = suffixes[i + 1];
        }
        n = (int)Math.Round(n);
        return n.ToString() + suffix;
    }

    public static string WordByNumber(
        int    number,
        string nominative,
        string accusative,
        string genitive
    ) {
        // Example: 21 takes the first form, 23 the second, and 25 and 112 the third.
        number = Math.Abs(number);
        // Numbers whose last two digits are 11 to 20 (11, 112, 214) always take the third form
        // whatever the last digit.
        if (number % 100 >= 11 && number % 100 <= 20) {
            return genitive;
        }
        var lastDigit = number % 10;
        if (lastDigit == 0) {
            return genitive;
        } else if (lastDigit == 1) {
            return nominative;
        } else if (lastDigit >= 2 && lastDigit <= 4) {
            return accusative;
        } else if (lastDigit >= 5) {
            return genitive;
        } else {
            return nominative;
        }
    }
}

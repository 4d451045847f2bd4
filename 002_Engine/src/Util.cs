/*
 * Static helpers that format credit amounts and convert UTC times to Pacific time or to the
 * machine's local time.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Holds utility functions typically found in other languages
/// </summary>
class Util
{
    public enum DecimalFormat
    {
        NoDecimals,
        OptionalDecimals,
        NoDecimalsOverMillion,
        ShowDecimals
    }

    public Util()
    {

    }

    //Converts 1000 to 1,000.  Can round to 1K if necessary.
    public static string CreditFormat(double value, bool roundToThousands = false, bool roundToMillions = false, DecimalFormat decimalFormat = DecimalFormat.OptionalDecimals)
    {
        // Millions are checked first, and both tests are strict, so exactly 1,000 with
        // roundToThousands prints 1,000 with no K.
        string suffix = string.Empty;

        if (roundToMillions && value > 1000000)
        {
            suffix = "M";
            value = value / 1000000;
        }
        else if (roundToThousands && value > 1000)
        {
            suffix = "K";
            value = value / 1000;
        }

        bool showDecimal = true;
        // ShowDecimals has no case and keeps two decimals. NoDecimalsOverMillion tests the already
        // scaled value, so 2,500,000 rounded to millions becomes 2.5 and prints 2.50M.
        switch (decimalFormat)
        {
            case DecimalFormat.NoDecimals:
                showDecimal = false;
                break;
            case DecimalFormat.NoDecimalsOverMillion:
                if (value > 1000000)
                {
                    showDecimal = false;
                }
                break;
            case DecimalFormat.OptionalDecimals:
                if ((value % 1) == 0)
                {
                    showDecimal = false;
                }
                break;
        }

        if (!showDecimal)
        {
            // The #,###0 pattern groups thousands with the current culture's separator and rounds,
            // so 1234.6 prints 1,235.
            return string.Format("{0:#,###0}{1}", value, suffix);
        }
        return string.Format("{0:#,###0.00}{1}", value, suffix);
    }

    #region Timezone Functions

    public static DateTime? ToPST(DateTime? utc)
    {
        if (utc.HasValue)
        {
            return ToPST(utc.Value);
        }

        return null;
    }

    public static DateTime ToPST(DateTime utc)
    {
        // Eight hours behind UTC, seven while daylight saving runs: from the second Sunday of
        // March, 2:00 PST (10:00 UTC), to the first Sunday of November, 2:00 PDT (9:00 UTC).
        DateTime dstStart = new DateTime(utc.Year, 3, 8, 10, 0, 0), dstEnd = new DateTime(utc.Year, 11, 1, 9, 0, 0);
        // (7 - DayOfWeek) % 7 counts the days to the next Sunday, or 0 when the day already is
        // one; a Wednesday (3) moves forward 4 days.
        dstStart = dstStart.AddDays((7 - (int)dstStart.DayOfWeek) % 7);
        dstEnd = dstEnd.AddDays((7 - (int)dstEnd.DayOfWeek) % 7);
        int offset = utc >= dstStart && utc < dstEnd ? 7 : 8;

        return utc.Subtract(TimeSpan.FromHours(offset));
    }

    public static DateTime PSTNow()
    {
        return ToPST(DateTime.UtcNow);
    }

    public static DateTime Now()
    {
        return DateTime.Now;
    }

    /// <summary>
    /// SpecifyKind relabels the value as UTC without shifting it, so ToLocalTime converts even an
    /// Unspecified or Local input as though it were UTC.
    /// </summary>
    public static DateTime ConvertToLocal(DateTime utc)
    {
        DateTime inputTime = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        return inputTime.ToLocalTime();
    }

    #endregion

}

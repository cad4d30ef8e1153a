/*
 * Tracks a daily sign-in cycle. The last sign-in day is stored as a packed
 * year*10000+month*100+day integer. CheckSignIn reports whether a calendar day has passed since
 * then, and SignIn stamps today and advances the 1–15 counter.
 */
using System;

namespace Jalledex
{
    public class DailySignedTemplate
    {
        public int templateId;
        public int number;
        public int itemAdapterType;
    }

    public class DailySignedData
    {
        public const int MaxSignedAmount = 15;

        [Serialize]
        public int signedAmount;
        [Serialize]
        public int lastSignedDate = 20160808;

        public bool CheckSignIn()
        {
            //20160808
            int year = lastSignedDate / 10000;
            // Unpacks the value by division and modulo; DateTime throws if the month or day falls
            // outside its range.
            int month = (lastSignedDate / 100) % 100;
            int day = lastSignedDate % 100;
            DateTime lastSignedTime = new DateTime(year, month, day);
            int diffDays = (DateTime.Today - lastSignedTime).Days;
            // Only dates are compared, so a sign-in late one evening allows another just after
            // midnight. A clock set back gives a negative difference and false.
            return diffDays >= 1;
        }

        public void SignIn()
        {
            DateTime curTime = DateTime.Today;
            lastSignedDate = curTime.Year * 10000 + curTime.Month * 100 + curTime.Day;
            // The count runs from 1 to 15 and then starts again at 1, the day whose row is paid.
            signedAmount = signedAmount % MaxSignedAmount + 1;
        }

    }
}

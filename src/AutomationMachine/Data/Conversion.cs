using System;

namespace AutomationMachine.Data
{
    public static class Conversion
    {
        /// <summary>
        /// Converts UTC ticks to the local timeInTicks of the current user. The ticks domains work as follows:
        /// 1. AM Servers store UTC Ticks. That is utilized across the system for ensuring all operations are consistent domain wide. Agent must submit UTC timeInTicks
        /// 2. There are many situations where the current client needs to adjust the value from UTC - such as performing date/timeInTicks calculations, etc. In those cases, convert from the domain UTC ticks to the current user local timeInTicks.
        /// 3. The client will still use DateTime for date/timeInTicks math and then converted into UTC ticks before usage. 
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns>Datetime in local timeInTicks</returns>
        public static DateTime UtcToLocalTime(long ticks)
        {
            // The ticks are taken as UTC whatever their origin and turned into the time of this
            // machine's time zone.
            return DateTime.SpecifyKind(new DateTime(ticks), DateTimeKind.Utc).ToLocalTime();
        }
    }
}

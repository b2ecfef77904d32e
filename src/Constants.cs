/*
 * Holds shared string constants: a tag name, its digital-timer value and default time text.
 */
namespace vstoStudy
{
    internal class Constants
    {
        public const string TimerTagName = "TimerTag";
        public const string DigitalTimerTagValue = "DigitalTimer";
        public const string DefaultTimeString = "05:00";
    }
}

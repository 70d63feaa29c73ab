// Stand-in for nHapi's NHapi.Base.Model.Primitive.TSComponentOne: the date/time (DTM) component of TS,
// YYYY[MM[DD[HH[MM[SS[.S[S[S[S]]]]]]]]][+/-ZZZZ].
using System.Globalization;
using System.Text.RegularExpressions;

namespace NHapi.Base.Model.Primitive
{
    public class TSComponentOne : AbstractPrimitive
    {
        private static readonly Regex mFormat = new Regex(@"^(\d{4})(\d{2})?(\d{2})?(\d{2})?(\d{2})?(\d{2}(?:\.\d{1,4})?)?([+-]\d{4})?$");

        public void SetLongDate(DateTime value)
        {
            Value = value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Missing parts count as their lowest value; a value with an offset is turned into local time.
        /// </summary>
        public DateTime GetAsDate()
        {
            var match = mFormat.Match(Value ?? string.Empty);
            if (!match.Success)
            {
                throw new HL7Exception($"'{Value}' is not an HL7 date/time");
            }

            int Part(int group, int empty) => match.Groups[group].Success ? int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture) : empty;
            var seconds = match.Groups[6].Success ? decimal.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture) : 0m;
            var time = new DateTime(Part(1, 0), Part(2, 1), Part(3, 1), Part(4, 0), Part(5, 0), 0).AddTicks((long)(seconds * TimeSpan.TicksPerSecond));

            if (!match.Groups[7].Success)
            {
                return time;
            }
            var zone = match.Groups[7].Value;
            var offset = new TimeSpan(int.Parse(zone.Substring(1, 2)), int.Parse(zone.Substring(3, 2)), 0);
            return new DateTimeOffset(time, zone[0] == '-' ? -offset : offset).LocalDateTime;
        }
    }
}

using System;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using syriRia.eTerminalService.extPlugin.dalraVel.HL7.Model;
using syriRia.eTerminalService.ExternalAPI.Core;
using syriRia.eTerminalService.ExternalAPI.Term;
using NHapi.Base.Model;
using NHapi.Base.Util;

namespace syriRia.eTerminalService.extPlugin.dalraVel
{
    internal static class Utility
    {
        /// <summary>
        /// Returns the requested amount of chars of the requested string.
        /// If the string is shorter than the passed count, the full string is returned
        /// </summary>
        /// <param name="str">The string to cut.</param>
        /// <param name="count">The maximum amount of chars to return.</param>
        /// <returns>The cutted string.</returns>
        public static string GetSubString(string str, int count)
        {
            // Null and empty input come back unchanged, so a null string stays null rather than
            // becoming an empty string.
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Clamping to the string length keeps Substring from throwing when count exceeds it;
            // for example "Smith" with count 3 gives "Smi" and with count 10 gives "Smith". A
            // negative count still throws.
            var end = Math.Min(str.Length, count);
            return str.Substring(0, end);
        }

        /// <summary>
        /// Converts an extSex retrieved form eTVPS to a HL7 Sex
        /// </summary>
        /// <param name="sex">The eTVPS sex</param>
        /// <returns>HL7 Sex</returns>
        public static Hl7Sex Convert(this extSex sex)
        {
            // Every value other than the four named ones, including any value added to extSex
            // later, maps to HL7 U.
            switch (sex)
            {
                case extSex.FEMALE:
                    return Hl7Sex.F;
                case extSex.male:
                    return Hl7Sex.M;
                case extSex.Other:
                    return Hl7Sex.O;
                case extSex.ANY:
                    return Hl7Sex.A;
                default:
                    return Hl7Sex.U;
            }
        }

        /// <summary>
        /// Converts an HL7 Sex to an eTVPS sex
        /// </summary>
        /// <param name="sex">The HL7 sex</param>
        /// <returns>eTSVP sex</returns>
        public static extSex Convert(this Hl7Sex sex)
        {
            // Every value other than F, M, O and A falls back to Unknown, so converting an extSex
            // to HL7 and back is lossless only for those four.
            switch (sex)
            {
                case Hl7Sex.F:
                    return extSex.FEMALE;
                case Hl7Sex.M:
                    return extSex.male;
                case Hl7Sex.O:
                    return extSex.Other;
                case Hl7Sex.A:
                    return extSex.ANY;
                    default:
                    return extSex.Unknown;
            }
        }
    }
}

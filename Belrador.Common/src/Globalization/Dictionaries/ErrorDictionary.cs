/*
 * Holds a fixed table of numeric error codes with their English texts, and builds user-facing
 * error strings from it. The table is built once, when the class is first used, and kept in the
 * static Errors property. Every formatting method looks up its key there with the indexer, so a
 * code with no entry throws KeyNotFoundException rather than giving a fallback text. Codes are
 * grouped in numeric bands by instrument or module. Each message starts with "Error: <code>." or a
 * custom prefix before any values are added, and two read-only properties rebuild the texts for
 * codes 2 and 1 on each read.
 */
using System.Collections.Generic;

namespace Belrador.Common.Globalization.Dictionaries
{
    /// <summary>
    /// All members are static and share the one table. Errors returns the same mutable Dictionary
    /// instance to every caller, so an entry added or changed through it is seen by all later
    /// message calls.
    /// </summary>
    public static class ErrorDictionary
    {
        // Belrador Error Codes
        private static Dictionary<int, string> GetErrorDictionary()
        {
            // The collection initializer calls Add for each pair, so a duplicate key throws
            // ArgumentException while the type is initialising; that makes every member of the
            // class fail, not just the duplicated code. Keys are sparse: there is no entry for 7,
            // 104, 2015 or most numbers between bands, and lookups of those throw. Codes 300 to
            // 303 use ordinary strings with a carriage return that splits the text into two lines,
            // because the @ verbatim strings used elsewhere would keep \r as two literal
            // characters.
            return new Dictionary<int, string>()
            {
                // General Error
                { 1, "Critical Step Exception." },

                // Instrument Errors
                { 2, @"Instrument is not communicating."},
                { 3, @"Out of range."},
                { 4, @"Instrument 7200 is not communicating."},
                { 5, @"Instrument 7650 is not communicating."},
                { 6, @"Invalid Configuration File Loaded"},
                { 8, @"Instrument 7410 is not communicating."},

                { 42, @"The meaning of life is 42."},

                // GCU Errors
                { 100, @"PlateHeater: Overheated. turning off zone."},
                { 101, @"PlateHeater: Negative temperature detected turning off zone."},
                { 102, @"Trap: Overheated. turning off zone."},
                { 103, @"Trap: Negative temperature detected turning off zone."},
                { 105, @"Took longer than 15 minutes to cool traps."},
                { 106, @"Unable to find sequence item."},
                { 107, @"Sequence status is incorrect."},
                { 108, @"Method not selected."},
                { 109, @"Unable to load method."},
                { 110, @"GC Timed Out."},
                { 111, @"Invalid Method Extension."},
                { 112, @"Inlet must be selected for sample volumes greater than zero."},
                { 113, @"Invalid Position." },
                { 114, @"Invalid Heated Sample Analysis." },
                { 115, @"Invalid Sample Analysis." },

                // EMFC Errors
                { 206, @"No Samples Can Be Ran"},

                // 3900C Errors (Line Item 300-399)
                { 300, "High Vac Pump Overheat\rSafety Tripped"},
                { 301, "Possible Rough Pump Valve Leak\rSafety Tripped"},
                { 302, "Low RPM Duration Exceeded\rSafety Tripped"},
                { 303, "Above Max Allowed Psia\rSafety Tripped"},
                { 304, @"Unable to load method file"},
                { 305, @"A cleaning run requires at least 1 cycle"},

                // 8000 Dilution System Errors (Line Item 400=499)
                { 400, @"Load Method or Select New Method to begin a new dilution.  The current dilution report will be lost unless saved"},
                { 401, @"Dilution Method - Method Channel configuration mismatch - use the update button or load a matching channel configuration"},
                { 402, @"Dilution Method - Current psia must be below the target psia to proceed"},
                { 403, @"Dilution Method - Target Final Psia must be at least 15 psia"},
                { 404, @"Dilution Method - Target Final Psia can be no greater than 50 psia"},
                { 405, @"Dilution Method - Target Psid cannot be below 0.47, increase target final psia or lower the dilution factor"},
                { 406, @"Dilution Method - The current method contains only diluent - use Pressurize for diluent only fills"},
                { 407, @"Dilution Method - Current psia must be between 5 and 15 psia to top off standard"},
                { 408, @"Dilution Method - Current psia must be below 1 psia for a standard dilution or between 5 and 15 psia to top off"},
                { 409, @"Dilution Method - Final Diluent Psid must be at least 1 psid. Increase Dilution Factor or increase Target Final Psia"},
                { 410, @"Flush Method - At least one channel must be selected before running a flush"},
                { 411, @"Flush Method - All flush durations are 0.  Input a duration greater than zero to run a flush"},
                { 420, @"Pressurize Method - Select a container type to continue"},
                { 421, @"Pressurize Method - Select how to pressurize to continue"},
                { 422, @"Pressurize Method = Select a factor option to continue"},
                { 423, @"Pressurize Method - Target Pressure must be greater than 0 psia"},
                { 424, @"Pressurize Method - Target Pressure for glass bottles cannot exceed 22 psia"},
                { 425, @"Pressurize Method - Target Pressure cannot exceed 50 psia"},
                { 426, @"Pressurize Method - Target Pressure must be greater than current pressure"},
                { 430, @"Spike Method - Select a container type to continue"},
                { 431, @"Spike Method - Select how to spike to continue"},
                { 432, @"Spike Method = Select a factor option to continue"},
                { 433, @"Spike Method - Target Pressure must be greater than 0 psia"},
                { 434, @"Spike Method - Target Pressure for glass bottles cannot exceed 22 psia"},
                { 435, @"Spike Method - Target Pressure cannot exceed 50 psia"},
                { 436, @"Spike Method - Target Pressure must be greater than current pressure"},
                { 437, @"Spike Method - At least one channel must be selected to continue"},
                { 440, @"Manual Control - At least one channel must be selected"},
                { 450, @"Sampler QA Method - MFC Max Flow Rate must be between 5 to 55 cc/min"},
                { 499, @"System - Current pressure has exceeded the maximum allowed psia.  Reduce pressure to resume operation"},

                // 7200 Error Messages
                { 700, @"Gripper: Overheated. turning off zone."},
                { 701, @"Gripper: Negative temperature detected turning off zone."},
                { 702, @"Transfer Line: Overheated. turning off zone."},
                { 703, @"Transfer Line: Negative temperature detected turning off zone."},
                { 704, @"Oven: Overheated. turning off zone."},
                { 705, @"Oven: Negative temperature detected turning off zone."},
                { 706, @"Chiller A: Overheated. turning off zone."},
                { 707, @"Chiller A: Negative temperature detected turning off zone."},
                { 708, @"Chiller B: Overheated. turning off zone."},
                { 709, @"Chiller B: Negative temperature detected turning off zone."},
                { 710, @"Injector: Overheated. turning off zone."},
                { 711, @"Injector: Negative temperature detected turning off zone."},
                { 712, @"Homing Failed."},
                { 713, @"Saving Injection Time."},
                { 714, @"Saving Header."},
                { 715, @"Saving Sample Data."},
                { 716, @"PlateHeater: Overheated. Turning off zone."},
                { 717, @"PlateHeater: Negative temperature Detected Turning off zone."},
                { 718, @"DehydrationTrap: Overheated. Turning off zone."},
                { 719, @"DehydrationTrap: Negative temperature Detected Turning off zone."},
                { 720, @"TenaxFan: Overheated. Turning off zone."},
                { 721, @"TenaxFan: Negative temperature Detected Turning off zone."},
                { 722, @"TenaxTrapHeater: Overheated. Turning off zone."},
                { 723, @"TenaxTrapHeater: Negative temperature Detected Turning off zone."},
                { 724, @"TransferLineToGC: Overheated. Turning off zone."},
                { 725, @"TransferLineToGC: Negative temperature Detected Turning off zone."},
                { 726, @"Dehydration Trap: Overheated. Turning off zone." },
                { 727, @"Loop Block: Overheated. turning off zone."},
                { 728, @"Loop Block: Negative temperature detected turning off zone."},
                { 729, @"Line to Junction: Overheated. turning off zone."},
                { 730, @"Line to Junction: Negative temperature detected turning off zone."},
                { 731, @"Transfer Line to 7200: Overheated. turning off zone."},
                { 732, @"Transfer Line to 7200: Negative temperature detected turning off zone."},

                // 7100 GC Error Messages
                { 1001, @"Trap 1: Overheated. turning off zone."},
                { 1002, @"Trap 1: Negative temperature detected turning off zone."},
                { 1003, @"Trap 2: Overheated. turning off zone."},
                { 1004, @"Trap 2: Negative temperature detected turning off zone."},
                { 1005, @"Trap 3: Overheated. turning off zone."},
                { 1006, @"Trap 3: Negative temperature detected turning off zone."},
                { 1007, @"InletToTraps: Overheated. turning off zone."},
                { 1008, @"InletToTraps: Negative temperature detected turning off zone."},
                { 1009, @"TransferLineToTraps: Overheated. turning off zone."},
                { 1010, @"TransferLineToTraps: Negative temperature detected turning off zone."},
                { 1011, @"Focuser: Overheated. turning off zone."},
                { 1012, @"LoopValvePlate: Overheated. turning off zone."},
                { 1013, @"LoopValvePlate: Negative temperature detected turning off zone."},
                { 1014, @"H1H2: Overheated. turning off zone."},
                { 1015, @"H1H2: Negative temperature detected turning off zone."},
                { 1016, @"Oven required for heated analysis."},

                // 1900 Error Codes
                { 1900, @"No compatible item found for this channel."},

                // 7650 HVC Error Codes
                { 2000, @"7200 Error code not found."},
                { 2001, @"Trap 1: Overheated. Turning off zone."},
                { 2002, @"Trap 2: Overheated. Turning off zone."},
                { 2003, @"M1 BulkHead: Overheated. Turning off zone."},
                { 2004, @"M1 BulkHead: Negative temperature detected turning off zone."},
                { 2005, @"M2 BulkHead: Overheated. Turning off zone."},
                { 2006, @"M2 BulkHead: Negative temperature detected turning off zone."},
                { 2007, @"Front Rotary: Overheated. Turning off zone."},
                { 2008, @"Front Rotary: Negative temperature detected turning off zone."},
                { 2009, @"Back Rotary: Overheated. Turning off zone."},
                { 2010, @"Back Rotary: Negative temperature detected turning off zone."},
                { 2011, @"GC Transfer Line: Overheated. Turning off zone."},
                { 2012, @"GC Transfer Line: Negative temperature detected turning off zone."},
                { 2013, @"Sample Transfer Line: Overheated. Turning off zone."},
                { 2014, @"Sample Transfer Line: Negative temperature detected turning off zone."},

                // M4000
                { 4001, @"Rotary Valve: Overheated.  Turning off zone" },
                { 4002, @"Rotary Valve: Negative temperature detected turning off zone." },
                { 4003, @"Transfer Line: Overheated.  Turning off zone" },
                { 4004, @"Transfer Line: Negative temperature detected turning off zone." },
                { 4005, @"Sample: Overheated.  Turning off zone" },
                { 4006, @"Sample: Negative temperature detected turning off zone." }
            };
        }

        // Belrador Errors
        public static Dictionary<int, string> Errors { get; } = GetErrorDictionary();

        /// <summary>
        /// Builds the standard form, e.g. key 110 gives "Error: 110. GC Timed Out.". An unknown key
        /// throws KeyNotFoundException from the indexer.
        /// </summary>
        public static string GetErrorMessage(int key)
        {
            return $"Error: {key}. {Errors[key]}";
        }

        // Alias for the instrument not communicating error
        public static string NotCommunicating => GetErrorMessage(2);

        // Alias for CriticalStepException
        public static string CriticalStepException => GetErrorMessage(1);

        // Key of the 1900 no compatible item error
        public const int E1900Incompatible = 1900;

        /// <summary>
        /// Overload that replaces the word "Error" with a caller label, e.g. (110, "GCU") gives
        /// "GCU: 110. GC Timed Out.".
        /// </summary>
        public static string GetErrorMessage(int key, string customPrefix)
        {
            // A null, empty or whitespace label would leave the message starting with a bare colon
            // or blanks, so it falls back to the standard "Error" form instead.
            if (string.IsNullOrWhiteSpace(customPrefix))
                return GetErrorMessage(key);

            // Same layout as the standard form with the label in place of "Error"; the text still
            // comes from Errors, so an unknown key throws here too.
            return $"{customPrefix}: {key}. {Errors[key]}";
        }

        /// <summary>
        /// Appends the checked value and the allowed range after the text, with the unit after both
        /// the value and the maximum. Example: (3, "60", "15", "50", "psia") gives "Error: 3. Out
        /// of range. 60 psia Range: 15 to 50 psia". With the default empty unit the spaces around
        /// it stay, so the text has a double space before "Range:" and ends with a space.
        /// </summary>
        public static string GetRangeErrorMessage(int key, string value, string min, string max, string unitOfMeasure = "")
        {
            return $"Error: {key}. { Errors[key] } { value } { unitOfMeasure } Range: { min } to { max } { unitOfMeasure }";
        }

        /// <summary>
        /// Integer overload with the same layout as the string one, and the numbers are written
        /// unformatted, e.g. (3, 60, 15, 50) gives "Error: 3. Out of range. 60  Range: 15 to 50 ".
        /// </summary>
        public static string GetRangeErrorMessage(int key, int value, int min, int max, string unitOfMeasure = "")
        {
            return $"Error: {key}. { Errors[key]} {value} {unitOfMeasure } Range: { min } to { max } { unitOfMeasure}";
        }

        /// <summary>
        /// Double overload: interpolation formats each number by the current culture's default, so
        /// 0.47 may appear as "0,47" under a culture with a comma decimal separator. No rounding is
        /// applied, so a value such as 1.0/3 prints as a long fraction.
        /// </summary>
        public static string GetRangeErrorMessage(int key, double value, double min, double max, string unitOfMeasure = "")
        {
            return $"Error: {key}. { Errors[key] } { value } { unitOfMeasure } Range: { min } to { max } { unitOfMeasure }";
        }

        /// <summary>
        /// Appends the measured value followed by the setpoint in parentheses, e.g. (704, "310",
        /// "300") gives "Error: 704. Oven: Overheated. turning off zone. 310 (300)". Both values
        /// arrive as already formatted strings.
        /// </summary>
        public static string GetSetpointErrorMessage(int key, string actual, string setpoint)
        {
            return $"Error: {key}. { Errors[key]} {actual } ({ setpoint })";
        }
    }
}

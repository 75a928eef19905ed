/*
 * Stores numbered status and result texts, and returns them either as stored or with values filled
 * into their {n} placeholders. The table is built once into a static field when the class is first
 * used, and it is shared through Messages. GetMessageWithProvidedParameters reads the template
 * through GetMessage and checks the argument count against the braces before calling
 * string.Format. When those checks fail it returns an error text instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Globalization.Dictionaries
{
    public static class MessageDictionary
    {
        private static Dictionary<int, string> _Messages = GetMessageDictionary();

        // Belrador Message Codes
        private static Dictionary<int, string> GetMessageDictionary()
        {
            return new Dictionary<int, string>()
            {
                // General Messages
                { 1, "Starting..."},
                { 2, "Homing the 7650." },
                { 3, "Starting Sequence." },
                { 4, "Caching Data." },
                { 5, "Saving Data." },
                { 6, "Processing." },
                { 7, "Finished." },
                { 8, "Aborted." },
                { 9, "Homing the 7410." },

                //3900C Messages (Line Item 300-399)
                { 301, "High Vac Pump Not Ready - Wait for Ready status then try again" },
                { 302, "High Vac Not Started During Boot-up\rInstrument is a 3100A"},
                { 303, "High Vac Not Started During Boot-up\rThe start during boot-up option is currently disabled"},
                { 304, "High Vac Not Started During Boot-up\rHigh Vac Pump was not running at time of boot-up"},
                { 305, "High Vac Not Started During Boot-up\rManifold psia is above minimum threshold of {0}"},

                { 310, "Leak check PASSED - {0} mtorr reached" },
                { 311, "Leak Check FAILED - Vacuum pressure did not reach {0} mtorr\rWhile maintaining a pressure drop of at least {1} mtorr/minute or {2} psia/minute" },
                { 312, "Leak Check FAILED - Canister Port Open\rCap Off All Positions and Repeat Leakcheck" }
            };
        }

        public static Dictionary<int, string> Messages
        {
            get
            {
                return _Messages;
            }
        }

        public static string GetMessage(int key)
        {
            // Returns the stored template unchanged, braces included. An unknown key throws
            // KeyNotFoundException, and the parameter method throws the same way.
            return $"{Messages[key] }";
        }

        public static string GetMessageWithProvidedParameters(int key, params object[] args)
        {
            if (args == null)
            {
                // Only an explicit null reaches this: a call with no extra arguments passes an
                // empty array, which for a message without braces passes both checks and returns
                // the text unchanged.
                return "Message Error: No parameters provided";
            }

            string fetched_message = GetMessage(key);
            // Each "{" counts as one expected argument, so 311 with {0}, {1} and {2} needs exactly
            // three and 305 needs one. A template that repeats an index still counts each
            // occurrence.
            int open_bracket_count = fetched_message.Count(c => c.Equals('{'));
            int close_bracket_count = fetched_message.Count(c => c.Equals('}'));
            if (open_bracket_count != close_bracket_count)
            {
                return "Message Error: parameter brackets within message do not match";
            }

            if (args.Count() != open_bracket_count)
            {
                return "Message Error: provided number of parameters does not match the expected parameters within message";
            }

            try
            {
                return string.Format(fetched_message, args);
            }
            catch
            {
                // string.Format throws FormatException for a badly formed placeholder, such as an
                // index beyond the arguments, and the raw template is returned in that case.
                return fetched_message;
            }
        }
    }
}

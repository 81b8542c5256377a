/*
 * Each key constant is also its own lookup string, and the private english table maps it to
 * display text; Get is the only way to read that table, and it logs a warning for every key it
 * cannot find.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The game's texts. Keys go through Get, which gives the English text; NUM and TEXT are the
    /// places a text's number or word is put in; COINS, CRYSTALS and SPIN follow an amount as is.
    /// </summary>
    public static class TextPresets
    {
        /// <summary>
        /// Get leaves the marker in the text: TIME_N gives "Time: {NUM}".
        /// </summary>
        public const string NUM  = "{NUM}";
        public const string TEXT = "{TEXT}";

        /// <summary>
        /// Each starts with a space so it can follow a number directly: 5 + COINS reads "5 coins".
        /// </summary>
        public const string COINS    = " coins";
        public const string CRYSTALS = " crystals";
        public const string SPIN     = " spins";

        public const string REWARD                 = "REWARD";
        public const string BONUS                  = "BONUS";
        public const string TIME_N                 = "TIME_N";
        public const string Watch_AD               = "Watch_AD";
        public const string REFUEL                 = "REFUEL";
        public const string CHECKPOINT_DESCRIPTION = "CHECKPOINT_DESCRIPTION";
        public const string PILOT_DOWN             = "PILOT_DOWN";
        public const string FUEL_EMPTY             = "FUEL_EMPTY";
        public const string TIME_IS_OVER           = "TIME_IS_OVER";
        public const string Need_attach_energy_module                          = "Need_attach_energy_module";
        public const string You_must_use_all_the_available_parts_in_your_rover = "You_must_use_all_the_available_parts_in_your_rover";
        public const string You_must_connect_all_parts                         = "You_must_connect_all_parts";

        /// <summary>
        /// Built once with the class; keys are case-sensitive under the default comparer, so
        /// "reward" finds nothing.
        /// </summary>
        private static readonly Dictionary<string, string> english = new Dictionary<string, string>
        {
            { REWARD,                 "Reward:" },
            { BONUS,                  "Bonus:" },
            { TIME_N,                 "Time: " + NUM },
            { Watch_AD,               "Watch AD" },
            { REFUEL,                 "Refuel" },
            { CHECKPOINT_DESCRIPTION, "Continue from the last checkpoint" },
            { PILOT_DOWN,             "The pilot is down" },
            { FUEL_EMPTY,             "Out of energy" },
            { TIME_IS_OVER,           "Time is over" },
            { Need_attach_energy_module,                          "Attach an energy module" },
            { You_must_use_all_the_available_parts_in_your_rover, "You must use all the available parts in your rover" },
            { You_must_connect_all_parts,                         "You must connect all parts" },
        };

        /// <summary>
        /// A key with no text is given back as it is.
        /// </summary>
        public static string Get(string key)
        {
            string text;
            // TryGetValue throws ArgumentNullException on a null key, as Dictionary does, so a
            // null key never reaches the warning.
            if (english.TryGetValue(key, out text))
            {
                return text;
            }
            Debug.LogWarning("TextPresets.Get : no text for key " + key);
            return key;
        }
    }
}

/*
 * Shortens player names to fit a character limit.
 */
using System;

namespace Ixtefen {

public static class StringUtils {
        public static string TrimPlayerName(string name, int maxLength = 10) {
            if (String.IsNullOrEmpty(name)){
                return null;
            }

            if (name.Length <= maxLength){
                return name;
            }
            
            string substringedName = name.Substring(0, maxLength);
            var lastIndexOfSpace = substringedName.LastIndexOf(" ");

            // Cuts at the last space past index 2, otherwise keeps maxLength-3 characters plus
            // "...": "Christopher" at 10 gives "Christo...".
            return (lastIndexOfSpace > 2) ? substringedName.Substring(0, lastIndexOfSpace) : name.Substring(0, maxLength - 3) + "...";
        }
}
}

/*
 * Holds four static string-to-int lookup tables shared program-wide; each is null until something
 * assigns it.
 */
using System.Collections.Generic;


namespace LansaRel.Explorer
{
    class AppTextResStr
    {
        internal static Dictionary<string, int> PageHelpIds;

        internal static Dictionary<string, int> DialogHelpIds;

        internal static Dictionary<string, int> LabelIds;

        internal static Dictionary<string, int> ListHelpIds;

    }

}

using System;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>Various static Val-related utility properties and methods.</summary>
    public static class ValUtils
    {
        /// <summary>
        /// The default member name seperator character.
        /// </summary>
        private const char MemberSeparator = '|';

        /// <summary>Join member names.</summary>
        /// <param name="memberNames">The member names to join.</param>
        /// <returns>String containing the joined member names.</returns>
        public static string JoinMembers(params string[] memberNames)
        {
            // A name that itself contains '|' cannot be told apart after splitting.
            return string.Join(MemberSeparator.ToString(), memberNames);
        }

        /// <summary>Split names of concatenated members.</summary>
        /// <param name="concatenatedMemberNames">The concatenated member names.</param>
        /// <returns>String array containing the individual member names.</returns>
        public static string[] SplitMembers(string concatenatedMemberNames)
        {
            // A null argument throws here. An empty string gives one empty name, and adjacent
            // separators give empty entries.
            return concatenatedMemberNames.Split(MemberSeparator);
        }
    }
}

using System.Text.RegularExpressions;

namespace BelleLix.Utilities.Parsers
{
    /// <summary>
    /// Reads drag strings of the form Name(argument), e.g. Product(42) or RoomPoly([[0,0],[4,0],[4,3]]).
    /// </summary>
    public static class StringParser
    {
        private static readonly Regex Command = new Regex(@"^\s*([A-Za-z_][\w.]*)\((.*)\)\s*$", RegexOptions.Singleline);

        /// <summary>
        /// The name before the parentheses, or null when the string is not of the form Name(argument).
        /// </summary>
        public static string GetCommandName(string commandString)
        {
            Match match = Command.Match(commandString ?? string.Empty);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// The argument inside the parentheses; a string that is not of the form Name(argument)
        /// is its own argument.
        /// </summary>
        public static string GetHandleString(string commandString)
        {
            Match match = Command.Match(commandString ?? string.Empty);
            return match.Success ? match.Groups[2].Value : commandString;
        }
    }
}

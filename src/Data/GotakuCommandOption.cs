/*
 * Markers that GotakuFile.Read parses from version-2 question lines.
 */
namespace Compiler.Data
{
    public class GotakuCommandOption
    {
        public const string HC = "@HC";
        public const string EE = "@EE";
        public const string EQ = "@EQ";
    }
}

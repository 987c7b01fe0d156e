/*
 * Reports whether a text file holds any non-whitespace character. It reads one character at a time
 * and stops at the first such character, so empty or whitespace-only files give false.
 */
using System.IO;

namespace BRASATEC.Extensions.File.Core
{
    public static class FileHelpers
    {
        public static bool ContainsData(string file)
        {
            using (var sr = new StreamReader(file))
            {
                int c;
                while ((c = sr.Read()) != -1)
                {
                    if (!char.IsWhiteSpace((char)c))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

// Stand-in for the cipher of the Wasp.Utility library, which can't be had and whose real
// cipher is unknown: this one is ROT13, so any stored text decrypts.
using System.Text;

namespace Wasp.Utility
{
    public static class WaspCrypt
    {
        #region Public Methods

        /// <summary>
        /// Decrypts a stored value.
        /// </summary>
        public static string Decrypt(string sText)
        {
            StringBuilder sb = new StringBuilder(sText);
            for (int i = 0; i < sb.Length; i++)
            {
                char c = sb[i];
                if (char.IsLetter(c) && c < 128)
                {
                    char cBase = char.IsUpper(c) ? 'A' : 'a';
                    sb[i] = (char)(cBase + (c - cBase + 13) % 26);
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}

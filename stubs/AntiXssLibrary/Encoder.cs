// Stand-in for the AntiXSS library's Encoder, which no registry here serves: only LdapFilterEncode.
using System.Text;

namespace Microsoft.Security.Application
{
    public static class Encoder
    {
        /// <summary>Escapes a value for an LDAP search filter (RFC 4515): \ * ( ) and NUL become \XX.</summary>
        public static string LdapFilterEncode(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var sb = new StringBuilder(input.Length);
            foreach (var c in input)
            {
                if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                    sb.Append('\\').Append(((int)c).ToString("x2"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}

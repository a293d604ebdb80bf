/*
 * The nickname rule of sign-up and the profile: 3 to 20 letters (any script), digits and spaces,
 * not only spaces. The guest names RandomUserName makes ("Guest 123456789") pass.
 */
using System.Text.RegularExpressions;

public static class RegularExp
{
    public static bool ValidUsername(string username)
    {
        return username != null && Regex.IsMatch(username, @"^(?=.*\S)[\p{L}\p{Mn}\p{Nd} ]{3,20}$");
    }
}

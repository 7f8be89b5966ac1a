/*
 * Converts between spaced text and run-together capitalised text: ConvertToCamelback removes every
 * space, and ConvertFromCamelback adds spaces before capitals.
 */
using UnityEngine;

public static class CamelbackConverter {
    public static string ConvertToCamelback(this string str)
    {
        return str.Replace(" ", "");
    }

    public static string ConvertFromCamelback(this string str)
    {
        int length = str.Length;
        if (length < 2)
            return str;
        for(int i = 1; i < length; i++)
        {
            if(char.IsUpper(str[i]))
            {
                // No space before a capital that follows a capital and is followed by a capital or
                // ends the string; "MyHUDScreen" becomes "My HUD Screen".
                if (!(char.IsUpper(str[i - 1]) && (i == (length - 1) || char.IsUpper(str[i + 1]))))
                {
                    str = str.Substring(0, i) + " " + str.Substring(i, str.Length - i);
                    i++;
                    length++;
                }
            }
        }
        return str;
    }
}

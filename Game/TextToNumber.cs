/*
 * Packs up to four characters into an int as base-128 digits and unpacks them; random seeds use
 * ASCII 33 to 126.
 */
using UnityEngine;

public static class TextToNumber
{
    public const byte minSeedCode = 33; //ASCII 33 (!)
    public const byte maxSeedCode = 126; //ASCII 126 (~)

    public static byte GetRandomCode()
    {
        byte range = maxSeedCode - minSeedCode;
        // The int Random.Range excludes its maximum, so range+1 yields 0..93.
        return (byte)(minSeedCode + Random.Range(0, range + 1));
    }

    public static byte MakeValidCode(this int code)
    {
        // Wraps by one step: 32 becomes 126 and 127 becomes 33.
        if (code < minSeedCode)
            return maxSeedCode;
        if (code > maxSeedCode)
            return minSeedCode;
        return (byte)code;
    }

    public static int ConvertToSeedNumber(this string str)
    {
        int seed = 0;
        // Only the first four characters count, each taken mod 128; "AB" gives 65*128+66 = 8386.
        for(int i = 0; i < Mathf.Min(4, str.Length); i++)
        {
            seed = seed * 128;
            seed += (str[i] % 128);
        }
        return seed;
    }

    public static string ConvertFromSeedNumber(this int seed)
    {
        char[] code = new char[4];
        int cnt;
        // Digits fill the array from its end, so 8386 gives "AB", and 0 gives an empty string.
        for (cnt = 1; seed > 0 && cnt < 5; seed /= 128, cnt++)
            code[4 - cnt] = (char)(seed % 128);
        return new string(code, 5 - cnt, cnt - 1);
    }

    public static int GenerateRandomSeed()
    {
        char[] code = { 'A', 'A', 'A', 'A' };
        for (int i = 0; i < 4; i++) {
            code[i] = (char)GetRandomCode();
        }
        return (new string(code)).ConvertToSeedNumber();
    }
}

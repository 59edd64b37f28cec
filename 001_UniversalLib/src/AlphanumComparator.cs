/*
 * Orders strings so that runs of digits compare by numeric value and other runs compare as text,
 * which puts "file2" before "file10". Each loop pass cuts the next run of digits or non-digits
 * from both strings and compares the pair. It returns at the first pair that differs.
 */
using System;
using System.Collections.Generic;

public class AlphanumComparator : IComparer<string>
{
    public int Compare(string s1, string s2)
    {
        // null sorts before any string, and two nulls are equal.
        if (s1 == null)
            return s2 == null ? 0 : -1;

        if (s2 == null)
            return 1;
     
        int s1Length = s1.Length;
        int s2Length = s2.Length;
     
        int i1 = 0, i2 = 0;
     
        while (i1 < s1Length && i2 < s2Length)
        {
            char ch1 = s1[i1];
            char ch2 = s2[i2];
     
            var chunk1 = new char[s1Length];
            int chunk1Len = 0;
     
            var chunk2 = new char[s2Length];
            int chunk2Len = 0;
     
            // get chunk1
            do
            {
                // A run continues while each character's digit-ness matches the run's first
                // character, so "ab12" splits into "ab" and "12".
                chunk1[chunk1Len++] = ch1;
                i1++;
     
                if (i1 < s1Length)
                {
                    ch1 = s1[i1];
                }
                else
                {
                    break;
                }
            }
            while (char.IsDigit(ch1) == char.IsDigit(chunk1[0]));
     
            // get chunk2
            do
            {
                chunk2[chunk2Len++] = ch2;
                i2++;
     
                if (i2 < s2Length)
                {
                    ch2 = s2[i2];
                }
                else
                {
                    break;
                }
            }
            while (char.IsDigit(ch2) == char.IsDigit(chunk2[0]));
     
            // compare
            var str1 = new string(chunk1);
            var str2 = new string(chunk2);
     
            int result;
            // Numeric only when both runs are digits; BigInteger keeps long digit runs from
            // overflowing, and "007" compares equal to "7".
            if (char.IsDigit(chunk1[0]) && char.IsDigit(chunk2[0]))
            {
                var thisNumericChunk = System.Numerics.BigInteger.Parse(str1);
                var thatNumericChunk = System.Numerics.BigInteger.Parse(str2);
                result = thisNumericChunk.CompareTo(thatNumericChunk);
            }
            else
            {
                // Mixed or non-digit runs use the current culture's string comparison.
                result = str1.CompareTo(str2);
            }
     
            if (result != 0)
            {
                return result;
            }
        }
     
        // Reached when every compared run matched, in which case the shorter input sorts first.
        return s1Length - s2Length;
    }
}

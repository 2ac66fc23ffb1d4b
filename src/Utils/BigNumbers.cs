/*
 * Formats a double as a short display string. Values of 1000 or more are divided by 1000 at each
 * step and given a suffix, and the remaining digits are truncated, never rounded. The sign is
 * removed first and put back at the end.
 */
using Godot;
using System;

namespace Utils
{
    static public class BigNumbers
    {
        private readonly static string[] bigLetters = {"", "K", "M", "B", "T", "Qa", "Qi", "Se", "Sp", "Oc", "No", "De",
        "UD", "DD", "TD", "QaD", "QiD", "SeD", "SpD", "OD", "ND", "V", "UV", "DV", "TV", "QaV", "QiV", "SeV", "SpV", "OV", "NV" };

        public static string GetText(double number)
        {
            bool negative = false;
            int letterPow = 0;
            int precision = 0;

            if (number < 0)
            {
                negative = true;
                number = number * (-1);
            }
            
            // have enough room 
            if (number < 1000)
            {
                
                // Below 1000, values from 100 to 999 keep one decimal and smaller values keep two,
                // so 12.345 shows as 12.34.
                if (number >= 100)
                {
                    precision = 10;
                }
                else
                {
                    precision = 100;
                }

                number = Math.Floor(precision * number) / precision;
            }
            else
            {
                // Stops at the last suffix, so larger values keep more than three integer digits.
                // Example: 1234567 becomes 1.234567 with the suffix M, and truncating to three
                // decimals gives 1.234M.
                while (number >= 1000 && letterPow < (bigLetters.Length-1))
                {
                    number /= 1000;
                    letterPow += 1;
                }
                
                if (number >= 100)
                {
                    precision = 10;
                }
                else if (number >= 10)
                {
                    precision = 100;
                }
                else
                {
                    precision = 1000;
                }

                number = Math.Floor(precision * number) / precision;
            }

            if(negative)
                number = number * (-1);

            return number.ToString("R") + bigLetters[letterPow];
        }
    }
}

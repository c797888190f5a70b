using System;
using System.Linq;
using System.Text;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Provides string-like functionality for StringBuilder objects with a focus on improving heap
    /// efficiency. The concatentation methods in this class provide an alternative different than
    /// the .net approach of always creating a new string. Unlike the string class, StringBuilders are
    /// mutable, so these concatenation functions modify that StringBuilder directly.
    /// 
    /// Note: These methods might not necessarily improve heap efficiency or performance in all
    /// scenarios resulting in slower performance than the .NET method so it is reccomended that
    /// in performance critical sections that these methods are profiled rather than assumed
    /// to be faster than their .NET counterparts.
    /// </summary>

    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Digits cover bases up to 16; a larger base would index past the end of this table.
        /// </summary>
        private static readonly char[] ms_digits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        private static readonly uint ms_default_decimal_places = 5;
        private static readonly char ms_default_pad_char = '0';

        /// <summary>
        /// Appends uint_val in base base_val, left-padded with pad_char to pad_amount characters,
        /// without building a temporary string. For example, 42 with pad 5 gives "00042".
        /// </summary>
        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount, char pad_char, uint base_val)
        {
            // Determine how many digits uint_val has in base base_val
            uint num_digits = 0;

            {
                uint v = uint_val;
                // The do-while counts at least one digit, so zero prints as "0".
                do
                {
                    v /= base_val;
                    num_digits += 1;
                } while (v > 0);
            }

            // Pad the front of the string as necessary
            string_builder.Append(pad_char, (int)Math.Max(pad_amount, num_digits));

            // Last index of new content
            int i = string_builder.Length;

            // Start from the right and work our way left
            while (num_digits > 0)
            {
                --i;
                string_builder[i] = ms_digits[(int)(uint_val % base_val)];
                uint_val /= base_val;
                --num_digits;
            }

            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val)
        {
            StringBuilderExtensions.Concat(string_builder, uint_val, 0, ms_default_pad_char, 10);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount)
        {
            StringBuilderExtensions.Concat(string_builder, uint_val, pad_amount, ms_default_pad_char, 10);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount, char pad_char)
        {
            StringBuilderExtensions.Concat(string_builder, uint_val, pad_amount, pad_char, 10);
            return string_builder;
        }


        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount, char pad_char, uint base_val)
        {
            // Check if it's negative first
            if (int_val < 0)
            {
                string_builder.Append('-');

                // Don't concat the '-' sign with the number or the padding will be off

                uint uint_val = (uint)((-1 - int_val) + 1);
                StringBuilderExtensions.Concat(string_builder, uint_val, pad_amount, pad_char, base_val);
            }
            else
            {
                StringBuilderExtensions.Concat(string_builder, (uint)int_val, pad_amount, pad_char, base_val);
            }
            
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, int int_val)
        {
            StringBuilderExtensions.Concat(string_builder, int_val, 0, ms_default_pad_char, 10);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount)
        {
            StringBuilderExtensions.Concat(string_builder, int_val, pad_amount, ms_default_pad_char, 10);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount, char pad_char)
        {
            StringBuilderExtensions.Concat(string_builder, int_val, pad_amount, pad_char, 10);
            return string_builder;
        }

        // Does not support full floating point range but handles most normal usuage values properly
        public static StringBuilder Concat(this StringBuilder string_builder, float float_val, uint decimal_places, uint pad_amount, char pad_char)
        {
            // Check if it has no decimal places to display as an integral value
            if (decimal_places == 0)
            {
                int rounded_value;

                // If we're greater than zero then add 0.5f
                if (float_val >= 0.0f)
                {
                    rounded_value = (int)(float_val + 0.5f);
                }
                else
                {
                    rounded_value = (int)(float_val - 0.5f);
                }
                    
                
                StringBuilderExtensions.Concat(string_builder, rounded_value, pad_amount, pad_char, 10);
            }
            else
            {
                // Rounded to decimal_places first, so a carry reaches the integer part: 0.9996 at
                // 3 places gives 1.000.
                float_val = (float)(Math.Round(float_val * Math.Pow(10, decimal_places), MidpointRounding.AwayFromZero) / Math.Pow(10, decimal_places));

                // Concat the portion before the decmial point
                int int_value = (int)float_val;

                // Values between -1 and 0 truncate to 0, so their sign must be written here
                if (float_val < 0.0f && int_value == 0)
                {
                    string_builder.Append('-');
                }

                StringBuilderExtensions.Concat(string_builder, int_value, pad_amount, pad_char, 10);

                string_builder.Append('.');

                // Update float_val to be the portion after the decimal place
                float_val = Math.Abs(float_val - int_value);

                // Concat the portion after the decimal point
                uint fraction_digits = decimal_places;
                // With decimal_places 2, 0.456 scales to 45.6, rounds to 46, and is written as
                // "46" padded with zeros to two digits.
                do
                {
                    float_val *= 10;
                    --decimal_places;
                } while (decimal_places > 0);

                float_val += 0.5f;
                StringBuilderExtensions.Concat(string_builder, (uint)float_val, fraction_digits, '0', 10);
            }
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, float float_val)
        {
            StringBuilderExtensions.Concat(string_builder, float_val, ms_default_decimal_places, 0, ms_default_pad_char);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, float float_val, uint decimal_places)
        {
            StringBuilderExtensions.Concat(string_builder, float_val, decimal_places, 0, ms_default_pad_char);
            return string_builder;
        }
        public static StringBuilder Concat(this StringBuilder string_builder, float float_val, uint decimal_places, uint pad_amount)
        {
            StringBuilderExtensions.Concat(string_builder, float_val, decimal_places, pad_amount, ms_default_pad_char);
            return string_builder;
        }
    }
}

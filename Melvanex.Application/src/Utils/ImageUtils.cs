/*
 * Decodes a data-URL string to raw bytes.
 */
using System;
using System.Text.RegularExpressions;

namespace Melvanex.Application.Utils
{
    public static class ImageUtils
    {
        public static byte[] ImageToByteArray(string base64String)
        {
            if (string.IsNullOrEmpty(base64String))
            {
                return new byte[] { };
            }

            // The lazy type group stops at the first comma, and everything after that comma is
            // decoded.
            var base64Data = Regex.Match(base64String, @"data:(?<type>.+?),(?<data>.+)").Groups["data"].Value;
            return Convert.FromBase64String(base64Data);
        }
    }
}

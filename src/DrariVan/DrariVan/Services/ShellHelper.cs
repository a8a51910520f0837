/*
 * Defines a string extension named Bash that returns an empty string without using its argument.
 */
using System;
namespace DrariVan.Services
{
    public static class ShellHelper
    {
        public static string Bash(this string cmd)
        {
            try
            {
                string result = "";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

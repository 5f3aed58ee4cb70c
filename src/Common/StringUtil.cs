/*
 * Joins a list of Guids into one comma-separated string, with a null list giving the empty string,
 * and splits such text back into its non-empty parts, so "a,,b" yields two strings.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public static class StringUtil
    {
        public static string ToString(List<Guid> ids)
        {
            if (ids == null)
            {
                return string.Empty;
            }
            return string.Join(",", ids);
        }

        public static string[] Split(string text)
        {
            return text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

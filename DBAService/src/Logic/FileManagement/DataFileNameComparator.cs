/*
 * Orders data file paths chronologically by the date that FileMgmtUtils reads from each file name,
 * so an ascending sort puts the oldest file first.
 */
using System;
using System.Collections.Generic;
using DBACommon.Logic.Helper;

namespace DBAService.Logic.FileManagement
{
    /// <summary>
    /// Compares data file paths by the date encoded in their file names.
    /// </summary>
    internal class DataFileNameComparator : IComparer<string>
    {
        #region Implementation of IComparer<string>

        public int Compare(string first, string second)
        {
            // Keeps only the part after the last path delimiter; with no delimiter LastIndexOf
            // gives -1, and the +1 keeps the whole string.
            string firstOnlyName = first.Substring(first.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1);
            string secondOnlyName = second.Substring(second.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1);

            DateTime firstTime = FileMgmtUtils.GetFileDateFromFileName(firstOnlyName);
            DateTime secondTime = FileMgmtUtils.GetFileDateFromFileName(secondOnlyName);
           
            return firstTime.CompareTo(secondTime);
        }

        #endregion
    }
}

using System;


namespace FileRecovery.Classes
{
    /// <summary>
    /// One recovered file as listed for recovery, with the file system it was found on and whether
    /// it is checked for recovery.
    /// </summary>
    public class ResultItem
    {
        #region Properties

        /// <summary>
        /// element
        /// </summary>
        public FileSystemElement Element { get; set; }

        /// <summary>
        /// file system
        /// </summary>
        public FileSystem FileSystem { get; set; }

        /// <summary>
        /// is checked
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// path
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// type
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// category
        /// </summary>
        public string Category
        {
            get;
            set;
        }

        /// <summary>
        /// Drive
        /// </summary>
        public string Drive
        {
            get;
            set;
        }

        #endregion
    }
}

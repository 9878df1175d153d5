namespace FH950_Sensor
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Class to log data to CSV text files.
    /// </summary>
    /// <remarks>
    /// Inspired by a python logging file back end.
    /// </remarks>
    public class LogFile : IDisposable
    {
        /// <summary>
        /// Constant to enable/disable debugging.
        /// </summary>
        private const bool DebuggingEnabled = false;

        /// <summary>
        /// Reference to the file stream (== null if file is closed).
        /// </summary>
        private FileStream m_Stream;

        /// <summary>
        /// Directory path to where log files are to be stored.
        /// </summary>
        private string m_FilePath;

        /// <summary>
        /// Captures how many rows have been logged, resets when a new file is created.
        /// </summary>
        private int m_RowCount;

        /// <summary>
        /// True if Dispose() has already been called.
        /// </summary>
        private bool m_IsDisposed;

        /// <summary>
        /// Initializes a new instance of the LogFile class.
        /// </summary>
        /// <param name="filePath">Directory where the log files are stored.</param>
        public LogFile(string filePath)
        {
            TextEncoding = new UTF8Encoding();

            m_IsDisposed = false;
            m_Stream = null;
            m_RowCount = 0;

            FilePath = filePath;
            FileExtension = ".txt";
            MaxRowCount = 60000;
            FileHeader = string.Empty;
        }

        /// <summary>
        /// Finalizes an instance of the LogFile class.
        /// </summary>
        /// <remarks>
        /// See http://msdn.microsoft.com/en-us/library/aa664621%28v=vs.71%29.aspx for information
        /// on the IDisposable pattern.
        /// </remarks>
        ~LogFile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the text encoding used for converting text into binary bytes to be
        /// written to the file.  Defaults to UTF8.
        /// </summary>
        public Encoding TextEncoding
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the file extension to be used for log files.
        /// </summary>
        public string FileExtension
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum number of rows that are logged to a file.  When it is
        /// reached the file is closed and the next row starts a new file.
        /// </summary>
        public int MaxRowCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the file header.  If not empty, the header is logged as the first
        /// row when a file is first created.
        /// </summary>
        public string FileHeader
        {
            get;
            set;
        }

        /// <summary>
        /// Override of IDisposable.Dispose().
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of IDisposable.Dispose().
        /// </summary>
        /// <param name="disposing">True if called by Dispose().</param>
        /// <remarks>
        /// See http://msdn.microsoft.com/en-us/library/b1yfkh5e%28v=vs.71%29.aspx for information
        /// on the IDisposable patter.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                if (disposing)
                {
                    CloseLogFile();
                }

                m_IsDisposed = true;
            }
        }

        /// <summary>
        /// Closes the log file, nothing happens if the file isn't already open.
        /// </summary>
        public void CloseLogFile()
        {
            if (m_Stream != null)
            {
                m_Stream.Close();
                m_Stream = null;
            }
        }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        public string FilePath
        {
            get
            {
                string fullPath = m_FilePath;
                if (fullPath.Length > 0 && !fullPath.EndsWith(Convert.ToString(Path.DirectorySeparatorChar)))
                {
                    fullPath += Path.DirectorySeparatorChar;
                }

                return fullPath;
            }

            set
            {
                m_FilePath = value;
            }
        }

        /// <summary>
        /// Logs a textual row to the file.  The file is created automatically if it isn't already
        /// open.  If the MaxRowCount is reached, the file is closed.  Another log attempt will
        /// cause a new file to be created.  An excpetion be raised if the file failed to open (when
        /// trying to create it the first time).  The file header, if any, is written when a new
        /// file is created.
        /// </summary>
        /// <param name="rowData">Text to be logged.</param>
        public void LogRow(string rowData)
        {
            byte[] buffer;
            if (m_Stream == null)
            {
                this.CreateLogFile();
                if (this.FileHeader.Length > 0)
                {
                    buffer = this.TextEncoding.GetBytes(string.Format("{0}\r\n", this.FileHeader));
                    m_Stream.Write(buffer, 0, buffer.Length);
                    m_RowCount++;
                }
            }

            buffer = this.TextEncoding.GetBytes(string.Format("{0}\r\n", rowData));
            m_Stream.Write(buffer, 0, buffer.Length);
            m_RowCount++;

            if (m_RowCount >= this.MaxRowCount)
            {
                this.CloseLogFile();
            }
        }

        /// <summary>
        /// Creates a new log file.
        /// </summary>
        private void CreateLogFile()
        {
            this.CloseLogFile();
            m_RowCount = 0;

            string filePath = this.FilePath;
            string fileName = string.Format(
                    "{0}{1:MMM-dd-yyyy HH-mm-ss-ffff}{2}",
                    filePath,
                    DateTime.Now,
                    this.FileExtension);

            try
            {
                // Make sure the directory exists.
                Directory.CreateDirectory(filePath);

                // Create a new log file for writing.
                m_Stream = new FileStream(fileName, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
            }
            catch
            {
                m_Stream = null;
                throw;
            }
        }
    }
}

/*
 * Wraps System.IO to delete a file, read its creation time and test whether it exists.
 */
using System;
using System.IO;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Droid.Interfaces
{
    public class LocalFileSystem : ILocalFileSystem
    {
        /// <summary>
        /// Any exception gives false; File.Delete does not treat a missing file as an error, so
        /// that case returns true.
        /// </summary>
        public bool DeleteFile(string filePath)
        {
            try
            {
                System.IO.File.Delete(filePath);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public DateTime FileInfo(string filePath)
        {
            return new FileInfo(filePath).CreationTime;
        }

        public bool Exists(string filePath)
        {
            return File.Exists(filePath);
        }
    }
}

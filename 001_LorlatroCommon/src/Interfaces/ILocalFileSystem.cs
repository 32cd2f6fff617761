/*
 * File checks by path: delete with a success flag, a DateTime per file, and existence.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;


namespace Lorlatro.Common.Interfaces
{
    public interface ILocalFileSystem
    {
        bool DeleteFile(string filePath);

        DateTime FileInfo(string filePath);

        bool Exists(string filePath);
    }
}

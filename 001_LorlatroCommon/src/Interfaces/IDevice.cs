/*
 * Platform services the shared code reaches through one interface: storage paths, URL hashing,
 * connectivity, UI-thread dispatch, byte file I/O, localized strings, email, browser, phone, PDF
 * viewing, sharing and device details. ManagerBase and Feature obtain it from the service locator.
 */
namespace Lorlatro.Common.Interfaces
{
    #region using statements

    using System.Threading.Tasks;
    using Lorlatro.Common.Helpers;
    using System;

    #endregion using statements

    public interface IDevice
    {
        #region public properties

        /// <summary>
        /// Feature passes its FileType code here to pick the folder that holds its file.
        /// </summary>
        string LocationForType(string type);

        string DatabasePath { get; }

        string CachePath { get; }

        string DocumentsPath { get; }

        #endregion public properties

        #region Methods
        string HashOfUrl(string url);

        bool IsOnLine();

        void InvokeOnUiThread(Action action);

        Task SaveBytesToFileAsync(string filePath, byte[] bytesToSave);

        Task<byte[]> ReadBytesFromFileAsync(string filePath);

        string GetString(string id);

        /// <summary>
        /// Callers may omit body, which then arrives as null.
        /// </summary>
        bool Email(string[] recipients, string subject, string body = null);

        bool Browse(string websiteUrl);

        bool Call(string phoneNumber);

        bool ShowPDF(string path, ViewType viewType);

        void Share(string message);
        void Share( IShareable item);
        
        void ShareViaEmail(string subject, string message);
        
        string PackageName { get; }

        #endregion Methods
        // Application info
        string PDFAuthority();
        string DeviceName();
        string AppVersion();
        string OSVersion();
        string TotalDiskSpace();
        string FreeDiskSpace();
    }
}

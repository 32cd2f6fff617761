// Replacement for the PCLStorage package, which no registry here serves: FileSystem.Current looks up
// files and folders of this machine by path (null when absent), and IFolder/IFile create, list, open
// and delete them, over System.IO.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>What CreateFolderAsync and CreateFileAsync do when the name is already taken.</summary>
    public enum CreationCollisionOption
    {
        /// <summary>
        /// Only two of the collision options of PCLStorage are here; GenerateUniqueName and
        /// FailIfExists are absent.
        /// </summary>
        ReplaceExisting,
        OpenIfExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    /// <summary>
    /// PCLStorage's file system also offers LocalStorage and RoamingStorage folders; this stub
    /// gives only the lookups by path.
    /// </summary>
    public interface IFileSystem
    {
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// RenameAsync and MoveAsync of the PCLStorage file are absent in this stub.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Only three of PCLStorage's folder calls are here; among others, Name, Path, GetFileAsync,
    /// GetFolderAsync, CheckExistsAsync and DeleteAsync are absent.
    /// </summary>
    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
        Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken));
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();
    }

    /// <summary>The file system of this machine; the work runs off the calling thread.</summary>
    class LocalFileSystem : IFileSystem
    {
        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => File.Exists(path) ? new LocalFile(path) : (IFile)null, cancellationToken);
        }

        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => Directory.Exists(path) ? new LocalFolder(path) : (IFolder)null, cancellationToken);
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        /// <summary>The file must exist; the stream starts at its beginning.</summary>
        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => fileAccess == FileAccess.Read
                ? (Stream)new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)
                : new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None), cancellationToken);
        }

        /// <summary>A token cancelled before the delete leaves the file and gives a cancelled task.</summary>
        public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                if (!File.Exists(Path))
                    throw new FileNotFoundException("File not found", Path);
                File.Delete(Path);
            }, cancellationToken);
        }
    }

    class LocalFolder : IFolder
    {
        readonly string path;

        public LocalFolder(string path)
        {
            this.path = path;
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                var folderPath = Path.Combine(path, desiredName);
                if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(folderPath))
                    Directory.Delete(folderPath, true);
                Directory.CreateDirectory(folderPath);
                return (IFolder)new LocalFolder(folderPath);
            }, cancellationToken);
        }

        /// <summary>ReplaceExisting leaves an empty file in place of an existing one; OpenIfExists keeps it.</summary>
        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                var filePath = Path.Combine(path, desiredName);
                using (new FileStream(filePath, option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                {
                }
                return (IFile)new LocalFile(filePath);
            }, cancellationToken);
        }

        public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => (IList<IFile>)Directory.GetFiles(path).Select(f => (IFile)new LocalFile(f)).ToList(), cancellationToken);
        }
    }
}

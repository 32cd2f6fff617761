namespace Lorlatro.Common.Models
{
    /// <summary>
    /// The command actions of AssetListItem2; a platform part may implement them, and without an
    /// implementation the commands do nothing.
    /// </summary>
    public partial class AssetListItem2
    {
        partial void ExecuteShareCommand();

        partial void ExecuteDeleteCommand();

        partial void ExecuteDownloadCommand();
    }
}

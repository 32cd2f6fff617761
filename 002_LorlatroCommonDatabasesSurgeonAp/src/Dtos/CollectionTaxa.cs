/*
 * Maps a row of the collectiontaxa table, pairing one collection id column with one taxa id
 * column.
 */
using Lorlatro.Common.Dtos;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
    [Table("collectiontaxa")]
    public class CollectionTaxa : BaseDto<string>
    {
        [Column("collectionid")]
        public string CollectionId { get; set; }
        [Column("taxaid")]
        public string TaxaId { get; set; }
    }
}

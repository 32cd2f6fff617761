/*
 * Holds one menu entry's id, title, parent and taxon id; ToString returns Title, so text
 * formatting shows the title.
 */
using SQLite;

namespace SurgeonApp.Common.Models
{
    public class MenuNavigationCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Parent { get; set; }
        public string TaxonId { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}

/*
 * Receives entered keywords and reports an item count.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface IKeywordInputListener
    {
        void OnKeywordInput(string keywords);

        int ItemCount();
    }
}

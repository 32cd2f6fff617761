/*
 * Generic contract for binding one item of type T to an implementer.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    public interface IBindable<T>
    {
        void Bind(T item);
    }
}

/*
 * Generic base giving subclasses an IDevice resolved on first use and a static Shared instance,
 * made with new T() once per closed type.
 */
using CommonServiceLocator;
namespace Lorlatro.Common.Interfaces
{
    public class ManagerBase<T> where T : new()
    {
        IDevice _device;
        protected IDevice device
        {
            get
            {
                if (_device == null)
                {
                    _device = ServiceLocator.Current.GetInstance<IDevice>();
                }
                return _device;
            }
        }
        public static T Shared { get; set; } = new T();
    }
}

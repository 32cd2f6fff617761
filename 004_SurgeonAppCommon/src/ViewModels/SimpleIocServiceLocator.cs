/*
 * Adapts an MvvmLight SimpleIoc container to CommonServiceLocator's ServiceLocatorImplBase. That
 * base class routes its GetInstance and GetAllInstances calls to the two overrides here, which
 * pass them on to the container.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace SurgeonApp.Common.ViewModels
{
    /// <summary>
    /// Hands SimpleIoc to the common service locator, which SimpleIoc no longer implements itself.
    /// </summary>
    public class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        readonly SimpleIoc container;

        public SimpleIocServiceLocator(SimpleIoc container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // A null key asks the container for the default registration of the type; any other
            // key asks for the registration under that key.
            return key == null ? container.GetInstance(serviceType) : container.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.GetAllInstances(serviceType);
        }
    }
}

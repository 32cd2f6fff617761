// Replacement for the Autofac.Extras.CommonServiceLocator package, which no registry here serves:
// AutofacServiceLocator answers the CommonServiceLocator calls (2.0.5) by resolving from an Autofac
// (4.9.4) container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        readonly IComponentContext container;

        public AutofacServiceLocator(IComponentContext container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>A key names a registration made with Named; without one the default registration is given.</summary>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? container.Resolve(serviceType) : container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var all = (IEnumerable)container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
            return all.Cast<object>();
        }
    }
}

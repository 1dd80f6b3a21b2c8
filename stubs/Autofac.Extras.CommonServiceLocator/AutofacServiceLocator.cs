// Stands in for Autofac.Extras.CommonServiceLocator's AutofacServiceLocator: CommonServiceLocator's calls resolved from the Autofac container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        public AutofacServiceLocator(IComponentContext container)
        {
            // A null container is stored as given here, whereas Autofac's class throws
            // ArgumentNullException.
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return (IEnumerable<object>)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
        }
    }
}

// Replacement for Autofac.Extras.CommonServiceLocator: a CommonServiceLocator locator that resolves
// from an Autofac container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    /// <summary>
    /// Answers ServiceLocator requests from an Autofac component context.
    /// </summary>
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        public AutofacServiceLocator(IComponentContext container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null
                ? _container.Resolve(serviceType)
                : _container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable)_container.Resolve(enumerableType)).Cast<object>();
        }
    }
}

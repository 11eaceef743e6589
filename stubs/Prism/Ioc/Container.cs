// Stand-in for Prism (Prism.Core/Prism.Forms): the container interfaces and a small container behind them. Only the members GradskoOko calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>Makes the page reachable by its type's name.</summary>
        IContainerRegistry RegisterForNavigation<TView>() where TView : Page;
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    /// <summary>
    /// Constructor injection through the public constructor with the most parameters; concrete
    /// types resolve unregistered (transient); singletons are made once.
    /// </summary>
    internal sealed class PrismContainer : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            return Add(typeof(TFrom), new Registration { Type = typeof(TTo) });
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            return Add(typeof(TFrom), new Registration { Type = typeof(TTo), IsSingleton = true });
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            return Add(typeof(T), new Registration { Type = typeof(T), IsSingleton = true, Instance = instance });
        }

        /// <summary>The page itself needs no registration: as a concrete type it resolves transient.</summary>
        public IContainerRegistry RegisterForNavigation<TView>() where TView : Page
        {
            // Only the name-to-type map is filled here. Prism also registers the page with the
            // container under that name.
            _pages[typeof(TView).Name] = typeof(TView);
            return this;
        }

        public object Resolve(Type type)
        {
            return Resolve(type, null);
        }

        /// <summary>Resolves with overrides (a page's own navigation service) for the object built and its transient dependencies.</summary>
        internal object Resolve(Type type, IDictionary<Type, object> overrides)
        {
            if (overrides != null && overrides.TryGetValue(type, out var given))
            {
                return given;
            }

            Registration registration;
            lock (_registrations)
            {
                _registrations.TryGetValue(type, out registration);
            }

            if (registration == null)
            {
                if (type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                {
                    throw new InvalidOperationException($"No registration for {type.FullName}.");
                }

                return Create(type, overrides);
            }

            if (!registration.IsSingleton)
            {
                return Create(registration.Type, overrides);
            }

            lock (registration)
            {
                return registration.Instance ?? (registration.Instance = Create(registration.Type, null));
            }
        }

        internal Type PageType(string name)
        {
            return _pages.TryGetValue(name, out var type)
                ? type
                : throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");
        }

        private IContainerRegistry Add(Type from, Registration registration)
        {
            lock (_registrations)
            {
                _registrations[from] = registration;
            }

            return this;
        }

        private object Create(Type type, IDictionary<Type, object> overrides)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new InvalidOperationException($"{type.FullName} has no public constructor.");

            var arguments = constructor.GetParameters()
                .Select(p => Resolve(p.ParameterType, overrides))
                .ToArray();

            try
            {
                return constructor.Invoke(arguments);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private sealed class Registration
        {
            public Type Type;
            public bool IsSingleton;
            public object Instance;
        }
    }
}

// Stand-in for TinyIoC's TinyIoCContainer, written from the calls the GroundSchool library and its caller make:
// the process-wide container, registration of an instance, of an interface to a type, and resolution with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        /// <summary>Resolves to the given instance.</summary>
        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            lock (factories) factories[typeof(RegisterType)] = () => instance;
        }

        /// <summary>Resolves to one instance of the implementation, made at the first resolve.</summary>
        public void Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            var single = new Lazy<object>(() => Construct(typeof(RegisterImplementation)));
            lock (factories) factories[typeof(RegisterType)] = () => single.Value;
        }

        /// <summary>Resolves to one instance of the type, made at the first resolve.</summary>
        public void Register<RegisterType>() where RegisterType : class => Register<RegisterType, RegisterType>();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        private object Resolve(Type type)
        {
            Func<object> factory;
            lock (factories) factories.TryGetValue(type, out factory);
            if (factory != null)
            {
                return factory();
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException("Nothing is registered for " + type.FullName);
            }
            return Construct(type);
        }

        private object Construct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

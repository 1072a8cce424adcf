/*
 * Maps core entities to plugin wrappers and back, caching one wrapper per entity for the life of
 * the context.
 */
using System;
using System.Collections.Generic;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class EntityWrapperContext
    {
        private readonly Dictionary<EntityBase, object> cache = new Dictionary<EntityBase, object>();

        /// <summary>
        /// Finds the wrapper class by name. For an Invoice entity it tries
        /// Alrato.Ff.App.Logic.PluginModel.InvoiceWrapper first, then the same pattern for each
        /// base type until a class exists. The wrapper is built through its first public
        /// constructor with this context and the source, then cached. A null source gives null.
        /// </summary>
        public TInterface Get<TInterface>(EntityBase source) where TInterface : class
        {
            if (source == null)
                return null;

            object wrapper;
            // A cached wrapper is cast directly, so the type search and interface check run only
            // the first time an entity is seen.
            if (cache.TryGetValue(source, out wrapper))
                return (TInterface) wrapper;

            Type type = source.GetType();
            Type wrapperType = null;
            while (type != null)
            {
                wrapperType = Type.GetType(GetType().Namespace + "." + type.Name + "Wrapper");
                if (wrapperType != null)
                    break;
                type = type.BaseType;
            }

            if (wrapperType == null || !typeof(TInterface).IsAssignableFrom(wrapperType))
                throw new NotImplementedException("Type " + source.GetType().FullName + " not supported by Plugin API");

            wrapper = wrapperType.GetConstructors()[0].Invoke(new object[] {this, source});
            cache.Add(source, wrapper);
            return (TInterface) wrapper;
        }

        /// <summary>
        /// Unwraps a wrapper made by this layer to its core entity. Null passes through, and any
        /// other IEntity throws.
        /// </summary>
        public T Resolve<T>(IEntity entity) where T : EntityBase
        {
            if (entity == null)
                return null;

            var wrapper = entity as EntityWrapper;
            if (wrapper != null)
                return (T) wrapper.Source;

            throw new NotSupportedException("Unknown object type");
        }
    }
}

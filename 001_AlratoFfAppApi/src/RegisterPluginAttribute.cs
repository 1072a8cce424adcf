/*
 * Assembly attribute, at most one per assembly, naming a plugin type; a null type throws
 * ArgumentNullException.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Alrato.Ff.App.Api
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class RegisterPluginAttribute : Attribute
    {
        public RegisterPluginAttribute(Type pluginType)
        {
            if (pluginType == null) {
                throw new ArgumentNullException("pluginType");
            }

            this.PluginType = pluginType;
        }

        /// <summary>
        /// The private setter keeps the type fixed after construction.
        /// </summary>
        public Type PluginType { get; private set; }
    }
}

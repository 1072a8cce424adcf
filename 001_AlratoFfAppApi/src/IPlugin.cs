/*
 * Plugin contract with two initialization steps, each able to report state text, plus a plugin
 * catalog.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public interface IPlugin
    {
        void Initialize(IApplication application, Action<string> reportState);

        void OnInitialized(Action<string> reportState);
    }

    public interface IPluginCatalog
    {
        System.Collections.Generic.IEnumerable<IPlugin> All { get;  }
    }
}

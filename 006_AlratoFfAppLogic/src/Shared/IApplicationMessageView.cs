/*
 * Message view contract that exposes its controller and loads one ApplicationMessage from the
 * common service namespace.
 */
using Alrato.Common.CommonService;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IApplicationMessageView : IControlView
    {
        ApplicationMessageController Controller { get; }
        void LoadMessage(ApplicationMessage message);
    }
}

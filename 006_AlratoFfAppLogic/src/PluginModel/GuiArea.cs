/*
 * Names one area of the shell's user interface and forwards visibility reads and writes to
 * delegates given at construction. It stores no visible state itself, and the caller fills Areas
 * with child areas.
 */
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class GuiArea : IGuiArea
    {
        private readonly GetVisibleHandle _getVisibleHandle;
        private readonly SetVisibleHandle _setVisibleHandle;

        public GuiArea(
            string name,
            GetVisibleHandle getVisibleHandle,
            SetVisibleHandle setVisibleHandle)
        {
            _getVisibleHandle = getVisibleHandle;
            _setVisibleHandle = setVisibleHandle;
            Name = name;
            Areas = new GuiAreaCollection();
        }

        public GuiAreaCollection Areas { get; private set; }

        /// <summary>
        /// Exposes the concrete collection, which has AddArea, through the interface type.
        /// </summary>
        IGuiAreaCollection IGuiArea.Areas
        {
            get { return Areas; }
        }

        #region IGuiArea Members

        public bool IsVisible
        {
            get { return _getVisibleHandle(); }
            set { _setVisibleHandle(value); }
        }

        public string Name { get; private set; }

        #endregion
    }
}

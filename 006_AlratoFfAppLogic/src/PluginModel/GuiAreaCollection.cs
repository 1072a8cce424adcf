/*
 * Keeps an ordered list of GUI areas. Code in this layer extends it with AddArea, and plugins read
 * it through IGuiAreaCollection by position or by name.
 */
using System.Collections;
using System.Collections.Generic;
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class GuiAreaCollection : IGuiAreaCollection
    {
        private readonly List<GuiArea> areas;

        public GuiAreaCollection()
        {
            areas = new List<GuiArea>();
        }

        /// <summary>
        /// The cast selects the IEnumerable overload, which copies the array into a new list
        /// instead of calling this constructor again.
        /// </summary>
        public GuiAreaCollection(params GuiArea[] areas)
            : this((IEnumerable<GuiArea>) areas)
        {
        }

        public GuiAreaCollection(IEnumerable<GuiArea> areas)
        {
            this.areas = new List<GuiArea>(areas);
        }

        public void AddArea(GuiArea area)
        {
            areas.Add(area);
        }

        #region IGuiAreaCollection Members

        public IEnumerator<IGuiArea> GetEnumerator()
        {
            foreach (var guiArea in areas)
                yield return guiArea;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Searches linearly and returns the first area whose Name matches exactly, or null if none
        /// matches.
        /// </summary>
        IGuiArea IGuiAreaCollection.this[string name]
        {
            get
            {
                foreach (var area in areas)
                    if (area.Name == name)
                        return area;
                return null;
            }
        }

        /// <summary>
        /// Out-of-range indexes throw from the underlying List.
        /// </summary>
        IGuiArea IGuiAreaCollection.this[int index]
        {
            get { return areas[index]; }
        }

        public int Count
        {
            get { return areas.Count; }
        }

        #endregion
    }
}

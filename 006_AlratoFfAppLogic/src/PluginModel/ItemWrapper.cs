/*
 * Presents one line item of an items document to plugins. Most fields pass straight to the core
 * Item, while the description is exposed in both plain-text and HTML form.
 */
using System;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class ItemWrapper : EntityWrapper, IItem
    {
        public ItemWrapper(EntityWrapperContext context, EntityBase source)
            : base(context, source)
        {
        }

        protected new Item Source
        {
            get { return (Item) base.Source; }
        }

        #region IItem Members

        /// <summary>
        /// The owning document is wrapped through this item's context, so it shares the same
        /// wrapper cache.
        /// </summary>
        public IItemsDocument Document
        {
            get { return Context.Get<IItemsDocument>(Source.Document); }
        }

        /// <summary>
        /// Read-only here, so plugins cannot reorder items through this property.
        /// </summary>
        public int Index
        {
            get { return Source.Index; }
        }

        public string ProductCode
        {
            get { return Source.ProductCode; }
            set { Source.ProductCode = value; }
        }

        public string UnitCode
        {
            get { return Source.UnitCode; }
            set { Source.UnitCode = value; }
        }

        public decimal Quantity
        {
            get { return Source.Quantity; }
            set { Source.Quantity = value; }
        }

        /// <summary>
        /// Reads go through ReportingUtils.ConvertToPlainText and writes through
        /// ReportingUtils.HtmlEncode, so the core entity keeps the HTML form that DescriptionHtml
        /// exposes unchanged.
        /// </summary>
        public string Description
        {
            get { return ReportingUtils.ConvertToPlainText(Source.Description); }
            set { Source.Description = ReportingUtils.HtmlEncode(value); }
        }

        /// <summary>
        /// Raw access: the value is read and stored without any conversion.
        /// </summary>
        public string DescriptionHtml
        {
            get { return Source.Description; }
            set { Source.Description = value; }
        }

        #endregion
    }
}

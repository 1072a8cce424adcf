/*
 * Price lists hold per-product prices and may inherit from a parent list through BasedOn. A price
 * comes from this list's own ProductPrice rows, then from its ancestors, and last from the
 * product's unit cost plus Markup. A cycle check on BasedOn keeps the recursive lookups finite.
 * ProductPrice marks its price as net or gross and converts it with the VAT code for a zone, the
 * product's VAT group and a date.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.Core.Entities
{
    public abstract class PriceList : OwnedEntity
    {
        /// <summary>
        /// The list takes the collection's owner and is added to the collection after its name is
        /// set.
        /// </summary>
        protected virtual void OnCreate(DataObjectCollection<PriceList> collection, string name)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            base.OnCreate(collection.Owner);
            this.Name = name;
            collection.Add(this);
        }

        [Length(64)]
        public new abstract string Name { get; set; }

        /// <summary>
        /// Markup is a fraction: 0.25 means unit cost plus a quarter.
        /// </summary>
        public abstract decimal? Markup { get; set; }

        /// <summary>
        /// Percent view of Markup, so 25 reads and writes as 0.25; null stays null through lifted
        /// arithmetic.
        /// </summary>
        [NotPersistent]
        public virtual decimal? MarkupPercent
        {
            get { return Markup * 100; }
            set { Markup = value / 100; }
        }

        [Nullable]
        public abstract PriceList BasedOn { get; set; }

        /// <summary>
        /// Exposes BasedOn by ID, with 0 when there is none. An ID whose session object is not a
        /// PriceList sets BasedOn to null.
        /// </summary>
        [NotPersistent]
        public virtual long BasedOnId
        {
            get { return (BasedOn != null) ? BasedOn.ID : 0; }
            set { BasedOn = Session[value] as PriceList; }
        }

        [PairTo(typeof(ProductPrice), "PriceList")]
        [Contained]
        public abstract DataObjectCollection<ProductPrice> Prices { get; }

        /// <summary>
        /// Looks up this list's own price, fetching at most one row. With none found and
        /// allowInherit true, it recurses into BasedOn, so the nearest ancestor's price wins. On
        /// false, productPrice is null.
        /// </summary>
        public virtual bool TryGetPrice(Product product, bool allowInherit, out ProductPrice productPrice)
        {
            var queryResult = Prices.CreateQuery("Select ProductPrice Where {Product} = " + product.ID).Execute(1);
            if (queryResult.Count > 0)
            {
                productPrice = (ProductPrice)queryResult[0];
                return true;
            }

            if (allowInherit && BasedOn != null)
            {
                return BasedOn.TryGetPrice(product, true, out productPrice);
            }

            productPrice = null;
            return false;
        }

        /// <summary>
        /// The order is an explicit price on this list or any ancestor, then cost times one plus
        /// Markup. For example, cost 80 with Markup 0.25 gives 100, gross if the cost is gross.
        /// Otherwise the result is 0, net and false.
        /// </summary>
        public virtual bool ResolvePrice(Product product, out decimal unitPrice, out bool unitPriceIsGross)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            ProductPrice productPrice;
            if (TryGetPrice(product, true, out productPrice))
            {
                unitPrice = productPrice.UnitPrice;
                unitPriceIsGross = productPrice.UnitPriceIsGross;
                return true;
            }

            if (product.UnitCost != null && Markup != null)
            {
                unitPrice = product.UnitCost.Value * (Markup.Value + 1);
                unitPriceIsGross = product.UnitCostIsGross;
                return true;
            }

            unitPrice = 0;
            unitPriceIsGross = false;
            return false;
        }

        /// <summary>
        /// This list's own explicit price is ignored. Its Markup on the unit cost is tried first,
        /// then an explicit price from the BasedOn chain, and failing both the result is 0, net and
        /// false.
        /// </summary>
        public virtual bool ResolveInheritedPrice(Product product, out decimal unitPrice, out bool unitPriceIsGross)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            ProductPrice productPrice;
            if (product.UnitCost != null && Markup != null)
            {
                unitPrice = product.UnitCost.Value * (Markup.Value + 1);
                unitPriceIsGross = product.UnitCostIsGross;
                return true;
            }

            if (BasedOn != null)
            {
                if (BasedOn.TryGetPrice(product, true, out productPrice))
                {
                    unitPrice = productPrice.UnitPrice;
                    unitPriceIsGross = productPrice.UnitPriceIsGross;
                    return true;
                }
            }

            unitPrice = 0;
            unitPriceIsGross = false;
            return false;
        }

        /// <summary>
        /// No inheritance is used here, so an ancestor's price is never returned. Without an own
        /// price, a new ProductPrice is created for this list and product.
        /// </summary>
        public virtual ProductPrice GetOrCreatePrice(Product product)
        {
            ProductPrice productPrice;
            if (TryGetPrice(product, false, out productPrice))
            {
                return productPrice;
            }
            return Session.CreateObject<ProductPrice>(this, product);
        }

        protected override void OnSetProperty(string name, DataObjects.NET.Culture culture, object value)
        {
            if (name == "BasedOn" && value != null)
            {
                // Walks upward from the proposed parent, and reaching this list means a cycle. For
                // example, with A based on B and B on C, setting C.BasedOn to A visits A, B and C,
                // then throws.
                for (var parent = (PriceList)value; parent != null; parent = parent.BasedOn)
                {
                    if (parent == this)
                    {
                        throw new CircularBasedOnException();
                    }
                }
            }

            base.OnSetProperty(name, culture, value);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [Index("PriceList,Product")]
    public abstract class ProductPrice : EntityBase
    {
        /// <summary>
        /// The parameterless creation path throws, so every price needs a list and a product.
        /// </summary>
        protected override void OnCreate()
        {
            throw new Common.Exceptions.UseOfInvalidConstructorException(Type.SourceType);
        }
        protected virtual void OnCreate(PriceList priceList, Product product)
        {
            base.OnCreate();
            this.SetProtectedProperty("PriceList", priceList);
            this.SetProtectedProperty("Product", product);
        }
        public abstract Product Product { get; }
        public abstract PriceList PriceList { get; }
        public abstract bool UnitPriceIsGross { get; set; }
        public abstract decimal UnitPrice { get; set; }
        public virtual void ConvertToGrossPrice(VatZone zone)
        {
            this.ConvertToGrossPrice(zone, DateTime.Today);
        }
        public virtual void ConvertToNetPrice(VatZone zone)
        {
            this.ConvertToNetPrice(zone, DateTime.Today);
        }
        /// <summary>
        /// UnitPrice is converted before the flag flips. GetGrossPrice reads UnitPriceIsGross, so
        /// flipping the flag first would return the price unchanged.
        /// </summary>
        public virtual void ConvertToGrossPrice(VatZone zone, DateTime dateTime)
        {
            this.UnitPrice = this.GetGrossPrice(zone, dateTime);
            this.SetProtectedProperty("UnitPriceIsGross", true);
        }
        public virtual void ConvertToNetPrice(VatZone zone, DateTime dateTime)
        {
            this.UnitPrice = this.GetNetPrice(zone, dateTime);
            this.SetProtectedProperty("UnitPriceIsGross", false);
        }
        public virtual decimal GetGrossPrice(VatZone zone)
        {
            return this.GetGrossPrice(zone, DateTime.Today);
        }
        /// <summary>
        /// Both checks run before the flag is read, so a missing zone or VAT group throws even when
        /// the price is already gross and would be returned unchanged.
        /// </summary>
        public virtual decimal GetGrossPrice(VatZone zone, DateTime dateTime)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }
            if (Product.VatGroup == null)
            {
                throw new NoVatGroupDefinedException(this);
            }
            return this.UnitPriceIsGross ? this.UnitPrice : VatService.GetCode(zone, this.Product.VatGroup, dateTime, false).NetToGross(this.UnitPrice);
        }
        public virtual decimal GetNetPrice(VatZone zone)
        {
            return this.GetNetPrice(zone, DateTime.Today);
        }
        /// <summary>
        /// The mirror of GetGrossPrice: a net price is returned as is, and a gross price has VAT
        /// removed.
        /// </summary>
        public virtual decimal GetNetPrice(VatZone zone, DateTime dateTime)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }
            if (Product.VatGroup == null)
            {
                throw new NoVatGroupDefinedException(this);
            }
            return this.UnitPriceIsGross ? VatService.GetCode(zone, this.Product.VatGroup, dateTime, false).GrossToNet(this.UnitPrice) : this.UnitPrice;
        }
    }
}

/*
 * Document options form a BasedOn chain, and an unset value is taken from the nearest ancestor
 * through FallbackHelper, as LanguageResolved does for Language. BasedOn is handed to the helper
 * through the explicit IBasedOnSupport member and is set only at creation.
 */
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Entities
{
    public abstract class DocumentOptions : OwnedEntity, IBasedOnSupport
    {
        IBasedOnSupport IBasedOnSupport.BasedOn
        {
            get { return BasedOn; }
        }

        /// <summary>
        /// BasedOn has no setter, so the protected setter is the only way to link the parent.
        /// </summary>
        protected virtual void OnCreate(DataObject owner, DocumentOptions basedOn)
        {
            this.OnCreate(owner);
            this.SetProtectedProperty("BasedOn", basedOn);
        }

        [NotPersistent]
        public virtual Language LanguageResolved
        {
            get
            {
                return Resolve(o => o.Language);
            }
        }

        [BlockDeletion]
        [Nullable]
        public abstract DocumentOptions BasedOn { get; }

        [Nullable(true)]
        public abstract Language Language { get; set; }

        public virtual T Resolve<T>(GetTypeMemberValueHandler<T, DocumentOptions> propertyHandler)
        {
            return FallbackHelper.Get(this, propertyHandler);
        }
    }
}

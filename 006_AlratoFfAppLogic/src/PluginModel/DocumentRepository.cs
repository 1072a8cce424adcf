/*
 * Queries the vouchers of the company's document type and returns them as plugin wrappers. The
 * public Lookup gets the current company profile through the bridge's shell and the document
 * type's database name, then hands both to the static Lookup. That method builds an OQL query from
 * the criteria and wraps each result. Both methods are iterators, so nothing is read or queried
 * until enumeration starts.
 */
using System.Collections.Generic;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;
using System.Collections;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class DocumentRepository : IDocumentRepository
    {
        private readonly PluginBridge bridge;

        public DocumentRepository(PluginBridge bridge)
        {
            this.bridge = bridge;
        }


        #region IDocumentRepository Members

        public IEnumerable<IDocument> Lookup(VoucherLookupCriterias criterias)
        {
            var profile = bridge.BootStrapper.Shell.Controller.Context.CompanyProfile;
            var dbName = profile.Domain.Types[typeof(Document)].DbName;
            foreach (var result in Lookup(profile, criterias, dbName))
                yield return (IDocument)result;
        }

        internal static IEnumerable Lookup(CompanyProfile companyProfile, VoucherLookupCriterias criterias, string dbName)
        {
            if(criterias==null)
                criterias = new VoucherLookupCriterias();

            // One context per lookup, so an entity reached twice in the same enumeration yields
            // the same wrapper.
            EntityWrapperContext context = new EntityWrapperContext();
            var query = companyProfile.Vouchers.CreateQuery();
            // The always-true 1 = 1 lets each optional filter simply start with and.
            string oql = "Select " + dbName + " WHERE 1 = 1";

            if(criterias.MinimumDate != null)
            {
                oql += " and {Date} >= @minDate";
                query.Parameters.Add("@minDate", criterias.MinimumDate);
            }
            if(criterias.MaximumDate != null)
            {
                oql += " and {Date} <= @maxDate";
                query.Parameters.Add("@maxDate", criterias.MaximumDate);
            }
            if(criterias.MinimumNumber != null)
                oql += " and {Number} >= " + criterias.MinimumNumber.Value;
            if(criterias.MaximumNumber != null)
                oql += " and {Number} <= " + criterias.MaximumNumber.Value;

            oql += " Order By {Number}";

            query.Text = oql;

            foreach(Voucher voucher in query.Execute())
                yield return context.Get<IVoucher>(voucher);
        }

        #endregion

        #region IEnumerable<Document> Members

        public IEnumerator<IDocument> GetEnumerator()
        {
            // Empty criteria apply no filter, so enumerating the repository walks every voucher by
            // number.
            return Lookup(new VoucherLookupCriterias()).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}

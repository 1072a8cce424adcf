/*
 * Holds the data session, its online service and the current company profile, and notifies
 * subscribers when the profile is replaced. The constructor reads the first company profile from
 * the database, but only when a data connection exists. The session and online service are fetched
 * on first access and then cached. Controllers get their context through the form controller, so
 * controls on one form share the same profile and are notified together.
 */
using System;
using System.Runtime.CompilerServices;
using DataObjects.NET;
using DataObjects.NET.Services;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic
{
    public class ContextService
    {
        private Session session;
        private OnlineService onlineService;
        private CompanyProfile companyProfile;
        private EventHandler<EventArgs> companyProfileChanged;


        public ContextService()
        {
            if (null != DataContext.DataConnection)
            {
                // Only the first profile returned is used; with no rows the profile stays null.
                var result = DataContext.Session.CreateQuery("Select CompanyProfile").Execute();
                if (result.Count > 0)
                    companyProfile = (CompanyProfile) result[0];
            }
        }

        public Session Session
        {
            // While no data connection exists this returns null and caches nothing, so the next
            // call tries again.
            get { return session ?? (session = (null != DataContext.DataConnection ? DataContext.Session : null)); }
        }

        public UserAccount User
        {
            get { return (UserAccount) Session.User; }
        }

        public OnlineService OnlineService
        {
            get { return onlineService ?? (onlineService = Session.GetService<OnlineService>()); }
        }

        public CompanyProfile CompanyProfile
        {
            get { return companyProfile; }
            set
            {
                // Assigning the same instance again raises no event.
                if (companyProfile == value)
                    return;
                companyProfile = value;
                // The sender is always null, so handlers must read CompanyProfile to get the new
                // value.
                if (companyProfileChanged != null)
                    companyProfileChanged(null, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> CompanyProfileChanged
        {
            // Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
            // handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                companyProfileChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                companyProfileChanged -= value;
            }
        }
    }
}

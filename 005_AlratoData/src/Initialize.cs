/*
 * Registers persistent types and services with a DataObjects.NET Domain, at most once per domain
 * for each feature key. A static dictionary records the keys already done for each domain, and
 * every Register method checks it before registering and records its key afterwards. Calling a
 * Register method again for the same domain does nothing. RegisterQuery also registers the cleanup
 * service, so calling RegisterCleanupService afterwards has no effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataObjects.NET;
using Alrato.Data.Entities;
using Alrato.Data.Services;

namespace Alrato.Data
{
    public class Initialize
    {
        /// <summary>
        /// Shared by every caller in the process. It maps each domain to the feature keys that have
        /// already been registered on it.
        /// </summary>
        private static readonly Dictionary<Domain, List<string>> registered = new Dictionary<Domain, List<string>>();
        public static bool IsRegistered(Domain domain, string key)
        {
            // As a side effect, adds an empty entry for a domain it has not seen. SetRegistered
            // relies on this when it indexes the dictionary directly.
            if (!registered.ContainsKey(domain))
                registered.Add(domain, new List<string>());
            return registered[domain].Contains(key);
        }
        private static void SetRegistered(Domain domain, string key)
        {
            // Adds the key only once, so the key list for a domain never holds duplicates.
            if (!IsRegistered(domain, key))
                registered[domain].Add(key);
        }
        public static void RegisterQuery(Domain domain)
        {
            if (!IsRegistered(domain, "Query"))
            {
                domain.RegisterType(typeof(Entities.Query));
                domain.RegisterType(typeof(QueryCondition));
                domain.RegisterType(typeof(QueryConditionGroup));
                domain.RegisterType(typeof(QueryFieldCondition));
                domain.RegisterType(typeof(QueryOQLCondition));
                domain.RegisterType(typeof(IQueryConditionOwner));
                domain.RegisterService(typeof(QueryService));
                // The key is recorded only after all the registrations above have finished. If one
                // of them throws, the key stays unrecorded and a later call tries again.
                SetRegistered(domain, "Query");


                // Registering queries pulls in the cleanup service, which is guarded by its own
                // key.
                RegisterCleanupService(domain);
            }
        }

        public static void RegisterQueryNavigator(Domain domain)
        {
            if (!IsRegistered(domain, "QueryNavigator"))
            {
                domain.RegisterType(typeof(QueryNavigator));
                SetRegistered(domain, "QueryNavigator");
            }
        }

        public static void RegisterSecurity(Domain domain)
        {
            if (!IsRegistered(domain, "Security"))
            {
                domain.RegisterType(typeof(SecurityContainer));
                domain.RegisterService(typeof(SecurityService));
                SetRegistered(domain, "Security");
            }
        }

        public static void RegisterTypeBasedSecurity(Domain domain)
        {
            if (!IsRegistered(domain, "TypeBasedSecurity"))
            {
                domain.RegisterService(typeof(TypeBasedSecurityService));
                SetRegistered(domain, "TypeBasedSecurity");
            }
        }

        public static void RegisterEventService(Domain domain)
        {
            if (!IsRegistered(domain, "EventService"))
            {
                domain.RegisterService(typeof(EventService));
                SetRegistered(domain, "EventService");
            }
        }

        public static void RegisterFilterService(Domain domain)
        {
            if (!IsRegistered(domain, "FilterService"))
            {
                domain.RegisterService(typeof(FilterService));
                SetRegistered(domain, "FilterService");
            }
        }

        public static void RegisterCleanupService(Domain domain)
        {
            if (!IsRegistered(domain, "CleanupService"))
            {
                domain.RegisterService(typeof(CleanupService));
                SetRegistered(domain, "CleanupService");
            }
        }

        public static void RegisterErrorLog(Domain domain)
        {
            if (!IsRegistered(domain, "ErrorLog"))
            {
                domain.RegisterType(typeof(ErrorLog));
                SetRegistered(domain, "ErrorLog");
            }
        }
    }


}

using System.Collections.Generic;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using DataObjects.NET;
using DataObjects.NET.Collections;

namespace Alrato.Data.Services {
	public abstract class SecurityService : DataService {
		private SecurityContainer queryContainer;
		private SecurityContainer queryNavigatorContainer;
		private SecurityContainer errorLogContainer;
        private SecurityContainer scheduleEntriesContainer;
		/// <summary>
		/// The cache is static and keyed by Domain, so containers looked up by one service are
		/// shared by every service on the same domain. It stores IDs rather than objects, so no
		/// objects are kept across sessions.
		/// </summary>
		protected static Dictionary<Domain, Dictionary<string, long>> securityContainerCache = new Dictionary<Domain, Dictionary<string, long>>();

		#region Security container properties for different entities
        [Transactional(TransactionMode.Disabled)]
		public virtual SecurityContainer ScheduleEntriesContainer {
			get { return scheduleEntriesContainer; }
		}

        [Transactional(TransactionMode.Disabled)]
		public virtual SecurityContainer QueryContainer {
			get {
				return queryContainer;
			}
		}

        [Transactional(TransactionMode.Disabled)]
		public virtual SecurityContainer QueryNavigatorContainer {
			get { return queryNavigatorContainer; }
		}

        [Transactional(TransactionMode.Disabled)]
		public virtual SecurityContainer ErrorLogContainer {
			get { return errorLogContainer; }
		}
		#endregion

        [Transactional(TransactionMode.Disabled)]
        protected internal new void DisableSecurity() {
            base.DisableSecurity();
        }

        [Transactional(TransactionMode.Disabled)]
        protected internal new void EnableSecurity() {
            base.EnableSecurity();
        }

        /// <summary>
        /// Overriden to create security containers on startup.
        /// </summary>
		protected override void OnCreate() {
			// The containers are resolved before base.OnCreate runs, so they are ready for any
			// work the base class does during creation.
			queryContainer = GetSecurityContainer("Queries");
			queryNavigatorContainer = GetSecurityContainer("QueryNavigators");
			errorLogContainer = GetSecurityContainer("ErrorLogs");
			scheduleEntriesContainer = GetSecurityContainer("ScheduleEntries");

			base.OnCreate();
		}

		/// <summary>
		/// Get a securtity container based on name (create this security container if it does not exist).
		/// </summary>
		/// <param name="name">The name of the security container.</param>
		/// <returns>The security container.</returns>

		public virtual SecurityContainer GetSecurityContainer(string name) {
			bool created;
			return GetSecurityContainer(name, out created);
		}

		/// <summary>
		/// Get a securtity container based on name (create this security container if it does not exist).
		/// </summary>
		/// <param name="name">The name of the security container.</param>
		/// <param name="created">Will contain a value indicating if the security container was created or not.</param>
		/// <returns>The security container.</returns>

		public virtual SecurityContainer GetSecurityContainer(string name, out bool created) {
			// Security is disabled so the lookup and creation succeed whatever the current user's
			// permissions are.
			using (CreateSecurityDisabler()) {
				created = false;
				Dictionary<string, long> cache;
				// The outer lock guards only the per-domain map. Name lookups then lock the
				// domain's own dictionary, which serializes the check-then-create for each domain.
				lock (securityContainerCache) {
					if (!securityContainerCache.TryGetValue(Domain, out cache))
						securityContainerCache.Add(Domain, cache = new Dictionary<string, long>());
				}

				lock (cache) {
					long id;

					if (cache.TryGetValue(name, out id)) {
						SecurityContainer cacheRes = (SecurityContainer)Session[id];

						// A cached ID whose object can no longer be loaded is dropped, and the
						// container is looked up again by name.
						if (cacheRes != null) return cacheRes;

						cache.Remove(name);
					}

					DataObjects.NET.Query query  = Session.CreateQuery("Select SecurityContainer Where {Name} = @name");
					query.Parameters.Add(new QueryParameter("@name", name));
					QueryResult sces = query.Execute();
					SecurityContainer sc;

					// If more than one container has the same name, the first one the query
					// returns is used.
					if (sces.Count > 0)
						sc = (SecurityContainer)sces[0];
					else {
						created = true;
						sc = (SecurityContainer)Session.CreateObject(typeof(SecurityContainer), name);
					}

					cache.Add(name, sc.ID);

					return sc;
				}
			}
		}
	}
}

/*
 * Carries one condition-creation request from QueryService to subscribers of its static CreateNew
 * event, and carries back the condition a subscriber puts into NewCondition. One constructor fills
 * the owner and template of an existing condition to copy. The other fills a requested type and an
 * argument array, so the fields of the form not used stay null.
 */
namespace Alrato.Data.Services
{
    using System;
    using DataObjects.NET;
    using Alrato.Data.Entities;
    using Alrato.Data.Query;

    public class QueryConditionFactoryEventArgs : EventArgs
    {
        private readonly Entities.IQueryConditionOwner owner;
        private readonly Session session;
        /// <summary>
        /// Null when the type-and-parameters constructor was used.
        /// </summary>
        private readonly IQueryCondition template;
        private readonly Type type;
        /// <summary>
        /// Built by the generic CreateQueryCondition with the owner at index 0, followed by the
        /// caller's arguments.
        /// </summary>
        private readonly object[] parameters;

        public QueryConditionFactoryEventArgs(Session session, Entities.IQueryConditionOwner owner, IQueryCondition template)
        {
            this.owner = owner;
            this.session = session;
            this.template = template;
        }

        public QueryConditionFactoryEventArgs(Session session, Type type, object[] parameters)
        {
            this.session = session;
            this.type = type;
            this.parameters = parameters;
        }

        public Entities.IQueryConditionOwner Owner
        {
            get
            {
                return this.owner;
            }
        }

        public Session Session
        {
            get
            {
                return this.session;
            }
        }

        public IQueryCondition Template
        {
            get
            {
                return this.template;
            }
        }

        public Type Type
        {
            get
            {
                return this.type;
            }
        }

        public object[] Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// No constructor sets this, so it starts null; a handler fills it to take over creation.
        /// </summary>
        public Entities.QueryCondition NewCondition
        {
            get;
            set;
        }
    }
}

/*
 * An exception carrying a template name, built by passing the localized TemplateNotFoundExeption
 * text and that name to UserMessageException, with a protected constructor for deserialization.
 */
using System;
using System.Runtime.Serialization;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Reports
{
    [Serializable]
    public class TemplateNotFoundException : UserMessageException
    {
        public TemplateNotFoundException(string name)
            : base(Strings.TemplateNotFoundExeption, name)
        {
            
        }

        protected TemplateNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

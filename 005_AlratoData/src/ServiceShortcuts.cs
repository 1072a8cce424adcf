/*
 * Typed shortcuts that ask a session for a service by its type and cast the result, so callers
 * avoid repeating the typeof lookup and cast.
 */
using DataObjects.NET;
using Alrato.Data.Services;

namespace Alrato.Data
{
  public class ServiceShortcuts
  {
    public static EventService GetEventService(Session session)
    {
      return (EventService)session.GetService(typeof(EventService));
    }

    public static FilterService GetFilterService(Session session)
    {
      return (FilterService)session.GetService(typeof(FilterService));
    }

    public static SecurityService GetSecurityService(Session session)
    {
      return (SecurityService)session.GetService(typeof(SecurityService));
    }
    
  }
}

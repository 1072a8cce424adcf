/*
 * Supplies shared helpers for the data layer. It defines change-event arguments that carry a
 * cancel flag, an exception for canceled changes and a typed list of change events. It also has
 * static utilities that join objects into text, run a delegate inside a session transaction, and
 * lazily chain or cast sequences. None of these types hold shared state, and the utilities are
 * independent of one another, so they can be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Serialization;
using System.Collections;
using DataObjects.NET.Security;
using DataObjects.NET.Security.Permissions;
using System.Collections.Generic;
using Alrato.Data.Entities;
using Alrato.Data.Permissions;
using Alrato.Data.Services;
using Alrato.Data.Query;

namespace Alrato.Data
{
  public class CancelableAutoChangeEventArgs : AutoChangeEventArgs
  {
    public CancelableAutoChangeEventArgs(ChangeType type, DataObject obj, string Property, Object OldValue, Object NewValue)
      : base(type, obj, Property, OldValue, NewValue)
    { }

    public CancelableAutoChangeEventArgs(ChangeType type, DataObject obj)
      : base(type, obj)
    { }

    /// <summary>
    /// Starts false; a handler may set it to mark the change as canceled.
    /// </summary>
    public bool Cancel { get; set; }
  }
  public class ChangeCanceledException : Exception
  {
    public ChangeCanceledException()
    { }

    public ChangeCanceledException(string message) : base(message) { }
        
    public ChangeCanceledException(string message, Exception innerException)
      : base(message, innerException) { }
  }
  public class ChangeEventArgsCollection : CollectionBase
  {
    public ChangeEventArgsCollection()
    { }
    public ChangeEventArgsCollection(IEnumerable initialContent)
    {
      // Each item is cast to ChangeEventArgs, so an item of any other type throws
      // InvalidCastException while copying.
      foreach (ChangeEventArgs a in initialContent)
        this.Add(a);
    }

    public ChangeEventArgs this[int index]
    {
      // Uses as, so an item stored through the untyped IList view that is not a ChangeEventArgs
      // reads back as null.
      get { return List[index] as ChangeEventArgs; }
      set { List[index] = value; }
    }

    public void Add(ChangeEventArgs e) { List.Add(e); }

    internal void AddRange(ChangeEventArgsCollection EventsCol)
    {
      foreach (ChangeEventArgs e in EventsCol)
        List.Add(e);
    }

  }
  public static class Utils
  {
    /// <summary>
    /// Skips null items and prefixes each kept item with sep, then cuts off the first sep. For
    /// ["a", null, "b"] with ", " the builder holds ", a, b" and "a, b" is returned. An empty or
    /// all-null input gives nullval.
    /// </summary>
    public static string JoinObject(IEnumerable objects, string sep, string nullval)
    {
      StringBuilder sb = new StringBuilder();
      foreach (object o in objects)
      {
        if (o != null)
          sb.Append(sep + o.ToString());
      }
      string s = sb.ToString();
      if (s.Length > 0)
        return s.Substring(sep.Length);
      else
        return nullval;
    }

    /// <summary>
    /// Puts lastSep before the final item and sep between the others, so [a, b, c] with ", " and "
    /// and " gives "a, b and c". A single item gets no separator. Nulls are not filtered out here,
    /// and nullval is returned only when the built text is empty, as for an empty list.
    /// </summary>
    public static string JoinObject(IList objects, string sep, string lastSep, string nullval)
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < objects.Count; i++)
      {
        if (i > 0)
        {
          if (i < objects.Count - 1)
            sb.Append(sep);
          else
            sb.Append(lastSep);
        }
        sb.Append(objects[i]);
      }
      if (sb.Length > 0) return sb.ToString();
      else return nullval;
    }

    /// <summary>
    /// With no session the handler runs directly, outside any transaction; otherwise the session
    /// opens a transaction only if none is open yet.
    /// </summary>
    public static void ExecTransactionally(Session session, Session.TransactionalOperation handler)
    {
      if (session == null)
        handler();
      else
        session.ExecTransactionally(TransactionMode.TransactionOpenIfNone, handler);
    }

    /// <summary>
    /// Same null-session fallback, but the caller picks the transaction mode.
    /// </summary>
    public static void ExecTransactionally(Session session, TransactionMode mode, Session.TransactionalOperation handler)
    {
      if (session == null)
        handler();
      else
        session.ExecTransactionally(mode, handler);
    }

    /// <summary>
    /// Yields the items of each sequence in argument order, lazily, so nothing is read until the
    /// result is enumerated.
    /// </summary>
    public static IEnumerable<T> EnumerateEnumerators<T>(params IEnumerable<T>[] enumerators)
    {
      foreach (IEnumerable<T> en in enumerators)
        foreach (T t in en)
          yield return t;
    }

    /// <summary>
    /// Casts lazily, so an item that is not a T throws InvalidCastException only when enumeration
    /// reaches it. Value-type items must match T exactly, since unboxing does no conversion.
    /// </summary>
    public static IEnumerable<T> CastEnumerable<T>(this IEnumerable enumerable)
    {
      foreach (object current in enumerable)
      {
        yield return (T)current;
      }
    }
  }
}

/*
 * Owned entity that holds a labelled phone number. OnCreate rejects null arguments, attaches the
 * entity to the collection's owner, sets the name and number, and only then adds itself to the
 * collection. ToString gives "Name: Number".
 */
using System;
using DataObjects.NET.Attributes;
using Alrato.Common;
using Alrato.Data;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
  public abstract class PhoneNumber : OwnedEntity
  {
    [Length(50)]
    public abstract string Name { get; set; }

    [Length(50)]
    public abstract string Number { get; set; }

    protected virtual void OnCreate(DataObjectCollection<PhoneNumber> collection, string name,
      string number)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");

      if (name == null)
        throw new ArgumentNullException("name");

      if (number == null)
        throw new ArgumentNullException("number");
      
      // The owner is set first so the entity is fully formed before it joins the collection.
      OnCreate(collection.Owner);
      Name = name;
      Number = number;
      collection.Add(this);                 
    }

    public override string ToString()
    {
      return Name + ": " + Number;
    }
  }
}

/*
 * SecurityContainer is a named persistent object that acts as a permission container, and
 * creating, changing or removing it requires AdministrationPermission. Creation without a name is
 * refused. Property writes made during removal skip the check.
 */
namespace Alrato.Data.Entities
{
  using DataObjects.NET;
  using DataObjects.NET.Attributes;
  using DataObjects.NET.Helpers;
  using DataObjects.NET.Security;

  [NotVersionized]
  public abstract class SecurityContainer : DataObject
  {
    
    /// <summary>
    /// Name of the security container. 
    /// </summary>
    [Indexed]
    [Length(50)]
    [Validator(typeof (DisallowLongerThan), 50)]
    public abstract string Name { get; set; }


    #region Events

    /// <summary>
    /// Name is assigned before the explicit Demand, and that assignment already passes through
    /// OnSetProperty's own permission check.
    /// </summary>
    protected virtual void OnCreate(string name)
    {
      Name = name;
      Demand(DataObjects.NET.Security.Permissions.AdministrationPermission.Value);
      base.OnCreate();
    }

    protected override void OnSetProperty(string name, Culture culture, object value)
    {
      if (IsRemoving == false)
        Demand(DataObjects.NET.Security.Permissions.AdministrationPermission.Value);
      base.OnSetProperty(name, culture, value);
    }

    protected override void OnRemove()
    {
      Demand(DataObjects.NET.Security.Permissions.AdministrationPermission.Value);
      base.OnRemove();
    }

    /// <summary>
    /// The parameterless creation path is blocked, so every container gets a name.
    /// </summary>
    protected override void OnCreate()
    {
      throw new System.ArgumentException("Name is missing");
    }
    #endregion

    public override string ToString()
    {
      return Name;
    }
  }
}

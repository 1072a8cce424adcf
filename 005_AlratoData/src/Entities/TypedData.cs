/*
 * TypedData is a compound value, stored as one persistent field, that keeps any supported value in
 * a slot chosen by its type category. It also records the value's original .NET type and a display
 * string. SetValue fills a fresh struct and writes it as a whole. GetValue reads the parts back
 * through "field.Part" property paths and converts the result to the recorded type. For example,
 * the int 5 is stored as Number 5.0 with ObjectType Int32 and read back as the int 5.
 */
namespace Alrato.Data.Entities
{
  using System;
  using DataObjects.NET;
  using DataObjects.NET.Attributes;
  using Alrato.Data.Query;
  using Type=System.Type;


  [global::System.Serializable]
  public struct TypedData
  {

    /// <summary>
    /// Display text taken from ToString when the value is set.
    /// </summary>
    [Nullable(true)]
    [Length(1000)]
    public String AsString;
    public Boolean Bool;
    public TypedDataType CurrentDataType;

    [Nullable(true)]
    [AutoFixup(AutoFixupAction.None)]
    public DataObject DataObject;
    public DateTime DateTime;
    public Decimal Decimal;
    public Boolean IsNull;
    public Double Number;

    [Nullable(true)]
    [SqlType(SqlType.VarBinary)]
    public Object Object;

    /// <summary>
    /// Assembly-qualified name of the stored value's type, used by GetValue to restore that type.
    /// </summary>
    [Nullable]
    [Length(1000)]
    public String ObjectType;

    [Nullable(true)]
    [AutoFixup(AutoFixupAction.None)]
    public DataObject ReferredValue;

    [Nullable(true)]
    [Length(100)]
    public String String;

    [Nullable(true)]
    [SqlType(SqlType.Text)]
    public String Text;

    #region Static methods

    /// <summary>
    /// Builds a new struct, so slots left over from an earlier value are not kept; a null value
    /// only sets IsNull.
    /// </summary>
    public static void SetValue(DataObject dataObject, string fieldName, object value)
    {
      TypedData td = new TypedData();
      if (value != null) {
        td.CurrentDataType = GetDataType(value.GetType());
        switch (td.CurrentDataType) {
          case TypedDataType.Bool:
            if (value is Boolean)
              td.Bool = (bool) value;
            else
              td.IsNull = true;
            break;
          case TypedDataType.Decimal:
            // A value that cannot be converted is stored as null instead of throwing.
            try {
              td.Decimal = Convert.ToDecimal(value);
            }
            catch {
              td.IsNull = true;
            }
            break;
          case TypedDataType.Number:
            try {
              td.Number = Convert.ToDouble(value);
            }
            catch {
              td.IsNull = true;
            }
            break;
          case TypedDataType.DateTime:
            if (value is DateTime)
              td.DateTime = (DateTime) value;
            else
              td.IsNull = true;
            break;
          // Strings of up to 100 characters go to String and longer ones go to Text, matching the
          // lengths of the two columns.
          case TypedDataType.String:
            {
              string s = value.ToString();
              if (s.Length <= 100)
                td.String = s;
              else
                td.Text = s;
              break;
            }
          case TypedDataType.DataObject:
            if (value is DataObject)
              td.DataObject = (DataObject) value;
            else
              td.IsNull = true;
            break;
          case TypedDataType.Object:
            td.Object = value;
            break;
          case TypedDataType.File:
            td.Object = value is FileStruct ? ((FileStruct)value).Content : null;
            td.String = value is FileStruct ? ((FileStruct)value).FileName : null;
            break;
        }
        td.ObjectType = value.GetType().AssemblyQualifiedName;
      }
      else {
        td.IsNull = true;
      }
      td.AsString = td.ToString();
      dataObject.SetProperty(fieldName, td);
    }

    /// <summary>
    /// With referredPropertyValue set, a non-null ReferredValue is returned as is and the typed
    /// slots are skipped.
    /// </summary>
    public static object GetValue(DataObject obj, string fieldName, bool referredPropertyValue)
    {
      if (referredPropertyValue) {
        object referredValue = obj.GetProperty(fieldName + ".ReferredValue");
        if (referredValue != null)
          return referredValue;
      }

      object value;
      // For Bool, Number, Decimal and DateTime, IsNull is checked first; String falls back to Text
      // when String is null.
      var tdt = (TypedDataType) obj.GetProperty(fieldName + ".CurrentDataType");
      switch (tdt) {
        case TypedDataType.Bool:
          value = (bool) obj.GetProperty(fieldName + ".IsNull") ? null : obj.GetProperty(fieldName + ".Bool");
          break;
        case TypedDataType.Number:
          value = (bool) obj.GetProperty(fieldName + ".IsNull") ? null : obj.GetProperty(fieldName + ".Number");
          break;
        case TypedDataType.Decimal:
          value = (bool) obj.GetProperty(fieldName + ".IsNull") ? null : obj.GetProperty(fieldName + ".Decimal");
          break;
        case TypedDataType.DateTime:
          value = (bool) obj.GetProperty(fieldName + ".IsNull") ? null : obj.GetProperty(fieldName + ".DateTime");
          break;
        case TypedDataType.String:
          var s = (String)obj.GetProperty(fieldName + ".String");
          value = s != null ? s : obj.GetProperty(fieldName + ".Text");
          break;
        case TypedDataType.DataObject:
          value = obj.GetProperty(fieldName + ".DataObject");
          break;
        case TypedDataType.Object:
          value = obj.GetProperty(fieldName + ".Object");
          break;
        case TypedDataType.File:
          // Rebuilds a FileStruct from the file name in String and the bytes in Object.
          value = new FileStruct((String)obj.GetProperty(fieldName + ".String"), 
          obj.GetProperty(fieldName + ".Object") as byte[]);
          break;
        default:
          value = null;
          break;
      }
      // The recorded type is applied when it still resolves; for example, an enum stored as Number
      // 2.0 comes back as the enum member with value 2.
      string ot = (string) obj.GetProperty(fieldName + ".ObjectType");
      if (ot != null) {
        Type t = Type.GetType(ot);
        if (t != null)
          value = ConvertValue(value, t);
      }

      return value;
    }

    public static TypedDataType GetDataType(DataObjects.NET.ObjectModel.Field f)
    {
      return GetDataType(f.SourceType);
    }

    /// <summary>
    /// Checks run in this order: string, DateTime, online or offline DataObject, bool, decimal,
    /// then enums and the listed numeric types; all other types, such as uint or char, fall to
    /// Object.
    /// </summary>
    public static TypedDataType GetDataType(Type type)
    {
      if (type == typeof (string) || type.IsSubclassOf(typeof (string)))
        return TypedDataType.String;
      if (type == typeof (DateTime))
        return TypedDataType.DateTime;
      if (type == typeof (DataObject) || type.IsSubclassOf(typeof (DataObject)) ||
          type == typeof(DataObjects.NET.Offline.DataObject) || type.IsSubclassOf(typeof(DataObjects.NET.Offline.DataObject)))
        return TypedDataType.DataObject;
      if (type == typeof (bool))
        return TypedDataType.Bool;
      if (type == typeof (decimal))
        return TypedDataType.Decimal;
      if (type.IsEnum ||
          type == typeof (double) || type == typeof (float) ||
          type == typeof (int) || type == typeof (long) ||
          type == typeof (byte) || type == typeof (short)
        )
        return TypedDataType.Number;
      return TypedDataType.Object;
    }

    /// <summary>
    /// Returns the value unchanged when it is null, already of the target type or a subclass of it,
    /// or when no type is given.
    /// </summary>
    public static object ConvertValue(object value, Type type)
    {
      if (value != null
          && value.GetType() != type
          && type != null
          && !value.GetType().IsSubclassOf(type)
        ) {
        try {
          // A string that is not numeric is parsed as an enum name without regard to case;
          // anything else is converted to the enum's underlying type first.
          if (type.IsEnum) {
            double d;
            if(value is string && !double.TryParse((string) value, out d))
              return Enum.Parse(type, (string) value, true);
            return Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
            
          }
            
          // IConvertible targets go through Convert.ChangeType; if conversion throws or the target
          // is neither convertible nor string, the original value is returned.
          if (type.GetInterface(typeof (IConvertible).FullName) != null)
            return Convert.ChangeType(value, type);
          if (type == typeof (string))
            return value.ToString();
        }
        catch {
          return value;
        }
      }
      return value;
    }

    #endregion

    #region GetDisplayText
    
    /// <summary>
    /// Display text for the current slot, with "(null)" for null values and unknown types.
    /// </summary>
    public override string ToString()
    {
      if (IsNull)
        return "(null)";
      switch(CurrentDataType) {
        case TypedDataType.String:
        case TypedDataType.File:
          return String;
        case TypedDataType.Bool:
          return Bool.ToString();
        case TypedDataType.DataObject:
          if (DataObject != null)
            return DataObject.ToString();
          else
            return "(null)";
        case TypedDataType.DateTime:
          return DateTime.ToString();
        case TypedDataType.Number:
          return Number.ToString();
        case TypedDataType.Decimal:
          return Decimal.ToString();
        case TypedDataType.Object:
          return Object.ToString();
        default:
          return "(null)";
      }
    }

    #endregion
  }
}

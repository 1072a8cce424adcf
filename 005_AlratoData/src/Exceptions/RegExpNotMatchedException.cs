/*
 * RegExpNotMatchedException is an informational exception that records the pattern and the value
 * that did not match it. The serialization constructor and GetObjectData both use the entry names
 * "RegExp" and "Value", so both properties survive a serialization round trip. The shorter
 * constructors leave both properties null.
 */
namespace Alrato.Data.Exceptions
{
  using System;
  using System.Runtime.Serialization;
  

  [Serializable]
  public class RegExpNotMatchedException : InformationalException
  {
    
    public RegExpNotMatchedException()
    {
    }

    public RegExpNotMatchedException(string message)
      : base(message)
    {
    }

    public RegExpNotMatchedException(string message, string regExp, string value)
      : base(message)
    {
      RegExp = regExp;
      Value = value;
    }

    public RegExpNotMatchedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      RegExp = info.GetString("RegExp");
      Value = info.GetString("Value");
    }

    public string RegExp { get; set; }
    public string Value { get; set; }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("RegExp", RegExp);
      info.AddValue("Value", Value);
      base.GetObjectData(info, context);
    }
  }
}

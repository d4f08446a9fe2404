using System;

namespace raldelio.data.objects
{
  /// <summary>
  /// A key and its value, as a control option.
  /// </summary>
  [Serializable()]
  public class KeyValue
  {
    private string myKey;
    private string myValue;

    public string Key
    {
      get { return myKey; }
      set { myKey = value; }
    }

    public string Value
    {
      get { return myValue; }
      set { myValue = value; }
    }

    public KeyValue() { }

    public KeyValue(string aKey, string aValue)
    {
      myKey = aKey;
      myValue = aValue;
    }
  }
}

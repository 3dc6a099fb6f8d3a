/*
 * Holds one validation message: an ID code, a source tag, text, a text extension and an untyped
 * Arguments payload, which lets the callers shown pass null, a string, string[], double[] or
 * object[] values.
 */
namespace braretia.Eng.Renrorix
{
  internal class Message
  {
    private string _ID;
    private string _Text;
    private string _TextExtension;
    private string _Source;
    private object _Arguments;

    #region Properties

    public string ID
    {
      get
      {
        return _ID;
      }

      set
      {
        _ID = value;
      }
    }

    public string Text
    {
      get
      {
        return _Text;
      }

      set
      {
        _Text = value;
      }
    }

    public string TextExtension
    {
      get
      {
        return _TextExtension;
      }

      set
      {
        _TextExtension = value;
      }
    }

    public string Source
    {
      get
      {
        return _Source;
      }

      set
      {
        _Source = value;
      }
    }

    public object Arguments
    {
      get
      {
        return _Arguments;
      }

      set
      {
        _Arguments = value;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Only sID is required; every field is first reset to empty text or null and then overwritten,
    /// so omitted optional arguments keep those defaults.
    /// </summary>
    public Message(string sID, string sSource = "", string sText = "", string sTextExt = "", object oArgs = null)
    {
      ID = "";
      Text = "";
      TextExtension = "";
      Source = "";
      Arguments = null;
      ID = sID;
      Source = sSource;
      Text = sText;
      TextExtension = sTextExt;
      Arguments = oArgs;
    }

    #endregion
  }
}

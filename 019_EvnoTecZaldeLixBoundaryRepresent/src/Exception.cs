/*
 * Exception type for the boundary-representation wrappers that carries an ErrorStatus code
 * alongside the message. GetObjectData stores the status as an int under the "ErrorStatus" key,
 * and the serialization constructor reads it back, so the code survives a serialization round
 * trip. The parameterless constructor sets the status to InvalidInput.
 */
using System;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  [Serializable]
  public class Exception : System.Exception, ISerializable {
    #region ISerializable
    private ErrorStatus m_es;

    public Exception(ErrorStatus es, string message, Exception innerException) : base(message, innerException) {
      m_es = es;
    }
    public Exception(SerializationInfo info, StreamingContext context) : base(info, context) {
      if(info == null) {
        throw new System.ArgumentNullException("info");
      }
      // The key must match the one written in GetObjectData; if the key is missing, GetInt32
      // throws.
      m_es = (ErrorStatus)info.GetInt32("ErrorStatus");
    }
    public Exception(ErrorStatus es, string message) : base(message) {
      m_es = es;
    }
    public Exception(ErrorStatus es) : base(null) {
      m_es = es;
    }
    public Exception() : base() {
      m_es = ErrorStatus.InvalidInput;
    }
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      if(info == null) {
        throw new System.ArgumentNullException("info");
      }
      // Base fields are written first so the base serialization constructor can restore them
      // before the status is read.
      base.GetObjectData(info, context);
      info.AddValue("ErrorStatus", (int)m_es);
    }

    #endregion
    public ErrorStatus ErrorStatus {
      get {
        return m_es;
      }
      set {
        m_es = value;
      }
    }

  }
}
